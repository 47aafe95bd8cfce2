// Stand-in for the AppWarp client SDK's WarpClient: talks over TCP to the AppWarp server stand-in
// (stubs/Server/AppWarpServer.cs) at APPWARP_SERVER (host:port, default 127.0.0.1:5081). A reader
// thread queues the answers and notifications; Update() hands them to the listeners on the caller's
// thread, as the real client does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using com.shephertz.app42.gaming.multiplayer.client.command;
using com.shephertz.app42.gaming.multiplayer.client.events;
using com.shephertz.app42.gaming.multiplayer.client.listener;
using com.shephertz.app42.gaming.multiplayer.client.message;
using com.shephertz.app42.gaming.multiplayer.client.transformer;

namespace com.shephertz.app42.gaming.multiplayer.client
{
    public static class ConnectionState
    {
        public const byte CONNECTED = 0, CONNECTING = 1, DISCONNECTED = 2, DISCONNECTING = 3, RECOVERING = 4;
    }

    public class WarpClient
    {
        static WarpClient instance;
        static int recoveryAllowance;

        readonly List<ConnectionRequestListener> connectionListeners = new List<ConnectionRequestListener>();
        readonly List<ChatRequestListener> chatListeners = new List<ChatRequestListener>();
        readonly List<LobbyRequestListener> lobbyListeners = new List<LobbyRequestListener>();
        readonly List<NotifyListener> notifyListeners = new List<NotifyListener>();
        readonly List<ZoneRequestListener> zoneListeners = new List<ZoneRequestListener>();
        readonly List<RoomRequestListener> roomListeners = new List<RoomRequestListener>();
        readonly ConcurrentQueue<JsonNode> arrived = new ConcurrentQueue<JsonNode>();
        volatile byte state = ConnectionState.DISCONNECTED;
        volatile bool closing;
        volatile TcpClient socket;
        StreamWriter output;
        Thread reader;
        string userName;

        /// Makes a new instance; the previous one's connection is closed and its listeners hear no more.
        public static void initialize(string apiKey, string secretKey)
        {
            // The API key and secret key are ignored in this stub, unlike AppWarp, which uses them
            // to identify the application to its cloud service.
            instance?.Disconnect();
            instance = new WarpClient();
        }

        public static void setRecoveryAllowance(int seconds) => recoveryAllowance = seconds;
        public static WarpClient GetInstance() => instance;

        public void AddConnectionRequestListener(ConnectionRequestListener listener) => connectionListeners.Add(listener);
        public void AddChatRequestListener(ChatRequestListener listener) => chatListeners.Add(listener);
        public void AddLobbyRequestListener(LobbyRequestListener listener) => lobbyListeners.Add(listener);
        public void AddNotificationListener(NotifyListener listener) => notifyListeners.Add(listener);
        public void AddZoneRequestListener(ZoneRequestListener listener) => zoneListeners.Add(listener);
        public void AddRoomRequestListener(RoomRequestListener listener) => roomListeners.Add(listener);
        public void RemoveConnectionRequestListener(ConnectionRequestListener listener) => connectionListeners.Remove(listener);
        public void RemoveChatRequestListener(ChatRequestListener listener) => chatListeners.Remove(listener);
        public void RemoveLobbyRequestListener(LobbyRequestListener listener) => lobbyListeners.Remove(listener);
        public void RemoveNotificationListener(NotifyListener listener) => notifyListeners.Remove(listener);
        public void RemoveZoneRequestListener(ZoneRequestListener listener) => zoneListeners.Remove(listener);
        public void RemoveRoomRequestListener(RoomRequestListener listener) => roomListeners.Remove(listener);

        public byte GetConnectionState() => state;

        /// A connected client first disconnects. A name already connected answers AUTH_ERROR; no
        /// server answers CONNECTION_ERR.
        public void Connect(string userName)
        {
            Disconnect();
            this.userName = userName;
            Open(ConnectionState.CONNECTING, new JsonObject { ["op"] = "connect", ["user"] = userName, ["recovery"] = recoveryAllowance });
        }

        /// After CONNECTION_ERROR_RECOVERABLE: takes the session back (SUCCESS_RECOVERED) while the
        /// server still holds it (the recovery allowance).
        public void RecoverConnection()
        {
            Disconnect();
            Open(ConnectionState.RECOVERING, new JsonObject { ["op"] = "recover", ["user"] = userName });
        }

        public void Disconnect()
        {
            if (socket == null)
            {
                return;
            }
            closing = true;
            if (state != ConnectionState.DISCONNECTED)
            {
                state = ConnectionState.DISCONNECTING;
                Send(new JsonObject { ["op"] = "disconnect" });
                reader.Join(2000); // the server has let the user go once it closes the line
            }
            socket.Dispose();
            socket = null;
            state = ConnectionState.DISCONNECTED;
        }

        public void JoinLobby() => Send(new JsonObject { ["op"] = "joinLobby" });
        public void SubscribeLobby() => Send(new JsonObject { ["op"] = "subscribeLobby" });
        public void GetLiveLobbyInfo() => Send(new JsonObject { ["op"] = "liveLobby" });
        public void JoinRoom(string roomId) => Send(new JsonObject { ["op"] = "joinRoom", ["id"] = roomId });
        public void SubscribeRoom(string roomId) => Send(new JsonObject { ["op"] = "subscribeRoom", ["id"] = roomId });
        public void LeaveRoom(string roomId) => Send(new JsonObject { ["op"] = "leaveRoom", ["id"] = roomId });
        public void SendChat(string message) => Send(new JsonObject { ["op"] = "chat", ["msg"] = message });

        public void CreateRoom(string name, string owner, int maxUsers, Dictionary<string, object> tableProperties)
        {
            // The tableProperties argument is ignored in this stub, unlike AppWarp, which sends it
            // as the new room's properties.
            Send(new JsonObject { ["op"] = "createRoom", ["name"] = name, ["owner"] = owner, ["max"] = maxUsers });
        }

        /// Hands what has arrived so far to the listeners; what they cause waits for the next call.
        public void Update()
        {
            for (int n = arrived.Count; n > 0 && arrived.TryDequeue(out JsonNode e); n--)
            {
                Dispatch(e);
            }
        }

        void Open(byte opening, JsonObject request)
        {
            state = opening;
            closing = false;
            string server = Environment.GetEnvironmentVariable("APPWARP_SERVER");
            if (string.IsNullOrEmpty(server))
            {
                server = "127.0.0.1:5081";
            }
            int colon = server.LastIndexOf(':');
            try
            {
                TcpClient mine = new TcpClient(server.Substring(0, colon), int.Parse(server.Substring(colon + 1)));
                socket = mine;
                output = new StreamWriter(mine.GetStream()) { AutoFlush = true };
                StreamReader input = new StreamReader(mine.GetStream());
                reader = new Thread(() => Read(mine, input)) { IsBackground = true };
                reader.Start();
                Send(request);
            }
            catch (SocketException)
            {
                state = ConnectionState.DISCONNECTED;
                arrived.Enqueue(WarpMessage.Answer("connect", WarpResponseResultCode.CONNECTION_ERR));
            }
        }

        void Send(JsonObject request)
        {
            if (socket != null)
            {
                WarpMessage.Write(output, request);
            }
        }

        void Read(TcpClient mine, StreamReader input)
        {
            try
            {
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    JsonNode e = JsonNode.Parse(line);
                    if ((string)e["ev"] == "connect")
                    {
                        byte code = (byte)e["code"];
                        state = code == WarpResponseResultCode.SUCCESS || code == WarpResponseResultCode.SUCCESS_RECOVERED
                            ? ConnectionState.CONNECTED : ConnectionState.DISCONNECTED;
                    }
                    arrived.Enqueue(e);
                }
            }
            catch (Exception)
            {
                // the socket was closed under the read
            }
            if (mine == socket && !closing && state != ConnectionState.DISCONNECTED)
            {
                byte code = state == ConnectionState.CONNECTED && recoveryAllowance > 0
                    ? WarpResponseResultCode.CONNECTION_ERROR_RECOVERABLE : WarpResponseResultCode.CONNECTION_ERR;
                state = ConnectionState.DISCONNECTED;
                arrived.Enqueue(WarpMessage.Answer("connect", code));
            }
        }

        void Dispatch(JsonNode e)
        {
            byte code = (byte?)e["code"] ?? 0;
            string user = (string)e["user"];
            JsonNode room = e["room"];
            switch ((string)e["ev"])
            {
                case "connect": Each(connectionListeners, l => l.onConnectDone(new ConnectEvent(code))); break;
                case "disconnect": Each(connectionListeners, l => l.onDisconnectDone(new ConnectEvent(code))); break;
                case "joinLobby": Each(lobbyListeners, l => l.onJoinLobbyDone(new LobbyEvent(code, Decode.Lobby(room)))); break;
                case "subscribeLobby": Each(lobbyListeners, l => l.onSubscribeLobbyDone(new LobbyEvent(code, Decode.Lobby(room)))); break;
                case "liveLobby":
                    Each(lobbyListeners, l => l.onGetLiveLobbyInfoDone(new LiveRoomInfoEvent(code, Decode.Room(room), Decode.Names(e["users"]))));
                    break;
                case "createRoom": Each(zoneListeners, l => l.onCreateRoomDone(new RoomEvent(code, Decode.Room(room)))); break;
                case "joinRoom": Each(roomListeners, l => l.onJoinRoomDone(new RoomEvent(code, Decode.Room(room)))); break;
                case "subscribeRoom": Each(roomListeners, l => l.onSubscribeRoomDone(new RoomEvent(code, Decode.Room(room)))); break;
                case "leaveRoom": Each(roomListeners, l => l.onLeaveRoomDone(new RoomEvent(code, Decode.Room(room)))); break;
                case "chat": Each(chatListeners, l => l.onSendChatDone(code)); break;
                case "chatReceived": Each(notifyListeners, l => l.onChatReceived(new ChatEvent(user, (string)e["msg"]))); break;
                case "userJoinedLobby": Each(notifyListeners, l => l.onUserJoinedLobby(Decode.Lobby(room), user)); break;
                case "userLeftLobby": Each(notifyListeners, l => l.onUserLeftLobby(Decode.Lobby(room), user)); break;
                case "userJoinedRoom": Each(notifyListeners, l => l.onUserJoinedRoom(Decode.Room(room), user)); break;
                case "userLeftRoom": Each(notifyListeners, l => l.onUserLeftRoom(Decode.Room(room), user)); break;
                case "userPaused": Each(notifyListeners, l => l.onUserPaused((string)room["id"], (bool)e["lobby"], user)); break;
                case "userResumed": Each(notifyListeners, l => l.onUserResumed((string)room["id"], (bool)e["lobby"], user)); break;
            }
        }

        // One listener's exception is logged and the others still hear the event.
        static void Each<T>(List<T> listeners, Action<T> call)
        {
            foreach (T listener in listeners.ToArray())
            {
                try
                {
                    call(listener);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("WarpClient: " + listener.GetType().Name + " threw " + ex);
                }
            }
        }
    }
}

namespace com.shephertz.app42.gaming.multiplayer.client.message
{
    // The wire: one JSON object a line. Requests carry "op"; answers carry "ev" (the op) and "code",
    // notifications "ev"; both with "user", "msg", "room" {id, name, owner, max}, "users", "lobby".
    internal static class WarpMessage
    {
        internal static JsonObject Answer(string ev, byte code) => new JsonObject { ["ev"] = ev, ["code"] = code };

        internal static void Write(StreamWriter output, JsonObject message)
        {
            try
            {
                output.WriteLine(message.ToJsonString());
            }
            catch (Exception)
            {
                // the line is down; the reader reports it
            }
        }
    }
}

namespace com.shephertz.app42.gaming.multiplayer.client.transformer
{
    // Turns what arrives into the SDK's data objects.
    internal static class Decode
    {
        internal static RoomData Room(JsonNode r) => r == null ? null : new RoomData((string)r["id"], (string)r["name"], (string)r["owner"], (int)r["max"]);
        internal static LobbyData Lobby(JsonNode r) => r == null ? null : new LobbyData((string)r["id"], (string)r["name"], (string)r["owner"], (int)r["max"]);
        internal static string[] Names(JsonNode users) => users == null ? new string[0] : users.AsArray().Select(u => (string)u).ToArray();
    }
}

// Stand-in for the AppWarp cloud server, on 127.0.0.1: connected users by name, one lobby, rooms,
// subscriptions, chat to every subscriber of the sender's lobby or room (sender included), and the
// others told of users joining, leaving, pausing and resuming. One JSON object a line each way (the
// client is stubs/AppWarp/WarpClient.cs). A user dropped without Disconnect is held paused for its
// recovery allowance. The state is public; lock the server to read it while clients run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace Server
{
    public class AppWarpServer
    {
        public class Room
        {
            public string Id, Name, Owner;
            public int MaxUsers;
            public readonly List<string> JoinedUsers = new List<string>();
        }

        public class User
        {
            public string Name;
            public Room Location;
            public int RecoveryAllowance;
            public readonly HashSet<Room> Subscriptions = new HashSet<Room>();
            internal StreamWriter Output;
            public bool Paused => Output == null;
        }

        const byte Success = 0, AuthError = 1, NotFound = 2, BadRequest = 4, Recovered = 8;

        public readonly Dictionary<string, User> Users = new Dictionary<string, User>();
        public readonly Dictionary<string, Room> Rooms = new Dictionary<string, Room>();
        public readonly Room Lobby = new Room { Id = "0", Name = "Lobby" };
        public int Port { get; }
        readonly TcpListener listener;
        readonly List<TcpClient> clients = new List<TcpClient>();
        int lastRoomId;

        AppWarpServer(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public static AppWarpServer Start(int port) => new AppWarpServer(port);

        public void Stop()
        {
            listener.Stop();
            lock (this)
            {
                clients.ForEach(c => c.Close());
            }
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (this)
                    {
                        clients.Add(client);
                    }
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // stopped
            }
        }

        void Serve(TcpClient client)
        {
            StreamReader input = new StreamReader(client.GetStream());
            StreamWriter output = new StreamWriter(client.GetStream()) { AutoFlush = true };
            User me = null;
            bool done = false;
            try
            {
                string line;
                while (!done && (line = input.ReadLine()) != null)
                {
                    JsonNode request = JsonNode.Parse(line);
                    lock (this)
                    {
                        done = Handle(request, output, ref me);
                    }
                }
            }
            catch (Exception)
            {
                // the line dropped
            }
            lock (this)
            {
                if (me != null && me.Output == output)
                {
                    if (me.RecoveryAllowance > 0)
                    {
                        Pause(me);
                    }
                    else
                    {
                        Remove(me);
                    }
                }
                clients.Remove(client);
            }
            client.Close();
        }

        // Answers one request; true when the line is to close.
        bool Handle(JsonNode request, StreamWriter output, ref User me)
        {
            string op = (string)request["op"];
            if (me == null)
            {
                return (op == "connect" || op == "recover") && !Connect(op, (string)request["user"], (int?)request["recovery"] ?? 0, output, ref me);
            }
            Room room = request["id"] == null ? null : Rooms.GetValueOrDefault((string)request["id"]);
            byte code = Success;
            switch (op)
            {
                case "disconnect":
                    Remove(me);
                    Write(output, Answer(op, Success, null));
                    return true;
                case "joinLobby":
                    Move(me, room = Lobby);
                    break;
                case "subscribeLobby":
                    me.Subscriptions.Add(room = Lobby);
                    break;
                case "liveLobby":
                    JsonObject info = Answer(op, Success, Lobby);
                    info["users"] = new JsonArray(Lobby.JoinedUsers.Select(u => (JsonNode)u).ToArray());
                    Write(output, info);
                    return false;
                case "createRoom":
                    room = new Room { Id = (++lastRoomId).ToString(), Name = (string)request["name"], Owner = (string)request["owner"],
                        MaxUsers = (int)request["max"] };
                    Rooms[room.Id] = room;
                    break;
                case "joinRoom":
                    if (room == null)
                    {
                        code = NotFound;
                    }
                    else if (me.Location != room && room.JoinedUsers.Count >= room.MaxUsers)
                    {
                        code = BadRequest;
                    }
                    else
                    {
                        Move(me, room);
                    }
                    break;
                case "subscribeRoom":
                    if (room == null)
                    {
                        code = NotFound;
                    }
                    else
                    {
                        me.Subscriptions.Add(room);
                    }
                    break;
                case "leaveRoom":
                    code = room == null ? NotFound : me.Location != room ? BadRequest : Success;
                    if (code == Success)
                    {
                        Move(me, null);
                    }
                    break;
                case "chat":
                    if (me.Location == null)
                    {
                        code = BadRequest;
                    }
                    else
                    {
                        JsonObject chat = new JsonObject { ["ev"] = "chatReceived", ["user"] = me.Name, ["msg"] = (string)request["msg"] };
                        Subscribers(me.Location).ForEach(u => Write(u.Output, chat));
                    }
                    break;
                default:
                    return false;
            }
            Write(output, Answer(op, code, room));
            return false;
        }

        // A name held by a live line is refused; one held paused is taken back by "recover" and
        // replaced by "connect".
        bool Connect(string op, string name, int recoveryAllowance, StreamWriter output, ref User me)
        {
            User held = Users.GetValueOrDefault(name);
            byte code = held != null && !held.Paused ? AuthError : op == "connect" ? Success : held == null ? NotFound : Recovered;
            if (code == Success)
            {
                if (held != null)
                {
                    Remove(held);
                }
                me = Users[name] = new User { Name = name, RecoveryAllowance = recoveryAllowance, Output = output };
            }
            Write(output, Answer("connect", code, null));
            if (code == Recovered)
            {
                (me = held).Output = output;
                Tell(held, "userResumed");
            }
            return me != null;
        }

        void Pause(User user)
        {
            user.Output = null;
            Tell(user, "userPaused");
            Task.Delay(user.RecoveryAllowance * 1000).ContinueWith(_ =>
            {
                lock (this)
                {
                    if (user.Paused && Users.GetValueOrDefault(user.Name) == user)
                    {
                        Remove(user);
                    }
                }
            });
        }

        void Remove(User user)
        {
            user.Subscriptions.Clear();
            Move(user, null);
            Users.Remove(user.Name);
            user.Output = null;
        }

        void Move(User user, Room to)
        {
            Room from = user.Location;
            if (from == to)
            {
                return;
            }
            user.Location = to;
            if (from != null)
            {
                from.JoinedUsers.Remove(user.Name);
                Tell(user, from == Lobby ? "userLeftLobby" : "userLeftRoom", from);
            }
            if (to != null)
            {
                to.JoinedUsers.Add(user.Name);
                Tell(user, to == Lobby ? "userJoinedLobby" : "userJoinedRoom");
            }
        }

        // Tells the other subscribers of the user's lobby or room.
        void Tell(User user, string ev, Room where = null)
        {
            where ??= user.Location;
            if (where != null)
            {
                JsonObject note = new JsonObject { ["ev"] = ev, ["user"] = user.Name, ["room"] = Json(where), ["lobby"] = where == Lobby };
                Subscribers(where).Where(u => u != user).ToList().ForEach(u => Write(u.Output, note));
            }
        }

        List<User> Subscribers(Room room) => Users.Values.Where(u => u.Subscriptions.Contains(room) && !u.Paused).ToList();

        static JsonObject Json(Room r) => new JsonObject { ["id"] = r.Id, ["name"] = r.Name, ["owner"] = r.Owner, ["max"] = r.MaxUsers };

        static JsonObject Answer(string op, byte code, Room room)
        {
            JsonObject answer = new JsonObject { ["ev"] = op, ["code"] = code };
            if (room != null)
            {
                answer["room"] = Json(room);
            }
            return answer;
        }

        static void Write(StreamWriter output, JsonObject message)
        {
            try
            {
                output.WriteLine(message.ToJsonString());
            }
            catch (Exception)
            {
                // that line dropped; its own reader lets the user go
            }
        }
    }
}

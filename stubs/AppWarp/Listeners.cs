// Stand-in for the AppWarp client SDK's listener interfaces: the callbacks the client raises.
using com.shephertz.app42.gaming.multiplayer.client.events;

namespace com.shephertz.app42.gaming.multiplayer.client.listener
{
    public interface ConnectionRequestListener
    {
        void onConnectDone(ConnectEvent eventObj);
        void onDisconnectDone(ConnectEvent eventObj);
    }

    public interface ChatRequestListener
    {
        void onSendChatDone(byte result);
    }

    public interface LobbyRequestListener
    {
        void onJoinLobbyDone(LobbyEvent eventObj);
        void onSubscribeLobbyDone(LobbyEvent eventObj);
        void onGetLiveLobbyInfoDone(LiveRoomInfoEvent eventObj);
    }

    public interface ZoneRequestListener
    {
        void onCreateRoomDone(RoomEvent eventObj);
    }

    /// <summary>
    /// The SDK's RoomRequestListener declares more callbacks than these three, so a class
    /// implementing this stub needs only these.
    /// </summary>
    public interface RoomRequestListener
    {
        void onJoinRoomDone(RoomEvent eventObj);
        void onLeaveRoomDone(RoomEvent eventObj);
        void onSubscribeRoomDone(RoomEvent eventObj);
    }

    public interface NotifyListener
    {
        void onChatReceived(ChatEvent eventObj);
        void onUserJoinedLobby(LobbyData eventObj, string username);
        void onUserJoinedRoom(RoomData eventObj, string username);
        void onUserLeftRoom(RoomData eventObj, string username);
        void onUserLeftLobby(LobbyData eventObj, string username);
        void onUserPaused(string locid, bool isLobby, string username);
        void onUserResumed(string locid, bool isLobby, string username);
    }
}

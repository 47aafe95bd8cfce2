// Stand-in for the AppWarp client SDK's listener interfaces: the callbacks the game implements.
using System.Collections.Generic;
using com.shephertz.app42.gaming.multiplayer.client.events;

namespace com.shephertz.app42.gaming.multiplayer.client.listener
{
    public interface ConnectionRequestListener
    {
        void onConnectDone(ConnectEvent eventObj);
        void onDisconnectDone(ConnectEvent eventObj);
        void onInitUDPDone(byte resultCode);
    }

    public interface ChatRequestListener
    {
        void onSendChatDone(byte result);
        void onSendPrivateChatDone(byte result);
    }

    public interface LobbyRequestListener
    {
        void onJoinLobbyDone(LobbyEvent eventObj);
        void onLeaveLobbyDone(LobbyEvent eventObj);
        void onSubscribeLobbyDone(LobbyEvent eventObj);
        void onUnSubscribeLobbyDone(LobbyEvent eventObj);
        void onGetLiveLobbyInfoDone(LiveRoomInfoEvent eventObj);
    }

    public interface ZoneRequestListener
    {
        void onCreateRoomDone(RoomEvent eventObj);
        void onDeleteRoomDone(RoomEvent eventObj);
        void onGetAllRoomsDone(AllRoomsEvent eventObj);
        void onGetLiveUserInfoDone(LiveUserInfoEvent eventObj);
        void onGetMatchedRoomsDone(MatchedRoomsEvent matchedRoomsEvent);
        void onGetOnlineUsersDone(AllUsersEvent eventObj);
        void onSetCustomUserDataDone(LiveUserInfoEvent eventObj);
    }

    public interface RoomRequestListener
    {
        void onJoinRoomDone(RoomEvent eventObj);
        void onGetLiveRoomInfoDone(LiveRoomInfoEvent eventObj);
        void onLeaveRoomDone(RoomEvent eventObj);
        void onLockPropertiesDone(byte result);
        void onUnlockPropertiesDone(byte result);
        void onSetCustomRoomDataDone(LiveRoomInfoEvent eventObj);
        void onSubscribeRoomDone(RoomEvent eventObj);
        void onUnSubscribeRoomDone(RoomEvent eventObj);
        void onUpdatePropertyDone(LiveRoomInfoEvent eventObj);
    }

    public interface NotifyListener
    {
        void onChatReceived(ChatEvent eventObj);
        void onGameStarted(string sender, string roomId, string nextTurn);
        void onGameStopped(string sender, string roomId);
        void onMoveCompleted(MoveEvent move);
        void onNextTurnRequest(string lastTurn);
        void onPrivateChatReceived(string sender, string message);
        void onPrivateUpdateReceived(string sender, byte[] update, bool fromUdp);
        void onRoomCreated(RoomData eventObj);
        void onRoomDestroyed(RoomData eventObj);
        void onUserChangeRoomProperty(RoomData roomData, string sender, Dictionary<string, object> properties,
            Dictionary<string, string> lockedPropertiesTable);
        void onUpdatePeersReceived(UpdateEvent eventObj);
        void onUserJoinedLobby(LobbyData eventObj, string username);
        void onUserJoinedRoom(RoomData eventObj, string username);
        void onUserLeftRoom(RoomData eventObj, string username);
        void onUserLeftLobby(LobbyData eventObj, string username);
        void onUserPaused(string locid, bool isLobby, string username);
        void onUserResumed(string locid, bool isLobby, string username);
    }
}

// Stand-in for the AppWarp client SDK's data and event classes and its result codes, as the
// listeners receive them. Events of requests the game never makes are abstract: nothing raises them.
namespace com.shephertz.app42.gaming.multiplayer.client.command
{
    /// <summary>
    /// The SDK's WarpResponseResultCode declares more codes than the five defined here.
    /// </summary>
    public static class WarpResponseResultCode
    {
        public const byte SUCCESS = 0, AUTH_ERROR = 1, CONNECTION_ERR = 5,
            SUCCESS_RECOVERED = 8, CONNECTION_ERROR_RECOVERABLE = 9;
    }
}

namespace com.shephertz.app42.gaming.multiplayer.client.events
{
    public class RoomData(string id, string name, string owner, int maxUsers)
    {
        public string getId() => id;
        public string getName() => name;
        public string getRoomOwner() => owner;
        public int getMaxUsers() => maxUsers;
    }

    public class LobbyData(string id, string name, string owner, int maxUsers) : RoomData(id, name, owner, maxUsers)
    {
    }

    public class ConnectEvent(byte result)
    {
        public byte getResult() => result;
    }

    public class LobbyEvent(byte result, LobbyData info)
    {
        public byte getResult() => result;
        public LobbyData getInfo() => info;
    }

    public class RoomEvent(byte result, RoomData data)
    {
        public byte getResult() => result;
        public RoomData getData() => data;
    }

    public class LiveRoomInfoEvent(byte result, RoomData data, string[] joinedUsers)
    {
        public byte getResult() => result;
        public RoomData getData() => data;
        public string[] getJoinedUsers() => joinedUsers;
    }

    public class ChatEvent(string sender, string message)
    {
        public string getSender() => sender;
        public string getMessage() => message;
    }

    /// <summary>
    /// The SDK's MoveEvent is a concrete class that also returns the move data. This stub offers
    /// only the sender.
    /// </summary>
    public abstract class MoveEvent
    {
        public abstract string getSender();
    }

    public abstract class UpdateEvent
    {
        public abstract byte[] getUpdate();
    }

    public abstract class AllRoomsEvent
    {
        public abstract byte getResult();
        public abstract string[] getRoomIds();
    }

    public abstract class AllUsersEvent
    {
        public abstract byte getResult();
        public abstract string[] getUserNames();
    }

    public abstract class LiveUserInfoEvent
    {
        public abstract byte getResult();
        public abstract string getName();
        public abstract bool isLocationLobby();
    }

    public abstract class MatchedRoomsEvent
    {
        public abstract byte getResult();
    }
}

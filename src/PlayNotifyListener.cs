/*
 * Receives the multiplayer client's notifications for a game and turns the opponent's chat
 * messages into moves. onChatReceived skips messages sent by the signed-in user and parses five
 * comma-separated integers. It checks that the first is a known DPlayer playing state, then passes
 * all five to HandleMove on the DGameManager. That manager is found on the same GameObject in
 * Start. Every other callback only writes a log line.
 */
using UnityEngine;
using ArabicSupport;
using System.Collections.Generic;
using com.shephertz.app42.gaming.multiplayer.client.listener;
using com.shephertz.app42.gaming.multiplayer.client.events;
using System.Text;

public class PlayNotifyListener : MonoBehaviour, NotifyListener
{
    /// <summary>
    /// Set in Start from this GameObject, which must also carry the DGameManager.
    /// </summary>
    private DGameManager gameManager;
    
    void Start()
    {
        gameManager = GetComponent<DGameManager>();
    }
    
    void Update()
    {
    }
    
    public void onChatReceived(ChatEvent eventObj)
    {
        Debug.Log("NotifyListener: onChatReceived Sender : " + eventObj.getSender() + ", Message : " + eventObj.getMessage());
        // Messages whose sender equals the signed-in user's email are skipped, so only other
        // players' messages become moves.
        if (!eventObj.getSender().Equals(UserManager.instance.UserData.user_data.sebar_user_email))
        {
            
            string message = eventObj.getMessage();
            // A null message is dropped without a log line.
            if (message == null)
                return;
            // Expected form is "state,fromRow,fromColumn,toRow,toColumn", e.g. "2,3,4,0,0". Empty
            // fields are dropped, so "2,,3" counts as two fields.
            string[]fields = message.Split(new char[]{',' }, System.StringSplitOptions.RemoveEmptyEntries);
            // Fields after the fifth are ignored, so "2,3,4,0,0,9" is still read as a move.
            if (fields.Length < 5)
            {
                Debug.Log("NotifyListener: onChatReceived ignoring message with too few fields");
                return;
            }
            int state, fromRow, fromColumn, toRow, toColumn;
            // int.TryParse with its default style accepts a sign and surrounding spaces, so " -1"
            // parses. Coordinates get no range check here.
            if (!int.TryParse(fields[0], out state) || !int.TryParse(fields[1], out fromRow) || !int.TryParse(fields[2], out fromColumn)
                || !int.TryParse(fields[3], out toRow) || !int.TryParse(fields[4], out toColumn))
            {
                Debug.Log("NotifyListener: onChatReceived ignoring message with non-numeric fields");
                return;
            }
            // Values 1 to 8 pass, while "0,1,1,1,1" or "9,1,1,1,1" is rejected.
            if (!System.Enum.IsDefined(typeof(DPlayer.DPlayingStates), state))
            {
                Debug.Log("NotifyListener: onChatReceived ignoring message with unknown playing state");
                return;
            }
            // Values are passed on as parsed. For example, "4,3,4,0,0" becomes moveStone from row
            // 3, column 4 to row 0, column 0.
            gameManager.HandleMove((DPlayer.DPlayingStates)state, fromRow, fromColumn, toRow, toColumn);
            
        }

    }
    
    public void onGameStarted(string sender, string roomId, string nextTurn)
    {
        // Start and stop notices are only logged; turn order is not read from them.
        Debug.Log("NotifyListener: onGameStarted  sender" + sender + " roomId  " + roomId + " nextTurn " + nextTurn);
    }
    
    public void onGameStopped(string sender, string roomId)
    {
        Debug.Log("NotifyListener: onGameStopped  sender" + sender + " roomId  " + roomId);
    }
    
    public void onMoveCompleted(MoveEvent move)
    {
        Debug.Log("NotifyListener: onMoveCompleted by : " + move.getSender()) ;
    }
    
    public void onNextTurnRequest(string lastTurn)
    {
        Debug.Log("NotifyListener: onNextTurnRequest  lastTurn" + lastTurn);
    }
    
    public void onPrivateChatReceived(string sender, string message)
    {
        Debug.Log("NotifyListener: onPrivateChatReceived Successfull Sender : " + sender
                + ", Message : " + message);
    }
    
    public void onPrivateUpdateReceived(string sender, byte[] update, bool fromUdp)
    {
        // The update bytes are decoded as UTF-8 only for the log line.
        Debug.Log("NotifyListener: onPrivateUpdateReceived  sender" + sender + " updates " + Encoding.UTF8.GetString(update));
    }
    
    public void onRoomCreated(RoomData eventObj)
    {
        Debug.Log("NotifyListener: onRoomCreated with id: " + eventObj.getId() + " with name: " + eventObj.getName());
    }
    
    public void onRoomDestroyed(RoomData eventObj)
    {
        Debug.Log("NotifyListener: onRoomDestroyed");
    }
    public void onUserChangeRoomProperty(RoomData roomData, string sender, System.Collections.Generic.Dictionary<string, object> properties, System.Collections.Generic.Dictionary<string, string> lockedPropertiesTable)
    {
        Debug.Log("NotifyListener: onUserChangeRoomProperty : " + sender);
    }
    
    public void onUpdatePeersReceived(UpdateEvent eventObj)
    {
        // Peer updates are decoded only for logging, and no move is made from them.
        Debug.Log("NotifyListener: onUpdatePeersReceived : " + Encoding.UTF8.GetString(eventObj.getUpdate()));
    }
    
    public void onUserJoinedLobby(LobbyData eventObj, string username)
    {
        Debug.Log("NotifyListener: onUserJoinedLobby : " + username);
    }
    
    public void onUserJoinedRoom(RoomData eventObj, string username)
    {
        Debug.Log("NotifyListener: onUserJoinedRoom : " + username);
    }
    
    public void onUserLeftRoom(RoomData eventObj, string username)
    {
        Debug.Log("NotifyListener: onUserLeftRoom : " + username);
    }
    
    public void onUserLeftLobby(LobbyData eventObj, string username)
    {
        Debug.Log("NotifyListener: onUserLeftLobby : " + username);
    }
    
    public void onUserPaused(string locid, bool isLobby, string username)
    {
        Debug.Log("NotifyListener: onUserPaused username: " + username + " locid  " + locid);
    }

    public void onUserResumed(string locid, bool isLobby, string username)
    {
        Debug.Log("NotifyListener: onUserResumed username: " + username);
    }



}

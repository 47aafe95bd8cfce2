/*
 * Connects this player to an AppWarp server, puts the two players of a match into one two-seat
 * room, and carries the match over room chat. Start reads the opponent from UserManager and calls
 * initAppWarp, which registers this object for every listener and connects with the user's email.
 * onConnectDone then joins the saved room or creates one, onCreateRoomDone joins it,
 * onJoinRoomDone subscribes, and onSubscribeRoomDone starts the game on the owner or guest side.
 * Moves, turns, defeat, pause and chat arrive as comma-separated chat text in onChatReceived,
 * which routes them to DGameManager. The connectionRecovered flag, shared by the connect callbacks
 * and the coroutines, decides whether a lost link ends on the loser screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using com.shephertz.app42.gaming.multiplayer.client;
using com.shephertz.app42.gaming.multiplayer.client.transformer;
using com.shephertz.app42.gaming.multiplayer.client.events;
using com.shephertz.app42.gaming.multiplayer.client.listener;
using com.shephertz.app42.gaming.multiplayer.client.command;
using com.shephertz.app42.gaming.multiplayer.client.message;

// this classes are responsible of connectiion between two players using Appwarp Server  


/// class that handle this connection 
public class MultiplayerController : MonoBehaviour, ConnectionRequestListener, ZoneRequestListener, ChatRequestListener, LobbyRequestListener, NotifyListener, RoomRequestListener
{
    public string ApiKey = "YOUR_APPWARP_API_KEY";
    public string SecretKey = "YOUR_APPWARP_SECRET_KEY";
    /// <summary>
    /// Room capacity kept as text and turned into a number with int.Parse each time a room is
    /// created, so every room made here holds at most 2 users.
    /// </summary>
    private string maxusers = "2";

    /// <summary>
    /// Set only once initAppWarp has registered all listeners; Update and OnDestroy test it for
    /// null, so before Start it stays null and both do nothing.
    /// </summary>
    public WarpClient myWarpClient;
    public bool initalizeConnection;//boolean to know if we have initlaised a new matching connection 
    public DGameManager gameManager;// Reference to Network Game Manager
    /// <summary>
    /// Shared by onConnectDone, connectionFLow, recoverConnection and ReConnection: once a
    /// connection has succeeded or been recovered it is true, and while it is true a disconnect or
    /// a failed connect does not open the loser screen. Only a CONNECTION_ERROR_RECOVERABLE result
    /// sets it back to false.
    /// </summary>
    public bool connectionRecovered;
    public Text opponentName;
    /// <summary>
    /// Receives the text of every incoming "fadelchat" message in onChatReceived.
    /// </summary>
    public ChatBoxFunctions m_ChatBoxFunctions;
    // Use this for initialization
    void Start()
    {
        Debug.Log("Start called of AppWarpManager");

        // ArabicScript is disabled before the text is set, so the name shown is the one produced
        // by ArabicFixer.Fix on the next line.
        opponentName.GetComponent<ArabicScript>().enabled = false;

        opponentName.text = ArabicSupport.ArabicFixer.Fix(UserManager.instance.otherPlayer.sebar_user_name, false, false);
        UserManager.instance.opponentName = UserManager.instance.otherPlayer.sebar_user_name;
        // gameManager must sit on the same GameObject, because every connection and room callback
        // below calls into it.
        gameManager = GetComponent<DGameManager>();
        initAppWarp();
    }

    // Update is called once per frame
    void Update()
    {
        if (myWarpClient != null)
        {
            // The listener methods in this class are driven from this per-frame call; if it
            // stopped, no connect, room or chat callback would run.
            myWarpClient.Update();
        }
    }

    /// Init the serices with the key and secret key and create a new instance 
    /// Pass the connectionRequestListener to the WaveClient
    /// Connect the myWarpClient to the warp server with a string which is its User name as the User name must be UNIQUE
    private void initAppWarp()
    {
        // Guards against a second initialize and a second set of listener registrations, which
        // would make every callback run twice.
        if (myWarpClient != null)
        {
            return;
        }
        WarpClient.initialize(ApiKey, SecretKey);
        // Asks the server to keep the session for 30 seconds after a break; recoverConnection
        // waits the same 30 seconds before deciding the match is lost.
        WarpClient.setRecoveryAllowance(30);
        WarpClient.GetInstance().AddConnectionRequestListener(this);

        WarpClient.GetInstance().AddChatRequestListener(this);
        WarpClient.GetInstance().AddLobbyRequestListener(this);
        WarpClient.GetInstance().AddNotificationListener(this);
        WarpClient.GetInstance().AddRoomRequestListener(this);
        WarpClient.GetInstance().AddZoneRequestListener(this);
        myWarpClient = WarpClient.GetInstance();
        // The email is the user name on the server, and onSubscribeRoomDone later compares the
        // room owner with this same email to tell which side this client plays.
        myWarpClient.Connect(UserManager.instance.UserData.user_data.sebar_user_email);
    }

    private void OnApplicationQuit()
    {
        // Ends the server session when the application closes, so the opponent's client can be
        // told that this user left the room.
        WarpClient.GetInstance().Disconnect();
    }

    // the client may outlive this object: its listeners go with it
    private void OnDestroy()
    {
        if (myWarpClient != null)
        {
            myWarpClient.RemoveConnectionRequestListener(this);
            myWarpClient.RemoveChatRequestListener(this);
            myWarpClient.RemoveLobbyRequestListener(this);
            myWarpClient.RemoveNotificationListener(this);
            myWarpClient.RemoveRoomRequestListener(this);
            myWarpClient.RemoveZoneRequestListener(this);
        }
    }

    #region ConnectionRequestListener  //in order to Build A matching Connection
    /// <summary>
    ///// this function will call by sideserver after making a match Proccess 
    ///// after this the the client will start to 
    ///// creat or find a room or lobby 
    /// </summary>
    public void onConnectDone(ConnectEvent eventObj)
    {
        Debug.Log("onConnectDone : " + eventObj.getResult());
        if (eventObj.getResult() == WarpResponseResultCode.SUCCESS)
        {
            Debug.Log("onConnected Successfully " + eventObj.getResult());
            // A saved room id means this client has already created or joined a room, so it
            // rejoins that room instead of making a new one; connectionRecovered is set first so a
            // later disconnect in this session is not counted as a lost match.
            if (UserManager.instance.room_id != null)//no need to creat the room 
            {
                connectionRecovered = true;
                myWarpClient.JoinRoom(UserManager.instance.room_id);
            }
            else
            {
                // The room name joins a fixed prefix with the user id, so user id 42 gives
                // "MyPlayingRoom42"; the email is passed as owner and the room holds 2 users.
                myWarpClient.CreateRoom("MyPlayingRoom" + UserManager.instance.UserData.user_data.sebar_user_id, UserManager.instance.UserData.user_data.sebar_user_email, int.Parse(maxusers), null);//create a new room 
            }
        }
        else if (eventObj.getResult() == WarpResponseResultCode.CONNECTION_ERROR_RECOVERABLE)
        {
            Debug.Log("CONNECTION_ERROR_RECOVERABLE");
            connectionRecovered = false;
            // The recovering panel and its text are set here and again at the start of
            // recoverConnection, so the panel is already visible before the coroutine's first step
            // runs.
            gameManager.recoverConnectionPanel.SetActive(true);
            gameManager.recoverConnectionTxt.text = "Recovering session...";
            StartCoroutine(recoverConnection(eventObj));
            Debug.Log("Coonection error Recoverable " + eventObj.getResult());
        }
        else if (eventObj.getResult() == WarpResponseResultCode.SUCCESS_RECOVERED)
        {
            Debug.Log("Connection Recover");
            // Clears the flag that recoverConnection checks when its 30 seconds run out, so the
            // loser screen is skipped if recovery finished in time.
            connectionRecovered = true;
            gameManager.recoverConnectionPanel.SetActive(false);
        }
        else if (eventObj.getResult() == WarpResponseResultCode.AUTH_ERROR)
        {
            Debug.Log("Authentication Error");
            // An authentication failure only ends the match when this client never reached a
            // connected state; after a success the game keeps running.
            if (!connectionRecovered)
            {
                gameManager.MultiplayerLosserUI.SetActive(true);
            }
        }
        else
        {
            Debug.Log("onConnectDone Error " + eventObj.getResult());
            if (!connectionRecovered)
            {
                gameManager.MultiplayerLosserUI.SetActive(true);
            }

        }
        if (eventObj.getResult() == WarpResponseResultCode.SUCCESS)//one loop: only the first connect answers SUCCESS
            StartCoroutine(connectionFLow(eventObj));
    }

    //function for the client to disconnect from the appwarp server 
    public void onDisconnectDone(ConnectEvent eventObj)
    {
        Debug.Log("ConnectionRequestListener: onDisConnectDone : " + eventObj.getResult());
    }
    public void onInitUDPDone(byte resultCode)
    {
        Debug.Log("ConnectionRequestListener: onInitUDPDone : " + resultCode);
    }
    #endregion

    #region RoomRequestListener  //in order to build a communication between the clients in a room  
    //Function for the client to join a room by its room id and wait for response 
    //response is handlede by the next functions 
    public void onJoinRoomDone(RoomEvent eventObj)
    {
        Debug.Log("RoomRequestListener: onJoinRoomDone : " + eventObj.getResult());
        if (eventObj.getResult() == WarpResponseResultCode.SUCCESS)
        {
            // The room data is stored before subscribing so other code can read the current room;
            // subscribing uses the saved room_id, which onCreateRoomDone or an earlier session has
            // already set.
            UserManager.instance.currentRoom = eventObj.getData();
            myWarpClient.SubscribeRoom(UserManager.instance.room_id);
        }
        else
        {
            // Any join failure, whether for a new room or a saved one, shows the multiplayer loser
            // screen.
            gameManager.MultiplayerLosserUI.SetActive(true);
        }
    }
    

    /// logs the live room info received from the appwarp server 
    public void onGetLiveRoomInfoDone(LiveRoomInfoEvent eventObj)
    {
        Debug.Log("RoomRequestListener: onGetLiveRoomInfoDone : " + eventObj.getResult()+ ", RoomName : " + eventObj.getData().getName()
                        + ", RoomID : " + eventObj.getData().getId()
                        +", RoomOwner : " + eventObj.getData().getRoomOwner()
                        + ", MaxUsers : " + eventObj.getData().getMaxUsers());
    }
    //this to ask the client to leave the room after that the client will get a response about its answer success or fail 
    //create a debug log to show that the client had left the room 
    public void onLeaveRoomDone(RoomEvent eventObj)
    {
        if (eventObj.getResult() == WarpResponseResultCode.SUCCESS)
        {
            string logMessage = "RoomRequestListener: onLeaveRoomDone : "
                        + eventObj.getResult()
                        + ", RoomName : " + eventObj.getData().getName()
                        + ", RoomID : " + eventObj.getData().getId();
            Debug.Log(logMessage);
        }
        else
        {
            Debug.Log("RoomRequestListener: onLeaveRoomDone : " + eventObj.getResult());
        }
        // The client disconnects after leaving a room whether the leave succeeded or failed.
        myWarpClient.Disconnect();
    }

    //those functions log the result of locking and unlocking properities 
    public void onLockPropertiesDone(byte result)
    {
        Debug.Log("RoomRequestListener: onLockPropertiesDone : " + result);
    }

    public void onUnlockPropertiesDone(byte result)
    {
        Debug.Log("RoomRequestListener: onUnlockPropertiesDone : " + result);
    }

    public void onSetCustomRoomDataDone(LiveRoomInfoEvent eventObj)
    {
        Debug.Log("RoomRequestListener: onSetCustomRoomDataDone : " + eventObj.getResult());
    }

    //client handle subscribe to room with success or fail 
    //in result success the sub function will providde a information about the room and the user
    //then priode the game manger with revelant information based no the user for wahtever he is the owner for the game or not 
    //in case of error the match cannot be had: the client shows the multiplayer loser screen, as for a failed connection
    public void onSubscribeRoomDone(RoomEvent eventObj)
    {
        if (eventObj.getResult() == WarpResponseResultCode.SUCCESS)
        {
            string logMessage = "RoomRequestListener: onSubscribeRoomDone : "
                        + eventObj.getResult()
                        + ", RoomName : " + eventObj.getData().getName()
                        + ", RoomID : " + eventObj.getData().getId();
            Debug.Log(logMessage);
            // The owner was given as this client's email in CreateRoom, so the client that created
            // the room calls startGame(true) and the other calls startGame(false); the comparison
            // is exact and case-sensitive.
            if (eventObj.getData().getRoomOwner().Equals(UserManager.instance.UserData.user_data.sebar_user_email))
            {
                gameManager.startGame(true);
            }
            else
            {
                gameManager.startGame(false);
            }
            Debug.Log("room owner " + eventObj.getData().getRoomOwner());
            Debug.Log("my email " + UserManager.instance.UserData.user_data.sebar_user_email);
        }
        else
        {
            Debug.Log("RoomRequestListener: onSubscribeRoomDone : " + eventObj.getResult());
            gameManager.MultiplayerLosserUI.SetActive(true);
        }
    }

    //client handle unsubscribe to room with success or fail 
    //in result success the sub function will providde a information about the room
    public void onUnSubscribeRoomDone(RoomEvent eventObj)
    {
        if (eventObj.getResult() == WarpResponseResultCode.SUCCESS)
        {
            string logMessage = "RoomRequestListener: onUnSubscribeRoomDone : "
                        + eventObj.getResult()
                        + ", RoomName : " + eventObj.getData().getName()
                        + ", RoomID : " + eventObj.getData().getId();
            Debug.Log(logMessage);
        }
        else
        {
            Debug.Log("RoomRequestListener: onUnSubscribeRoomDone : " + eventObj.getResult());
        }

    }

    public void onUpdatePropertyDone(LiveRoomInfoEvent eventObj)
    {
        Debug.Log("RoomRequestListener: onUpdatePropertyDone : " + eventObj.getResult());
    }

    #endregion

    #region ChatRequestListener
    //Function for the client to send chat to the mults room and lobbies that the client join 

    public void onSendChatDone(byte result)
    {
        Debug.Log("ChatRequestListener: onSendChatDone : " + result);
    }

    public void onSendPrivateChatDone(byte result)
    {
        Debug.Log("ChatRequestListener: onSendPrivateChatDone : " + result);
    }

    #endregion

    #region LobbyRequestListener
    //funtions that log the lobby events
    public void onGetLiveLobbyInfoDone(LiveRoomInfoEvent eventObj)
    {
        // The joined user names are gathered into users only on success, but the log below prints
        // just the result, room name and room id.
        string users = string.Empty;
        if (eventObj.getResult() == WarpResponseResultCode.SUCCESS)
        {
            string[] userNames = eventObj.getJoinedUsers();
            foreach (string user in userNames)
            {
                users = users + " " + user;
            }
        }
        string logMessage = "NotifyListener: onGetLiveLobbyInfoDone : "
                        + eventObj.getResult()
                        + ", RoomName : " + eventObj.getData().getName()
                        + ", RoomID : " + eventObj.getData().getId();

        Debug.Log(logMessage);
    }

    public void onJoinLobbyDone(LobbyEvent eventObj)
    {
        string logMessage = "NotifyListener: onJoinLobbyDone : "
                        + eventObj.getResult()
                        + ", Name : " + eventObj.getInfo().getName()
                        + ", Id : " + eventObj.getInfo().getId()
                        + " owner " + eventObj.getInfo().getRoomOwner()
                        ;
        Debug.Log(logMessage);
    }

    public void onLeaveLobbyDone(LobbyEvent eventObj)
    {
        string logMessage = "NotifyListener: onLeaveLobbyDone : "
                        + eventObj.getResult()
                        + ", RoomName : " + eventObj.getInfo().getName()
                        + ", RoomID : " + eventObj.getInfo().getId();
        Debug.Log(logMessage);
    }

    public void onSubscribeLobbyDone(LobbyEvent eventObj)
    {
        string logMessage = "NotifyListener: onSubscribeLobbyDone : "
                        + eventObj.getResult()
                        + ", Name : " + eventObj.getInfo().getName()
                        + ", Id : " + eventObj.getInfo().getId()
                        + " owner " + eventObj.getInfo().getRoomOwner()
                        ;

        Debug.Log(logMessage);
    }

    public void onUnSubscribeLobbyDone(LobbyEvent eventObj)
    {

        string logMessage = "NotifyListener: onUnSubscribeLobbyDone : "
                        + eventObj.getResult()
                        + ", Name : " + eventObj.getInfo().getName()
                        + ", Id : " + eventObj.getInfo().getId()
                        + " owner " + eventObj.getInfo().getRoomOwner()
                        ;
        Debug.Log(logMessage);
    }
    #endregion

    #region NotificationListener

    // this function is used to handle the fade message that is sent from the pritanex textbox 
    public void FadelChatSent(string ChatMessage)
    {
        // Sent as "fadelchat,<sender name>,<text>"; the receiving side splits into at most three
        // parts, so commas inside the text are kept.
        myWarpClient.SendChat("fadelchat," + UserManager.instance.UserData.user_data.sebar_user_name + "," + ChatMessage);
    }

    //this function is used to send loser message to the other player when this player lose the game 
    public void sendLoser()
    {
        // Addressed by the opponent's user id: the opponent's onChatReceived matches "Loser," plus
        // its own id, and this client skips its own copy.
        myWarpClient.SendChat("Loser," + UserManager.instance.otherPlayer.sebar_user_id);
    }

    public void sendTurn()
    {
        Debug.Log("sendTurn");
        // Passes the turn by naming the opponent's id; onChatReceived on that side compares the
        // text with "Turn," plus its own id and calls changeTurn.
        myWarpClient.SendChat("Turn," + UserManager.instance.otherPlayer.sebar_user_id);

    }

    public void onChatReceived(ChatEvent eventObj)
    {
        Debug.Log("NotifyListener: onChatReceived Sender : " + eventObj.getSender()
                + ", Message : " + eventObj.getMessage());


        if (eventObj.getMessage().StartsWith("fadelchat"))
        {
            // A limit of three parts keeps commas inside the chat text, so "fadelchat,Player,hi,
            // there" gives the parts "fadelchat", "Player" and "hi, there"; the name and text go
            // to the chat box with this user's name as the third argument.
            string[] temp = eventObj.getMessage().Split(new char[] { ',' }, 3, StringSplitOptions.RemoveEmptyEntries);
            m_ChatBoxFunctions.ChatReceived(temp[2], temp[1], UserManager.instance.UserData.user_data.sebar_user_name);
        }
        else if (eventObj.getMessage().Equals("Pause:" + UserManager.instance.UserData.user_data.sebar_user_id))
        {
            gameManager.ShowWaitnigPlayer();
        }
        else if (eventObj.getMessage().Equals("Focus:" + UserManager.instance.UserData.user_data.sebar_user_id))
        {
            gameManager.StopShowWaitnigPlayer();
        }

        else if (eventObj.getMessage().Equals("Loser," + UserManager.instance.UserData.user_data.sebar_user_id))//Winner
        {
            if (UserManager.instance.selectedPlayingMode == UserManager.PlayingLevel.Multiplayer)//not once the match is over
                gameManager.gameOverAction(DGameManager.WinState.lose);
        }

        else if (eventObj.getMessage().Equals("Turn," + UserManager.instance.UserData.user_data.sebar_user_id))//turn
        {
            gameManager.changeTurn();
        }
        else if (eventObj.getSender().Equals(UserManager.instance.UserData.user_data.sebar_user_email))
        {
            return;
        }
        else
        {
            // Every other message from the opponent is a move of five comma-separated integers:
            // "2,3,4,5,6" gives HandleMove((DPlayingStates)2, 3, 4, 5, 6). Fewer than five parts
            // or a part that is not an integer throws here.
            string[] temp = eventObj.getMessage().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            gameManager.HandleMove((DPlayer.DPlayingStates)int.Parse(temp[0]), int.Parse(temp[1]), int.Parse(temp[2]), int.Parse(temp[3]), int.Parse(temp[4]));

        }


    }

    public void onGameStarted(string sender, string roomId, string nextTurn)
    {
        Debug.Log("NotifyListener: onGameStarted  sender" + sender + " roomId  " + roomId + " nextTurn " + nextTurn);
    }

    public void onGameStopped(string sender, string roomId)
    {
        Debug.Log("NotifyListener: onGameStopped  sender" + sender + " roomId  " + roomId);
    }

    public void onMoveCompleted(MoveEvent move)
    {
        Debug.Log("NotifyListener: onMoveCompleted by : " + move.getSender());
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

    public void onUserChangeRoomProperty(RoomData roomData, string sender, Dictionary<string, object> properties, Dictionary<string, string> lockedPropertiesTable)
    {
        Debug.Log("NotifyListener: onUserChangeRoomProperty : " + sender);
    }

    public void onUpdatePeersReceived(UpdateEvent eventObj)
    {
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
        // Any user leaving the room while the mode is still Multiplayer counts as a win for this
        // player; the mode check keeps a departure after the match from calling gameOverAction.
        if (UserManager.instance.selectedPlayingMode == UserManager.PlayingLevel.Multiplayer)
            gameManager.gameOverAction(DGameManager.WinState.win);
    }

    public void onUserLeftLobby(LobbyData eventObj, string username)
    {
        Debug.Log("NotifyListener: onUserLeftLobby : " + username);
    }

    public void onUserPaused(string locid, bool isLobby, string username)
    {
        Debug.Log("NotifyListener: onUserPaused username: " + username + " locid  " + locid);
        // The server's pause notice shows the same waiting overlay as a "Pause:" chat message, and
        // the resume notice below hides it.
        gameManager.ShowWaitnigPlayer();
    }

    public void onUserResumed(string locid, bool isLobby, string username)
    {
        Debug.Log("NotifyListener: onUserResumed username: " + username);
        gameManager.StopShowWaitnigPlayer();
    }
    #endregion

    #region ZoneRequestListener
    public void onCreateRoomDone(RoomEvent eventObj)
    {
        if (eventObj.getResult() == WarpResponseResultCode.SUCCESS)
        {
            Debug.Log("ZoneRequestListener: onCreateRoomDone : " + eventObj.getResult()
                        + ", RoomName : " + eventObj.getData().getName()
                        + ", RoomID : " + eventObj.getData().getId());

            // we save a created room into user manager in cas e of reconnection we can call on join to the correct room  
            UserManager.instance.room_id = eventObj.getData().getId();
            myWarpClient.JoinRoom(eventObj.getData().getId());//we join the created room 
        }
        else
        {
            Debug.Log("ZoneRequestListener: onCreateRoomDone fail creation ");
            // On failure another room is requested at once, named with the current millisecond (0
            // to 999) instead of the user id, so "MyPlayingRoom" plus 517 might be tried next;
            // each failed try leads to another request.
            myWarpClient.CreateRoom("MyPlayingRoom" + DateTime.Now.Millisecond, UserManager.instance.UserData.user_data.sebar_user_email, int.Parse(maxusers), null);//create a new rooom 
        }
    }

    public void onDeleteRoomDone(RoomEvent eventObj)
    {
        Debug.Log("ZoneRequestListener: onDeleteRoomDone : " + eventObj.getResult()
                        + ", RoomName : " + eventObj.getData().getName()
                        + ", RoomID : " + eventObj.getData().getId());
    }

    public void onGetAllRoomsDone(AllRoomsEvent eventObj)
    {
        Debug.Log("ZoneRequestListener: onGetAllRoomsDone " + eventObj.getResult());
        string rooms = string.Empty;
        // A null or empty id list leaves rooms empty; otherwise each id is followed by a comma, so
        // ids "a" and "b" log as "a,b,".
        string[] idList = eventObj.getRoomIds();
        if (idList != null && idList.Length != 0)
        {
            foreach (string roomId in idList)
            {
                Debug.Log("room " + roomId);
                rooms = rooms + roomId + ",";
            }
        }
        Debug.Log("ZoneRequestListener: onGetAllRoomsDone Rooms " + rooms);
    }

    public void onGetLiveUserInfoDone(LiveUserInfoEvent eventObj)
    {
        Debug.Log("ZoneRequestListener: onGetLiveUserInfoDone : " + eventObj.getResult()
                + ", Name : " + eventObj.getName()
                + ", IsInLobby : " + eventObj.isLocationLobby());
    }

    public void onGetMatchedRoomsDone(MatchedRoomsEvent matchedRoomsEvent)
    {
        Debug.Log("ZoneRequestListener: onGetMatchedRoomsDone " + matchedRoomsEvent.getResult());
    }

    public void onGetOnlineUsersDone(AllUsersEvent eventObj)
    {
        Debug.Log("ZoneRequestListener: onGetOnlineUsersDone " + eventObj.getResult());
        string users = string.Empty;
        // A null or empty user list logs an empty string; otherwise each name is followed by a
        // comma, as in onGetAllRoomsDone.
        string[] userList = eventObj.getUserNames();
        if (userList != null && userList.Length != 0)
        {
            foreach (string userId in userList)
            {
                Debug.Log("username " + userId);
                users = users + userId + ",";
            }
        }
        Debug.Log("ZoneRequestListener: onGetOnlineUsersDone Users " + users);
    }

    public void onSetCustomUserDataDone(LiveUserInfoEvent eventObj)
    {
        Debug.Log("ZoneRequestListener: onSetCustomUserDataDone " + eventObj.getResult());
    }


    #endregion


    /// <summary>
    /// Started once, after the first SUCCESS, and checks the connection state every 3 seconds until
    /// the object is destroyed or disabled, since Unity stops its coroutines then.
    /// </summary>
    IEnumerator connectionFLow(ConnectEvent eventObj)
    {
        while (true)
        {
            yield return new WaitForSeconds(3);

            byte connectionState = WarpClient.GetInstance().GetConnectionState();
            switch (connectionState)
            {
                // A connected state hides the recovering panel and sets connectionRecovered, which
                // can also end a pending recoverConnection wait on a good note.
                case ConnectionState.CONNECTED: Debug.Log("CONNECTED");
                    gameManager.recoverConnectionPanel.SetActive(false);
                    connectionRecovered = true;

                    break;
                case ConnectionState.CONNECTING: Debug.Log("CONNECTING");
                    break;
                // On a disconnect the panel is hidden, and the loser screen appears only if no
                // connection has succeeded or been recovered. Because this check repeats every 3
                // seconds, the screen is set active again on each pass.
                case ConnectionState.DISCONNECTED: Debug.Log("DISCONNECTED");
                    gameManager.recoverConnectionPanel.SetActive(false);
                    if (!connectionRecovered)
                    {
                        gameManager.MultiplayerLosserUI.SetActive(true);
                    }
                    break;
                case ConnectionState.DISCONNECTING: Debug.Log("DISCONNECTING");
                    break;
                case ConnectionState.RECOVERING: Debug.Log("RECOVERING");
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Shows the panel, asks the client to recover the session, then waits the same 30 seconds
    /// given to setRecoveryAllowance. It does not stop early when recovery succeeds: the panel is
    /// hidden after the wait whatever happened, and the loser screen appears only if
    /// connectionRecovered is still false.
    /// </summary>
    IEnumerator recoverConnection(ConnectEvent eventObj)
    {
        gameManager.recoverConnectionPanel.SetActive(true);
        gameManager.recoverConnectionTxt.text = "Recovering session...";
        WarpClient.GetInstance().RecoverConnection();
        yield return new WaitForSeconds(30);

        gameManager.recoverConnectionPanel.SetActive(false);
        if (!connectionRecovered)
        {
            gameManager.MultiplayerLosserUI.SetActive(true);
        }
    }

    /// <summary>
    /// Follows the same 30-second wait as recoverConnection but sends no recovery request; it only
    /// shows "Reconnecting..." and then applies the same connectionRecovered test.
    /// </summary>
    IEnumerator ReConnection(ConnectEvent eventObj)
    {
        gameManager.recoverConnectionPanel.SetActive(true);
        gameManager.recoverConnectionTxt.text = "Reconnecting...";
        yield return new WaitForSeconds(30);

        gameManager.recoverConnectionPanel.SetActive(false);
        if (!connectionRecovered)
        {
            gameManager.MultiplayerLosserUI.SetActive(true);
        }
    }
}

/*
 * Connects one WarpClient under the logged-in user's email, keeps it in the lobby, and uses lobby
 * chat as a message bus for public chat, team chat, play invitations and contest and team notices.
 * Every outgoing notice is a Message serialized to JSON whose message_type holds a prefix and a
 * target id, such as Invite:<user>:<contest> or Team:<room>. onChatReceived decodes each incoming
 * message and compares its message_type with the local user, team or contest ids to decide which
 * screen or update to trigger. The connection moves through Connect, JoinLobby, SubscribeLobby and
 * GetLiveLobbyInfo, retrying failed steps, while Update drives the client every frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ArabicSupport;
using Facebook.Unity;
using com.shephertz.app42.gaming.multiplayer.client;
using com.shephertz.app42.gaming.multiplayer.client.command;
using com.shephertz.app42.gaming.multiplayer.client.events;
using com.shephertz.app42.gaming.multiplayer.client.listener;



/// <summary>
/// Implements all five listener interfaces and registers itself with the client for each, so every
/// server callback below arrives on this one component.
/// </summary>
public class ChatManager : MonoBehaviour, ConnectionRequestListener, ChatRequestListener, LobbyRequestListener, NotifyListener, ZoneRequestListener {

    /// <summary>
    /// Set in Awake, so the last ChatManager to awake is the one other code reaches.
    /// </summary>
    public static ChatManager instance;
    /// <summary>
    /// Stays null until initAppWarp runs from Start; every send method checks it and sends nothing
    /// while it is null.
    /// </summary>
    public WarpClient myWarpClient;

    public InputField messageInput;
    public InputField messageInput2;
    public ChatScrollView chatScrollView;
    public ChatScrollView chatScrollView2;
    public GameObject publicPanel;
    public GameObject teamPanel;
    public Button teamButton;
    public Button publicButton;
    public Sprite buttonSelected;
    public Sprite buttonUnSelected;
    public Sprite buttonDisabled;

    /// <summary>
    /// Read every frame by Update: 0 gives teamButton buttonUnSelected, any other value
    /// buttonSelected, as long as the user has a team.
    /// </summary>
    public int selected;
    public string ApiKey = "YOUR_APPWARP_API_KEY";
    public string SecretKey = "YOUR_APPWARP_SECRET_KEY";

    /// <summary>
    /// Parsed with int.Parse in CreateRoomToPlay as the room's user limit, so play rooms hold two
    /// users.
    /// </summary>
    private String maxusers = "2";
    /// <summary>
    /// Sender id of the latest invitation addressed to this user, set in onChatReceived; Accept and
    /// Decline replies are addressed to it, and both clear it afterwards.
    /// </summary>
    private string lastInvitationId = string.Empty;

    public GameManager gameUIManager;

    public Text numberOfMessages;
    public TeamMethods teamMethods;

    /// <summary>
    /// Count of team messages that arrived while the team chat view was inactive; shown in
    /// numberOfMessages and zeroed by resetChatMessage.
    /// </summary>
    private int numberMessages;

    void Awake()
    {
        instance = this;
    }

    public void OnPublicClicked()
    {
        teamButton.image.sprite = buttonSelected;
        publicButton.image.sprite = buttonUnSelected;
        // A value of 1 makes Update keep buttonSelected on teamButton every frame while the user
        // has a team.
        selected = 1;
        publicPanel.SetActive(false);
        teamPanel.SetActive(true);
    }

    public void OnTeamClicked()
    {
       

    }

	// Use this for initialization
	void Start () {
        // OnPublicClicked runs first so selected and the panels are set before initAppWarp starts
        // the connection.
        OnPublicClicked();
        initAppWarp();
    }

    /// <summary>
    /// Clears the unread team message count, both the counter and its label.
    /// </summary>
    public void resetChatMessage()
    {
        numberMessages = 0;
        numberOfMessages.text = "0";
    }

    public void disconnectAppWarpClient()
    {
        // Disconnect leaves the listeners registered; they are only removed in OnDestroy.
        if (myWarpClient != null)
        {
            myWarpClient.Disconnect();
        }
    }

    // the client may outlive this object: its listeners go with it
    void OnDestroy()
    {
        if (myWarpClient != null)
        {
            myWarpClient.RemoveConnectionRequestListener(this);
            myWarpClient.RemoveChatRequestListener(this);
            myWarpClient.RemoveLobbyRequestListener(this);
            myWarpClient.RemoveNotificationListener(this);
            myWarpClient.RemoveZoneRequestListener(this);
        }
    }

    public void AddTeamChatMessage(Message message) {
        chatScrollView2.addMessage(message,true);
    }

    void initAppWarp()
    {
        // A component that already holds a client returns here, so a second call neither registers
        // its listeners twice nor reconnects.
        if (myWarpClient != null)
        {
            return;
        }
        // initialize comes first and the listeners are added before Connect, so onConnectDone is
        // already registered when the connect result arrives.
        WarpClient.initialize(ApiKey, SecretKey);
        // The recovery allowance goes with the RecoverConnection branch in onConnectDone for
        // CONNECTION_ERROR_RECOVERABLE results.
        WarpClient.setRecoveryAllowance(30);
        WarpClient.GetInstance().AddConnectionRequestListener(this);
        WarpClient.GetInstance().AddChatRequestListener(this);
        WarpClient.GetInstance().AddLobbyRequestListener(this);
        WarpClient.GetInstance().AddNotificationListener(this);
        WarpClient.GetInstance().AddZoneRequestListener(this);
        myWarpClient = WarpClient.GetInstance();
        // The email is the name this client connects with; setOnlineEmails and the lobby join and
        // leave handlers compare usernames with it to leave out the local user.
        myWarpClient.Connect(UserManager.instance.UserData.user_data.sebar_user_email);
    }

    public void sendGeneralMessage()
    {
        // Empty input sends nothing; any non-empty text, even only spaces, is sent.
        if (messageInput.text.Length > 0)
        {
            if (myWarpClient != null)
            {
                Message message = new Message();
                // Uses the field's text as typed, unlike sendTeamMessage, which reads
                // InputArabiScript.originalText.
                message.message = messageInput.text;
                message.message_type = "general_chat";
                message.sender_user_id = ""+UserManager.instance.UserData.user_data.sebar_user_id;
                message.sender_user_image = "" + UserManager.instance.UserData.user_data.sebar_user_profile_pic;
                message.sender_user_name = "" + UserManager.instance.UserData.user_data.sebar_user_name;
                // Sent through lobby chat, so every subscribed user receives it and each client's
                // onChatReceived decides by message_type whether to act.
                myWarpClient.SendChat(JsonUtility.ToJson(message));
                messageInput.text = string.Empty;
            }
        }
    }
    
    public void sendTeamMessage()
    {
        if (messageInput2.text.Length > 0)
        {
            if (myWarpClient != null)
            {
                InputArabiScript inputArabiScript = messageInput2.gameObject.GetComponent<InputArabiScript>();
                Message message = new Message();
                // Reads originalText from the field's InputArabiScript instead of the field text;
                // both are emptied after sending so the next message starts clean.
                message.message = inputArabiScript.originalText;
                // Team members match exactly this type in onChatReceived; for team_room 7 it is
                // Team:7.
                message.message_type = "Team:" + UserManager.instance.Team_Info.team.team_room+"";
                message.sender_user_id = "" + UserManager.instance.UserData.user_data.sebar_user_id;
                message.sender_user_image = "" + UserManager.instance.UserData.user_data.sebar_user_profile_pic;
                message.sender_user_name = "" + UserManager.instance.UserData.user_data.sebar_user_name;
                myWarpClient.SendChat(JsonUtility.ToJson(message));
                messageInput2.text = string.Empty;
                inputArabiScript.originalText = string.Empty;
            }
        }
    }

    /// <summary>
    /// The type is Team:&lt;room&gt;Remove and message ends up holding the removed user id,
    /// replacing the text set first; for room 7 and user 42 that gives Team:7Remove with message
    /// 42, and only the client whose own id is 42 reacts in onChatReceived.
    /// </summary>
    public void sendTeamMemberRemovedMessage(string removeduserid)
    {
        if (myWarpClient != null)
        {
            InputArabiScript inputArabiScript = messageInput2.gameObject.GetComponent<InputArabiScript>();
            Message message = new Message();
            message.message = inputArabiScript.originalText;
            message.message_type = "Team:" + UserManager.instance.Team_Info.team.team_room + "Remove";
            message.sender_user_id = "" + UserManager.instance.UserData.user_data.sebar_user_id;
            message.sender_user_image = "" + UserManager.instance.UserData.user_data.sebar_user_profile_pic;
            message.sender_user_name = "" + UserManager.instance.UserData.user_data.sebar_user_name;
            message.message = "" + removeduserid;
            myWarpClient.SendChat(JsonUtility.ToJson(message));
        }
    }

    /// <summary>
    /// Addresses otherPlayer with the contest number, as in Invite:42:3 for user 42 and contest 3;
    /// room_id carries the id stored by onCreateRoomDone, so the room has to be created first for
    /// the invitee to receive it.
    /// </summary>
    public void sendInvitationToPlay(int contest)
    {
        if (myWarpClient != null)
        {

            Message message = new Message();
            message.message = messageInput.text;
            message.message_type = "Invite:"+UserManager.instance.otherPlayer.sebar_user_id+":"+contest;
            message.sender_user_id = "" + UserManager.instance.UserData.user_data.sebar_user_id;
            message.sender_user_image = "" + UserManager.instance.UserData.user_data.sebar_user_profile_pic;
            message.sender_user_name = "" + UserManager.instance.UserData.user_data.sebar_user_name;
            message.room_id = UserManager.instance.room_id;
            myWarpClient.SendChat(JsonUtility.ToJson(message));
            gameUIManager.ShowWaitingUserScreen(UserManager.instance.otherPlayer);
            messageInput.text = string.Empty;
            Debug.Log("Invited Successfully " + UserManager.instance.otherPlayer.sebar_user_email + " to play at room'MyPlayingRoom" + UserManager.instance.UserData.user_data.sebar_user_id+"'"+"with id " + UserManager.instance.room_id);

        }
    }

    /// <summary>
    /// Replies Accept:&lt;inviter id&gt; from lastInvitationId; the inviter's onChatReceived
    /// matches Accept:&lt;own id&gt; and opens ShowStartGameScreen(2), while this side opens
    /// ShowStartGameScreen(3).
    /// </summary>
    public void sendAcceptInvitation(Message invitationMessage)
    {
        if (myWarpClient != null)
        {
            Message message = new Message();
            message.message = messageInput.text;
            message.message_type = "Accept:" + lastInvitationId;
            message.sender_user_id = "" + UserManager.instance.UserData.user_data.sebar_user_id;
            message.sender_user_image = "" + UserManager.instance.UserData.user_data.sebar_user_profile_pic;
            message.sender_user_name = "" + UserManager.instance.UserData.user_data.sebar_user_name;
            message.room_id = UserManager.instance.room_id;
            myWarpClient.SendChat(JsonUtility.ToJson(message));
            gameUIManager.ShowStartGameScreen(3);
            messageInput.text = string.Empty;
            Debug.Log("you are just Accept invitaton of  " + UserManager.instance.otherPlayer.sebar_user_name + " to play at room" + UserManager.instance.UserData.user_data.sebar_user_id + "'" + "with id " + UserManager.instance.room_id);

        }
        // Cleared whether or not a reply was sent; a later reply without a new invitation has no
        // id after the colon, which matches no numeric user id.
        lastInvitationId = string.Empty;
    }
    /// <summary>
    /// Broadcasts Contest:&lt;teamid&gt;; members of that team other than this user get
    /// ShowAcceptaneContestInvitation. sender_user_name carries the local team's name here, and no
    /// image is set.
    /// </summary>
    public void AcceptChallenge(string teamid)
    {
        Debug.Log("AcceptChallenge");
        if (myWarpClient != null)
        {

            Message message = new Message();
            message.message = messageInput.text;
            message.message_type = "Contest:" + teamid;
            message.sender_user_id = "" + UserManager.instance.UserData.user_data.sebar_user_id;
            message.sender_user_name = "" + UserManager.instance.Team_Info.team.team_name;
            Debug.Log("message " + message.message_type);
            myWarpClient.SendChat(JsonUtility.ToJson(message));
            messageInput.text = string.Empty;
        }
    }

    /// <summary>
    /// Sends Update:&lt;contestid&gt;; other clients whose current contest has that
    /// team_constant_id reload their team through loadTeam.
    /// </summary>
    public void UpdateContestData(string contestid)
    {
        Debug.Log("UpdateContestData");
        if (myWarpClient != null)
        {
            Message message = new Message();
            message.message = messageInput.text;
            message.message_type = "Update:" + contestid;
            message.sender_user_id = "" + UserManager.instance.UserData.user_data.sebar_user_id;
            message.sender_user_name = "" + UserManager.instance.Team_Info.team.team_name;
            Debug.Log("message " + message.message_type);
            myWarpClient.SendChat(JsonUtility.ToJson(message));
            messageInput.text = string.Empty;
        }
    }

    /// <summary>
    /// Sends Leave:&lt;contestid&gt;; other clients whose current contest has that team_constant_id
    /// see ShowLeaveContest.
    /// </summary>
    public void LeaveChallenge(string contestid)
    {
        Debug.Log("LeaveChallenge");
        if (myWarpClient != null)
        {
            Message message = new Message();
            message.message = messageInput.text;
            message.message_type = "Leave:" + contestid;
            message.sender_user_id = "" + UserManager.instance.UserData.user_data.sebar_user_id;
            message.sender_user_name = "" + UserManager.instance.Team_Info.team.team_name;
            Debug.Log("message " + message.message_type);
            myWarpClient.SendChat(JsonUtility.ToJson(message));
            messageInput.text = string.Empty;
        }
    }

    /// <summary>
    /// Sends TeamMember:&lt;teamid&gt; with the user's own name; other members of that team see
    /// ShowMemberJoinTeam.
    /// </summary>
    public void AcceptOrJoinTeam(string teamid)
    {
        Debug.Log("AcceptOrJoinTeam");
        if (myWarpClient != null)
        {

            Message message = new Message();
            message.message = messageInput.text;
            message.message_type = "TeamMember:" + teamid;
            message.sender_user_id = "" + UserManager.instance.UserData.user_data.sebar_user_id;
            message.sender_user_name = "" + UserManager.instance.UserData.user_data.sebar_user_name;
            Debug.Log("message " + message.message_type);
            myWarpClient.SendChat(JsonUtility.ToJson(message));
            messageInput.text = string.Empty;
        }
    }

    /// <summary>
    /// Replies Decline:&lt;inviter id&gt; from lastInvitationId; the inviter's onChatReceived
    /// matches Decline:&lt;own id&gt; and shows ShowDeclineScreen.
    /// </summary>
    public void sendDeclineInvitation(Message invitationMessage)
    {
        if (myWarpClient != null)
        {

            Message message = new Message();
            message.message = messageInput.text;
            message.message_type = "Decline:" + lastInvitationId;
            Debug.Log("send decline to "+lastInvitationId);
            message.sender_user_id = "" + UserManager.instance.UserData.user_data.sebar_user_id;
            message.sender_user_image = "" + UserManager.instance.UserData.user_data.sebar_user_profile_pic;
            message.sender_user_name = "" + UserManager.instance.UserData.user_data.sebar_user_name;
            message.room_id = UserManager.instance.room_id;
            myWarpClient.SendChat(JsonUtility.ToJson(message));
            messageInput.text = string.Empty;
            Debug.Log("you are just Declined invitaton of  " + UserManager.instance.otherPlayer.sebar_user_email + " to play at room" + UserManager.instance.UserData.user_data.sebar_user_id + "'" + "with id " + UserManager.instance.room_id);
        }
        lastInvitationId = string.Empty;
    }

    /// <summary>
    /// Saves the contest to PlayerPrefs, then asks for a room named MyPlayingRoom plus the user id,
    /// owned by the user's email, limited by maxusers and with no properties; the result comes back
    /// in onCreateRoomDone.
    /// </summary>
    public void CreateRoomToPlay(int contest)
    {
        Debug.Log("start creat room ");
        PlayerPrefs.SetInt("contest", contest);
        myWarpClient.CreateRoom("MyPlayingRoom" + UserManager.instance.UserData.user_data.sebar_user_id, UserManager.instance.UserData.user_data.sebar_user_email,
            int.Parse(maxusers), null);
    }

    
    
    /// <summary>
    /// SUCCESS joins the lobby, CONNECTION_ERROR_RECOVERABLE asks to recover, SUCCESS_RECOVERED and
    /// AUTH_ERROR do nothing, and any other failure reconnects at once with the same email.
    /// </summary>
    public void onConnectDone(ConnectEvent eventObj)
    {
        if (eventObj.getResult() == WarpResponseResultCode.SUCCESS)
        {
            myWarpClient.JoinLobby();
        }
        else if (eventObj.getResult() == WarpResponseResultCode.CONNECTION_ERROR_RECOVERABLE)
        {
            myWarpClient.RecoverConnection();
        }
        else if (eventObj.getResult() != WarpResponseResultCode.SUCCESS_RECOVERED
            && eventObj.getResult() != WarpResponseResultCode.CONNECTION_ERROR_RECOVERABLE)
        {
            if (eventObj.getResult() == WarpResponseResultCode.AUTH_ERROR)
            {
                // AUTH_ERROR: this user is connected elsewhere, and connecting again at once is refused again
            }
            else
            {
                // Reconnects immediately with no delay or limit, so repeated failures keep
                // reconnecting until another result comes back.
                myWarpClient.Connect(UserManager.instance.UserData.user_data.sebar_user_email);
            }
        }
    }

    public void onDisconnectDone(ConnectEvent eventObj)
    {
        Debug.Log("ConnectionRequestListener: onDisConnectDone : " + eventObj.getResult());
    }

    public void onInitUDPDone(byte resultCode)
    {
                Debug.Log("ConnectionRequestListener: onInitUDPDone : " + resultCode);
    }

    public void onSendChatDone(byte result)
    {
                Debug.Log("ChatRequestListener: onSendChatDone : " + result);
    }
       
    public void onSendPrivateChatDone(byte result)
    {
                Debug.Log("ChatRequestListener: onSendPrivateChatDone : " + result);
    }

    /// <summary>
    /// Builds a quoted, comma-separated list of every lobby user except the local one: for a@x, the
    /// local email and b@y it yields 'a@x','b@y'. The trailing comma is cut only when something was
    /// added, so a lobby holding only this user gives an empty string.
    /// </summary>
    public void setOnlineEmails(string[] users)
    {
        string onlineEmails = string.Empty;
        for (int i = 0; i < users.Length; i++)
        {
            if (!users[i].Equals(UserManager.instance.UserData.user_data.sebar_user_email))
            {
                onlineEmails = onlineEmails + "'" + users[i] + "',";
            }
        }
        if (onlineEmails.Length > 0)
        {
            onlineEmails = onlineEmails.Substring(0, onlineEmails.Length - 1);
        }
        // The list is kept in UserManager.onlineEmails, and the online users view, when present,
        // redraws from it.
        UserManager.instance.onlineEmails = onlineEmails;
        Debug.Log("NotifyListener: onGetLiveLobbyInfoDone : " + onlineEmails);
        if (OnlineUsersScrollView.instance)
            OnlineUsersScrollView.instance.showOnlineUsers();
    }

    /// <summary>
    /// This callback and the next two all refresh the online list from the joined users on success
    /// and ignore any failure.
    /// </summary>
    public void onGetLiveLobbyInfoDone(LiveRoomInfoEvent eventObj)
    {
        Debug.Log("onUpdatePropertyDone");
        if (eventObj.getResult() == WarpResponseResultCode.SUCCESS)
        {
            setOnlineEmails(eventObj.getJoinedUsers());
        }
    }

    public void onSetCustomRoomDataDone(LiveRoomInfoEvent eventObj)
    {
        Debug.Log("onUpdatePropertyDone");
        if (eventObj.getResult() == WarpResponseResultCode.SUCCESS)
        {
            setOnlineEmails(eventObj.getJoinedUsers());
        }
    }
    public void onUpdatePropertyDone(LiveRoomInfoEvent eventObj)
    {
        Debug.Log("onUpdatePropertyDone");
        if (eventObj.getResult() == WarpResponseResultCode.SUCCESS)
        {
            setOnlineEmails(eventObj.getJoinedUsers());
        }
    }

    public void onJoinLobbyDone(LobbyEvent eventObj)
    {
        Debug.Log("NotifyListener: onJoinLobbyDone : " + eventObj.getResult() + ", Name : " + eventObj.getInfo().getName() + ", Id : " + eventObj.getInfo().getId()+" owner "+ eventObj.getInfo().getRoomOwner());
        // SUCCESS moves on to subscribing; any other result joins again at once, without limit.
        if (eventObj.getResult() == WarpResponseResultCode.SUCCESS)
        {
            myWarpClient.SubscribeLobby();
        }
        else
        {
            myWarpClient.JoinLobby();
        }
    }

    public void onLeaveLobbyDone(LobbyEvent eventObj)
    {
        Debug.Log("NotifyListener: onLeaveLobbyDone : " + eventObj.getResult() + ", RoomName : "
            + eventObj.getInfo().getName() + ", RoomID : " + eventObj.getInfo().getId());
    }

    public void onSubscribeLobbyDone(LobbyEvent eventObj)
    {
        Debug.Log("NotifyListener: onSubscribeLobbyDone : " + eventObj.getResult() + ", Name : " + eventObj.getInfo().getName() + ", Id : " + eventObj.getInfo().getId() + " owner " + eventObj.getInfo().getRoomOwner());
        // Subscribing is retried until it succeeds; success fetches live lobby info, which fills
        // the online list for the first time through onGetLiveLobbyInfoDone.
        if (eventObj.getResult() != WarpResponseResultCode.SUCCESS)
        {
            myWarpClient.SubscribeLobby();
        }
        else
        {
            myWarpClient.GetLiveLobbyInfo();
        }
    }
    /// <summary>
    /// Public refresh of the online list; the answer arrives in onGetLiveLobbyInfoDone.
    /// </summary>
    public void GetOnlineUsers()
    {
        myWarpClient.GetLiveLobbyInfo();
    }

    public void onUnSubscribeLobbyDone(LobbyEvent eventObj)
    {
        Debug.Log("NotifyListener: onUnSubscribeLobbyDone : " + eventObj.getResult() + ", Name : " + eventObj.getInfo().getName() + ", Id : " + eventObj.getInfo().getId() + " owner " + eventObj.getInfo().getRoomOwner());
    }

    /// <summary>
    /// Only the first matching branch runs, so order matters: Invite is matched with Contains
    /// because the contest number follows the id, the others with exact Equals against the local
    /// user, team or contest id.
    /// </summary>
    public void onChatReceived(ChatEvent eventObj)
    {
        Debug.Log("NotifyListener: onChatReceived Sender : " + eventObj.getSender() + ", Message : " + eventObj.getMessage());
        Message msg = JsonUtility.FromJson<Message>(eventObj.getMessage());
        if (msg.message_type.Contains("Invite:" + UserManager.instance.UserData.user_data.sebar_user_id + ":"))
        {
            // Invite:42:3 splits into Invite, 42 and 3, so index 2 is the contest; a non-numeric
            // contest or sender id makes int.Parse throw and the rest of the branch does not run.
            string[] messagetype = msg.message_type.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            Debug.Log("Contest: " + messagetype[2]);
            PlayerPrefs.SetInt("contest", int.Parse(messagetype[2]));
            // The inviter's id is kept for the Accept or Decline reply, and otherPlayer is filled
            // from the message before the invitation screen opens.
            lastInvitationId = msg.sender_user_id;
            UserManager.instance.otherPlayer.sebar_user_id = int.Parse(msg.sender_user_id);
            UserManager.instance.otherPlayer.sebar_user_name = msg.sender_user_name;
            UserManager.instance.otherPlayer.sebar_user_profile_pic = msg.sender_user_image;
            gameUIManager.ShowInvitationScreen(msg);
            // The inviter's room id is saved next to the contest number stored above.
            PlayerPrefs.SetString("lastopenedroomid", msg.room_id);
            PlayerPrefs.Save();
        }
        else if (msg.message_type.Equals("Decline:" + UserManager.instance.UserData.user_data.sebar_user_id))
        {
            gameUIManager.ShowDeclineScreen(msg);
        }
        else if (msg.message_type.Equals("Contest:" + UserManager.instance.Team_Info.team.team_id))
        {
            // Skips the sender's own broadcast; ids are compared as strings because sender_user_id
            // is text.
            if (!msg.sender_user_id.Equals(UserManager.instance.UserData.user_data.sebar_user_id + ""))
            {
                gameUIManager.ShowAcceptaneContestInvitation(msg);
            }
        }
        else if (UserManager.instance.currentContest != null && msg.message_type.Equals("Leave:" + UserManager.instance.currentContest.contest_data.team_constant_id))
        {
            if (!msg.sender_user_id.Equals(UserManager.instance.UserData.user_data.sebar_user_id + ""))
            {
                gameUIManager.ShowLeaveContest(msg);
            }
        }
        else if (UserManager.instance.currentContest != null && msg.message_type.Equals("Update:" + UserManager.instance.currentContest.contest_data.team_constant_id))
        {
            if (!msg.sender_user_id.Equals(UserManager.instance.UserData.user_data.sebar_user_id + ""))
            {
                UserManager.instance.loadTeam();
            }
        }
        else if (msg.message_type.Equals("Accept:" + UserManager.instance.UserData.user_data.sebar_user_id))
        {
            gameUIManager.ShowStartGameScreen(2);
        }
        else if (msg.message_type.Equals("TeamMember:" + UserManager.instance.Team_Info.team.team_id))
        {
            if (!msg.sender_user_id.Equals(UserManager.instance.UserData.user_data.sebar_user_id + ""))
            {
                gameUIManager.ShowMemberJoinTeam(msg);
            }
        }
        else
        {
            // Team chat is checked only after every other prefix failed, and only when Team_Info
            // is set.
            if (UserManager.instance.Team_Info != null)
            {
                if (msg.message_type.Equals("Team:" + UserManager.instance.Team_Info.team.team_room+""))
                {
                    AddTeamChatMessage(msg);
                    // Each team message is drawn at once but counted as unread only while the team
                    // chat view is inactive; after two such messages the label reads 2 until
                    // resetChatMessage.
                    if (!chatScrollView2.isActiveAndEnabled) {
                        numberMessages++;
                        numberOfMessages.text = ""+numberMessages;
                    }
                }
                else if (msg.message_type.Equals("Team:" + UserManager.instance.Team_Info.team.team_room + "Remove") &&
                   (UserManager.instance.UserData.user_data.sebar_user_id + "").Equals(msg.message))
                {
                    StartCoroutine(teamMethods.LeftTeamUpdateData());
                }
            }
        }
    }

    /// <summary>
    /// This and the other empty handlers below only satisfy the listener interfaces; those events
    /// are ignored.
    /// </summary>
    public void onGameStarted(string sender, string roomId, string nextTurn)
    {
    }

    public void onGameStopped(string sender, string roomId)
    {
    }

    public void onMoveCompleted(MoveEvent move)
    {
    }

    public void onNextTurnRequest(string lastTurn)
    {
    }


    public void onPrivateChatReceived(string sender, string message)
    {
    }

    public void onPrivateUpdateReceived(string sender, byte[] update, bool fromUdp)
    {
    }

    public void onRoomCreated(RoomData eventObj)
    {

    }

    public void onRoomDestroyed(RoomData eventObj)
    {

    }

    public void onUserChangeRoomProperty(RoomData roomData, string sender, System.Collections.Generic.Dictionary<string, System.Object> properties, System.Collections.Generic.Dictionary<string, string> lockedPropertiesTable)
    {
    }
    public void onUpdatePeersReceived(UpdateEvent eventObj)
    {
    }

    public void onUserJoinedLobby(LobbyData eventObj, string username)
    {
        // Other users joining refresh the online list; the local user's own join is already
        // covered by onSubscribeLobbyDone.
        if (!username.Equals(UserManager.instance.UserData.user_data.sebar_user_email))
        {
            myWarpClient.GetLiveLobbyInfo();
        }
    }

    public void onUserJoinedRoom(RoomData eventObj, string username)
    {
    }

    public void onUserLeftRoom(RoomData eventObj, string username)
    {
    }

    public void onUserLeftLobby(LobbyData eventObj, string username)
    {
        Debug.Log("NotifyListener: onUserLeftLobby : " + username);
        // Same refresh as onUserJoinedLobby, for another user leaving.
        if (!username.Equals(UserManager.instance.UserData.user_data.sebar_user_email))
        {
            myWarpClient.GetLiveLobbyInfo();
        }
    }

    public void onUserPaused(String locid, bool isLobby, String username)
    {
    }

    public void onUserResumed(String locid, bool isLobby, String username)
    {
    }

    void loadData()
    {

    }

    void Update()
    {
        if (myWarpClient != null)
        {
            // Drives the client every frame once initAppWarp has created it.
            myWarpClient.Update();
        }
        // Runs every frame, so these sprites override any set by click handlers: user_team 0
        // disables teamButton with buttonDisabled, otherwise selected chooses the sprite.
        if (UserManager.instance.UserData.user_data.user_team == 0)
        {
            teamButton.enabled = false;
            teamButton.image.sprite = buttonDisabled;
        }
        else
        {
            teamButton.enabled = true;
            if (selected == 0)
            {
                teamButton.image.sprite = buttonUnSelected;
            }
            else
            {
                teamButton.image.sprite = buttonSelected;
            }
        }
    }

    public void onCreateRoomDone(RoomEvent eventObj)
    {
        // The new room id goes into UserManager.room_id before gameUIManager continues, so
        // invitations sent afterwards carry it; a failure is only logged and nothing further
        // happens.
        if (eventObj.getResult() == WarpResponseResultCode.SUCCESS)
        {
            Debug.Log("ZoneRequestListener: onCreateRoomDone : " + eventObj.getResult() +
                ", RoomName : " + eventObj.getData().getName() + ", RoomID : " + eventObj.getData().getId());
            UserManager.instance.room_id = eventObj.getData().getId();
            gameUIManager.SendInvitationAndWaitAfterCreatingRoomId();
        }
        else
        {
            Debug.Log("ZoneRequestListener: onCreateRoomDone fail creation ");
        }
    }

    public void onDeleteRoomDone(RoomEvent eventObj)
    {
        Debug.Log("ZoneRequestListener: onDeleteRoomDone : " + eventObj.getResult() +
            ", RoomName : " + eventObj.getData().getName() + ", RoomID : " + eventObj.getData().getId());


    }

    public void onGetAllRoomsDone(AllRoomsEvent eventObj)
    {
    }

    public void onGetLiveUserInfoDone(LiveUserInfoEvent eventObj)
    {

    }

    public void onGetMatchedRoomsDone(MatchedRoomsEvent matchedRoomsEvent)
    {
    }

    public void onGetOnlineUsersDone(AllUsersEvent eventObj)
    {
    }

    public void onSetCustomUserDataDone(LiveUserInfoEvent eventObj) { }
}

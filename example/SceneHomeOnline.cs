// Home's online players (the list's rows clone an inactive template beside them), the play
// invitation's screens (invited, waiting, declined, starting) and, signed in, the chat client with
// the team chat, whose list clones Chat_Prefab1 and Chat_Prefab2 by turns.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Every canvas here starts hidden. Without sign-in the method returns before the chat, so
    /// HomeNoLogin gets no ChatManager and gm.chatManager is not set here.
    /// </summary>
    private static void HomeOnline(GameManager gm, Camera cam, bool signedIn)
    {
        gm.OnlinePlayersCanvas = Obj("OnlinePlayersCanvas", gm.gameObject, false);
        OnlineUsersScrollView online = gm.OnlinePlayersCanvas.AddComponent<OnlineUsersScrollView>();
        online.CM = cam;
        online.SearchPlayersCanvas = Obj("SearchPlayersCanvas", gm.OnlinePlayersCanvas);
        online.searchOnlineMember = Add<InputField>("searchOnlineMember", online.SearchPlayersCanvas);
        online.parentObject = Obj("Users", gm.OnlinePlayersCanvas);
        // The row template sits inactive beside the rows it will produce, and its manager is
        // already set. It is used as User_Prefab, so rows are cloned from this scene object rather
        // than from a prefab.
        OnlineUserItem user = Add<OnlineUserItem>("OnlineUserItem", online.parentObject, false);
        user.manager = gm;
        online.User_Prefab = user.gameObject;

        gm.InvitationCanvas = Obj("InvitationCanvas", gm.gameObject, false);
        gm.InviterName = Add<Text>("InviterName", gm.InvitationCanvas);
        gm.inviteCounter = Add<Text>("inviteCounter", gm.InvitationCanvas);
        gm.waitingCanvas = Obj("waitingCanvas", gm.gameObject, false);
        gm.waitingName = Add<Text>("waitingName", gm.waitingCanvas);
        gm.waitingcounter = Add<Text>("waitingcounter", gm.waitingCanvas);
        // WaitingDone starts hidden inside the waiting canvas.
        gm.WaitingDone = Add<Button>("WaitingDone", gm.waitingCanvas, false);
        gm.DeclinedCanvas = Obj("DeclinedCanvas", gm.gameObject, false);
        gm.declinedName = Add<Text>("declinedName", gm.DeclinedCanvas);
        gm.StartGame = Obj("StartGame", gm.gameObject, false);
        gm.StartGameTxt = Add<Text>("StartGameTxt", gm.StartGame);
        if (!signedIn) return;

        // ChatManager is a root object of its own, not a child of the GameManager.
        ChatManager chat = Add<ChatManager>("ChatManager");
        gm.chatManager = chat;
        gm.chatButton = Obj("chatButton", gm.gameObject);
        chat.numberOfMessages = Label("numberOfMessages", gm.chatButton, "0");
        gm.ChatCanvas = Obj("ChatCanvas", gm.gameObject, false);
        chat.publicButton = Add<Button>("publicButton", gm.ChatCanvas);
        chat.teamButton = Add<Button>("teamButton", gm.ChatCanvas);
        chat.publicPanel = Obj("publicPanel", gm.ChatCanvas);
        chat.messageInput = Add<InputField>("messageInput", chat.publicPanel);
        chat.teamPanel = Obj("teamPanel", gm.ChatCanvas);
        // The team input is an ArabicInput, so typed text is shaped on end-edit. The public
        // messageInput is a plain InputField.
        chat.messageInput2 = ArabicInput("messageInput2", chat.teamPanel);
        ChatScrollView teamChat = Add<ChatScrollView>("TeamChat", chat.teamPanel);
        teamChat.parentObject = Obj("Messages", teamChat.gameObject);
        // Each chat item prefab carries a ChatItem component.
        teamChat.Chat_Prefab1 = Engine.NewPrefab("ChatItem1");
        teamChat.Chat_Prefab1.AddComponent<ChatItem>();
        teamChat.Chat_Prefab2 = Engine.NewPrefab("ChatItem2");
        teamChat.Chat_Prefab2.AddComponent<ChatItem>();
        chat.chatScrollView2 = teamChat;
    }
}

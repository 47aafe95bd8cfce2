// Playing another player online (players, invitations, the match, its chat, team chat), then the
// rules of the chat messages (ChatManager.onChatReceived, MultiplayerController.onChatReceived) and
// the match's timers.
// The second player is the example in its own process: it runs its frames only while it waits,
// so what it is to do ends with a wait, and what it is sent meanwhile waits in its AppWarp client.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using com.shephertz.app42.gaming.multiplayer.client;
using com.shephertz.app42.gaming.multiplayer.client.events;
using UnityEngine;
using Xunit;

public class MatchTests
{
    /// <summary>
    /// E-mail of the rival that the rule tests fake: SoloMatch gives it to otherPlayer, and chat
    /// events sent from it count as coming from that rival.
    /// </summary>
    private const string Rival = "rival@example.com";
    /// <summary>
    /// others numbers the generated players and, with the process id, keeps their names distinct
    /// across tests and concurrent runs. marks numbers the end markers that Done appends, so no
    /// marker is ever reused.
    /// </summary>
    private static int others, marks;

    /// <summary>
    /// This player's id as text, the form it takes inside message payloads such as
    /// "Invite:&lt;id&gt;:0" and "Pause:&lt;id&gt;".
    /// </summary>
    private static string Me => UserManager.instance.UserData.user_data.sebar_user_id.ToString();
    private static string MyName => UserManager.instance.UserData.user_data.sebar_user_name;

    /// <summary>The other player, started first so that it registers while this one does; then this one in Home.</summary>
    private static Game.OtherPlayer Pair(out string bob)
    {
        // others is incremented first, so the first pair made in process 4321 is named Bob1x4321,
        // and its e-mail is that name in lower case at example.com.
        bob = "Bob" + ++others + "x" + Environment.ProcessId;
        Game.OtherPlayer other = new Game.OtherPlayer();
        // The other player's commands end with a wait, because it runs frames only while waiting.
        // Anything sent to it before then waits in its AppWarp client.
        other.Do("click UserManager.setEnglish", "click UserManager.OpenRegister", "type UserManager.rname " + bob,
            "type UserManager.remail " + bob.ToLowerInvariant() + "@example.com", "type UserManager.rpassword secret123",
            "click UserManager.RegisterNow", "wait 2");
        // This player registers while the other is still registering, so both reach Home at about
        // the same time.
        Game.RegisterToHome();
        // from 0 searches all of the other's output. Waiting for its lobby subscription means it
        // is listed online before anyone tries to invite it.
        RunOther(other, 0, "onSubscribeLobbyDone");
        return other;
    }

    /// <summary>
    /// Output is read under its own lock, the same lock that Printed and Done take.
    /// </summary>
    private static int Lines(Game.OtherPlayer other) { lock (other.Output) return other.Output.Count; }

    /// <summary>
    /// Only lines after index from are searched, so text printed before a wait began cannot satisfy
    /// that wait.
    /// </summary>
    private static bool Printed(Game.OtherPlayer other, string text, int from) { lock (other.Output) return other.Output.Skip(from).Any(l => l.Contains(text)); }

    /// <summary>The other player runs the commands, then its frames half a second at a time until it has
    /// printed the text after its line `from`; this game's frames run meanwhile.</summary>
    private static void RunOther(Game.OtherPlayer other, int from, string text, params string[] commands)
    {
        Done(other, commands);
        // At most 40 rounds of half a second, about 20 s of the other's frames, stopping as soon
        // as the text shows up.
        for (int i = 0; i < 40 && !Printed(other, text, from); i++) Done(other, "wait 0.5");
        // After the rounds run out, the test fails and names the text that never came.
        Assert.True(Printed(other, text, from), "the other player printed no " + text);
    }

    /// <summary>What the other player prints for the commands, once it has run them all.</summary>
    private static string Done(Game.OtherPlayer other, params string[] commands)
    {
        string mark = "mark" + ++marks;
        // The count before the commands are sent, so the result holds only what these commands
        // printed.
        int from = Lines(other);
        other.Do(commands.Append("show " + mark).ToArray()); // an unknown type: "? no type markN" comes last
        // The marker's line appears only after every earlier command has run, so the wait ends
        // once the whole batch is done. The last argument names what was awaited if this times
        // out.
        Game.Until(() => Printed(other, "no type " + mark, from), 20, "the other player's commands");
        // The returned text includes the marker line itself.
        lock (other.Output) return string.Join("\n", other.Output.Skip(from));
    }

    /// <summary>The other player's screen after it ran its frames for a while.</summary>
    private static string Screen(Game.OtherPlayer other, double wait = 0.5) { return Done(other, "wait " + wait, "show"); }

    /// <summary>
    /// Looks in a show dump for a line holding exactly obj, followed directly by a spriteRenderer
    /// line that begins with what; for example "Point 0 0" followed by "spriteRenderer
    /// &lt;star2&gt;".
    /// </summary>
    private static bool Holds(string screen, string obj, string what)
    {
        // Both parts are escaped so spaces and angle brackets match literally. Anchoring obj
        // between a line start and a newline stops "Point 0 1" from matching a longer name.
        return Regex.IsMatch(screen, "(^|\n) *" + Regex.Escape(obj) + "\n *spriteRenderer " + Regex.Escape(what));
    }

    /// <summary>This player invites the other from the online players' list.</summary>
    private static void Invite(string bob)
    {
        Game.Do("click GameManager.OnMultiPlayer");
        // Polls the online list until the other's name appears, for up to 10.
        Game.Until(() => Game.Show("OnlineUsersScrollView").Contains(bob), 10, bob + " online");
        // Searches items 1 to 20 for the other's name. First throws if none of them matches, and n
        // is then used in the "#n" selectors.
        int n = Enumerable.Range(1, 20).First(i => Game.The<OnlineUserItem>(i).user.sebar_user_name == bob);
        Game.Do("select OnlineUserItem#" + n, "click OnlineUserItem#" + n + ".InviteUserToPlay");
        // The waiting canvas opening on this side is the sign that the invitation was sent.
        Game.Until(() => Game.The<GameManager>().waitingCanvas.activeSelf, 5, "the waiting screen");
    }

    /// <summary>The other accepts; both load the play scene, this one (the inviter) to start.</summary>
    private static DGameManager Accept(Game.OtherPlayer other)
    {
        // The search starts at the other's current output, so an earlier "can start" line does not
        // count. The half-second wait lets the invitation arrive before the accept click, and "can
        // start False" is what the accepting side prints.
        RunOther(other, Lines(other), "can start False", "wait 0.5", "click GameManager.acceptInvitation", "wait 4");
        // Only the inviter gets canStart, so this side waits for both the play scene and that
        // flag.
        Game.Until(() => Game.InScene("PlayScene") && UserManager.instance.canStart, 15, "the match");
        return Game.The<DGameManager>();
    }

    private static DGameManager Match(out Game.OtherPlayer other, out string bob)
    {
        other = Pair(out bob);
        Invite(bob);
        return Accept(other);
    }

    /// <summary>
    /// Looks for a result the server recorded for this id, played against "person", with the given
    /// condition such as "Win" or "Lose". ToList takes a snapshot before searching.
    /// </summary>
    private static bool Recorded(string id, string condition)
    {
        return Game.Api.Results.ToList().Any(r => r.user_id.ToString() == id && r.against == "person" && r.condition == condition);
    }

    [Fact]
    public void OnlinePlayersAreListedAndSearched()
    {
        using Game.OtherPlayer other = Pair(out string bob);
        Game.Do("click GameManager.OnMultiPlayer");
        // Waits for the "name(ID:" form that the online list uses for each row.
        Game.Until(() => Game.Show("OnlineUsersScrollView").Contains(bob + "(ID:"), 10, bob + " online");
        // A player never sees itself in the online list.
        Assert.DoesNotContain(MyName, Game.Show("OnlineUsersScrollView"));
        // The other's id comes from the test server's user list, for building the expected row
        // text.
        int bobId = Game.Api.Users.First(u => u.sebar_user_name == bob).sebar_user_id;

        // Searching with the name in upper case still finds the row, so the search ignores case.
        Game.Do("click OnlineUsersScrollView.OnFriendsSelected", "type OnlineUsersScrollView.searchOnlineMember " + bob.ToUpperInvariant(),
            "click OnlineUsersScrollView.SearchOnlineMembers");
        // Collects every row title, so the next line checks that exactly one row, the other's, is
        // left.
        string[] rows = Regex.Matches(Game.Show("OnlineUsersScrollView"), "userTitle \"([^\"]*)\"").Select(m => m.Groups[1].Value).ToArray();
        Assert.Equal(new[] { bob + "(ID:" + bobId + ")" }, rows);
        // The name with one extra character matches nobody and leaves the list empty.
        Game.Do("type OnlineUsersScrollView.searchOnlineMember " + bob + "x", "click OnlineUsersScrollView.SearchOnlineMembers");
        Assert.DoesNotContain("userTitle", Game.Show("OnlineUsersScrollView"));
        // The numeric id works as a search term as well.
        Game.Do("type OnlineUsersScrollView.searchOnlineMember " + bobId, "click OnlineUsersScrollView.SearchOnlineMembers");
        Assert.Contains("userTitle \"" + bob + "(ID:" + bobId + ")\"", Game.Show("OnlineUsersScrollView"));
    }

    [Fact]
    public void InvitationIsDeclinedThenAccepted()
    {
        using Game.OtherPlayer other = Pair(out string bob);
        Invite(bob);
        // The waiting text names the invited player followed by a colon and digits.
        Assert.Matches(" Waiting for " + bob + ":\\d+ response", Game.The<GameManager>().waitingName.text);
        // Screen runs the other's frames first, so the invitation has reached it by the time its
        // screen is dumped.
        Assert.Contains("InviterName \"" + MyName + " invites you to play\"", Screen(other));

        // The decline is followed by a wait so that the other runs the frames that send it.
        other.Do("click GameManager.declineInvitation", "wait 1");
        GameManager gm = Game.The<GameManager>();
        Game.Until(() => gm.DeclinedCanvas.activeSelf, 10, "the declined screen");
        Assert.Equal(bob + " declined your invitaton", gm.declinedName.text);
        // The declined screen replaces the waiting screen; the two are not shown together.
        Assert.False(gm.waitingCanvas.activeSelf);
        // After declining, the invitation canvas is gone from the other's screen.
        Assert.DoesNotContain("InvitationCanvas", Screen(other, 0.1));

        Game.Do("click GameManager.closedeclineInvitation");
        // A second invitation after closing the declined screen goes through as usual.
        Invite(bob);
        DGameManager game = Accept(other);
        // The inviter moves first, in the stone-adding phase, and sees the other's name as its
        // opponent.
        Assert.Equal(1, game.turn);
        Assert.Equal(DPlayer.DPlayingStates.addStone, game.player1.playingState);
        Assert.Equal(bob, game.multiplayerController.opponentName.text);
    }

    [Fact]
    public void MovesTurnsPauseAndLeavingReachTheOtherBoard()
    {
        DGameManager g = Match(out Game.OtherPlayer other, out string bob);
        using (other)
        {
            // A stone placed here appears on the other's board as a star2 sprite at the same
            // point.
            Game.Do("tap 0 0");
            Assert.True(Holds(Screen(other), "Point 0 0", "<star2>"));
            other.Do("tap 1 1", "wait 1");
            // The other's stone at 1 1 shows up here as player 2's, and the turn comes back to
            // this player.
            Game.Until(() => g.boardPoints[1, 1].getOccupiedWith() == 2 && g.turn == 1, 10, "the other's stone");

            // Straight to the moving phase: this player has no stones left in hand.
            g.player1.numberOfStones = 0;
            g.player1.playingState = DPlayer.DPlayingStates.moveStone;
            // Selecting this player's stone at 0 0 makes its three free neighbours, 0 1, 0 7 and 1
            // 0, glow on the other's board too.
            Game.Do("tap 0 0");
            string screen = Screen(other);
            Assert.True(Holds(screen, "Point 0 1", "<glowingHole>") && Holds(screen, "Point 0 7", "<glowingHole>") && Holds(screen, "Point 1 0", "<glowingHole>"), screen);
            // After the move the other's dump shows the stone at 0 1 and no line at all for 0 0.
            // The "\n" keeps the check from matching a longer point name.
            Game.Do("tap 0 1");
            screen = Screen(other);
            Assert.True(Holds(screen, "Point 0 1", "<star2>") && !screen.Contains("Point 0 0\n"), screen);

            // The other losing focus shows the waiting panel here and starts the pause timer.
            // Regaining focus clears both.
            other.Do("focus off", "wait 1");
            Game.Until(() => g.waitingPlayer.activeSelf && g.pauseTimer, 10, "waiting for the other");
            other.Do("focus on", "wait 1");
            Game.Until(() => !g.waitingPlayer.activeSelf && !g.pauseTimer, 10, "the other back");

            // The other leaves the match and loses, and "lifes4" is the line it prints once it has
            // lost a life. This side then shows its winner UI, and a Win is recorded for this
            // player.
            RunOther(other, Lines(other), "lifes4", "click DGameManager.goHomeAndLose");
            Game.Until(() => g.MultiplayerWinnerUI.activeSelf && Recorded(Me, "Win"), 10, "the win");
        }
    }

    [Fact]
    public void ChatAndEmojiReachTheOtherDuringAMatch()
    {
        Match(out Game.OtherPlayer other, out string bob);
        using (other)
        {
            // Typing into the field is enough to send the message; no send click follows it.
            Game.Do("type ChatBoxFunctions.inputField Good luck, " + bob);
            string screen = Screen(other, 0.5);
            // On the receiving side the message sits on the right (textR) and carries this
            // player's name as its sender.
            Assert.Contains("textR \"Good luck, " + bob + "\"", screen);
            Assert.Matches("_sender \"" + MyName + "\"\n *_message \"Good luck, " + bob + "\"", screen);
            // The received message counts as one unread message on the other's side.
            Assert.Contains("counterTxt \"1\"", screen);
            // The sender sees its own message on the left (textL), with the sender shown as "You
            // ".
            Game.Until(() => Game.Show("ChatBoxFunctions").Contains("textL \"Good luck, " + bob + "\""), 5, "my own message");
            Assert.Contains("_sender \"You \"", Game.Show("ChatBoxFunctions"));

            // Opens the emoji panel and sends an emoji, which the other shows as face 2 on the
            // right.
            Game.Do("click showSmile.ToggleEmjoi", "click ChatBoxFunctions.SendEMOJI asdcd2");
            Assert.Contains("EmjoiR <face 2>", Screen(other, 0.5));
            // The other's reply arrives here on the right side.
            other.Do("type ChatBoxFunctions.inputField Thanks", "wait 1");
            Game.Until(() => Game.Show("ChatBoxFunctions").Contains("textR \"Thanks\""), 10, "the other's answer");
        }
    }

    [Fact]
    public void TeamChatReachesTheTeamWithAnUnreadCount()
    {
        // Both players and their team exist before they sign in.
        string a = "Ann" + ++others + "x" + Environment.ProcessId, b = "Ben" + others + "x" + Environment.ProcessId;
        // Both accounts and the team are made directly through the test server's HTTP API, before
        // either game signs in.
        using (HttpClient http = new HttpClient())
        {
            // Posts a form to the URL in GAME_API_URL plus the path, blocks on the result, and
            // returns the response body as text.
            string Post(string path, Dictionary<string, string> form) =>
                http.PostAsync(Environment.GetEnvironmentVariable("GAME_API_URL") + path, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
            // Registers the name and pulls the token out of the JSON reply. If nothing matches,
            // the group's Value is an empty string.
            string Token(string name) => Regex.Match(Post("User/Register", new Dictionary<string, string>
                { ["username"] = name, ["email"] = name + "@example.com", ["password"] = "secret123" }), "\"token\":\"(\\w+)\"").Groups[1].Value;
            string ta = Token(a), tb = Token(b);
            // The first account creates an open team. Its id is read back from the server so that
            // the second account can join it with its own token.
            Post("Teams/CreateTeam", new Dictionary<string, string> { ["token"] = ta, ["teamname"] = "Team" + a, ["status"] = "Open" });
            int team = Game.Api.Teams.First(t => t.team_name == "Team" + a).team_id;
            Post("Teams/JoiningTeam", new Dictionary<string, string> { ["token"] = tb, ["teamid"] = team.ToString() });
        }
        using Game.OtherPlayer other = new Game.OtherPlayer();
        // The second account signs in on the other player first, ending with a wait so it runs
        // frames. The first account then signs in here, the same order that Pair uses.
        foreach (string name in new[] { b, a })
        {
            string[] signIn = { "click UserManager.setEnglish", "click UserManager.OpenLogin", "type UserManager.lemail " + name + "@example.com",
                "type UserManager.lpassword secret123", "click UserManager.LoginNow" };
            if (name == b) other.Do(signIn.Append("wait 2").ToArray());
            else
            {
                Game.Start();
                Game.Do(signIn);
            }
        }
        // A non-empty team_room shows that this player's team info has loaded.
        Game.Until(() => Game.InScene("Home") && UserManager.instance.Team_Info.team.team_room != "", 15, "Home with the team");
        RunOther(other, 0, "onSubscribeLobbyDone");
        // Waits until the AppWarp stub lists this player as subscribed to the lobby. Reading the
        // stub is done under its lock, and a user not yet known compares as false.
        Game.Until(() => { lock (Game.Warp) return Game.Warp.Users.GetValueOrDefault(a + "@example.com")?.Subscriptions.Contains(Game.Warp.Lobby) == true; }, 10, "the lobby");

        // Sends a message from the team chat screen, which is already open here.
        Game.Do("click GameManager.ShowChatScreen", "type ChatManager.messageInput2 Hello team", "click GameManager.SendTeamChatMessage");
        Game.Until(() => Game.Show("ChatScrollView").Contains("userMessage \"Hello team\""), 10, "my message in the team chat");
        // The sender's own unread count stays at 0, and the input field is cleared after sending.
        Assert.Equal("0", Game.The<ChatManager>().numberOfMessages.text);
        Assert.Equal("", Game.The<ChatManager>().messageInput2.text);
        // The teammate, whose chat is closed, counts the message as one unread.
        Assert.Contains("numberOfMessages \"1\"", Screen(other));
        other.Do("click GameManager.ShowChatScreen", "click ChatManager.resetChatMessage");
        string screen = Screen(other, 0.2);
        // Opening the chat shows the message exactly once, with the sender's name, and the unread
        // count drops to 0.
        Assert.Single(Regex.Matches(screen, "userName \"" + a + "\"\n *userMessage \"Hello team\""));
        Assert.Contains("numberOfMessages \"0\"", screen);
        Game.Do("click GameManager.goToLoginScreen", "wait 0.2"); // the next user on this device sees none of it
        // messages is static, so it is checked directly; logging out must leave it empty.
        Assert.Empty(ChatScrollView.messages);
    }

    // ---- the rules ----

    private static void Hear(ChatManager chat, string type, string text = "", string sender = "7")
    {
        // Builds a Message with room "42" and sender name "Rival", serializes it with JsonUtility,
        // and delivers it as a chat event from the rival. The frame then lets the UI react.
        Message m = new Message { message_type = type, message = text, sender_user_id = sender, sender_user_name = "Rival", room_id = "42" };
        chat.onChatReceived(new ChatEvent(Rival, JsonUtility.ToJson(m)));
        Engine.Frame();
    }

    [Fact]
    public void ChatManagerRoutesMessagesByType()
    {
        Game.RegisterToHome();
        ChatManager chat = Game.The<ChatManager>();
        GameManager gm = Game.The<GameManager>();
        string me = Me;

        // Messages for another player (or team) whose id begins with this one's are not for this one.
        Hear(chat, "Invite:" + me + "5:0");
        // With an id of 12, "Invite:125:0" is meant for player 125. The checks must match the
        // whole id, not just a prefix.
        Hear(chat, "Decline:" + me + "5");
        Hear(chat, "Accept:" + me + "5");
        // Team 4 must not react to messages for team 45, whose id begins with 4.
        UserManager.instance.Team_Info.team.team_id = 4;
        Hear(chat, "Contest:45");
        Hear(chat, "TeamMember:45");
        // None of the five screens that these messages could open has opened.
        Assert.False(gm.InvitationCanvas.activeSelf || gm.DeclinedCanvas.activeSelf || gm.StartGame.activeSelf || gm.AcceptContest.activeSelf || gm.memberJoin.activeSelf);

        // An invitation for this exact id opens the invitation canvas, stores the sender's id 75
        // as the other player, and saves room "42" as the last room opened.
        Hear(chat, "Invite:" + me + ":0", sender: "75");
        Assert.True(gm.InvitationCanvas.activeSelf);
        Assert.Equal("Rival invites you to play", gm.InviterName.text);
        Assert.Equal(75, UserManager.instance.otherPlayer.sebar_user_id);
        Assert.Equal("42", PlayerPrefs.GetString("lastopenedroomid"));
        Hear(chat, "Decline:" + me);
        Assert.True(gm.DeclinedCanvas.activeSelf);
        Assert.Equal("Rival declined your invitaton", gm.declinedName.text);

        // The team's chat is counted while the chat is closed; another team's is not shown.
        UserManager.instance.Team_Info.team.team_room = "Room" + me;
        Hear(chat, "Team:Room" + me, "Hi all");
        // A room name with an extra character belongs to another team, so the count stays at 1 and
        // that message is never listed.
        Hear(chat, "Team:Room" + me + "0", "Not yours");
        Assert.Equal("1", chat.numberOfMessages.text);
        // Opening the chat screen lists the counted message. The frame afterwards lets the list
        // fill in.
        gm.ShowChatScreen();
        Engine.Frame();
        Assert.Contains("userMessage \"Hi all\"", Game.Show("ChatScrollView"));
        Assert.DoesNotContain("Not yours", Game.Show("ChatScrollView"));
        Hear(chat, "Team:Room" + me, "Hi again"); // each message one item, in the list
        // No ChatItem is left at the scene root; every item is placed under the list.
        Assert.DoesNotContain(Engine.LiveObjects(), o => o.transform.parent == null && o.GetComponent<ChatItem>() != null);

        // A removal notice closes the team and chat screens of the removed member only.
        Game.Do("click GameManager.OnShowTeams", "click GameManager.ShowChatScreen");
        // The removal notice names a member whose id ends with this player's. The screens stay
        // open through the following half second.
        Hear(chat, "Team:Room" + me + "Remove", "9" + me);
        Game.Do("wait 0.5");
        Assert.True(gm.ChatCanvas.activeSelf);
        // A notice naming this exact id closes both the chat screen and the teams screen.
        Hear(chat, "Team:Room" + me + "Remove", me);
        Game.Until(() => !gm.ChatCanvas.activeSelf && !gm.TeamsCanvas.activeSelf, 5, "the screens closed");

        // An acceptance for this id opens the start screen, which shows "2".
        Hear(chat, "Accept:" + me);
        Assert.True(gm.StartGame.activeSelf);
        Assert.Equal("2", gm.StartGameTxt.text);
    }

    /// <summary>A match this player starts alone: it creates the room and waits for the rival it invited.</summary>
    private static DGameManager SoloMatch()
    {
        Game.RegisterToHome();
        // A made-up rival with id 99999 and the Rival e-mail, so chat events sent from Rival are
        // treated as coming from it.
        UserManager.instance.otherPlayer = new OnlineUser { sebar_user_id = 99999, sebar_user_name = "Rival", sebar_user_email = Rival };
        // With no room id, this player creates the room itself rather than joining one.
        UserManager.instance.room_id = null;
        UserManager.instance.selectedPlayingMode = UserManager.PlayingLevel.Multiplayer;
        // Loads the play scene directly in multiplayer mode; the next line waits for canStart.
        Game.The<GameManager>().LoadGameScene();
        Game.Until(() => Game.InScene("PlayScene") && UserManager.instance.canStart, 10, "the match");
        return Game.The<DGameManager>();
    }

    [Fact]
    public void MultiplayerControllerHandlesMatchMessages()
    {
        DGameManager g = SoloMatch();
        MultiplayerController mc = Game.The<MultiplayerController>();
        string me = Me;
        // MultiplayerController reads raw comma-separated text, not JSON, and a frame follows each
        // message.
        void Hear(string sender, string text) { mc.onChatReceived(new ChatEvent(sender, text)); Engine.Frame(); }

        // A Turn message naming this player leaves turn at 2 here.
        Hear(Rival, "Turn," + me);
        Assert.Equal(2, g.turn);
        // "2,0,0,0,0" from the rival puts a player 2 stone on 0 0.
        Hear(Rival, "2,0,0,0,0");
        Hear(UserManager.instance.UserData.user_data.sebar_user_email, "2,2,2,0,0"); // its own move comes back: already played
        Assert.Equal(2, g.boardPoints[0, 0].getOccupiedWith());
        Assert.Equal(0, g.boardPoints[2, 2].getOccupiedWith());
        // A message starting with 5 for point 0 0 makes that stone's free neighbours glow. The one
        // starting with 4 then moves it from 0 0 to 0 1.
        Hear(Rival, "5,0,0,0,0");
        Assert.True(g.boardPoints[0, 1].isGlowing() && g.boardPoints[0, 7].isGlowing() && g.boardPoints[1, 0].isGlowing());
        Hear(Rival, "4,0,0,0,1");
        Assert.Equal(0, g.boardPoints[0, 0].getOccupiedWith());
        Assert.Equal(2, g.boardPoints[0, 1].getOccupiedWith());

        // Its own pause sent to a rival whose id begins with its own comes back to it too.
        Hear(UserManager.instance.UserData.user_data.sebar_user_email, "Pause:" + me + "5");
        // The waiting panel stays hidden, because this pause was sent by this player itself.
        Assert.False(g.waitingPlayer.activeSelf);
        // A Pause from the rival for this exact id shows the waiting panel and starts the pause
        // timer. A Focus message clears both within the 1.2 s of frames that follow.
        Hear(Rival, "Pause:" + me);
        Assert.True(g.waitingPlayer.activeSelf && g.pauseTimer);
        Hear(Rival, "Focus:" + me);
        Game.Do("wait 1.2");
        Assert.False(g.waitingPlayer.activeSelf || g.pauseTimer);

        // Everything after the sender's name is the message, so the comma inside "Well played,
        // really" stays part of it.
        Hear(Rival, "fadelchat,Rival,Well played, really");
        string chat = Game.Show("ChatBoxFunctions");
        Assert.Contains("textR \"Well played, really\"", chat);
        Assert.Matches("_sender \"Rival\"\n *_message \"Well played, really\"", chat);
        Assert.Contains("counterTxt \"1\"", chat);

        // A Loser message for this player shows the losing UI, resets the mode to Idel, and sends
        // a Lose result to the server.
        Hear(Rival, "Loser," + me);
        Assert.True(g.MultiplayerLosserUI.activeSelf);
        Assert.Equal(UserManager.PlayingLevel.Idel, UserManager.instance.selectedPlayingMode);
        Game.Until(() => Recorded(me, "Lose"), 10, "the loss recorded");
        // The match is over: a late loser message or the rival leaving does not end it again.
        Hear(Rival, "Loser," + me);
        mc.onUserLeftRoom(null, Rival);
        // Neither the solo winner UI nor the solo losing UI opens after the match has ended.
        Assert.False(g.LosserUI.activeSelf || g.WinnerUI.activeSelf);
    }

    [Fact]
    public void AMatchWhoseRoomIsGoneEnds()
    {
        Game.RegisterToHome();
        UserManager.instance.otherPlayer = new OnlineUser { sebar_user_id = 99999, sebar_user_name = "Rival", sebar_user_email = Rival };
        // "gone" names a room that does not exist, so the match cannot go ahead and ends with the
        // losing UI.
        UserManager.instance.room_id = "gone";
        UserManager.instance.selectedPlayingMode = UserManager.PlayingLevel.Multiplayer;
        Game.The<GameManager>().LoadGameScene();
        Game.Until(() => Game.InScene("PlayScene") && Game.The<DGameManager>().MultiplayerLosserUI.activeSelf, 10, "the match ended");
    }

    [Fact]
    public void TurnTimerLosesAndAnAbsentRivalLoses()
    {
        // While the rival is away the turn timer stands; after 30 s away the rival has lost.
        DGameManager g = SoloMatch();
        // The rival's pause starts the absence count, and the turn timer stands while it runs.
        g.multiplayerController.onChatReceived(new ChatEvent(Rival, "Pause:" + Me));
        // 32 s of clock passes the 30 s limit, so this player wins and a Win is recorded.
        Game.Seconds(32);
        Assert.True(g.MultiplayerWinnerUI.activeSelf);
        Assert.False(g.MultiplayerLosserUI.activeSelf);
        Game.Until(() => Recorded(Me, "Win"), 10, "the win recorded");

        // A turn not played in 30 s loses the match.
        g = SoloMatch();
        // 29 s of an unplayed turn is not yet a loss. Two more seconds cross 30 s and the match is
        // lost.
        Game.Seconds(29);
        Assert.False(g.MultiplayerLosserUI.activeSelf);
        Game.Seconds(2);
        Assert.True(g.MultiplayerLosserUI.activeSelf);
        Game.Until(() => Recorded(Me, "Lose"), 10, "the loss recorded");
    }
}

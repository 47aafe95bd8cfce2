// Teams and team contests (browse, create, join, members, contests): the player in this process acts through the game; the
// other players post the game's own forms to the web API, or (for a match) run as a second game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZalvoLia;

/// <summary>
/// Each fact drives the one in-process game with Game.Do command strings and waits on its state
/// with Game.Until. The other players and their teams are made by posting to the test web API, and
/// their results are read back from Game.Api's lists. Each fact starts from a fresh home screen
/// (RegisterToHome or GuestHome) and makes its own users and teams under names from Name.
/// </summary>
public class TeamTests
{
    /// <summary>
    /// One client is shared by every Post call for the whole run and is never disposed.
    /// </summary>
    private static readonly HttpClient http = new HttpClient();
    /// <summary>
    /// Counter behind Name. It is incremented on every call and never reset, so no two names made
    /// in one process are the same.
    /// </summary>
    private static int names;

    /// <summary>
    /// Joins the stem, the counter (pre-incremented, so the first call gives 1), "x" and the
    /// process id modulo 1000. For example, the third call with "Owls" in process 12345 gives
    /// "Owls3x345".
    /// </summary>
    private static string Name(string stem) { return stem + ++names + "x" + Environment.ProcessId % 1000; }

    /// <summary>Posts a form to the web API as the game does.</summary>
    private static JsonNode Post(string path, params (string, object)[] fields)
    {
        // Each value becomes text by concatenation with "", so ints and strings go through alike
        // and a null value is sent as an empty string.
        FormUrlEncodedContent form = new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2 + "")));
        // Blocks on .Result. The address uses loopback and the port the in-process API reports, so
        // the API must already be listening.
        HttpResponseMessage reply = http.PostAsync("http://127.0.0.1:" + Game.Api.Port + "/ZalvoLia/api/v1/" + path, form).Result;
        // The HTTP status is never checked. The body is parsed as JSON whatever it is, and a body
        // that is not JSON makes the parse throw.
        return JsonNode.Parse(reply.Content.ReadAsStringAsync().Result);
    }

    /// <summary>Another player, registered through the web API: (token, id, email).</summary>
    private static (string token, int id, string email) NewUser(string name)
    {
        // SignedIn later logs in with this lower-cased address and the same fixed password.
        string email = name.ToLowerInvariant() + "@example.com";
        JsonNode r = Post("User/Register", ("username", name), ("email", email), ("password", "secret123"));
        // The caller gets the token to post as this user, the id the game shows in "(ID:n)"
        // labels, and the email for a second game's login.
        return ((string)r["token"], (int)r["user_data"]["sebar_user_id"], email);
    }

    /// <summary>A new player joins a new open team from the other teams' list: the team's owner and id.</summary>
    private static ((string token, int id, string email) owner, int team) JoinNewOpenTeam(string ownerName, string teamName)
    {
        // The owner exists only on the server. The in-process player, registered afresh just
        // below, is the one who joins.
        var owner = NewUser(Name(ownerName));
        string name = Name(teamName);
        // Open, because NewTeam's closed flag defaults to false.
        int t = NewTeam(owner.token, name);
        Game.RegisterToHome();
        Game.Do("click GameManager.OnShowTeams", "click BeginnerUI.OtherTeamsClick");
        // Team rows read "name(ID:id)", so matching the whole label finds exactly this team even
        // among others left on the server.
        Game.Until(() => TeamRows().Contains(name + "(ID:" + t + ")"), 10, "the open team");
        // Select turns the row's position into a "select OtherTeamsViewItem#n" command, and the
        // following join click acts on that selected row.
        Game.Do(Select<OtherTeamsViewItem>(i => i.getTeamId() == t), "click TeamMethods.OnJoinTeam");
        // Waits for both the user data and the loaded team info, so callers can go straight to the
        // member screen.
        Game.Until(() => Me.user_team == t && UserManager.instance.Team_Info.team.team_id == t, 10, "the team joined");
        return (owner, t);
    }

    private static int NewTeam(string token, string name, bool closed = false)
    {
        // A reply status of 0 means the team was made. Any other value fails the test here, before
        // the lookup.
        Assert.Equal(0, (int)Post("Teams/CreateTeam", ("token", token), ("teamname", name), ("status", closed ? "Closed" : "Open"))["status"]);
        // The id is found by name on the server's own list, which works because Name never repeats
        // a name.
        return TeamNamed(name).team_id;
    }

    /// <summary>
    /// Gives null when no team has the name, which the delete check relies on. UserWithId instead
    /// throws when the id is absent.
    /// </summary>
    private static WebApiServer.Team TeamNamed(string name) { return Game.Api.Teams.FirstOrDefault(t => t.team_name == name); }
    private static WebApiServer.User UserWithId(int id) { return Game.Api.Users.First(u => u.sebar_user_id == id); }
    /// <summary>
    /// The player's live user data. The rule facts assign into it directly to set up a member, a
    /// team and an id without the server.
    /// </summary>
    private static UserData Me { get { return UserManager.instance.UserData.user_data; } }

    private static List<T> Shown<T>() where T : Component
    {
        // Only components whose object is active in the hierarchy count, in the order
        // LiveComponents gives them. Select and the "#n" click commands number items by this
        // order.
        return Engine.LiveComponents().OfType<T>().Where(c => c.gameObject.activeInHierarchy).ToList();
    }

    /// <summary>The player's "select Type#n" for the shown item that matches.</summary>
    private static string Select<T>(Func<T, bool> which) where T : Component
    {
        // FindIndex gives -1 when nothing matches, making n 0 and failing the assert. Otherwise n
        // is 1-based, so the second shown match gives "select T#2".
        int n = Shown<T>().FindIndex(c => which(c)) + 1;
        Assert.True(n > 0, "no such " + typeof(T).Name + " shown");
        return "select " + typeof(T).Name + "#" + n;
    }

    /// <summary>
    /// Labels in the "name(ID:id)" form, for example "Owls3x345(ID:12)".
    /// </summary>
    private static List<string> TeamRows() { return Shown<OtherTeamsViewItem>().Select(t => t.TeamName.text).ToList(); }
    private static List<string> MemberRows() { return Shown<TeamMemberViewItem>().Select(m => m.MemberName.text).ToList(); }

    /// <summary>Runs frames with the clock moved on, for lists that refresh every few seconds.</summary>
    private static void UntilRefreshed(Func<bool> condition, string what)
    {
        // Each poll moves the engine clock on by a quarter second before checking, so a list's
        // periodic refresh comes due without waiting in real time.
        Game.Until(() => { Engine.Skip(0.25); return condition(); }, 20, what);
    }

    /// <summary>Types into the shown team search (no component holds that field, so no "type" command reaches it) and searches.</summary>
    private static void SearchTeams(string text)
    {
        // First throws if no shown input field is named "SearchTeams", so the team list must
        // already be open.
        InputField field = Shown<InputField>().First(i => i.name == "SearchTeams");
        field.text = text;
        // The field itself is selected as the target of the search click.
        Game.Do(Select<InputField>(i => i == field), "click TeamMethods.SearchTeams");
    }

    /// <summary>Lets the other game run (this one runs meanwhile) until it has printed the text.</summary>
    private static void Await(Game.OtherPlayer other, string text)
    {
        // Each pass lets the other game run one second and then waits up to 1.5 for the text. The
        // filter swallows a timeout only while i is under 20, so the 21st timeout ends the test.
        // Any other exception passes through at once.
        for (int i = 0; ; i++)
        {
            other.Do("wait 1");
            try { other.Saw(text, 1.5); return; }
            catch (TimeoutException) when (i < 20) { }
        }
    }

    private static Game.OtherPlayer SignedIn(string email)
    {
        // A second game. Callers own it and dispose it with using, which ends it.
        Game.OtherPlayer other = new Game.OtherPlayer();
        other.Do("click UserManager.setEnglish", "click UserManager.OpenLogin", "type UserManager.lemail " + email,
            "type UserManager.lpassword secret123", "click UserManager.LoginNow");
        // Returns only once the other game has printed that it joined the lobby with code 0, so
        // the caller's first commands reach a player who is logged in.
        Await(other, "onSubscribeLobbyDone : 0");
        return other;
    }

    /// <summary>The player (no team yet) creates one through the create-team screen.</summary>
    private static int CreateTeam(string name, bool closed = false)
    {
        // Needs a player with no team, since the create screen is reached from BeginnerUI.
        Game.Do("click GameManager.OnShowTeams", "click BeginnerUI.ViewCreateTeam", "type TeamMethods.TeamName " + name);
        // The toggle is set directly: on means a closed team.
        Game.The<TeamMethods>().Pri.isOn = closed;
        Game.Do("click TeamMethods.OnCreateTeam");
        // The team screen then reloads its lists for the new team.
        Game.Until(() => UserManager.instance.Team_Info.team.team_name == name && !Game.The<GameManager>().TeamsCanvas.activeSelf
            && Game.The<LoadTeamsScrollViews>().Members.Members.Length == 1, 10, "the team made");
        // The id is read from the player's user data, which the wait above has already shown to be
        // updated.
        return Me.user_team;
    }

    [Fact]
    public void TeamsAreBrowsedAndSearchedByNameOrId()
    {
        // Falcons is open and Owls closed, each owned by a fresh user, so the teamless player sees
        // both kinds.
        string falcons = Name("Falcons"), owls = Name("Owls");
        int f = NewTeam(NewUser(Name("Hawk")).token, falcons);
        int o = NewTeam(NewUser(Name("Kite")).token, owls, true);
        Game.RegisterToHome();
        Game.Do("click GameManager.OnShowTeams", "click BeginnerUI.OtherTeamsClick");
        // Both teams must appear. Other rows may come from earlier facts.
        Game.Until(() => TeamRows().Contains(owls + "(ID:" + o + ")") && TeamRows().Contains(falcons + "(ID:" + f + ")"), 10, "the teams");
        Assert.True(Game.The<BeginnerUI>().OtherTeams.activeInHierarchy);
        // Reloaded, the list holds each team once.
        int rows = TeamRows().Count;
        Game.Do("click LoadTeamsScrollViews.loadTeams", "wait 1");
        Assert.Equal(rows, TeamRows().Count);
        // Without a team, a closed team offers no Join.
        OtherTeamsViewItem closed = Shown<OtherTeamsViewItem>().First(t => t.getTeamId() == o);
        // For a player without a team, inviteTocontest is the row's join button, and it is hidden
        // only on the closed team.
        Assert.False(closed.inviteTocontest.gameObject.activeSelf);
        Assert.True(Shown<OtherTeamsViewItem>().First(t => t.getTeamId() == f).inviteTocontest.gameObject.activeSelf);
        // One member, the owner, out of the server's limit, e.g. "1/" + limit + " Members".
        Assert.Equal("1/" + WebApiServer.Data.team_max_members + " Members", closed.MembersNo.text);

        // Drops the last two characters, so the search is by part of the name. Only the full
        // Falcons row may come back.
        SearchTeams(falcons.Substring(0, falcons.Length - 2));
        Game.Until(() => TeamRows().SequenceEqual(new[] { falcons + "(ID:" + f + ")" }), 10, "the search by name");
        // Searching the id's digits returns only Owls.
        SearchTeams(o.ToString());
        Game.Until(() => TeamRows().SequenceEqual(new[] { owls + "(ID:" + o + ")" }), 10, "the search by id");
    }

    [Fact]
    public void ClosedTeamIsCreatedAndShownToItsOwner()
    {
        // Another team, so the other-teams list later has something to show besides the player's
        // own.
        string other = Name("Storks");
        int o = NewTeam(NewUser(Name("Ibis")).token, other);
        Game.RegisterToHome();
        // No server reached: the loading screen goes.
        string url = Constants.URL_CREATE_TEAM;
        try
        {
            // Port 1 on loopback gets the create request nowhere. The finally restores the address
            // even if the wait fails, so the later steps and other facts post to the real one.
            Constants.URL_CREATE_TEAM = "http://127.0.0.1:1/";
            Game.Do("click GameManager.OnShowTeams", "click BeginnerUI.ViewCreateTeam", "click TeamMethods.OnCreateTeam");
            // Only the loading screen is checked. Creating against the real address comes after.
            Game.Until(() => !Game.The<TeamMethods>().loadingScreen.activeSelf, 10, "the loading screen hidden");
        }
        finally { Constants.URL_CREATE_TEAM = url; }
        string name = Name("Cranes");
        // Made closed, so the server record below must say "Closed".
        int t = CreateTeam(name, true);
        WebApiServer.Team team = TeamNamed(name);
        Assert.Equal(t, team.team_id);
        Assert.Equal("Closed", team.team_status);
        // The creator is the in-process player's own id.
        Assert.Equal(Me.sebar_user_id, team.team_creator);

        Game.Do("click GameManager.OnShowTeams");
        // Because the player owns a team, the owner screen shows and the beginner one does not.
        Assert.True(Game.The<SelectTeamsUI>().OwnerUI.activeSelf);
        Assert.False(Game.The<SelectTeamsUI>().BeginnerUI.activeSelf);
        // The only member row is the owner's, in the "name(ID:id)" form.
        Game.Until(() => MemberRows().SequenceEqual(new[] { Me.sebar_user_name + "(ID:" + Me.sebar_user_id + ")" }), 10, "the owner's row");
        Assert.Equal(name + "(ID:" + t + ")", Game.The<TeamOwnerUI>().myTeamName.text);
        // A new team has had no contest: no report.
        Assert.False(Game.The<ContestReport>().gameObject.activeInHierarchy);
        // The owner's own row can't remove the owner.
        Assert.False(Shown<TeamMemberViewItem>()[0].transform.Find("Remove").gameObject.activeSelf);
        // Other teams leave out the player's own.
        Game.Do("click TeamOwnerUI.OtherTeamsClick");
        Game.Until(() => TeamRows().Contains(other + "(ID:" + o + ")"), 10, "the other teams");
        // The player's own team never appears among the other teams, though the list holds the one
        // made above.
        Assert.DoesNotContain(Shown<OtherTeamsViewItem>(), i => i.getTeamId() == t);
    }

    [Fact]
    public void OpenTeamIsJoinedAndInvitationsAnswered()
    {
        // Only the team id is kept; its owner plays no further part here.
        int r = JoinNewOpenTeam("Robin", "Robins").team;
        // The server's user record agrees with the game's.
        Assert.Equal(r, UserWithId(Me.sebar_user_id).user_team);
        Game.Do("click GameManager.OnShowTeams");
        Assert.True(Game.The<SelectTeamsUI>().MemberUI.activeSelf);
        // Two members: the owner and this player.
        Game.Until(() => Game.The<TeamMemberUI>().myTeamMembers.text == "2/" + WebApiServer.Data.team_max_members + " Members", 10, "the member's team");
        // ... and leaves it.
        Game.Do("click TeamMemberUI.ShowLeaveView", "click TeamMethods.OnDeleteTeamMember");
        Game.Until(() => Me.user_team == 0 && !Game.The<GameManager>().TeamsCanvas.activeSelf, 10, "the team left");
        // Leaving clears the team on the server too, not only in the game.
        Assert.Equal(0, UserWithId(Me.sebar_user_id).user_team);
        Assert.False(Game.The<TeamMemberUI>().LeaveView.activeSelf);

        // A new player, invited by two closed teams, rejects one and accepts the other.
        Game.RegisterToHome();
        // Kept as an id, since the invitations name this user.
        int me = Me.sebar_user_id;
        string jays = Name("Jays"), doves = Name("Doves");
        var a = NewUser(Name("Jay"));
        var b = NewUser(Name("Dove"));
        // Both teams are closed and each is owned by its inviter.
        int ja = NewTeam(a.token, jays, true), dv = NewTeam(b.token, doves, true);
        // Invitations are posted with the owners' tokens, so the player receives them only through
        // the game's notifications.
        Post("Teams/InviteMember", ("token", a.token), ("userid", me));
        Post("Teams/InviteMember", ("token", b.token), ("userid", me));
        Game.Do("click GameManager.OnShowTeams", "click BeginnerUI.NotificationsClick");
        // The notification list refreshes on a timer, so the clock is moved on until both
        // invitations show. The home counter must read 2 as well.
        UntilRefreshed(() => Shown<TeamInvitationViewItem>().Count == 2 && Game.The<GameManager>().invitationCounterTXTs.text == "2", "the two invitations");
        Assert.Equal("2", Game.The<TeamNotificationsScrollView>().notificationCounterTXT.text);
        // An invitation row's text is "You are invited to join " plus the team name.
        Assert.Equal("You are invited to join " + doves, Shown<TeamInvitationViewItem>().First(i => i.getTeamId() == dv).TeamName.text);
        Game.Do(Select<TeamInvitationViewItem>(i => i.getTeamId() == dv), "click TeamMethods.OnRejectTeam");
        // The server keeps the rejected invitation with the status "Rejected" rather than dropping
        // it.
        Game.Until(() => Game.Api.Invitations.Any(i => i.user_id == me && i.team_id == dv && i.status == "Rejected"), 10, "the rejection");
        Game.Do(Select<TeamInvitationViewItem>(i => i.getTeamId() == ja), "click TeamMethods.OnAcceptTeam");
        // Accepting makes the player a member at once and closes the teams canvas.
        Game.Until(() => Me.user_team == ja && !Game.The<GameManager>().TeamsCanvas.activeSelf, 10, "the invitation accepted");
        Assert.Equal(ja, UserWithId(me).user_team);
    }

    [Fact]
    public void OwnerListsSearchesInvitesRemovesAndDeletes()
    {
        Game.RegisterToHome();
        string name = Name("Swifts");
        // The player owns this open team.
        int t = CreateTeam(name);
        var m = NewUser(Name("Martin"));
        // Martin joins through the API, so the owner's list must pick him up on its own.
        Post("Teams/JoiningTeam", ("token", m.token), ("teamid", t));
        string wanted = Name("Swallow");
        // A user with no team, to be found by search and invited.
        var u = NewUser(wanted);
        Game.Do("click GameManager.OnShowTeams");
        string mine = Me.sebar_user_name + "(ID:" + Me.sebar_user_id + ")";
        // The owner and Martin.
        Game.Until(() => MemberRows().Count == 2, 10, "the members");
        TeamMemberViewItem row = Shown<TeamMemberViewItem>().First(i => i.getUserID() == m.id);
        // Only a row for another member offers Remove; the owner's own row does not.
        Assert.True(row.transform.Find("Remove").gameObject.activeSelf);
        Assert.False(Shown<TeamMemberViewItem>().First(i => i.getUserID() == Me.sebar_user_id).transform.Find("Remove").gameObject.activeSelf);

        // Search users by name and invite one.
        Game.Do("click GameManager.OnShowInviteUsersCanvas", "type TeamMethods.MemberSearch " + wanted, "click TeamMethods.SearchTeamMembers");
        Game.Until(() => MemberRows().Contains(wanted + "(ID:" + u.id + ")"), 10, "the user found");
        Game.Do(Select<TeamMemberViewItem>(i => i.getUserID() == u.id), "click TeamMethods.OnInviteUser");
        // An invitation the owner sends is "Pending" on the server until the user answers.
        Game.Until(() => Game.Api.Invitations.Any(i => i.team_id == t && i.user_id == u.id && i.status == "Pending"), 10, "the invitation");
        // Hidden again so the shown member rows are the team's, not the search results.
        Game.Do("click GameManager.HideInviteUsersCanvas");

        // Remove the member.
        Game.Do(Select<TeamMemberViewItem>(i => i.getUserID() == m.id), "click TeamMethods.OnDeleteTeamMember");
        // Removal clears Martin's team on the server and leaves only the owner's row.
        Game.Until(() => UserWithId(m.id).user_team == 0 && MemberRows().SequenceEqual(new[] { mine }), 10, "the member removed");

        // Delete the team.
        Game.Do("click TeamOwnerUI.ShowDeleteTeamView", "click TeamMethods.OnDeleteTeam");
        // Deleting the team clears the owner's membership as well.
        Game.Until(() => Me.user_team == 0, 10, "the team deleted");
        // The team no longer exists on the server.
        Assert.Null(TeamNamed(name));
        Assert.False(Game.The<TeamOwnerUI>().DeleteTeamView.activeSelf);
        Game.Do("click GameManager.OnShowTeams");
        // With no team, the beginner screen shows again.
        Assert.True(Game.The<SelectTeamsUI>().BeginnerUI.activeSelf);
    }

    [Fact]
    public void RemovedMemberIsToldThroughTheChat()
    {
        var (owner, t) = JoinNewOpenTeam("Finch", "Finches");
        // The second game logs in as the team's owner and is ended when the block exits.
        using (Game.OtherPlayer other = SignedIn(owner.email))
        {
            // The owner's list: the owner, then this player.
            other.Do("click GameManager.OnShowTeams", "wait 1.5", "select TeamMemberViewItem#2", "click TeamMethods.OnDeleteTeamMember", "wait 2");
            // Nothing here acts on the in-process player; only the second game's removal can clear
            // the team, so the limit is longer.
            Game.Until(() => Me.user_team == 0, 30, "the removal told");
        }
        Assert.Equal(0, UserWithId(Me.sebar_user_id).user_team);
        // The removal notice closes the teams canvas.
        Assert.False(Game.The<GameManager>().TeamsCanvas.activeSelf);
        Game.Do("click GameManager.OnShowTeams");
        Assert.True(Game.The<SelectTeamsUI>().BeginnerUI.activeSelf);
    }

    [Fact]
    public void ContestInvitationsAreSentAnsweredShownAndLeft()
    {
        Game.RegisterToHome();
        string lions = Name("Lions"), tigers = Name("Tigers"), bears = Name("Bears");
        // The player owns Lions, which will send and receive the challenges.
        int ta = CreateTeam(lions);
        var b = NewUser(Name("Tiger"));
        var c = NewUser(Name("Bear"));
        // Tigers is closed and Bears open, so both kinds can be challenged.
        int tb = NewTeam(b.token, tigers, true), tc = NewTeam(c.token, bears);

        // Invite a team (closed ones too) to a contest.
        Game.Do("click GameManager.OnShowTeams", "click TeamOwnerUI.OtherTeamsClick");
        Game.Until(() => TeamRows().Contains(tigers + "(ID:" + tb + ")"), 10, "the other teams");
        OtherTeamsViewItem row = Shown<OtherTeamsViewItem>().First(i => i.getTeamId() == tb);
        // For a team owner, inviteTocontest is the challenge button, and it shows on closed teams
        // too.
        Assert.True(row.inviteTocontest.gameObject.activeSelf);
        // A refused invitation says so.
        string url = Constants.URL_INVITE_TEAM;
        try
        {
            // An unknown path under the same server makes the challenge fail. The finally restores
            // the address whether or not the wait succeeds.
            Constants.URL_INVITE_TEAM = url + "Unknown";
            // Clicks the Bears row's challenge button by its 1-based position among the shown
            // rows.
            Game.Do("click OtherTeamsViewItem#" + (Shown<OtherTeamsViewItem>().FindIndex(i => i.getTeamId() == tc) + 1) + ".inviteToContest");
            Game.Until(() => Game.The<LoadTeamsScrollViews>().popupInstance.activeSelf, 10, "the message");
        }
        finally { Constants.URL_INVITE_TEAM = url; }
        Assert.Equal("The challenge could not be sent.", Game.The<LoadTeamsScrollViews>().messageInstance.text);
        Game.Do("click LoadTeamsScrollViews.HidePopup");
        // Tigers is challenged through the real address, using the same row object found earlier.
        Game.Do("click OtherTeamsViewItem#" + (Shown<OtherTeamsViewItem>().IndexOf(row) + 1) + ".inviteToContest");
        Game.Until(() => Game.The<LoadTeamsScrollViews>().popupInstance.activeSelf, 10, "the message");
        Assert.Equal("The challange has been sent Successfully.", Game.The<LoadTeamsScrollViews>().messageInstance.text);
        // After a sent challenge the row's button is disabled, so it cannot be sent twice.
        Assert.False(row.inviteTocontest.enabled);
        // The inviting team is team1 and the invited one team2. A new contest is "Pending" until
        // answered.
        Assert.Contains(Game.Api.Contests, x => x.team1_id == ta && x.team2_id == tb && x.team_constant_status == "Pending");

        // Two teams invite the player's: one is rejected, the other accepted.
        Post("Teams/InviteTeamToContest", ("token", c.token), ("teamid", ta), ("duration", "0 days"));
        Post("Teams/InviteTeamToContest", ("token", b.token), ("teamid", ta), ("duration", "3 days"));
        Game.Do("click LoadTeamsScrollViews.HidePopup", "click TeamOwnerUI.NotificationsClick");
        // Both contest invitations show after the refresh, and the home invitation counter becomes
        // active.
        UntilRefreshed(() => Shown<TeamInvitationViewItem>().Count == 2 && Game.The<GameManager>().invitationCounter.activeSelf, "the contest invitations");
        Assert.Equal("2", Game.The<GameManager>().invitationCounterTXTs.text);
        // These are the server's own objects, so later status changes on the server show through
        // these references.
        WebApiServer.Contest fromBears = Game.Api.Contests.First(x => x.team1_id == tc), fromTigers = Game.Api.Contests.Last(x => x.team1_id == tb);
        // In a contest invitation row, getTeamId gives the contest's team_constant_id, not a team
        // id.
        Assert.Equal(bears + " invites you to join contest.", Shown<TeamInvitationViewItem>().First(i => i.getTeamId() == fromBears.team_constant_id).TeamName.text);
        Game.Do(Select<TeamInvitationViewItem>(i => i.getTeamId() == fromBears.team_constant_id), "click TeamMethods.OnRejectTeamContestInvitation");
        // The server keeps the rejected contest with the status "Rejected".
        Game.Until(() => fromBears.team_constant_status == "Rejected", 10, "the rejection");
        Game.Do(Select<TeamInvitationViewItem>(i => i.getTeamId() == fromTigers.team_constant_id), "click TeamMethods.OnAcceptTeamContestInvitation");
        // Accepting loads the contest into currentContest.
        Game.Until(() => UserManager.instance.currentContest?.contest_data.team_constant_id == fromTigers.team_constant_id, 10, "the contest");
        // Accepted, the Tigers contest is "Running" on the server.
        Assert.Equal("Running", fromTigers.team_constant_status);

        // The status: the contest, its end, play and leave; no invitations, inviting members or deleting meanwhile.
        TeamOwnerUI owner = Game.The<TeamOwnerUI>();
        // One short wait lets the owner screen apply the new contest before its state is read.
        Game.Do("wait 0.1");
        Assert.True(owner.MyTeam.activeSelf);
        Assert.Equal("Contest with " + tigers + " will end at", owner.myTeamContest.text);
        // A three-day contest read a moment after it starts has 2 days, 23 hours and 59 minutes
        // left, plus seconds.
        Assert.StartsWith("2 days, 23h:59m:", owner.myTeamContestTime.text);
        Assert.True(owner.contestPlayButton.gameObject.activeSelf && owner.leaveChallenge.gameObject.activeSelf);
        // While the contest runs, inviting members, deleting the team and opening notifications
        // are all unavailable.
        Assert.False(owner.inviteMembersButton.gameObject.activeSelf || owner.deleteTeamPlayButton.gameObject.activeSelf || owner.NotificationsButton.enabled);

        // Leave the contest: it ends, and the team screen shows its report.
        Game.Do("click GameManager.LeaveChallenge");
        // Leaving ends the contest both on the server and in the player's loaded copy.
        Game.Until(() => fromTigers.team_constant_status == "Ended" && UserManager.instance.currentContest?.contest_data.team_constant_status == "Ended", 10, "the contest left");
        Game.Do("click GameManager.OnShowTeams", "wait 0.1");
        Assert.False(owner.contestPlayButton.gameObject.activeSelf || owner.myTeamContestGameObject.activeSelf);
        Assert.True(owner.inviteMembersButton.gameObject.activeSelf && owner.NotificationsButton.enabled);
        // Once the contest has ended, the report appears on the team screen.
        Assert.True(Game.The<ContestReport>().gameObject.activeInHierarchy);

        // An invitation rejected after that contest ended.
        Post("Teams/InviteTeamToContest", ("token", c.token), ("teamid", ta), ("duration", "1 days"));
        Game.Do("click TeamOwnerUI.NotificationsClick");
        UntilRefreshed(() => Shown<TeamInvitationViewItem>().Count == 1, "the new invitation");
        // Selects the only row shown and rejects it.
        Game.Do(Select<TeamInvitationViewItem>(i => true), "click TeamMethods.OnRejectTeamContestInvitation", "wait 1");
        // The newest contest on the server is this last Bears invitation.
        Assert.Equal("Rejected", Game.Api.Contests.Last().team_constant_status);
        // No exception was raised in the engine at any point in this fact.
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ContestRoundIsPlayedAgainstTheOtherTeamAndScored()
    {
        string wolves = Name("Wolves"), foxes = Name("Foxes"), fox = Name("Fox");
        // Fox owns Foxes and later plays the round in the second game.
        var q = NewUser(fox);
        int tb = NewTeam(q.token, foxes);
        Game.RegisterToHome();
        // The player registers only after Foxes exists, then makes Wolves.
        int ta = CreateTeam(wolves);
        string me = Me.sebar_user_name;
        Game.Do("click GameManager.OnShowTeams", "click TeamOwnerUI.OtherTeamsClick");
        Game.Until(() => TeamRows().Contains(foxes + "(ID:" + tb + ")"), 10, "the other teams");
        Game.Do("click OtherTeamsViewItem#" + (Shown<OtherTeamsViewItem>().FindIndex(i => i.getTeamId() == tb) + 1) + ".inviteToContest");
        WebApiServer.Contest contest = null;
        // Keeps the server's contest object once the challenge reaches the server; later asserts
        // read its live status and score.
        Game.Until(() => (contest = Game.Api.Contests.LastOrDefault(x => x.team1_id == ta)) != null, 10, "the invitation");
        // Fox accepts through the API, so the player must reload the contest to learn of it.
        Post("Teams/AcceptOrRejectTeamContestInvitation", ("token", q.token), ("team_constant_id", contest.team_constant_id), ("status", "Accepted"));
        Game.Do("click TeamMethods.loadContest");
        Game.Until(() => UserManager.instance.currentContest?.contest_data.team_constant_status == "Running", 10, "the contest");
        // The reload returns to the team screen before the status is read.
        Game.Until(() => Game.The<GameManager>().TeamsCanvas.activeSelf, 5, "the team screen back");
        Game.Do("click GameManager.OnShowTeams", "wait 0.1");
        // The countdown line names the rival team.
        Assert.Equal("Contest with " + foxes + " will end at", Game.The<TeamOwnerUI>().myTeamContest.text);

        // The other team's members, each to play a round against.
        Game.Do("click GameManager.getTeamMembers");
        // Foxes has only its owner, so one rival row.
        Game.Until(() => Shown<ContestTeamMember>().Count == 1, 10, "the other team's members");
        ContestTeamMember rival = Shown<ContestTeamMember>()[0];
        Assert.Equal(fox + "(ID:" + q.id + ")", rival.MemberName.text);
        // No round has been played yet, so the rival row offers an invite.
        Assert.True(rival.inviteButton.gameObject.activeSelf);

        // The second game signs in as Fox and is ended when the block exits.
        using (Game.OtherPlayer other = SignedIn(q.email))
        {
            Game.Do("click ContestTeamMember.InviteUserToPlay");
            Game.Until(() => Game.The<GameManager>().waitingCanvas.activeSelf, 10, "the invitation sent");
            // Sending a contest invite stores 1 under "contest" in PlayerPrefs.
            Assert.Equal(1, PlayerPrefs.GetInt("contest"));
            other.Do("wait 1");
            // The second game prints the invitation it received, carrying Fox's id.
            other.Saw("Invite:" + q.id + ":1");
            other.Do("click GameManager.acceptInvitation", "wait 5");
            // The round starts in the play scene; the rival then leaves it, which wins the round.
            Game.Until(() => Game.InScene(Scenes.PlaySceneNames[0]) && Game.The<DGameManager>().contestRound.roundid > 0, 30, "the round");
            // The server's round has Fox as player 2, so the inviter is player 1.
            Assert.Contains(Game.Api.Rounds, r => r.single_constant_id == Game.The<DGameManager>().contestRound.roundid && r.single_constant_player2_id == q.id);
            // Fox must be in the room before leaving it, or leaving would not count against the
            // round.
            Await(other, "onSubscribeRoomDone : 0");
            other.Do("click DGameManager.goHomeAndLose", "wait 1");
            // Scoring this one round ends the contest on the server.
            Game.Until(() => contest.team_constant_status == "Ended", 20, "the round scored");
        }
        // The player won because the rival left.
        Assert.Equal(Me.sebar_user_id, Game.Api.Rounds.Last(r => r.team_constant_id == contest.team_constant_id).player_id_winner);
        // Wolves, as the inviting team, is team1 and gets the point.
        Assert.Equal(1, contest.team1_score);
        Assert.True(Game.The<DGameManager>().MultiplayerWinnerUI.activeSelf);

        // Back home, the team screen reports the contest.
        Game.Do("click DGameManager.goHome");
        Game.Until(() => Game.InScene("Home") && UserManager.instance.currentContest?.contest_data.team_constant_status == "Ended", 10, "the contest ended");
        Game.Do("click GameManager.OnShowTeams", "wait 0.1");
        ContestReport report = Game.The<ContestReport>();
        Assert.True(report.gameObject.activeInHierarchy);
        // The report fields in order: first team, second team, their scores, then the count of
        // rounds, e.g. "Wolves… Foxes… 1 0 1".
        Assert.Equal(wolves + " " + foxes + " 1 0 1", string.Join(" ", new[] { report.firstTeamName, report.SecondTeamName, report.firstTeamScore, report.secondTeamScore, report.rounds }.Select(x => x.text)));
        Game.Until(() => Shown<ContestRoundItem>().Count == 1, 5, "the round's row");
        // The round's row names its winner by user name.
        Assert.Equal(me, Shown<ContestRoundItem>()[0].winner.text);
    }

    // ---- the rules ----

    [Fact]
    public void MemberScreenFollowsTheContestStatus()
    {
        // A guest home screen with no server data, so every value below is set by hand.
        Game.GuestHome();
        Me.user_team = 7;
        Me.sebar_user_id = 3;
        // The creator is 4, not the player's 3, so the player is an ordinary member and the member
        // screen shows.
        UserManager.instance.Team_Info.team.team_creator = 4;
        string now = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"), later = DateTime.UtcNow.AddHours(2).ToString("yyyy-MM-dd HH:mm:ss");
        Contest data = new Contest
        {
            team_constant_status = "Running", team1_id = 9, team2_id = 7, first_team_name = "Rivals", second_team_name = "Us",
            created_at = now, start_contest = now, end_contest = later, team1_score = 2, total_rounds_no = 3, remaining_rounds_no = 1
        };
        // A contest with no rounds yet.
        UserManager.instance.currentContest = new ContestResponse { contest_data = data, contest_rounds = new ContestRound[0] };
        Game.Do("click GameManager.OnShowTeams");
        TeamMemberUI member = Game.The<TeamMemberUI>();
        Assert.True(Game.The<SelectTeamsUI>().MemberUI.activeSelf);
        Assert.Equal("Contest with Rivals will end at", member.myTeamContest.text);
        // The contest ends two hours after now, so the countdown begins "1h:59m:".
        Assert.StartsWith("1h:59m:", member.myTeamContestTime.text);
        Assert.True(member.contestPlayButton.gameObject.activeSelf);
        // A member cannot leave while a contest runs.
        Assert.False(member.leaveTeamButton.gameObject.activeSelf);

        // Ended: the report, once, and leaving is possible again.
        data.team_constant_status = "Ended";
        Game.Do("wait 0.1");
        Assert.False(member.myTeamContestGameObject.activeSelf || member.contestPlayButton.gameObject.activeSelf);
        Assert.True(member.leaveTeamButton.gameObject.activeSelf);
        ContestReport report = Game.The<ContestReport>();
        Assert.True(report.gameObject.activeInHierarchy);
        // The first team scores 2 and the second, left unset, 0. The last field reads 2.
        Assert.Equal("Rivals Us 2 0 2", string.Join(" ", new[] { report.firstTeamName, report.SecondTeamName, report.firstTeamScore, report.secondTeamScore, report.rounds }.Select(x => x.text)));
        Game.Do("click ContestReport.HideReport", "wait 0.1");
        // Once hidden, the report is not shown again on the following frame.
        Assert.False(report.gameObject.activeSelf);

        // An empty contest (as the serialized one before any is loaded) shows none.
        UserManager.instance.currentContest.contest_data = new Contest { team_constant_status = "", created_at = "" };
        Game.Do("wait 0.1");
        Assert.False(member.myTeamContestGameObject.activeSelf || member.contestPlayButton.gameObject.activeSelf);

        // No contest.
        member.leaveTeamButton.gameObject.SetActive(false);
        // With no contest at all, the screen must still update without failing.
        UserManager.instance.currentContest = null;
        Game.Do("wait 0.1");
        Assert.True(member.leaveTeamButton.gameObject.activeSelf);
        Assert.False(member.contestPlayButton.gameObject.activeSelf || member.myTeamContest.gameObject.activeSelf);
    }

    [Fact]
    public void TeamAndContestNoticesReachTheirTeamOnly()
    {
        Game.RegisterToHome();
        // The player's team is 40 and the loaded contest 70, to match the notices below.
        UserManager.instance.Team_Info.team.team_id = 40;
        UserManager.instance.currentContest = new ContestResponse { contest_data = new Contest { team_constant_id = 70 } };
        ChatManager chat = Game.The<ChatManager>();
        GameManager gm = Game.The<GameManager>();
        void Notice(string type, string sender)
        {
            Message m = new Message { message_type = type, sender_user_id = sender, sender_user_name = "Zed" };
            chat.onChatReceived(new com.shephertz.app42.gaming.multiplayer.client.events.ChatEvent("zed@example.com", JsonUtility.ToJson(m)));
        }
        // The sender ids in messages are strings, so the player's id is compared as text.
        string me = Me.sebar_user_id + "";
        // Another team's notices, and the player's own, show nothing.
        Notice("TeamMember:41", "999");
        // Team notices sent by the player themself show nothing.
        Notice("TeamMember:40", me);
        Notice("Contest:40", me);
        // A leave notice for contest 71 is not the loaded contest 70.
        Notice("Leave:71", "999");
        // None of the four notices above showed a panel.
        Assert.False(gm.memberJoin.activeSelf || gm.AcceptContest.activeSelf || gm.LeaveContest.activeSelf);
        Notice("TeamMember:40", "999");
        Assert.True(gm.memberJoin.activeSelf);
        // The join notice starts with the sender's name.
        Assert.StartsWith("Zed", gm.memberJoinTxt.text);
        Notice("Contest:40", "999");
        Assert.True(gm.AcceptContest.activeSelf);
        // A leave notice matches on the contest id, not the team id.
        Notice("Leave:70", "999");
        Assert.True(gm.LeaveContest.activeSelf);
    }

    [Fact]
    public void RivalRowsShowTheirRound()
    {
        // A guest home screen, with the player's id set by hand to 3.
        Game.GuestHome();
        Me.sebar_user_id = 3;
        // One row is reused for every case.
        ContestTeamMember row = Game.The<ContestTeamMember>();
        Members rival = new Members { sebar_user_id = 8, sebar_user_name = "Rival" }, other = new Members { sebar_user_id = 9, sebar_user_name = "Other" };
        string Shows(Members m, params ContestRound[] rounds)
        {
            // Each case gets a fresh contest holding only the given rounds.
            UserManager.instance.currentContest = new ContestResponse { contest_data = new Contest(), contest_rounds = rounds };
            // Reset before each case so an earlier case's flag cannot carry over.
            row.played = false;
            row.setData(m);
            // Names the row's objects that are active, in the order inviteButton, ingameTXT,
            // winTXT, loseTXT, joined by commas.
            return string.Join(",", new Component[] { row.inviteButton, row.ingameTXT, row.winTXT, row.loseTXT }.Where(c => c.gameObject.activeSelf).Select(c => c.name));
        }
        ContestRound Round(int p1, int p2, string status, int winner = 0)
        {
            // A winner of 0 means no winner is set.
            return new ContestRound { single_constant_player1_id = p1, single_constant_player2_id = p2, single_constant_status = status, player_id_winner = winner };
        }
        // Player 3 plays neither side of that round, so the other member can be invited.
        Assert.Equal("inviteButton", Shows(other, Round(8, 4, "running")));
        Assert.Equal("ingameTXT", Shows(rival, Round(3, 8, "running")));
        // The labels give the rival's result: rival 8 won, so winTXT.
        Assert.Equal("winTXT", Shows(rival, Round(3, 8, "ended", 8)));
        // Player 3 won, so the rival's row shows loseTXT.
        Assert.Equal("loseTXT", Shows(rival, Round(8, 3, "ended", 3)));
        // A round between two other players does not change the rival's row.
        Assert.Equal("ingameTXT", Shows(rival, Round(3, 8, "running"), Round(5, 6, "ended", 5)));
        // Once the player has played a round, no one else can be invited.
        Assert.Equal("", Shows(other, Round(3, 8, "ended", 3)));
    }
}

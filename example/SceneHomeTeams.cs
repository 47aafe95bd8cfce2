// Home's teams screens: browsing and searching teams, the team, its members and invitations,
// and team contests. The list items are inactive templates that the lists clone beside
// themselves; the round rows of the contest report come from a prefab.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    private static void HomeTeams(GameManager gm, Camera cam)
    {
        LoadTeamsScrollViews teams = cam.gameObject.AddComponent<LoadTeamsScrollViews>();
        gm.TeamsCanvas = Obj("TeamsCanvas", gm.gameObject);
        SelectTeamsUI select = gm.TeamsCanvas.AddComponent<SelectTeamsUI>();
        select.CM = cam;
        TeamMethods methods = gm.TeamsCanvas.AddComponent<TeamMethods>();
        methods.CM = cam;
        methods.GM = gm.gameObject;
        methods.loadingScreen = Obj("loadingScreen", gm.TeamsCanvas, false);
        methods.loadingMessage = Label("loadingMessage", methods.loadingScreen, "");
        teams.popupInstance = Obj("MessagePopup", gm.TeamsCanvas, false);
        teams.messageInstance = Label("message", teams.popupInstance, "");

        // The team notices (popups) and the invitations badge.
        gm.memberJoin = Obj("memberJoin", gm.gameObject, false);
        gm.memberJoinTxt = Add<Text>("memberJoinTxt", gm.memberJoin);
        gm.AcceptContest = Obj("AcceptContest", gm.gameObject, false);
        gm.acceptChallegTxt = Add<Text>("acceptChallegTxt", gm.AcceptContest);
        gm.LeaveContest = Obj("LeaveContest", gm.gameObject, false);
        gm.LeaveContestTxt = Add<Text>("LeaveContestTxt", gm.LeaveContest);
        gm.invitationCounter = Obj("invitationCounter", gm.gameObject, false);
        gm.invitationCounterTXTs = Add<Text>("invitationCounterTXTs", gm.invitationCounter);

        // No team: my team (create one), other teams to join, invitations to join.
        select.BeginnerUI = Obj("BeginnerUI", gm.TeamsCanvas, false);
        BeginnerUI beginner = select.BeginnerUI.AddComponent<BeginnerUI>();
        beginner.MyTeam = Obj("MyTeam", select.BeginnerUI);
        Caption(beginner.MyTeam, "You are not in a team yet", "أنت لست في فريق بعد");
        beginner.OtherTeams = Obj("OtherTeams", select.BeginnerUI);
        teams.BeginnerOtherTeamsPrefab = TeamItem(beginner.OtherTeams, "Join", "Join", "انضم");
        teams.BeginnerOtherTeamsPrefab.GetComponent<OtherTeamsViewItem>().isNoTeam = true;
        beginner.Notifications = Notifications(select.BeginnerUI);
        beginner.CreateTeam = Obj("CreateTeam", select.BeginnerUI, false);
        methods.TeamName = ArabicInput("TeamName", beginner.CreateTeam);
        methods.Pri = Add<Toggle>("Pri", beginner.CreateTeam);
        methods.PriAR = Add<Toggle>("PriAR", beginner.CreateTeam);
        beginner.AddMembers = Obj("AddMembers", select.BeginnerUI, false);

        // A member: the team and its members, other teams, leaving.
        select.MemberUI = Obj("MemberUI", gm.TeamsCanvas, false);
        TeamMemberUI member = select.MemberUI.AddComponent<TeamMemberUI>();
        member.MyTeam = Obj("MyTeam", select.MemberUI);
        member.myTeamContestGameObject = Obj("myTeamContestGameObject", select.MemberUI);
        member.myTeamContestTime = Add<Text>("myTeamContestTime", member.myTeamContestGameObject);
        teams.MemberTeamDetails = Obj("TeamDetails", member.MyTeam);
        teams.MemberTeamMemberPrefab = MemberItem(Obj("Members", member.MyTeam), false);
        member.OtherTeams = Obj("OtherTeams", select.MemberUI);
        teams.MemberOtherTeamsPrefab = TeamItem(member.OtherTeams, "InviteToContest", "Invite to a contest", "ادع لمسابقة");
        teams.MemberOtherTeamsPrefab.GetComponent<OtherTeamsViewItem>().inviteTocontest.gameObject.SetActive(false);
        member.LeaveView = Obj("LeaveView", select.MemberUI, false);
        Caption(member.LeaveView, "Leave the team?", "مغادرة الفريق؟");
        methods.sureLeaveScreen = member.LeaveView;

        // The owner: as a member, with invitations to contests, removing members and deleting.
        select.OwnerUI = Obj("OwnerUI", gm.TeamsCanvas, false);
        TeamOwnerUI owner = select.OwnerUI.AddComponent<TeamOwnerUI>();
        owner.MyTeam = Obj("MyTeam", select.OwnerUI);
        owner.myTeamContestGameObject = Obj("myTeamContestGameObject", select.OwnerUI);
        owner.myTeamContestTime = Add<Text>("myTeamContestTime", owner.myTeamContestGameObject);
        teams.OwnerTeamDetails = Obj("TeamDetails", owner.MyTeam);
        teams.OwnerTeamMemberPrefab = MemberItem(Obj("Members", owner.MyTeam), true);
        owner.OtherTeams = Obj("OtherTeams", select.OwnerUI);
        teams.OwnerOtherTeamsPrefab = TeamItem(owner.OtherTeams, "InviteToContest", "Invite to a contest", "ادع لمسابقة");
        owner.Notifications = Notifications(select.OwnerUI);
        owner.DeleteTeamView = Obj("DeleteTeamView", select.OwnerUI, false);
        Caption(owner.DeleteTeamView, "Delete the team?", "حذف الفريق؟");
        methods.sureDeleteScreen = owner.DeleteTeamView;

        // The contest report (both team screens show it when a contest ends).
        ContestReport report = Add<ContestReport>("ContestReport", gm.TeamsCanvas, false);
        report.parentObject = Obj("Rounds", report.gameObject);
        report.roundPrefab = Engine.NewPrefab("ContestRoundItem");
        report.roundPrefab.AddComponent<ContestRoundItem>();
        owner.ContestReportobj = member.ContestReportobj = report.gameObject;

        // Inviting users to the team: the user search.
        gm.InviteUsersCanvas = Obj("InviteUsersCanvas", gm.gameObject, false);
        methods.MemberSearch = Add<InputField>("MemberSearch", gm.InviteUsersCanvas);
        teams.SearchUserPrefab = MemberItem(Obj("Users", gm.InviteUsersCanvas), false);

        // The other team's members in a contest, to play a round against (the first row is the template).
        gm.TeamMemberCanvas = Obj("TeamMemberCanvas", gm.gameObject, false);
        ATeamMembers rivals = gm.TeamMemberCanvas.AddComponent<ATeamMembers>();
        rivals.CM = cam;
        rivals.parentObject = Obj("Members", gm.TeamMemberCanvas);
        ContestTeamMember rival = Add<ContestTeamMember>("ContestMemberItem", rivals.parentObject, false);
        rival.winTXT = Label("winTXT", rival.gameObject, "Win", false);
        rival.loseTXT = Label("loseTXT", rival.gameObject, "Lose", false);
        rival.ingameTXT = Label("ingameTXT", rival.gameObject, "In game", false);
        rivals.User_Prefab = rival.gameObject;
    }

    /// <summary>A team's row: its name, members and rank, and its button (join, or invite to a contest; members have none).</summary>
    private static GameObject TeamItem(GameObject tab, string button, string english, string arabic)
    {
        Add<InputField>("SearchTeams", tab);
        OtherTeamsViewItem item = Add<OtherTeamsViewItem>("TeamItem", Obj("Teams", tab), false);
        item.inviteTocontest = Add<Button>(button, item.gameObject);
        ArabicScript caption = Add<Text>("Text", item.inviteTocontest.gameObject).gameObject.AddComponent<ArabicScript>();
        caption.englishWord = english;
        caption.arabicWord = arabic;
        item.inviteTocontestText = caption.GetComponent<Text>();
        return item.gameObject;
    }

    /// <summary>A member or user row; the owner's rows can remove the member.</summary>
    private static GameObject MemberItem(GameObject list, bool remove)
    {
        TeamMemberViewItem item = Add<TeamMemberViewItem>("MemberItem", list, false);
        if (remove) Add<Button>("Remove", item.gameObject);
        return item.gameObject;
    }

    /// <summary>The invitations tab: team invitations without a team, contest invitations in one.</summary>
    private static GameObject Notifications(GameObject ui)
    {
        GameObject tab = Obj("Notifications", ui);
        TeamNotificationsScrollView list = tab.AddComponent<TeamNotificationsScrollView>();
        TeamInvitationViewItem item = Add<TeamInvitationViewItem>("InvitationItem", Obj("Invitations", tab), false);
        item.accepted = Add<Button>("Accept", item.gameObject);
        Add<Button>("Reject", item.gameObject);
        list.TeamInvitation_Prefab = item.gameObject;
        list.notificationCounter = Obj("notificationCounter", tab, false);
        list.notificationCounterTXT = Add<Text>("notificationCounterTXT", list.notificationCounter);
        return tab;
    }
}

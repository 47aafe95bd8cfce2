// Home's online players, invitations, chat and teams screens.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    private static void HomeTeams(GameManager gm, Camera cam, bool signedIn)
    {
        LoadTeamsScrollViews teams = cam.gameObject.AddComponent<LoadTeamsScrollViews>();
        gm.TeamsCanvas = Obj("TeamsCanvas", gm.gameObject);
        SelectTeamsUI select = gm.TeamsCanvas.AddComponent<SelectTeamsUI>();
        select.CM = cam;
        TeamMethods methods = gm.TeamsCanvas.AddComponent<TeamMethods>();
        methods.CM = cam;
        methods.GM = gm.gameObject;
        if (signedIn) gm.chatManager = Add<ChatManager>("ChatManager");

        gm.OnlinePlayersCanvas = Obj("OnlinePlayersCanvas", gm.gameObject, false);
        OnlineUsersScrollView online = gm.OnlinePlayersCanvas.AddComponent<OnlineUsersScrollView>();
        online.CM = cam;
        online.User_Prefab = Obj("OnlineUserItem", gm.OnlinePlayersCanvas, false);
        online.User_Prefab.AddComponent<OnlineUserItem>().manager = gm;
    }
}

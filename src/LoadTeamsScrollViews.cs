/*
 * Fills the teams screen from the server with a list of other teams. When the signed-in user
 * belongs to a team, it also shows that team's header and member rows. Start or loadTeams clears
 * the spawned rows and runs LoadAllTeams, which fetches all teams. For a team member, it then goes
 * through LoadTeamOwnerDetails to LoadTeamMembers before filling the other-teams list. Row prefabs
 * are chosen by whether the user has a team and whether they created it, using UserManager's user
 * data and Team_Info. Each spawned row is a clone of a template placed under the template's parent
 * and tracked in a list, so the reset methods can destroy it.
 */
using ArabicSupport;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ZalvoLia;

public class LoadTeamsScrollViews : MonoBehaviour {

    public GameObject BeginnerOtherTeamsPrefab, OwnerOtherTeamsPrefab, MemberOtherTeamsPrefab;
    public GameObject OwnerTeamMemberPrefab, MemberTeamMemberPrefab;
    public GameObject OwnerTeamDetails, MemberTeamDetails,SearchUserPrefab;
    public TeamMembers SearchUsers;
    public AllTeams allTeams;
    /// <summary>
    /// These lists hold clones from OthersScrollViewFiller, TeamMembersFiller and
    /// SearchMembersFiller respectively; only objects in them are destroyed on reset.
    /// </summary>
    List<GameObject> _teams;
    List<GameObject> _members;
    List<GameObject> _searchUsers;
    public TeamMembers Members;
    /// <summary>
    /// A shared popup and its text, handed to every other-team row so invite results show in one
    /// place.
    /// </summary>
    public GameObject popupInstance;
    public Text messageInstance;

    void Awake()
    {
        _teams = new List<GameObject>();
        _members = new List<GameObject>();
        _searchUsers = new List<GameObject>();
    }
    public void Start()
    {
        // Gives allTeams a value before the request returns; a successful response replaces it.
        allTeams = new AllTeams();
        ResetOtherTeams();
        ResetMembers();
        
        StartCoroutine(LoadAllTeams());
        popupInstance.SetActive(false);
    }

    public void loadTeams()
    {
        // Unlike a fresh scene load, search result rows are not cleared here.
        ResetOtherTeams();
        ResetMembers();
        StartCoroutine(LoadAllTeams());
    }
    IEnumerator LoadAllTeams()
    {
        UnityWebRequest www = UnityWebRequest.Get(Constants.URL_GET_ALL_TEAMS);

        // The screen fills only after the request completes; on a network or HTTP error nothing is
        // shown.
        yield return www.Send();
        // Any HTTP status of 400 or above is treated like a network failure, and nothing is
        // filled.
        if (www.isNetworkError || www.responseCode >= 400)
        {
            Debug.Log("Error www ");

        }
        else
        {
            Debug.Log("LoadAllTeams: " + www.downloadHandler.text.ToString());
            allTeams = JsonUtility.FromJson<AllTeams>(www.downloadHandler.text.ToString());
            // A user_team of 0 means no team, so only the other-teams list is filled.
            if (UserManager.instance.UserData.user_data.user_team != 0)
            {

                LoadTeamOwnerDetails();
            }
            
            OthersScrollViewFiller();
        }
        www.Dispose();
    }

    void LoadTeamOwnerDetails()
    {

        GameObject _teamDetailsPrefab = null;
        // The two conditions are opposites, so one header is always chosen: the team creator gets
        // the owner header and anyone else the member header.
        if (UserManager.instance.UserData.user_data.sebar_user_id == UserManager.instance.Team_Info.team.team_creator)
        {
            _teamDetailsPrefab = OwnerTeamDetails;
        }

        else if (UserManager.instance.UserData.user_data.sebar_user_id != UserManager.instance.Team_Info.team.team_creator)
        {
            _teamDetailsPrefab = MemberTeamDetails;

        }

        // Writes into the header template itself, not a clone, finding its children by these exact
        // names.
        Text teamName = _teamDetailsPrefab.transform.Find("Orange Background").Find("Team Name").GetComponent<Text>();

        Debug.Log("team name ready to be set");
        Debug.Log(UserManager.instance.Team_Info.team.team_name.ToString());
        // Only the team name goes through ArabicFixer.Fix; the ID suffix is appended afterwards.
        teamName.text = ArabicFixer.Fix(UserManager.instance.Team_Info.team.team_name.ToString(), false, false) + "(ID:" + UserManager.instance.Team_Info.team.team_id + ")";
        Debug.Log("shit happens here");
        Debug.Log(teamName.text);
        Debug.Log(UserManager.instance.Team_Info.team.team_members.ToString());
        Text teamMember = _teamDetailsPrefab.transform.Find("Orange Background").Find("Members Number").GetComponent<Text>();

        if (ThemeManager.instance.isArabic())
        {
            // In Arabic the whole "members/total" string, unit word included, goes through
            // ArabicFixer.Fix. For example, 3 of 5 members starts from "3/5" followed by the unit.
            teamMember.text = ArabicFixer.Fix(UserManager.instance.Team_Info.team.team_members + "/" + UserManager.instance.Team_Info.team.total_number_members + " عضو", false, false);
        }
        else
        {
            teamMember.text = UserManager.instance.Team_Info.team.team_members + "/" + UserManager.instance.Team_Info.team.total_number_members + " Members";
        }


        // Member rows load only after the header is filled, in a second request that posts the
        // saved token and the user's team ID.
        StartCoroutine(LoadTeamMembers());

    }

    IEnumerator LoadTeamMembers()
    {
        WWWForm form = new WWWForm();
        form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
        form.AddField("teamid", UserManager.instance.UserData.user_data.user_team);

        UnityWebRequest www = UnityWebRequest.Post(Constants.URL_GET_TEAM_MEMBERS, form);

        yield return www.Send();
        if (www.isNetworkError || www.responseCode >= 400)
        {
            Debug.Log("Error www ");

        }
        else
        {

            // On failure Members keeps its previous value and no rows are added.
            Members = JsonUtility.FromJson<TeamMembers>(www.downloadHandler.text.ToString());
            TeamMembersFiller();
        }
        www.Dispose();
    }

    public void TeamMembersFiller()
    {
        GameObject _teamMemberPrefab = null;
        // When reached through LoadAllTeams, user_team is nonzero, so the creator check alone
        // picks between the two prefabs.
        if (UserManager.instance.UserData.user_data.user_team != 0 && UserManager.instance.UserData.user_data.sebar_user_id != UserManager.instance.Team_Info.team.team_creator)
        {
            _teamMemberPrefab = MemberTeamMemberPrefab;
        }

        else if (UserManager.instance.UserData.user_data.user_team != 0 && UserManager.instance.UserData.user_data.sebar_user_id == UserManager.instance.Team_Info.team.team_creator)
        {
            _teamMemberPrefab = OwnerTeamMemberPrefab;

        }
        Debug.Log("Ready to load team members ");
        for (int i = 0; i < Members.Members.Length; i++)
        {

            GameObject obj = Instantiate(_teamMemberPrefab);
            obj.SetActive(true);
            obj.transform.SetParent(_teamMemberPrefab.transform.parent, false);
            // In the creator's view, the creator's own row hides its Remove child, and other rows
            // keep it.
            if (UserManager.instance.UserData.user_data.user_team != 0 && UserManager.instance.UserData.user_data.sebar_user_id == UserManager.instance.Team_Info.team.team_creator && Members.Members[i].sebar_user_id == UserManager.instance.UserData.user_data.sebar_user_id)
            {
                GameObject g = obj.transform.Find("Remove").gameObject;
                if (g == null)
                    Debug.Log("g = null");
                else
                {
                    Debug.Log(g.name);
                    g.SetActive(false);
                }
            }
            _members.Add(obj);
            TeamMemberViewItem viewItem = obj.GetComponent<TeamMemberViewItem>();
            viewItem.setData(Members.Members[i]);
        }
    }

    private void ResetMembers()
    {
        int existingCount = _members.Count;


        // Always destroys and removes index 0. Destroy takes effect at the end of the frame, but
        // the list is emptied at once, so a refill can start straight away.
        for (int i = 0; i < existingCount; i++)
        {
            Destroy(_members[0]);
            _members.RemoveAt(0);
        }
    }

    public void ResetOtherTeams()
    {
        int existingCount = _teams.Count;


        for (int i = 0; i < existingCount; i++)
        {
            Destroy(_teams[0]);
            _teams.RemoveAt(0);
        }
    }

    public void OthersScrollViewFiller()
    {
        GameObject _otherTeamPrefab = null;
        // There are three cases: a user with no team gets the beginner row, the team creator the
        // owner row, and other members the member row.
        if (UserManager.instance.UserData.user_data.user_team == 0)
        {
            _otherTeamPrefab = BeginnerOtherTeamsPrefab;
        }
        else if (UserManager.instance.UserData.user_data.user_team != 0 && UserManager.instance.UserData.user_data.sebar_user_id == UserManager.instance.Team_Info.team.team_creator)
        {
            _otherTeamPrefab = OwnerOtherTeamsPrefab;

        }
        else if (UserManager.instance.UserData.user_data.user_team != 0 && UserManager.instance.UserData.user_data.sebar_user_id != UserManager.instance.Team_Info.team.team_creator)
        {
            _otherTeamPrefab = MemberOtherTeamsPrefab;

        }

        Debug.Log("User Team " + UserManager.instance.UserData.user_data.user_team);
        for (int i = 0; i < allTeams.teams.Length; i++)
        {

            // The user's own team is left out of the list.
            if (allTeams.teams[i].team_id != UserManager.instance.UserData.user_data.user_team)
            {
                GameObject obj = Instantiate(_otherTeamPrefab);

                obj.SetActive(true);
                obj.transform.SetParent(_otherTeamPrefab.transform.parent, false);
                _teams.Add(obj);
                OtherTeamsViewItem viewItem = obj.GetComponent<OtherTeamsViewItem>();
                viewItem.setData(allTeams.teams[i],popupInstance,messageInstance);
            }
        }
    }
    public void SearchMembersFiller()
    {
        // SearchUsers is filled elsewhere. This method does not clear earlier search rows;
        // ResetSearchUsers removes them.
        Debug.Log("search users found = " + SearchUsers.Members.Length);
        for (int i = 0; i < SearchUsers.Members.Length; i++)
        {
            // The signed-in user is left out of the results.
            if (SearchUsers.Members[i].sebar_user_id != UserManager.instance.UserData.user_data.sebar_user_id)
            {
                GameObject obj = Instantiate(SearchUserPrefab);
                obj.SetActive(true);
                obj.transform.SetParent(SearchUserPrefab.transform.parent, false);
                _searchUsers.Add(obj);
                TeamMemberViewItem viewItem = obj.GetComponent<TeamMemberViewItem>();
                viewItem.setData(SearchUsers.Members[i]);
            }
        }
    }
    public void ResetSearchUsers()
    {
        int existingCount = _searchUsers.Count;


        for (int i = 0; i < existingCount; i++)
        {
            Destroy(_searchUsers[0]);
            _searchUsers.RemoveAt(0);
        }
    }
    public void Update () {
		
	}
    public void HidePopup()
    {
        popupInstance.SetActive(false);
    }
}

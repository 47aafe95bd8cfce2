/*
 * Handles the player's team actions: creating, searching, joining, leaving and deleting teams,
 * inviting and removing members, and answering team and contest invitations. Each public handler
 * starts a coroutine that posts a form to a server endpoint, and every form carries the player
 * token saved in PlayerPrefs. On success, many handlers chain follow-up requests that reload the
 * user data and then the team into UserManager, then ask SelectTeamsUI and GameManager to switch
 * screens. Most handlers take their target user or team id from the list item that holds the
 * currently selected UI object, so they must be called from that item's button. Search results are
 * handed to LoadTeamsScrollViews to fill its lists, and membership and contest changes are passed
 * on to ChatManager.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using Facebook.Unity;
using Facebook.MiniJSON;
using System.Collections.Generic;
using System;
using ArabicSupport;
using UnityEngine.EventSystems;
using ZalvoLia;

/// <summary>
/// Other scripts reach this class through the static instance set in Awake. The three private
/// references below are only looked up in Start, so every handler depends on Start having run
/// first.
/// </summary>
public class TeamMethods : MonoBehaviour {
    private SelectTeamsUI teamsUIScript;
    private GameManager gMScript;
    private LoadTeamsScrollViews loadTeams;
    /// <summary>
    /// TeamName supplies the new team's name through its InputArabiScript. MemberSearch supplies
    /// the text for member searches.
    /// </summary>
    public UnityEngine.UI.InputField TeamName, MemberSearch;
    /// <summary>
    /// Pri is read for English layouts and PriAR for Arabic ones. Whichever toggle is read, on
    /// means a closed team.
    /// </summary>
    public Toggle Pri,PriAR;
    public GameObject GM;
    public Camera CM;
    public GameObject loadingScreen;
    public Text loadingMessage;
    public GameObject sureDeleteScreen;
    public GameObject sureLeaveScreen;
    public static TeamMethods instance;
    public ChatManager chatManager;
    public TeamOwnerUI ownerUI;
    void Awake()
    {
        // If more than one TeamMethods wakes, the last Awake to run wins.
        instance = this;
        
    }

    // Use this for initialization
    void Start() {
        // GameManager comes from GM, SelectTeamsUI from this same object, and LoadTeamsScrollViews
        // from the camera CM.
        gMScript = GM.GetComponent<GameManager>();
        teamsUIScript = GetComponent<SelectTeamsUI>();
        loadTeams = CM.GetComponent<LoadTeamsScrollViews>();
    }
    void ValueChangeCheck()
    {
        


    }
    public void OnCreateTeam()
    {
        // Collects the name and privacy, shows the loading screen and starts the creation chain.
        InputArabiScript script = TeamName.gameObject.GetComponent<InputArabiScript>();

        // originalText is used rather than TeamName.text, so the server gets the text stored by
        // InputArabiScript and not what the field displays.
        string name = script.originalText;
        string privacy = string.Empty;
        // Both branches map the toggle the same way: on becomes "Closed" and off becomes "Open".
        // The language only picks which toggle is read and which loading message is shown.
        if (ThemeManager.instance.isArabic())
        {
            if (PriAR.isOn)
            {
                privacy = "Closed";
            }
            else
            {
                privacy = "Open";
            }

            // The waiting message is passed through ArabicFixer.Fix so it is shaped for display
            // before it is shown.
            loadingMessage.text = ArabicFixer.Fix("برجاء الانتظار...", false, false);

        }
        else
        {
            if (Pri.isOn)
            {
                privacy = "Closed";
            }
            else
            {
                privacy = "Open";
            }
            loadingMessage.text = "Creating ...";
        }
        loadingScreen.SetActive(true);
        // The loading screen stays up until the coroutine hides it; on a reply that parses with a
        // nonzero status it is never hidden.
        StartCoroutine(CreateNewTeam(name, privacy));
    }

    IEnumerator CreateNewTeam(string name, string privacy)
    {

        // Up to three requests run in a chain. The first creates the team, the second reloads the
        // user data to learn the new team id, and the third loads that team.
        WWWForm form = new WWWForm();
        form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
        form.AddField("teamname", name);
        form.AddField("status", privacy);
        UnityWebRequest www = UnityWebRequest.Post(Constants.URL_CREATE_TEAM, form);

        yield return www.Send();

        // Only transport failures take this branch. A reply with an HTTP error code comes through
        // as a normal response and goes on to parsing.
        if (www.isNetworkError)
        {
            loadingScreen.SetActive(false);
            Debug.Log("Error www is " + www.error);

        }
        else
        {

            Debug.Log("created team: " + www.downloadHandler.text.ToString());

            GetStatus st = null;
            // JsonUtility throws on text that is not valid JSON. The catch leaves st null, so the
            // check below takes its error branch instead of the coroutine failing.
            try
            {
        

                st = JsonUtility.FromJson<GetStatus>(www.downloadHandler.text.ToString());
            }
            catch (Exception e)
            {
                loadingScreen.SetActive(false);
                Debug.Log("created team error: " + e.ToString());

            }

      
            // Status 0 counts as success here. Any other status, or a reply that could not be
            // parsed, only logs the body.
            if ( st!=null && st.status == 0)
            {
                form = new WWWForm();
                form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
                www = UnityWebRequest.Post(Constants.URL_GET_USER_DATA, form);

                yield return www.Send();

                if (www.isNetworkError)
                {
                    loadingScreen.SetActive(false);
                    Debug.Log("Error www is " + www.error);
                }
                else
                {
                    // The new team id is read from this fresh user data, so this request must
                    // finish before the team request is built.
                    UserManager.instance.UserData = JsonUtility.FromJson<Reply>(www.downloadHandler.text.ToString());
                    Debug.Log("user data: " + www.downloadHandler.text.ToString());
                    // The loading screen is hidden as soon as the user data arrives, before the
                    // team itself is loaded.
                    loadingScreen.SetActive(false);
                    form = new WWWForm();
                    form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
                    form.AddField("teamid", UserManager.instance.UserData.user_data.user_team.ToString());
                    www = UnityWebRequest.Post(Constants.URL_GET_TEAM, form);
                    yield return www.Send();
                    
                    if (www.isNetworkError)
                    {
                        Debug.Log("Error www is " + www.error);
                    }
                    else
                    {
                        Debug.Log(www.downloadHandler.text.ToString());
                        UserManager.instance.Team_Info = JsonUtility.FromJson<UserTeam>(www.downloadHandler.text.ToString());


                       
                        if (UserManager.instance.Team_Info.status == 1)
                        {

                        }
                    }
                    // These two calls sit outside the team request's branches, so the screens
                    // switch even when loading the team fails on the network.
                    teamsUIScript.UISelector();
                    gMScript.HideTeams();

                }
            }
            else
            {
                Debug.Log("Error " + www.downloadHandler.text.ToString());


            }


        }
    }
    /// <summary>
    /// Reloads the team named in the stored user data into UserManager.Team_Info. It sends the same
    /// request that the create, join and accept flows send after refreshing user data.
    /// </summary>
    private IEnumerator LoadTeamInfo()
    {

        WWWForm form = new WWWForm();
        form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
        form.AddField("teamid", UserManager.instance.UserData.user_data.user_team.ToString());


        UnityWebRequest www = UnityWebRequest.Post(Constants.URL_GET_TEAM, form);
        yield return www.Send();

        if (www.isNetworkError)
        {
            Debug.Log("Error www is " + www.error);
        }
        else
        {
            Debug.Log(www.downloadHandler.text.ToString());
            UserManager.instance.Team_Info = JsonUtility.FromJson<UserTeam>(www.downloadHandler.text.ToString());


            
            if (UserManager.instance.Team_Info.status == 1)
            {

            }
        }
    }
    /// <summary>
    /// Starts fix, which waits for the end of the frame so the input field has finished its own
    /// update. It then copies the text the field's text component shows into the Text on that
    /// component's first child.
    /// </summary>
    public void fixArabicSearch()
    {
        StartCoroutine(fix());
    }
    private IEnumerator fix()
    {
        yield return new WaitForEndOfFrame();

        // The field is found from the selected object, so this must run while the search field
        // still holds the selection.
        InputField textobj = EventSystem.current.currentSelectedGameObject.GetComponentInParent<InputField>();
        Debug.Log(textobj.textComponent.transform.GetChild(0).GetComponent<Text>().text);
        textobj.textComponent.transform.GetChild(0).GetComponent<Text>().text = textobj.textComponent.text;

      
    }
    public void SearchTeams()
    {
        // Old results are cleared before the request starts, so the list stays empty until the
        // reply arrives.
        loadTeams.ResetOtherTeams();
        // StartCoroutine is not reached until after this lookup, so the selection read here is the
        // one made by the triggering input.
        InputField textobj = EventSystem.current.currentSelectedGameObject.GetComponentInParent<InputField>();
        // Reads the typed text of the field, not the shaped or cut text it displays.
        string name = textobj.text;
        Debug.Log(name + " entered");
        StartCoroutine(SearchTeamsByName(name));
    }
    private IEnumerator SearchTeamsByName(string name)
    {
        // Numeric input searches by id and anything else by name. int.TryParse leaves id at 0 when
        // it fails. "42" and " 42 " give id 42 and use the id endpoint. "Falcons", "0", "-5" and
        // "99999999999" (too large for int) all fall through to a name search with the raw text.
        int id = 0;
        int.TryParse(name, out id);
        Debug.Log("id " + id);
        WWWForm form = new WWWForm();
        form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
        UnityWebRequest www;
        if (id > 0)
        {
         Debug.Log("teamid " + id);
            form.AddField("teamid", id);
            www = UnityWebRequest.Post(Constants.URL_SEARCH_TEAMS_BY_ID, form);
        }
        else
        {
            form.AddField("teamname", name);
            www = UnityWebRequest.Post(Constants.URL_SEARCH_TEAMS, form);
        }
        yield return www.Send();

        if (www.isNetworkError)
        {
            Debug.Log("Error www ");

        }
        else
        {
            // The reply replaces allTeams as a whole, and OthersScrollViewFiller then draws it.
            loadTeams.allTeams = JsonUtility.FromJson<AllTeams>(www.downloadHandler.text.ToString());
            
            loadTeams.OthersScrollViewFiller();

        }
    }
    public void SearchTeamMembers()
    {
        loadTeams.ResetSearchUsers();
        
        // Unlike SearchTeams, the text comes straight from the MemberSearch field instead of from
        // the selected object.
        string name = MemberSearch.text;
      
        StartCoroutine(Search(name));
    }
    private IEnumerator Search(string name)
    {
        // Uses the same id-or-name rule as SearchTeamsByName. "15" posts a field named id with 15
        // to the id endpoint. "Sara" or "0" posts a field named name to the name endpoint.
        int id = 0;
        int.TryParse(name, out id);
        Debug.Log("id " + id);
        WWWForm form = new WWWForm();
        form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
        UnityWebRequest www;
        if (id > 0)
        {
            form.AddField("id", id);
            www = UnityWebRequest.Post(Constants.URL_SEARCH_USER_BY_ID, form);
        }
        else
        {
            
            form.AddField("name", name);
            www = UnityWebRequest.Post(Constants.URL_SEARCH_USER, form);
        }
        yield return www.Send();

        if (www.isNetworkError)
        {
            Debug.Log("Error www ");

        }
        else
        {
            Debug.Log(www.downloadHandler.text);
           
               // The whole reply becomes SearchUsers, and SearchMembersFiller draws it.
               loadTeams.SearchUsers = JsonUtility.FromJson<TeamMembers>(www.downloadHandler.text.ToString());
            
                loadTeams.SearchMembersFiller();
           
        }
    }
    
    public void OnInviteUser() // run when click on invite
    {
        StartCoroutine(InviteUser());
    }
    private IEnumerator InviteUser()
    {
        // StartCoroutine runs this coroutine up to its first yield at once, so the selection is
        // read while the click is still current. When the selected object has no
        // TeamMemberViewItem parent, or that item reports 0, no request is sent.
        int userId = 0;
        if (EventSystem.current.currentSelectedGameObject.GetComponentInParent<TeamMemberViewItem>() != null)
        {
            userId = EventSystem.current.currentSelectedGameObject.GetComponentInParent<TeamMemberViewItem>().getUserID();
            Debug.Log("user to be invited "+userId);
        }


        if (userId != 0)
        {
            WWWForm form = new WWWForm();
            form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
            form.AddField("userid", userId.ToString());

            UnityWebRequest www = UnityWebRequest.Post(Constants.URL_INVITE_MEMBER, form);
            yield return www.Send();

            // Only a network error is reported. The reply body is neither read nor shown.
            if (www.isNetworkError)
            {
                Debug.Log("Error www is " + www.error);
            }
            yield return new WaitForSeconds(0f);
        }
    }
    public void OnInviteOnlineUser() // run when click on invite
    {
        StartCoroutine(InviteOnlineUser());
    }
    private IEnumerator InviteOnlineUser()
    {
        // Works like InviteUser, except the id comes from user.sebar_user_id of the clicked
        // OnlineUserItem row.
        int userId = 0;
        if (EventSystem.current.currentSelectedGameObject.GetComponentInParent<OnlineUserItem>() != null)
        {
            userId = EventSystem.current.currentSelectedGameObject.GetComponentInParent<OnlineUserItem>().user.sebar_user_id;
            Debug.Log("user to be invited " + userId);
        }


        if (userId != 0)
        {
            WWWForm form = new WWWForm();
            form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
            form.AddField("userid", userId.ToString());

            UnityWebRequest www = UnityWebRequest.Post(Constants.URL_INVITE_MEMBER, form);
            yield return www.Send();

            if (www.isNetworkError)
            {
                Debug.Log("Error www is " + www.error);
            }
            yield return new WaitForSeconds(0f);
        }
    }

    public void OnInviteTeamMember() // run when click on invite
    {
        StartCoroutine(InviteTeamMember());
    }
    private IEnumerator InviteTeamMember()
    {
        // Sends the same invite request as InviteUser, with the id taken from the clicked
        // TeamMemberViewItem in the same way.
        int userId = 0;
        if (EventSystem.current.currentSelectedGameObject.GetComponentInParent<TeamMemberViewItem>() != null)
        {
            userId = EventSystem.current.currentSelectedGameObject.GetComponentInParent<TeamMemberViewItem>().getUserID();
            Debug.Log("user to be invited " + userId);
        }


        if (userId != 0)
        {
            WWWForm form = new WWWForm();
            form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
            form.AddField("userid", userId.ToString());

            UnityWebRequest www = UnityWebRequest.Post(Constants.URL_INVITE_MEMBER, form);
            yield return www.Send();

            if (www.isNetworkError)
            {
                Debug.Log("Error www is " + www.error);
            }
            yield return new WaitForSeconds(0f);
        }
    }
    public void OnDeleteTeamMember() 
    {
        // One handler serves both leaving and removing. A member who is not the team creator
        // leaves the team, while the creator removes the selected member. For example, with
        // team_creator 7, user 9 leaves and user 7 removes the clicked member. A user_team of 0
        // does nothing.
        if (UserManager.instance.UserData.user_data.user_team != 0 && UserManager.instance.UserData.user_data.sebar_user_id!= UserManager.instance.Team_Info.team.team_creator)
        {
            // Only the leave path closes the leave confirmation screen.
            sureLeaveScreen.SetActive(false);
            StartCoroutine(LeaveTeam());
        }
        else if (UserManager.instance.UserData.user_data.user_team != 0 && UserManager.instance.UserData.user_data.sebar_user_id == UserManager.instance.Team_Info.team.team_creator)
        {
            StartCoroutine(DeleteTeamMember());
        }
        
    }
    private IEnumerator DeleteTeamMember()
    {
        // The member to remove is the TeamMemberViewItem holding the clicked button. An id of 0
        // sends nothing.
        int memberId = 0;
        if (EventSystem.current.currentSelectedGameObject.GetComponentInParent<TeamMemberViewItem>() != null)
        {
            memberId = EventSystem.current.currentSelectedGameObject.GetComponentInParent<TeamMemberViewItem>().getUserID();
            Debug.Log("team member to be removed " + memberId);
        }


        if (memberId != 0)
        {
            WWWForm form = new WWWForm();
            form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
            form.AddField("userid", memberId.ToString());
            UnityWebRequest  www = UnityWebRequest.Post(Constants.URL_DELETE_TEAM_MEMBER, form);
            yield return www.Send();

            if (www.isNetworkError)
            {
                Debug.Log("Error www is " + www.error);
            }
            else
            {
              // Chat is told about the removal as soon as the server answers, before the team is
              // reloaded.
              chatManager.sendTeamMemberRemovedMessage(memberId.ToString());
                form = new WWWForm();
                form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
                form.AddField("teamid", UserManager.instance.UserData.user_data.user_team.ToString());
                www = UnityWebRequest.Post(Constants.URL_GET_TEAM, form);
                yield return www.Send();

                if (www.isNetworkError)
                {
                    Debug.Log("Error www is " + www.error);
                }
                else
                {
                    
                    // The team is reloaded so Team_Info reflects the removal. On a status other
                    // than 1, loadTeams.Start is called again by hand so it reruns its setup
                    // against the new Team_Info.
                    UserManager.instance.Team_Info = JsonUtility.FromJson<UserTeam>(www.downloadHandler.text.ToString());


                  
                    if (UserManager.instance.Team_Info.status == 1)
                    {

                    }
                    else
                    {
                        loadTeams.Start();
                    }
                }
            }
        }
    }




    /// <summary>
    /// Sends the stored team id, then reloads the user data. The screens switch only after UserData
    /// holds the refreshed values and its status is not "1".
    /// </summary>
    private IEnumerator LeaveTeam()
    {

        WWWForm form = new WWWForm();
        form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
        form.AddField("teamid", UserManager.instance.UserData.user_data.user_team.ToString());

        UnityWebRequest www = UnityWebRequest.Post(Constants.URL_LEAVE_TEAM, form);
        yield return www.Send();

        if (www.isNetworkError)
        {
            Debug.Log("Error www is " + www.error);

        }
        else
        {
            Debug.Log("leave response " + www.downloadHandler.text.ToString());
            form = new WWWForm();
            form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
            www = UnityWebRequest.Post(Constants.URL_GET_USER_DATA, form);
            yield return www.Send();

            if (www.isNetworkError)
            {
                Debug.Log("Error www is " + www.error);

            }
            else
            {
                UserManager.instance.UserData = JsonUtility.FromJson<Reply>(www.downloadHandler.text.ToString());

                // A status of "1" leaves the screens as they are.
                if (UserManager.instance.UserData.status.Equals("1"))
                {

                }
                else
                {
                    teamsUIScript.UISelector();
                    gMScript.HideTeams();

                }




            }

        }
    }
    /// <summary>
    /// This method is public and returns the enumerator, so the caller must run it with
    /// StartCoroutine. It sends no leave request and does not check the status. It only reloads the
    /// user data and closes both the team screen and the chat screen.
    /// </summary>
    public IEnumerator LeftTeamUpdateData()
    {
        WWWForm form = new WWWForm();
        form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
        UnityWebRequest www = UnityWebRequest.Post(Constants.URL_GET_USER_DATA, form);
        yield return www.Send();

        if (www.isNetworkError)
        {
            Debug.Log("Error www is " + www.error);

        }
        else
        {
            UserManager.instance.UserData = JsonUtility.FromJson<Reply>(www.downloadHandler.text.ToString());

            teamsUIScript.UISelector();
            gMScript.HideTeams();
            gMScript.HideChatScreen();
        }
    }
    // Update is called once per frame
    void Update () {
		
	}

    public void OnRejectTeam()
    {
        StartCoroutine(RejectTeam());
    }
    private IEnumerator RejectTeam()
    {
        // Rejecting uses the same endpoint as accepting, with status "Rejected". The reply is only
        // logged, and no data or screen is refreshed.
        int teamId = 0;
        if (EventSystem.current.currentSelectedGameObject.GetComponentInParent<TeamInvitationViewItem>() != null)
        {
            teamId = EventSystem.current.currentSelectedGameObject.GetComponentInParent<TeamInvitationViewItem>().getTeamId();
            Debug.Log("team id to be rejected " + teamId);
        }


        if (teamId != 0)
        {
            WWWForm form = new WWWForm();
            form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
            form.AddField("teamid", teamId.ToString());
            form.AddField("status", "Rejected");

            UnityWebRequest www = UnityWebRequest.Post(Constants.URL_ACCEPT_REJECT_TEAM, form);
            yield return www.Send();



            if (www.isNetworkError)
            {
                Debug.Log("Error www is " + www.error);
            }
            else
            {
                Debug.Log(www.downloadHandler.text.ToString());
                


            }
        }
    }

    public void OnJoinTeam() //join team
    {
        StartCoroutine(JoinTeam());
    }
    private IEnumerator JoinTeam()
    {
        // The id comes from the clicked OtherTeamsViewItem in the search results. An id of 0 sends
        // nothing.
        int teamId = 0;
        if (EventSystem.current.currentSelectedGameObject.GetComponentInParent<OtherTeamsViewItem>() != null)
        {
            teamId = EventSystem.current.currentSelectedGameObject.GetComponentInParent<OtherTeamsViewItem>().getTeamId();
            Debug.Log("team id to be joined " + teamId);
        }


        if (teamId != 0)
        {
            WWWForm form = new WWWForm();
            form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
            form.AddField("teamid", teamId.ToString());
        
            UnityWebRequest www = UnityWebRequest.Post(Constants.URL_JOIN_TEAM, form);
            yield return www.Send();



            if (www.isNetworkError)
            {
                Debug.Log("Error www is " + www.error);
            }
            else
            {
  Debug.Log(www.downloadHandler.text.ToString());



                form = new WWWForm();
                form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
                www = UnityWebRequest.Post(Constants.URL_GET_USER_DATA, form);
                yield return www.Send();

                if (www.isNetworkError)
                {
                    Debug.Log("Error www is " + www.error);

                }
                else
                {
                    UserManager.instance.UserData = JsonUtility.FromJson<Reply>(www.downloadHandler.text.ToString());
                    Debug.Log("team info " + UserManager.instance.UserData.user_data.user_team);

                    if (UserManager.instance.UserData.status.Equals("1"))
                    {



                    }
                    else
                    {
                        form = new WWWForm();
                        form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
                        // The team request uses the team id from the fresh user data, not the
                        // clicked teamId. It therefore loads whichever team the server now lists
                        // for the player.
                        form.AddField("teamid", UserManager.instance.UserData.user_data.user_team.ToString());


                        www = UnityWebRequest.Post(Constants.URL_GET_TEAM, form);
                        yield return www.Send();



                        if (www.isNetworkError)
                        {
                            Debug.Log("Error www is " + www.error);

                        }
                        else
                        {
                            Debug.Log(www.downloadHandler.text.ToString());
                            UserManager.instance.Team_Info = JsonUtility.FromJson<UserTeam>(www.downloadHandler.text.ToString());
                            // The screens switch only once both the user data and the team are
                            // stored in UserManager.
                            teamsUIScript.UISelector();
                            gMScript.HideTeams();
                        }
                      
                    }
                }
            }
        }
    }

       public void OnAcceptTeamContestInvitation()
    {
        StartCoroutine(AcceptRejectTeamContestInvitation(true));
    }

    //challenge
    public void OnRejectTeamContestInvitation()
    {
        StartCoroutine(AcceptRejectTeamContestInvitation(false));
    }
    private IEnumerator AcceptRejectTeamContestInvitation(bool accept)
    {
        // The flag is cleared here and set again by loadContest.
        ContestReport.hidden = false;
        int teamId = 0;
        if (EventSystem.current.currentSelectedGameObject.GetComponentInParent<TeamInvitationViewItem>() != null)
        {
            teamId = EventSystem.current.currentSelectedGameObject.GetComponentInParent<TeamInvitationViewItem>().getTeamId();
            Debug.Log("contest id to be accepted or rejected " + teamId);
        }


        if (teamId != 0)
        {
            WWWForm form = new WWWForm();
            form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
            // The id read from TeamInvitationViewItem is sent as team_constant_id, so for contest
            // invitations that item carries the contest id.
            form.AddField("team_constant_id", teamId.ToString());
            if (accept)
            {

                form.AddField("status", "Accepted");
            }
            else
            {
                form.AddField("status", "Rejected");
            }

            UnityWebRequest www = UnityWebRequest.Post(Constants.URL_ACCEPT_REJECT_TEAM_CONTEST, form);
            yield return www.Send();



            if (www.isNetworkError)
            {
                Debug.Log("Error www is " + www.error);
            }
            else
            {

                Debug.Log(www.downloadHandler.text.ToString());

                // After the answer is sent, the current team contest is fetched so that
                // currentContest matches the server.
                WWWForm form2 = new WWWForm();
                form2.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
                UnityWebRequest www2 = UnityWebRequest.Post(Constants.URL_TEAM_CONTEST, form2);
                yield return www2.Send();

                if (www2.isNetworkError)
                {
                    Debug.Log("Error www is " + www2.error);

                }
                else
                {
                    
                    Debug.Log("Team Contest " + www2.downloadHandler.text.ToString());
                    ContestResponse response = JsonUtility.FromJson<ContestResponse>(www2.downloadHandler.text.ToString());

                    // Status 1 ends the coroutine with nothing changed.
                    if (response.status==1)
                    {
                        yield break;
                    }
                    else
                    {

                       

                        Debug.Log("Team Contest response " + www2.downloadHandler.text.ToString());
                        // A contest whose team_constant_status is "Ended" clears currentContest
                        // instead of being stored.
                        if (!response.contest_data.team_constant_status.Equals("Ended"))
                        {
                            
                            UserManager.instance.currentContest = response;

                        }
                        else
                        {
                            UserManager.instance.currentContest = null;
                        }
                        // When the contest has ended, currentContest is null and chat is not told.
                        if (UserManager.instance.currentContest != null)
                        {
                            // Both team ids are sent to chat, team2 first and then team1.
                            chatManager.AcceptChallenge(UserManager.instance.currentContest.contest_data.team2_id.ToString());
                            chatManager.AcceptChallenge(UserManager.instance.currentContest.contest_data.team1_id.ToString());
                        }

                        // Only an accepted invitation moves to the team screen. A rejection stays
                        // where it is.
                        if (accept)
                        {
                            teamsUIScript.UISelector();
                            ownerUI.MyTeamClick();
                        }
                    }
                }
            }
        }
      
    }

    //end of chellenge
    public void OnAcceptTeam() //accept tema stuff
    {
        StartCoroutine(AcceptTeamInvitation());
    }
    public void loadContest()
    {
        // Sets ContestReport.hidden, asks UserManager to load the team, and then briefly switches
        // this object off and back on.
        ContestReport.hidden = true;
        UserManager.instance.loadTeam();
        gMScript.StartCoroutine(teamde_active());

    }
  
    IEnumerator teamde_active()
    {
        // Deactivating also stops any coroutine still running on this component, such as a request
        // from another handler that has not finished.
        gameObject.SetActive(false);
        // Coroutines stop when their object is disabled, so loadContest runs this one on the game
        // manager, whose object stays active.
        yield return new WaitForSeconds(.2f);
        gameObject.SetActive(true);
    }
    /// <summary>
    /// Performs the same contest fetch as the end of AcceptRejectTeamContestInvitation, but it does
    /// not notify chat. It opens the team screen whenever the status is not 1, even when the
    /// contest has ended.
    /// </summary>
    IEnumerator loadContestCo() {
        WWWForm form2 = new WWWForm();
        form2.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
        UnityWebRequest www2 = UnityWebRequest.Post(Constants.URL_TEAM_CONTEST, form2);
        yield return www2.Send();

        if (www2.isNetworkError)
        {
            Debug.Log("Error www is " + www2.error);

        }
        else
        {
            Debug.Log("Team Contest " + www2.downloadHandler.text.ToString());
            ContestResponse response = JsonUtility.FromJson<ContestResponse>(www2.downloadHandler.text.ToString());

            if (response.status == 1)
            {
                yield break;
            }

            else
            {
                Debug.Log("Team Contest response " + www2.downloadHandler.text.ToString());
                if (!response.contest_data.team_constant_status.Equals("Ended"))
                {

                    UserManager.instance.currentContest = response;

                }
                else
                {
                    UserManager.instance.currentContest = null;
                }

                teamsUIScript.UISelector();
                ownerUI.MyTeamClick();
            }
        }
    }
    private IEnumerator AcceptTeamInvitation()
    {
        
        // Accepting follows the same chain as JoinTeam: answer the invitation, reload the user
        // data, then load the team named there. The id comes from the clicked
        // TeamInvitationViewItem.
        int teamId = 0;
        if (EventSystem.current.currentSelectedGameObject.GetComponentInParent<TeamInvitationViewItem>() != null)
        {
            teamId = EventSystem.current.currentSelectedGameObject.GetComponentInParent<TeamInvitationViewItem>().getTeamId();
            Debug.Log("team id to be accepted " + teamId);
        }


        if (teamId != 0)
        {
            WWWForm form = new WWWForm();
            form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
            form.AddField("teamid", teamId.ToString());
            form.AddField("status", "Accepted");

            UnityWebRequest www = UnityWebRequest.Post(Constants.URL_ACCEPT_REJECT_TEAM, form);
            yield return www.Send();



            if (www.isNetworkError)
            {
                Debug.Log("Error www is " + www.error);
            }
            else
            {
                Debug.Log(www.downloadHandler.text.ToString());
                
                form = new WWWForm();
                form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
                www = UnityWebRequest.Post(Constants.URL_GET_USER_DATA, form);
                yield return www.Send();

                if (www.isNetworkError)
                {
                    Debug.Log("Error www is " + www.error);

                }
                else
                {
                    UserManager.instance.UserData = JsonUtility.FromJson<Reply>(www.downloadHandler.text.ToString());
                    Debug.Log("team info " + UserManager.instance.UserData.user_data.user_team);

                    if (UserManager.instance.UserData.status.Equals("1"))
                    {


                      
                    }
                    else
                    {
                      



                        form = new WWWForm();
                        form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
                        form.AddField("teamid", UserManager.instance.UserData.user_data.user_team.ToString());


                        www = UnityWebRequest.Post(Constants.URL_GET_TEAM, form);
                        yield return www.Send();



                        if (www.isNetworkError)
                        {
                            Debug.Log("Error www is " + www.error);

                        }
                        else
                        {
                            Debug.Log(www.downloadHandler.text.ToString());
                            UserManager.instance.Team_Info = JsonUtility.FromJson<UserTeam>(www.downloadHandler.text.ToString());
                            // Chat is given the id of the team just loaded, before the screens
                            // switch.
                            chatManager.AcceptOrJoinTeam(UserManager.instance.Team_Info.team.team_id+"");
                            teamsUIScript.UISelector();
                            gMScript.HideTeams();
                        }
                    }
                }
            }
        }
    }

    public void OnDeleteTeam()
    {
        // The coroutine runs up to its first yield at once, so the delete request is already sent
        // by the time the confirmation screen is hidden.
        StartCoroutine(DeleteTeam());
        sureDeleteScreen.SetActive(false);
    }
    private IEnumerator DeleteTeam()
    {

        WWWForm form = new WWWForm();
        form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
        // The team id is added with the int overload of AddField, while the other requests convert
        // it to text first. Both send the same digits.
        form.AddField("teamid", UserManager.instance.UserData.user_data.user_team);

        UnityWebRequest www = UnityWebRequest.Post(Constants.URL_DELETE_TEAM, form);
        yield return www.Send();

        if (www.isNetworkError)
        {
            Debug.Log("Error www is " + www.error);

        }
        else
        {
            form = new WWWForm();
            form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
            www = UnityWebRequest.Post(Constants.URL_GET_USER_DATA, form);
            yield return www.Send();

            if (www.isNetworkError)
            {
                Debug.Log("Error www is " + www.error);

            }
            else
            {
                Debug.Log(www.downloadHandler.text.ToString());
                UserManager.instance.UserData = JsonUtility.FromJson<Reply>(www.downloadHandler.text.ToString());

                // Any status other than "1" switches back from the team screens.
                if (UserManager.instance.UserData.status.Equals("1"))
                {

                }
                else
                {
                    teamsUIScript.UISelector();
                    gMScript.HideTeams();

                }

            }
        }
        yield return new WaitForSeconds(0f);
    }
}

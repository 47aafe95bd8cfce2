/*
 * Shows the members of the contest's opposing team as rows under parentObject each time the
 * component is enabled. OnEnable picks the team id, clears old rows and starts
 * getOnlineTeamMembersList. That coroutine posts the stored token and the team id, parses the JSON
 * reply into TeamMembers and instantiates one User_Prefab row per member. removeChildren is called
 * before each rebuild and always keeps the parent's first child.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Collections.Generic;
using ArabicSupport;
using ZalvoLia;

public class ATeamMembers : MonoBehaviour
{

    public GameObject parentObject, User_Prefab;
    public int selected = 0;
    private List<GameObject> _onlinemembers;
    private bool updateview = true;
    private bool loading;
    public Sprite selected_global, unselected_global;
    public Button friends,online;
    public Image loadingImage;
    public GameObject SearchPlayersCanvas;
    public Camera CM;
    public void OnEnable()
    {
        // Uses team1 unless it is the user's own team, else team2; e.g. user team 5, team1 5,
        // team2 8 gives 8.
        int teamID = 0;
        _onlinemembers = new List<GameObject>();
        removeChildren();
        if (UserManager.instance.currentContest.contest_data.team1_id != UserManager.instance.UserData.user_data.user_team)
        {

            teamID = UserManager.instance.currentContest.contest_data.team1_id;
        }
        else
        {
            teamID = UserManager.instance.currentContest.contest_data.team2_id;
        }


        selected = 0;

        loading = true;

        removeChildren();
        StartCoroutine(getOnlineTeamMembersList(teamID, UserManager.instance.onlineEmails));
        // Swaps the tab sprites so the online button looks selected and the friends button
        // unselected.
        friends.image.sprite = unselected_global;
        online.image.sprite = selected_global;

    }


    IEnumerator getOnlineTeamMembersList(int teamId, string email_list)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
        form.AddField("teamid", teamId);

        UnityWebRequest www = UnityWebRequest.Post(Constants.URL_GET_TEAM_MEMBERS, form);
        // Suspends the coroutine until the request finishes, so the reply can be read below.
        yield return www.Send();

        // Network and HTTP errors are caught here; loading is cleared on both paths so the spinner
        // state never sticks.
        if (www.isNetworkError || www.responseCode >= 400)
        {
            Debug.Log("Error www is " + www.error);
        }
        else
        {
            Debug.Log("Online users is " + www.downloadHandler.text);
            // Clears again just before adding rows, so rows left from an earlier run are not
            // doubled.
            removeChildren();

            TeamMembers memberlist = JsonUtility.FromJson<TeamMembers>(www.downloadHandler.text);



            // An empty Members array adds no rows and leaves only the kept first child.
            for (int i = 0; i < memberlist.Members.Length; i++)
            {
                GameObject row = Instantiate(User_Prefab);
                row.SetActive(true);
                _onlinemembers.Add(row);
                // Passing false keeps the prefab's local layout instead of its world position
                // under the UI parent.
                row.transform.SetParent(parentObject.transform, false);

                // TeamMemberViewItem is checked first; a row with neither component keeps its
                // prefab defaults.
                if (row.GetComponent<TeamMemberViewItem>())
                {
                    TeamMemberViewItem viewItem = row.GetComponent<TeamMemberViewItem>();
                    viewItem.setData(memberlist.Members[i]);
                }
                else if (row.GetComponent<ContestTeamMember>())
                {

                    ContestTeamMember contestMember = row.GetComponent<ContestTeamMember>();
                    contestMember.setData(memberlist.Members[i]);
                }
            }
        }
        www.Dispose();
        loading = false;
    }


    private void removeChildren()
    {
        // Destroy is deferred to the end of the frame, so childCount stays the same while looping,
        // and index 0 is skipped.
        for (int i = 0; i < parentObject.transform.childCount; i++)
        {
            if (i != 0)
            {
                Destroy(parentObject.transform.GetChild(i).gameObject);
            }
        }
    }

    private void OnDisable()
    {
        print("script was removed");
        updateview = true;
    }
}

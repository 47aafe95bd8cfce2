/*
 * Lists online users that the server returns for the email list in UserManager.onlineEmails, with
 * a friends tab that switches to local search. Awake picks the mode: with notabs every returned
 * user is shown; otherwise the online tab is selected, and users already in the team held by
 * LoadTeamsScrollViews are left out. While updateview is set, Update starts a three-second timer
 * that sets it again, so the list is refetched about every three seconds whenever selected is 0.
 * Each fetch clears and rebuilds the rows kept in _onlinemembers, and loading drives the spinner.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZalvoLia;
using UnityEngine.Networking;
using System.Text;
using System;

public class OnlineUsersScrollView : MonoBehaviour
{
    /// <summary>
    /// Holds the first instance to wake; later instances leave it unchanged.
    /// </summary>
    public static OnlineUsersScrollView instance;

    public GameObject parentObject;
    public GameObject User_Prefab;
    /// <summary>
    /// Set to 0 for the online tab, which is polled, and to 1 for the friends tab, which is not.
    /// </summary>
    public int selected;
    private bool loading;
    public Sprite selected_global;
    public Sprite unselected_global;
    public Button friends;
    public Button online;
    public Image loadingImage;
    public InputField searchOnlineMember;
    public GameObject SearchPlayersCanvas;
    private List<GameObject> _onlinemembers;
    /// <summary>
    /// Read in Awake and in every rebuild, so it must be set before the object wakes.
    /// </summary>
    public bool notabs = false;
    public Camera CM;
    public bool updateview = true ;
    // Use this for initialization
    void Start()
    {

    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        _onlinemembers = new List<GameObject>();
        if (notabs == true)
        {
            Debug.Log("notabs");
            selected = 0;
            loading = true;
            removeChildren();
            StartCoroutine(getOnlineUsers(UserManager.instance.onlineEmails));
            friends.image.sprite = unselected_global;
            online.image.sprite = selected_global;

        }
        else
        {
            OnOnlineSelected();
            // Starts the polling loop in the first Update; OnOnlineSelected has already sent one
            // request, so two fetches run at first.
            updateview = true;
        }


    }

    public void OnFriendsSelected()
    {
        SearchPlayersCanvas.SetActive(true);
        friends.image.sprite = selected_global;
        online.image.sprite = unselected_global;
        selected = 1;
        // Hides the spinner but leaves the current rows in place and sends no request;
        // SearchOnlineMembers fills this tab.
        loading = false;

    }

    public void OnOnlineSelected()
    {
        Debug.Log("notabs");
        SearchPlayersCanvas.SetActive(false);
        friends.image.sprite = unselected_global;
        online.image.sprite = selected_global;
        selected = 0;
        loading = true;
        removeChildren();
        StartCoroutine(getOnlineUsers(UserManager.instance.onlineEmails));
    }


    public void showOnlineUsers()
    {
        Debug.Log("showOnlineUsers");
        removeChildren();
        StartCoroutine(getOnlineUsers(UserManager.instance.onlineEmails));

    }
    IEnumerator getOnlineUsers(string email_list)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
        form.AddField("usersemail", email_list);
        Debug.Log("usersemail" + email_list);

        UnityWebRequest www = UnityWebRequest.Post(Constants.URL_GET_USERS_BY_EMAIL, form);
        yield return www.Send();
        // Reset as soon as the answer is in, before it is parsed, so the spinner always stops.
        loading = false;

        if (www.isNetworkError)
        {
            Debug.Log("Error www is " + www.error);
        }
        else
        {
            Debug.Log("Online users is " + www.downloadHandler.text.ToString());
            // Clears again when the reply arrives, so overlapping fetches from the poll and from
            // tab clicks do not stack rows; the last reply processed wins.
            removeChildren();
            OnlineUsers json = JsonUtility.FromJson<OnlineUsers>(www.downloadHandler.text.ToString());
            // Only a status of 0 replaces UserManager.onlineUsers; any other status leaves the
            // list empty, because it was just cleared.
            if (json.status == 0)
            {
                UserManager.instance.onlineUsers = json.users;
                foreach (OnlineUser item in UserManager.instance.onlineUsers)
                {
                    if (notabs == true)
                    {
                        GameObject temp = Instantiate(User_Prefab);
                        temp.SetActive(true);
                        _onlinemembers.Add(temp);
                        temp.transform.SetParent(parentObject.transform, false);
                        OnlineUserItem userItem = temp.GetComponent<OnlineUserItem>();
                        userItem.setData(item);
                    }
                    else
                    {
                        if (!isTeamMemeber(item))
                        {
                            GameObject temp = Instantiate(User_Prefab);
                            temp.SetActive(true);
                            _onlinemembers.Add(temp);
                            temp.transform.SetParent(parentObject.transform, false);
                            OnlineUserItem userItem = temp.GetComponent<OnlineUserItem>();
                            userItem.setData(item);
                        }
                    }
                    
                }
            }
        }
        www.Dispose();
    }

    private bool isTeamMemeber(OnlineUser member)
    {
        // Team membership is matched by sebar_user_id against the Members array of the
        // LoadTeamsScrollViews on CM; if Members is null, no user counts as a member.
        LoadTeamsScrollViews teamsView = CM.GetComponent<LoadTeamsScrollViews>();
        if (teamsView.Members != null)
        {
            for (int i = 0; i < teamsView.Members.Members.Length; i++)
            {
                if (teamsView.Members.Members[i].sebar_user_id.Equals(member.sebar_user_id))
                {
                    return true;
                }
            }
        }
        return false;
    }

    // Update is called once per frame
    void Update()
    {
        if (loading == true)
        {
            loadingImage.gameObject.SetActive(true);
        }
        else
        {
            loadingImage.gameObject.SetActive(false);
        }
        if (updateview == true)
        {
            // getDataAgain sets updateview back to true after three seconds, so this branch runs
            // again then; clearing updateview below stops it from firing every frame in between.
            StartCoroutine(getDataAgain());
            if(selected == 0){
                StartCoroutine(getOnlineUsers(UserManager.instance.onlineEmails));    
            }
            
            updateview = false;
        }
    }

    private void removeChildren()
    {

        int size = _onlinemembers.Count;
        for (int i = size - 1; i >= 0; i--)
        {
            _onlinemembers[i].SetActive(false);
            GameObject g = _onlinemembers[i];
            _onlinemembers.RemoveAt(i);
            Destroy(g);

        }
    }

    private IEnumerator getDataAgain()
    {
        yield return new WaitForSeconds(3f);
        updateview = true;
        Canvas.ForceUpdateCanvases();
    }

    void OnDisable()
    {
        print("script was removed");
    }

    public void SearchOnlineMembers()
    {
        String searchText = searchOnlineMember.textComponent.text;
        Search(searchText);
    }

    public void Search(string name)
    {
        removeChildren();
        int no = 0;
        // A string that parses to a positive number is treated as a user id; for example, "42"
        // shows only the first user with id 42. Anything else, such as "ab", "0" or "-5", is
        // matched case-insensitively as part of a user name.
        int.TryParse(name, out no);
        if (no > 0)
        {
            // Searches the cached onlineUsers from the last successful fetch; no request is sent.
            foreach (OnlineUser item in UserManager.instance.onlineUsers)
            {
                if (no == item.sebar_user_id)
                {
                    GameObject temp = Instantiate(User_Prefab);
                    temp.SetActive(true);
                    _onlinemembers.Add(temp);
                    temp.transform.SetParent(parentObject.transform, false);
                    OnlineUserItem userItem = temp.GetComponent<OnlineUserItem>();
                    userItem.setData(item);
                    return;
                }
            }
        }
        else
        {
            foreach (OnlineUser item in UserManager.instance.onlineUsers)
            {
                if (item.sebar_user_name.ToLower().Contains(name.ToLower()))
                {
                    GameObject temp = Instantiate(User_Prefab);
                    temp.SetActive(true);
                    _onlinemembers.Add(temp);
                    temp.transform.SetParent(parentObject.transform, false);
                    OnlineUserItem userItem = temp.GetComponent<OnlineUserItem>();
                    userItem.setData(item);

                }
            }
        }
        // An empty query matches every name above and then also starts a fresh fetch, which clears
        // those rows and rebuilds them from the reply. While selected is 0, the next poll also
        // replaces any search result.
        if (name == String.Empty)
        {
            StartCoroutine(getOnlineUsers(UserManager.instance.onlineEmails));
        }
        return;
    }
}

/*
 * Lists pending invitations as clones of a template prefab and refreshes them about every four
 * seconds. Users without a team see noTeamInvitations, team members see teamContestInvitations,
 * and the counter badge shows how many there are. Each Update with updateview set starts a delayed
 * timer and a new load on UserManager, rebuilds the list from the current arrays, and clears the
 * flag until the timer sets it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZalvoLia;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Linq;

public class TeamNotificationsScrollView : MonoBehaviour
{

	public GameObject TeamInvitation_Prefab;
	private List<GameObject> _teaminvitationitems;
	public GameObject loading;
	public GameObject notificationCounter;
	public Text notificationCounterTXT;
    /// <summary>
    /// Starts true so the first Update runs a refresh cycle straight away.
    /// </summary>
    private bool updateview = true;

    // Use this for initialization
    void Start()
	{
		_teaminvitationitems = new List<GameObject>();
		loading.SetActive(true);
		reload();
	}
    private void Update()
    {
        if (updateview)
        {
            // The four-second wait sets updateview back to true, so cycles repeat for as long as
            // the object stays enabled.
            StartCoroutine(getDataAgain());
            StartCoroutine(UserManager.instance.loadNoTeamNotifications());
            // reload draws the arrays as they stand now, so data from the request just started
            // shows on a later cycle if it arrives after this frame.
            reload();
            updateview = false;            
        }
    }

    private void reload()
    {
        // Old rows are cleared first so that each rebuild does not stack duplicates.
        removeChildren();
        if (UserManager.instance.UserData.user_data.user_team == 0)
        {
            //if notifications then active notification counter with the size of notifications
            if (UserManager.instance.noTeamInvitations.Length > 0)
            {
                notificationCounter.SetActive(true);
                notificationCounterTXT.text = UserManager.instance.noTeamInvitations.Length + "";

            }
            else
            {
                notificationCounter.SetActive(false);
            }
            foreach (TeamInvitation item in UserManager.instance.noTeamInvitations)
            {
                var instantiatedPrefab = Instantiate(TeamInvitation_Prefab);
                instantiatedPrefab.SetActive(true);
                // Clones go under the template's own parent as siblings; the template is not in
                // _teaminvitationitems, so removeChildren leaves it in place.
                instantiatedPrefab.transform.SetParent(TeamInvitation_Prefab.transform.parent, false);
                _teaminvitationitems.Add(instantiatedPrefab);
                TeamInvitationViewItem teaminvitation = instantiatedPrefab.GetComponent<TeamInvitationViewItem>();
                teaminvitation.setData(item);
            }
            loading.SetActive(false);
        }
        else
        {
            //if notifications then active notification counter with the size of notifications
            if (UserManager.instance.teamContestInvitations.Length > 0)
            {
                notificationCounter.SetActive(true);
                notificationCounterTXT.text = UserManager.instance.teamContestInvitations.Length + "";

            }
            else
            {
                notificationCounter.SetActive(false);
            }
            foreach (TeamContestInvitation item in UserManager.instance.teamContestInvitations)
            {
                var instantiatedPrefab = Instantiate(TeamInvitation_Prefab);
                instantiatedPrefab.SetActive(true);
                instantiatedPrefab.transform.SetParent(TeamInvitation_Prefab.transform.parent, false);
                _teaminvitationitems.Add(instantiatedPrefab);
                TeamInvitationViewItem teamContestInvitation = instantiatedPrefab.GetComponent<TeamInvitationViewItem>();
                teamContestInvitation.setData(item);
            }
            loading.SetActive(false);
        }
    }

    private void removeChildren()
    {
        if (_teaminvitationitems == null)
        {
            _teaminvitationitems = new List<GameObject>();
        }
        int teamItemsCount = (null == _teaminvitationitems ? 0 : _teaminvitationitems.Count);
        if (teamItemsCount > 0)
        {
            // Walking backwards keeps RemoveAt from shifting entries not yet visited; with 3 rows,
            // k runs 2, 1, 0.
            for (int k = teamItemsCount - 1; k >= 0; k--)
            {
                // Unity's null check skips rows that were already destroyed.
                if (_teaminvitationitems[k])
                {
                    GameObject destroyItem = _teaminvitationitems[k];
                    // Hidden at once, because Destroy takes effect only at the end of the frame.
                    _teaminvitationitems[k].SetActive(false);
                    _teaminvitationitems.RemoveAt(k);
                    Destroy(destroyItem);
                }
            }
        }
    }

    IEnumerator getDataAgain()
    {
        yield return new WaitForSeconds(4);
        updateview = true;        
        Canvas.ForceUpdateCanvases();        
    }


    void OnDisable()
    {
        print("script was removed");
        // Disabling stops the pending timer coroutine, so the flag is set here to restart the
        // cycle on the first Update after re-enabling.
        updateview = true;
    }
}

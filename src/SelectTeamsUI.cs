/*
 * Shows one of the three team screens for the current user: beginner when user_team is 0, owner
 * when the user id matches the team creator, and member otherwise. After switching, it reruns
 * LoadTeamsScrollViews.Start on the camera's component.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectTeamsUI : MonoBehaviour {

	public GameObject BeginnerUI;
	public GameObject MemberUI;
	public GameObject OwnerUI;

	public Camera CM;

    private LoadTeamsScrollViews loadTeams;
	// Use this for initialization
	void Start ()
    {
        loadTeams = CM.GetComponent<LoadTeamsScrollViews>();
	}

	public void UISelector () {
        // Fetched again so the field is set even when UISelector runs before Start.
        loadTeams = CM.GetComponent<LoadTeamsScrollViews>();
		if (UserManager.instance.UserData.user_data.user_team == 0) {
			ShowBeginnerUI ();
		} else if (UserManager.instance.UserData.user_data.sebar_user_id == UserManager.instance.Team_Info.team.team_creator) {
			ShowOwnerUI ();
		} else if (UserManager.instance.UserData.user_data.sebar_user_id != UserManager.instance.Team_Info.team.team_creator) {
			ShowMemberUI ();
		}
        loadTeams.Start();
	}

	public void ShowBeginnerUI () {
		this.BeginnerUI.SetActive (true);
		MemberUI.SetActive (false);
		OwnerUI.SetActive (false);
	}

	public void ShowOwnerUI () {
		this.BeginnerUI.SetActive (false);
		MemberUI.SetActive (false);
		OwnerUI.SetActive (true);
	}

	public void ShowMemberUI () {
		this.BeginnerUI.SetActive (false);
		MemberUI.SetActive (true);
		OwnerUI.SetActive (false);
	}


	}

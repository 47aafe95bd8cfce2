/*
 * Switches the beginner team screen between three tabs (My Team, Other Teams and Notifications)
 * and two sub-panels, Create Team and Add Members. Every tab click hides both sub-panels and shows
 * only its own tab panel. The sub-panel methods swap panels without touching the tab sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class BeginnerUI : MonoBehaviour {

	public GameObject MyTeam;
	public GameObject OtherTeams;
	public GameObject Notifications;
	public GameObject CreateTeam, AddMembers;
	public Button MyTeamButton, OtherTeamsButton, NotificationsButton;
	public Sprite Selected, NotSelected;

	// Use this for initialization
	void Start () {
		// Opening on the My Team tab sets the first sprites and panel visibility.
		MyTeamClick ();
		CreateTeam.SetActive (false);
		AddMembers.SetActive (false);

	}
	
	public void MyTeamClick () {
		// Each click handler selects its own button and swaps the sprites to match.
		MyTeamButton.Select();
		MyTeamButton.image.sprite = Selected;
		OtherTeamsButton.image.sprite = NotSelected;
		NotificationsButton.image.sprite = NotSelected;
		CreateTeam.SetActive (false);
		AddMembers.SetActive (false);
		ShowMyTeam ();
	}

	public void OtherTeamsClick () {
		OtherTeamsButton.Select();
		MyTeamButton.image.sprite = NotSelected;
		OtherTeamsButton.image.sprite = Selected;
		NotificationsButton.image.sprite = NotSelected;
		CreateTeam.SetActive (false);
		AddMembers.SetActive (false);
		ShowOtherTeams ();
	}

	public void NotificationsClick () {
		NotificationsButton.Select();
		MyTeamButton.image.sprite = NotSelected;
		OtherTeamsButton.image.sprite = NotSelected;
		NotificationsButton.image.sprite = Selected;
		CreateTeam.SetActive (false);
		AddMembers.SetActive (false);
		ShowNotifications ();
	}
	private void ShowMyTeam () {
		MyTeam.SetActive (true);
		OtherTeams.SetActive (false);
		Notifications.SetActive (false);
	}

	private void ShowOtherTeams () {
		OtherTeams.SetActive (true);
		MyTeam.SetActive (false);
		Notifications.SetActive (false);
	}

	private void ShowNotifications () {
		Notifications.SetActive (true);
		OtherTeams.SetActive (false);
		MyTeam.SetActive (false);
	}

	/// <summary>
	/// Only MyTeam is hidden here, so OtherTeams and Notifications keep whatever state the last tab
	/// click left.
	/// </summary>
	public void ViewCreateTeam () {
		CreateTeam.SetActive (true);
		MyTeam.SetActive (false);
	}

	/// <summary>
	/// Closes Create Team and shows the My Team panel again.
	/// </summary>
	public void backToCreateTeam () {
		CreateTeam.SetActive (false);
		MyTeam.SetActive (true);
	}

	/// <summary>
	/// MyTeam is not touched here; after ViewCreateTeam it is already hidden, so only Add Members
	/// is visible.
	/// </summary>
	public void ViewAddMembersCanvas () {
		AddMembers.SetActive (true);
		CreateTeam.SetActive (false);
	}
	}

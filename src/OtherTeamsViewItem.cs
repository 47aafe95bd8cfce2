/*
 * Shows one row in the other-teams list. setData fills the team's name, member count and rank
 * badge, and stores the team ID plus the shared popup handed in by the list. Clicking invite
 * disables the button, relabels it and posts a contest invitation for that team. When the server
 * answers, the result message appears in the shared popup.
 */
using ArabicSupport;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using AssemblyCSharp;
using ZalvoLia;

public class OtherTeamsViewItem : MonoBehaviour
{

    [SerializeField]
    public Text TeamName, MembersNo;
    public Image teamImage;
    public Button inviteTocontest;

    public Text inviteTocontestText;
    int teamId;
    public bool isNoTeam;
    GameObject popupInstance;
    Text messageInstance;

    /// <summary>
    /// setData indexes this array directly by team_rank_id, so ranks 0 to 5 map to these six
    /// sprites.
    /// </summary>
    [SerializeField]
    public Sprite[] teamRanks = new Sprite[6];

    public void Start()
    {

    }

    public void setData(AllTeamsDetails team,GameObject popupInstance, Text messageInstance )
    {
        this.popupInstance = popupInstance;
        this.messageInstance = messageInstance;
        // The ID suffix stays outside ArabicFixer.Fix, just as in the team header.
        TeamName.text = ArabicFixer.Fix(team.team_name, false, false) + "(ID:" + team.team_id + ")";
        if (ThemeManager.instance.isArabic())
        {
            MembersNo.text = ArabicFixer.Fix(team.team_members.ToString() + "/" + team.total_number_members.ToString() + " عضو", false, false);
        }
        else
        {
            MembersNo.text = team.team_members +"/"+ team.total_number_members.ToString() + " Members";
        }
        this.teamId = team.team_id;

        this.teamImage.sprite = teamRanks[team.team_rank_id];

        // Only rows marked isNoTeam hide the invite button for a closed team. The status must
        // equal "Closed" exactly, including case.
        if (team.team_status.Equals("Closed") && isNoTeam)
        {
            inviteTocontest.gameObject.SetActive(false);
        }
    }
    public int getTeamId()
    {
        return teamId;
    }
    public void inviteToContest()
    {
        StartCoroutine(InviteTeam());
        // Disables only the Button component, so the row stays visible but accepts no more clicks.
        // Nothing here re-enables it after a failed send.
        inviteTocontest.enabled = false;
        inviteTocontestText.GetComponent<ArabicScript>().arabicWord = "تمت الدعوة";
        inviteTocontestText.GetComponent<ArabicScript>().englishWord = "Invited";
    }

    IEnumerator InviteTeam()
    {
        WWWForm form = new WWWForm();
        form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
        Debug.Log("teamid " + getTeamId());
        form.AddField("teamid", getTeamId());
        // Sent with the token and team ID as the literal text "0 days".
        form.AddField("duration", "0 days");
        UnityWebRequest www = UnityWebRequest.Post(Constants.URL_INVITE_TEAM, form);

        yield return www.Send();
        // Only network failures stop here; an HTTP error body is still parsed as an ErrorMessage.
        if (www.isNetworkError)
        {
            Debug.Log("Error www is " + www.error);

        }
        else
        {
            Debug.Log("InviteTeam " + www.downloadHandler.text.ToString());
            ErrorMessage reply = JsonUtility.FromJson<ErrorMessage>(www.downloadHandler.text.ToString());
            // A status of 0 means the invitation was sent; any other value shows the failure
            // message.
            if (reply.status == 0)
            {
                //ok
                if (ThemeManager.instance.isArabic())
                {
                    ShowMessagePopup(ArabicFixer.Fix("تم ارسال التحدي بنجاح", false, false));
                }
                else
                {
                    ShowMessagePopup("The challange has been sent Successfully.");
                }

            }
            else
            {
                //errrorr

                if (ThemeManager.instance.isArabic())
                {
                    ShowMessagePopup(ArabicFixer.Fix("لم يتم ارسال التحدي", false, false));
                }
                else
                {
                    ShowMessagePopup("The challenge could not be sent.");
                }

            }

        }
        www.Dispose();
    }

    void ShowMessagePopup(string message)
    {
        messageInstance.text = message;
        popupInstance.SetActive(true);
    }
}

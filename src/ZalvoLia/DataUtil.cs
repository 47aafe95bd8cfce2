/*
 * Posts match results for the signed-in player and refreshes UserManager's cached data from the
 * replies. A caller runs playWithComputer or playWithPlayer as a coroutine; each folds the result
 * into the cached achievements, sends token, outcome and achievement JSON, and on a non-"1" status
 * overwrites cached data. AddScore reports cumulative points to the social platform and, on
 * success, reloads leaderboards through Play Games.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

namespace ZalvoLia
{
	public class DataUtil
	{
		/// <summary>
		/// Walks the cached achievements, skipping any with completed equal to 1 or percentage
		/// exactly 100, and reports only personal win_in_row and break_stone entries. It edits the
		/// cached objects in place, so every call applies the match result again.
		/// </summary>
		static AchievmentsRequest getAchievments(bool win,int numberOfStones)
		{
			AchievmentsRequest requests = new AchievmentsRequest ();
			for (int i = 0; i < UserManager.instance.UserData.user_data.achievements.Length; i++) {
				AchievementsClass ach = UserManager.instance.UserData.user_data.achievements [i];
				if (ach.completed != 1 && ach.percentage != 100) {
				if (ach.achievement_type.Equals("win_in_row") && ach.personal_or_team.Equals("person"))
					{
					if (win) {
						ach.progress = ach.progress + 1;
							// Percent of target: 3 wins toward achievement_points 5 gives 3/5*100
							// = 60. A target of 0 is a float division by zero, yielding Infinity
							// or NaN rather than an exception.
							ach.percentage = (ach.progress * 1f / (ach.achievement_points * 1f)) * 100;
					} else {
						// A loss breaks the streak, so progress and percentage drop to 0 and that
						// reset is still sent.
						ach.progress = 0;
							ach.percentage = 0;
					}

						AchievmentsRequestItem rItem = new AchievmentsRequestItem ();
						rItem.AchievementId = ach.achievement_id;
						rItem.percentage = ach.percentage;
						rItem.progress = ach.progress;
						requests.Achievements.Add (rItem);
					} else if (ach.achievement_type.Equals("break_stone") && ach.personal_or_team.Equals("person"))
					{
						// Broken stones accumulate whether the match was won or lost.
						ach.progress = ach.progress + numberOfStones;
						ach.percentage = (ach.progress * 1f / (ach.achievement_points * 1f)) * 100;
							AchievmentsRequestItem rItem = new AchievmentsRequestItem ();
							rItem.AchievementId = ach.achievement_id;
							rItem.percentage = ach.percentage;
							rItem.progress = ach.progress;
							requests.Achievements.Add (rItem);
					}
			}
			}
			return requests;
		}
		

		public static IEnumerator playWithComputer(bool win,int numberOfStones){
			// With no stored token nothing is computed or sent, so cached achievements stay as
			// they were.
			if (!PlayerPrefs.GetString (Constants.PLAYER_TOKEN).Equals (string.Empty)) {
				WWWForm form = new WWWForm ();
				form.AddField ("token", PlayerPrefs.GetString (Constants.PLAYER_TOKEN));
				if (win) {
					form.AddField ("condition", "Win");
				} else {
					form.AddField ("condition", "Lose");
				}
				String achs = JsonUtility.ToJson (getAchievments(win,numberOfStones));
				form.AddField ("achievements",achs);
				Debug.Log ("achievements: " + achs);
				UnityWebRequest www = UnityWebRequest.Post (Constants.URL_PLAY_COMPUTER, form);
				// Only transport failures set isNetworkError, so HTTP error replies still reach
				// the JSON parse below.
				yield return www.Send ();
				if (www.isNetworkError) {
					Debug.Log ("Error www is " + www.error);
				} else {
				Debug.Log ("playWithComputer "+www.downloadHandler.text);
					Reply reply = JsonUtility.FromJson<Reply> (www.downloadHandler.text.ToString ());
					// Any status other than "1" replaces just the nested user_data; playWithPlayer
					// instead replaces the whole cached reply.
					if (!reply.status.Equals ("1")) {
						UserManager.instance.UserData.user_data=reply.user_data;
					}
				}
				www.Dispose ();
			}
		}

		public static IEnumerator playWithPlayer(bool win,int numberOfStones){
			if (!PlayerPrefs.GetString (Constants.PLAYER_TOKEN).Equals (string.Empty)) {
				WWWForm form = new WWWForm ();
				form.AddField ("token", PlayerPrefs.GetString (Constants.PLAYER_TOKEN));
				if (win) {
					form.AddField ("condition", "Win");
				} else {
					form.AddField ("condition", "Lose");
				}
				String achs = JsonUtility.ToJson (getAchievments(win,numberOfStones));
				form.AddField ("achievements",achs);
				Debug.Log ("achievements: " + achs);
				UnityWebRequest www = UnityWebRequest.Post (Constants.URL_PLAY_MULTIPLAYING, form);
				yield return www.Send ();
				if (www.isNetworkError) {
					Debug.Log ("Error www is " + www.downloadHandler.text.ToString());
				} else {
					Debug.Log ("playWithPlayer "+www.downloadHandler.text.ToString());
					Reply reply = JsonUtility.FromJson<Reply> (www.downloadHandler.text.ToString ());
					if (!reply.status.Equals ("1")) {
						UserManager.instance.UserData = reply;
					}
				}
				www.Dispose ();
			}
		}

		public static IEnumerator getOnlineUsers(string email_list){
			WWWForm form = new WWWForm ();
			form.AddField ("token", PlayerPrefs.GetString (Constants.PLAYER_TOKEN));
			form.AddField ("usersemail", email_list);
			UnityWebRequest www = UnityWebRequest.Post (Constants.URL_GET_USERS_BY_EMAIL, form);
			yield return www.Send ();
			if (www.isNetworkError) {
				Debug.Log ("Error www is " + www.error);
			} else {
				OnlineUsers reply = JsonUtility.FromJson<OnlineUsers> (www.downloadHandler.text.ToString ());
				// This endpoint uses a numeric status, and the user list is replaced only when it
				// is 0.
				if (reply.status == 0) {
					UserManager.instance.onlineUsers=reply.users;
				}
			}
			www.Dispose ();
		}

		/// <summary>
		/// The argument is a delta added to the cached points before reporting, e.g. 40 earned on
		/// 200 reports 240; the cached total changes only in the success callback, and an
		/// unauthenticated user gets just a log line.
		/// </summary>
		public static void AddScore (long score)
		{
			long pts = UserManager.instance.UserData.user_data.sebar_user_ex_points;
			Debug.Log("add score "+pts);
			if (Social.localUser.authenticated)
			{
				score += pts;
				bool loginWithFacebook = false;
				if (PlayerPrefs.HasKey (Constants.PLAYER_LOGIN_TYPE)) {
					loginWithFacebook = (PlayerPrefs.GetInt (Constants.PLAYER_LOGIN_TYPE) == 1);
				}
				string leaderBoardId = UserManager.instance.LeaderboardID;
				if (loginWithFacebook) {
				}
				Social.ReportScore(score, leaderBoardId, (bool success) => 
				{
					if (success)
					{
						Debug.Log("Update Score Success");
						UserManager.instance.UserData.user_data.sebar_user_ex_points=score;
						if (Social.localUser.authenticated && !loginWithFacebook) {
							loadLeaderBoard (LeaderboardCollection.Public);
							loadLeaderBoard (LeaderboardCollection.Social);
						}

					}
					else
					{
						Debug.Log("Update Score Fail");
					}
				});
			}
			else
			{
				Debug.Log("false");
			}
		}

		/// <summary>
		/// Casts Social.Active to PlayGamesPlatform, so that platform must be active; it loads up
		/// to 100 all-time scores centered on the player and replaces the chosen list wholesale,
		/// keeping the old list when no data arrives.
		/// </summary>
		public static void loadLeaderBoard(LeaderboardCollection type){
			((PlayGamesPlatform) Social.Active).LoadScores (UserManager.instance.LeaderboardID, LeaderboardStart.PlayerCentered, 100, type, LeaderboardTimeSpan.AllTime, (data) => {
				if(data != null)
				{
					if(type == LeaderboardCollection.Public)
					{
						UserManager.instance.publicLeaderboard = new System.Collections.Generic.List<LeaderBoardItem>();
						foreach (UnityEngine.SocialPlatforms.IScore score in data.Scores) {
							UserManager.instance.publicLeaderboard.Add(new LeaderBoardItem(score));
						}
					}
					else
					{
						UserManager.instance.socialLeaderboard = new System.Collections.Generic.List<LeaderBoardItem>();
						foreach (UnityEngine.SocialPlatforms.IScore score in data.Scores) {
							UserManager.instance.socialLeaderboard.Add(new LeaderBoardItem(score));
						}
					}
				}
				else
				{
					Debug.Log("Data Not Assigned");
				}
			});
		}
	}
}

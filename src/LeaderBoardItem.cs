using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
/// <summary>
/// Wraps a Social API score and fills in the player's display name asynchronously.
/// </summary>
public class LeaderBoardItem {
	
	public IScore data;
	public string user_name;
	public LeaderBoardItem(IScore data)
	{
		this.data = data;
		List<string> userIDs = new List<string> ();
		userIDs.Add (data.userID);
		// user_name stays null until the callback runs, and when it finds no user; users[0] is
		// the one requested ID.
		Social.LoadUsers (userIDs.ToArray(), users => {
			if (users.Length > 0) {
				user_name = users[0].userName;
			}
		});
	}
}

/*
 * Builds a UserData record from PlayerPrefs and declares small serializable holders for scores,
 * teams and award responses. getFakeObject first writes a default for each PlayerPrefs key it uses
 * that is still absent, saves, and then reads every key back. Because of that order, each read
 * finds a stored value, and a value saved earlier is never overwritten here. The four superpowers
 * get fixed ids, type texts and prices, and only their counts come from PlayerPrefs.
 */
using System;

/// <summary>
/// Serializable lets the public fields, including the arrays of nested classes, be serialized along
/// with the object.
/// </summary>
[Serializable]
public class UserData
{
    public int sebar_user_id;
    public string sebar_user_name;
    public string sebar_user_facebook_id;
    public string sebar_user_google_id;
    public string sebar_user_email;
    public string sebar_user_profile_pic;
    /// <summary>
    /// getFakeObject fills this from PlayerPrefs.GetInt, so values it produces stay within int
    /// range even though the field is a long.
    /// </summary>
    public long sebar_user_coins;
    public long sebar_user_ex_points;
    public int language;
    public long user_rank;
    public long rank_max_ex_p;
    public int user_team;
    


	public AchievementsClass[] achievements;
	public SuperPowersClass[] superpower;

    /// <summary>
    /// Returns a new UserData each call, built only from local PlayerPrefs. Missing keys are first
    /// seeded with defaults. The id defaults to -1, the name to "Player", language to 1, and the
    /// numeric fields to 0. The Facebook id, Google id and profile-pic strings default to empty.
    /// </summary>
    public static UserData getFakeObject()
    {
		UserData user = new UserData ();

		if (!UnityEngine.PlayerPrefs.HasKey (ZalvoLia.Constants.PLAYER_USER_ID)) {
			UnityEngine.PlayerPrefs.SetInt (ZalvoLia.Constants.PLAYER_USER_ID, -1);
		}

		if (!UnityEngine.PlayerPrefs.HasKey (ZalvoLia.Constants.PLAYER_USER_NAME)) {
			UnityEngine.PlayerPrefs.SetString (ZalvoLia.Constants.PLAYER_USER_NAME, "Player");
		}

		if (!UnityEngine.PlayerPrefs.HasKey (ZalvoLia.Constants.PLAYER_USER_FACEBOOK_ID)) {
			UnityEngine.PlayerPrefs.SetString (ZalvoLia.Constants.PLAYER_USER_FACEBOOK_ID, string.Empty);
		}

		if (!UnityEngine.PlayerPrefs.HasKey (ZalvoLia.Constants.PLAYER_USER_GOOGLE_ID)) {
			UnityEngine.PlayerPrefs.SetString (ZalvoLia.Constants.PLAYER_USER_GOOGLE_ID, string.Empty);
		}

		if (!UnityEngine.PlayerPrefs.HasKey (ZalvoLia.Constants.PLAYER_USER_EMAIL)) {
			// The default email is "player" followed by the current millisecond count, so the
			// first run gets a time-based value. Once stored, that value is reused by later calls.
			UnityEngine.PlayerPrefs.SetString (ZalvoLia.Constants.PLAYER_USER_EMAIL, "player" + CurrentTimeMillis());
		}

		if (!UnityEngine.PlayerPrefs.HasKey (ZalvoLia.Constants.PLAYER_USER_PROFILE_PIC)) {
			UnityEngine.PlayerPrefs.SetString (ZalvoLia.Constants.PLAYER_USER_PROFILE_PIC, string.Empty);
		}

		if (!UnityEngine.PlayerPrefs.HasKey (ZalvoLia.Constants.PLAYER_USER_COINS)) {
			UnityEngine.PlayerPrefs.SetInt (ZalvoLia.Constants.PLAYER_USER_COINS, 0);
		}

		if (!UnityEngine.PlayerPrefs.HasKey (ZalvoLia.Constants.PLAYER_USER_EX_POINTS)) {
			UnityEngine.PlayerPrefs.SetInt (ZalvoLia.Constants.PLAYER_USER_EX_POINTS, 0);
		}

		if (!UnityEngine.PlayerPrefs.HasKey (ZalvoLia.Constants.PLAYER_USER_LANGUAGE)) {
			UnityEngine.PlayerPrefs.SetInt (ZalvoLia.Constants.PLAYER_USER_LANGUAGE, 1);
		}

		if (!UnityEngine.PlayerPrefs.HasKey (ZalvoLia.Constants.PLAYER_USER_RANK)) {
			UnityEngine.PlayerPrefs.SetInt (ZalvoLia.Constants.PLAYER_USER_RANK, 0);
		}

		if (!UnityEngine.PlayerPrefs.HasKey (ZalvoLia.Constants.PLAYER_USER_RANK_MAX)) {
			UnityEngine.PlayerPrefs.SetInt (ZalvoLia.Constants.PLAYER_USER_RANK_MAX, 0);
		}

		if (!UnityEngine.PlayerPrefs.HasKey (ZalvoLia.Constants.PLAYER_USER_TEAM)) {
			UnityEngine.PlayerPrefs.SetInt (ZalvoLia.Constants.PLAYER_USER_TEAM, 0);
		}
       
		if (!UnityEngine.PlayerPrefs.HasKey (ZalvoLia.Constants.PLAYER_USER_SUPERPOWER1)) {
			UnityEngine.PlayerPrefs.SetInt (ZalvoLia.Constants.PLAYER_USER_SUPERPOWER1, 0);
		}

		if (!UnityEngine.PlayerPrefs.HasKey (ZalvoLia.Constants.PLAYER_USER_SUPERPOWER2)) {
			UnityEngine.PlayerPrefs.SetInt (ZalvoLia.Constants.PLAYER_USER_SUPERPOWER2, 0);
		}

		if (!UnityEngine.PlayerPrefs.HasKey (ZalvoLia.Constants.PLAYER_USER_SUPERPOWER3)) {
			UnityEngine.PlayerPrefs.SetInt (ZalvoLia.Constants.PLAYER_USER_SUPERPOWER3, 0);
		}

		if (!UnityEngine.PlayerPrefs.HasKey (ZalvoLia.Constants.PLAYER_USER_SUPERPOWER4)) {
			UnityEngine.PlayerPrefs.SetInt (ZalvoLia.Constants.PLAYER_USER_SUPERPOWER4, 0);
		}



		// Persists the defaults just written before any of them are read below.
		UnityEngine.PlayerPrefs.Save ();


		user.sebar_user_id = UnityEngine.PlayerPrefs.GetInt (ZalvoLia.Constants.PLAYER_USER_ID);
		user.sebar_user_name = UnityEngine.PlayerPrefs.GetString (ZalvoLia.Constants.PLAYER_USER_NAME);
		user.sebar_user_facebook_id = UnityEngine.PlayerPrefs.GetString (ZalvoLia.Constants.PLAYER_USER_FACEBOOK_ID);
		user.sebar_user_google_id = UnityEngine.PlayerPrefs.GetString (ZalvoLia.Constants.PLAYER_USER_GOOGLE_ID);
		user.sebar_user_email = UnityEngine.PlayerPrefs.GetString (ZalvoLia.Constants.PLAYER_USER_EMAIL);
		user.sebar_user_profile_pic = UnityEngine.PlayerPrefs.GetString (ZalvoLia.Constants.PLAYER_USER_PROFILE_PIC);
		user.sebar_user_coins = UnityEngine.PlayerPrefs.GetInt (ZalvoLia.Constants.PLAYER_USER_COINS);
		user.sebar_user_ex_points = UnityEngine.PlayerPrefs.GetInt (ZalvoLia.Constants.PLAYER_USER_EX_POINTS);
		user.language = UnityEngine.PlayerPrefs.GetInt (ZalvoLia.Constants.PLAYER_USER_LANGUAGE);

		user.user_rank = UnityEngine.PlayerPrefs.GetInt (ZalvoLia.Constants.PLAYER_USER_RANK);
		user.rank_max_ex_p = UnityEngine.PlayerPrefs.GetInt (ZalvoLia.Constants.PLAYER_USER_RANK_MAX);
		user.user_team = UnityEngine.PlayerPrefs.GetInt (ZalvoLia.Constants.PLAYER_USER_TEAM);

		// An empty array rather than null, so a caller looping over achievements sees zero
		// entries.
		user.achievements = new AchievementsClass[0];

		// Index i reads its count from key SUPERPOWER(i+1); for example, superpower[2] with price
		// 1000 reads PLAYER_USER_SUPERPOWER3.
		user.superpower = new SuperPowersClass[4];

		user.superpower [0] = new SuperPowersClass();
		user.superpower [0].SuperpowerId = 0;
		user.superpower [0].SuperpowerType = "change color";
		user.superpower [0].SuperpowerPrice=300;
		user.superpower [0].SuperpowerCount = UnityEngine.PlayerPrefs.GetInt (ZalvoLia.Constants.PLAYER_USER_SUPERPOWER1);

		user.superpower [1] = new SuperPowersClass();
		user.superpower [1].SuperpowerId = 1;
		user.superpower [1].SuperpowerType = "remove stone ";
		user.superpower [1].SuperpowerPrice=500;
		user.superpower [1].SuperpowerCount =  UnityEngine.PlayerPrefs.GetInt (ZalvoLia.Constants.PLAYER_USER_SUPERPOWER2);

		user.superpower [2] = new SuperPowersClass();
		user.superpower [2].SuperpowerId = 2;
		user.superpower [2].SuperpowerType = "shuffle the stones";
		user.superpower [2].SuperpowerPrice=1000;
		user.superpower [2].SuperpowerCount = UnityEngine.PlayerPrefs.GetInt (ZalvoLia.Constants.PLAYER_USER_SUPERPOWER3);

		user.superpower [3] = new SuperPowersClass();
		user.superpower [3].SuperpowerId = 3;
		user.superpower [3].SuperpowerType = "mind";
		user.superpower [3].SuperpowerPrice=1000;
		user.superpower [3].SuperpowerCount = UnityEngine.PlayerPrefs.GetInt (ZalvoLia.Constants.PLAYER_USER_SUPERPOWER4);



		return user;

    }

    /// <summary>
    /// Unix epoch in UTC, the base for CurrentTimeMillis.
    /// </summary>
    private readonly static DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Milliseconds elapsed since the Unix epoch in UTC; the cast to long drops the fractional
    /// part.
    /// </summary>
    public static long CurrentTimeMillis()
    {
        return (long)(DateTime.UtcNow - Jan1st1970).TotalMilliseconds;
    }
}

/// <summary>
/// UserScore, UserTeam and CollectAwardResponse only carry fields; status is a plain int whose
/// values are not checked here.
/// </summary>
[Serializable]
public class UserScore
{
    public string score;
    public User user;
}

[Serializable]
public class UserTeam
{
    public int status;
    public TeamDetails team;
}

[Serializable]
public class CollectAwardResponse
{
    public int status;
    public UserData user_data;
    public int life;
}

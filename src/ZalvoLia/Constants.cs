/*
 * Holds the client's shared settings: a millisecond clock, the server base addresses, every API
 * endpoint built by appending a controller/action path to the base, and the PlayerPrefs key names
 * used to persist session and profile data. All members are mutable static fields set in
 * declaration order when the class is first used, so each endpoint string captures the base
 * address as it was at that moment.
 */
using System;
using UnityEngine;

namespace ZalvoLia
{
	public class Constants 
	{
		/// <summary>
		/// Returns Unix epoch time in milliseconds by subtracting a UTC epoch DateTime from UtcNow,
		/// which keeps local time-zone offsets out of the result. For example, 1.5 seconds after
		/// the epoch gives TotalMilliseconds 1500.0, cast to 1500; the cast truncates any
		/// fractional millisecond.
		/// </summary>
		public static long GetCurrentMilli()
		{  
			DateTime Jan1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			TimeSpan javaSpan = DateTime.UtcNow - Jan1970;
			return (long)javaSpan.TotalMilliseconds;
		}

		/// <summary>
		/// The base comes from the GAME_API_URL environment variable when it is set, otherwise from
		/// the built-in default; it must end with a slash because endpoints are formed by plain
		/// concatenation, e.g. base plus "User/Register".
		/// </summary>
		public static string URL_PRE = Environment.GetEnvironmentVariable("GAME_API_URL") ?? "https://api.game-server.example:1000/ZalvoLia/api/v1/";
		/// <summary>
		/// Uploads use a separate base read from GAME_UPLOADS_URL with its own fallback; unlike
		/// URL_PRE, the default has no trailing slash.
		/// </summary>
		public static string URL_IMAGE_PRE = Environment.GetEnvironmentVariable("GAME_UPLOADS_URL") ?? "http://203.0.113.10:1000/uploads";

		/// <summary>
		/// These endpoint fields are evaluated once, after URL_PRE, because static initializers run
		/// in declaration order; assigning URL_PRE later at run time leaves them unchanged.
		/// </summary>
		public static string URL_LOGIN_WITH_GAMECENTER = URL_PRE+"User/LoginWithGamecenter";
		public static string URL_LOGIN_WITH_GOOGLE = URL_PRE+"User/LoginWithGooglePlus";
		public static string URL_LOGIN_WITH_FACEBOOK = URL_PRE+"User/LoginWithFacebook";

		public static string URL_GET_USER_DATA = URL_PRE + "User/ReturnUserData";
		public static string URL_VALIDTE_TOKEN = URL_PRE + "User/ValidateToken";
		public static string URL_UPDATE_USER = URL_PRE + "User/UpdateUserData";
		public static string URL_PLAY_COMPUTER = URL_PRE + "User/PlayWithComputer";
		public static string URL_GET_USERS_BY_EMAIL = URL_PRE + "User/GetListOfUsers";
		public static string URL_GET_INVITATIONS_LIST = URL_PRE + "User/GetListOfInvitation";
		public static string URL_LINK_ACCOUNT = URL_PRE + "User/LinkAccount";
		public static string URL_BUY_SUPER_POWER = URL_PRE + "User/BuySuperpower";
		public static string URL_BUY_LIFE = URL_PRE + "User/BuyLife";
		public static string URL_LAST_INVITATION = URL_PRE + "User/GetLastInvitation";
		public static string URL_COLLECT_PRIZE_PACKAGE = URL_PRE + "User/CollectPrizePackage";
		public static string URL_SUPERPOWER_CONSUMED = URL_PRE + "User/UseSuperpower";
		public static string URL_SEARCH_USER = URL_PRE + "User/SearchUser";
		public static string URL_SEARCH_USER_BY_ID = URL_PRE + "User/SearchUserByID";
		public static string URL_REGISTER = URL_PRE + "User/Register";
		public static string URL_LOGIN_WITH_EMAIL = URL_PRE + "User/LoginWithEmail";
		public static string URL_FORGOT_PASSWORD = URL_PRE + "User/ForgetPassword";


		public static string URL_BUY_COINS = URL_PRE+"Store/BuyItem";


		public static string URL_SEND_INVITATION = URL_PRE + "Play/SendInvitation";
		public static string URL_PLAY_MULTIPLAYING = URL_PRE+"Teams/PlayWithPerson";

		//Chat
		public static string URL_GENERAL_CHAT = URL_PRE + "Chat/PublicInsert";
		public static string URL_TEAM_CHAT = URL_PRE + "Chat/TeamInsert";

		public static string URL_GET_NEWS = URL_PRE + "News/GetNews";

		/// <summary>
		/// PlayerPrefs key names follow; DataUtil sends the value stored under PLAYER_TOKEN with
		/// each request and posts no match result when it is empty.
		/// </summary>
		public static string PLAYER_TOKEN="user_token";
		/// <summary>
		/// ThemeManager stores the selected theme index under this key.
		/// </summary>
		public static string PLAYER_THEME = "user_theme";

		public static string PLAYER_LAST_LOGIN = "user_last_login_ddd";
		public static string PLAYER_USER_ID="sebar_user_id";
		public static string PLAYER_USER_NAME="sebar_user_name";
		public static string PLAYER_USER_FACEBOOK_ID="sebar_user_facebook_id";
		public static string PLAYER_USER_GOOGLE_ID="sebar_user_google_id";
		public static string PLAYER_USER_EMAIL="sebar_user_email";
		public static string PLAYER_USER_PROFILE_PIC="sebar_user_profile_pic";
		public static string PLAYER_USER_COINS="sebar_user_coins";
		public static string PLAYER_USER_EX_POINTS="sebar_user_ex_points";
		public static string PLAYER_USER_LANGUAGE="sebar_user_language";
		public static string PLAYER_USER_RANK="sebar_user_rank";
		public static string PLAYER_USER_RANK_MAX="sebar_user_rank_max_ex_p";
		public static string PLAYER_USER_TEAM="sebar_user_team";

		public static string PLAYER_USER_SUPERPOWER1="sebar_user_superpower1";
		public static string PLAYER_USER_SUPERPOWER2="sebar_user_superpower2";
		public static string PLAYER_USER_SUPERPOWER3="sebar_user_superpower3";
		public static string PLAYER_USER_SUPERPOWER4="sebar_user_superpower4";
		/// <summary>
		/// DataUtil reads this key as an integer, whatever the string says, and treats 1 as a
		/// Facebook login.
		/// </summary>
		public static string PLAYER_LOGIN_TYPE="loggedin_with_facebook";


		public static string URL_GET_TEAM = URL_PRE + "Teams/GetTeam";
		public static string URL_GET_ALL_TEAMS = URL_PRE + "Teams/GetAllTeams";
		public static string URL_GET_TEAM_MEMBERS = URL_PRE + "Teams/GetTeamMembers";
		public static string URL_CREATE_TEAM = URL_PRE + "Teams/CreateTeam";
		public static string URL_DELETE_TEAM_MEMBER = URL_PRE + "Teams/DeleteMember";
		public static string URL_JOIN_TEAM = URL_PRE + "Teams/JoiningTeam";
		public static string URL_LEAVE_TEAM = URL_PRE + "Teams/LeaveTeam";
		public static string URL_INVITE_MEMBER = URL_PRE + "Teams/InviteMember";
		public static string URL_DELETE_TEAM = URL_PRE + "Teams/DeleteTeam";
		public static string URL_SEARCH_TEAMS = URL_PRE + "Teams/SearchTeams";
		public static string URL_SEARCH_TEAMS_BY_ID = URL_PRE + "Teams/SearchTeamsByID";

		//Team tournament
		public static string URL_INVITE_TEAM = URL_PRE + "Teams/InviteTeamToContest";
		public static string URL_ACCEPT_REJECT_TEAM = URL_PRE + "Teams/AcceptOrRejectInvitation";
		public static string URL_LIST_CONTEST_INVITATIONS = URL_PRE + "Teams/ListOfInvitationContest";
		public static string URL_ACCEPT_REJECT_TEAM_CONTEST = URL_PRE + "Teams/AcceptOrRejectTeamContestInvitation";
		public static string URL_TEAM_CONTEST = URL_PRE + "Teams/TeamContest";
		public static string URL_PLAY_ROUND = URL_PRE + "Teams/PlayChallengeRound";
		public static string URL_GET_ROUND = URL_PRE + "Teams/GetChallengeRoundId";
		/// <summary>
		/// These last three contest endpoints lack the URL_ prefix in their field names but are
		/// built from the same base.
		/// </summary>
		public static string ADD_SCORE = URL_PRE + "Teams/AddRoundScore";
		public static string LEAVE_CONTEST = URL_PRE + "Teams/LeaveContest";
		public static string TOP_PLAYERS = URL_PRE + "Teams/TopPlayers";

	}
}

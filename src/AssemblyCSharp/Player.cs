/*
 * Serializable leaderboard entry pairing a user name with an int points value.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{   
	[Serializable]
	public class Player
	{
		public string sebar_user_name;

		public int sebar_user_ex_points;
	}
}

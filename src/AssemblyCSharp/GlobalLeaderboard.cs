/*
 * Serializable reply with a status and a list of Player entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{   
	[Serializable]
	public class GlobalLeaderboard
	{
		public int status;

		public List<Player> top_players;

		public GlobalLeaderboard()
		{
			// Starts as an empty list, not null.
			top_players = new List<Player>();
		}
	}
}

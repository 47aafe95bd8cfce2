/*
 * Serializable invitation records: TeamInvitation names one team, while TeamContestInvitation
 * carries two team ids and a contest id with its schedule and score.
 */
using System;
using UnityEngine;
[Serializable]
public class TeamInvitation
{
    public int team_id;
    public string status;
    public string TeamName;
    public int TeamMembers;
    public int TeamRank;
}
[Serializable]
public class TeamContestInvitation
{
    public int team1_id;
    public int team2_id;
    public int team_constant_id;
    public string status;
    public string TeamName;
    public int TeamMembers;
    public int TeamRank;
    /// <summary>
    /// These two are DateTime and team_constant_duration is an int, while Contest holds the
    /// same-named fields as strings.
    /// </summary>
    public DateTime start_contest;
    public DateTime end_contest;
    public string final_score;
    public string team_constant_status;
    public int team_constant_duration;
}

/*
 * Serializable reply holding a status code and an array of team summaries, each with ids, member
 * counts, rank, name and status.
 */
using System;
using UnityEngine;
[Serializable]
public class AllTeams
{
    public int status;
    public AllTeamsDetails[] teams;
}
[Serializable]
public class AllTeamsDetails
{
    public int team_id;
    public int team_creator;
    public int total_number_members;
    public int team_members;
    public int team_rank_id;
    public string team_name;
    public string team_status;
}

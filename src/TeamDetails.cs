/*
 * Serializable team record: ids, member counts, rank, points, status, room and name, with both an
 * int team_creator and a string TeamCreator.
 */
using System;
using UnityEngine;
[Serializable]
public class TeamDetails
{
    public int team_id;
    public int team_creator;
    public int total_number_members;
    public int team_members;
    public int team_rank_id;
    public int team_ex_points;
    public string team_status;
    public string team_room;
    public string team_name;
    public string TeamCreator;
}

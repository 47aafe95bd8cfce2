/*
 * Serializable shapes for team contest replies: ContestResponse wraps one Contest and an array of
 * ContestRound records, each naming two players, a score and a winner id. Contest keeps its dates
 * as strings. The two TeamInvitationsRespons types differ only in their array element,
 * TeamInvitation or TeamContestInvitation.
 */
using System;
using UnityEngine;
[Serializable]
public class Contest
{
    public string ContestStatus;
    public string ContestStart;
    public string ContestEnd;
    /// <summary>
    /// Nested team details; team1_id, team2_id and the first and second team names sit beside them
    /// as flat fields.
    /// </summary>
    public TeamDetails Team1;
    public TeamDetails Team2;
    public int team_constant_id;
    public int team1_id ;
    public int team2_id;
    public int total_rounds_no;
    public int remaining_rounds_no;
    public int team1_score;
    public int team2_score;
    public string team_constant_status;
    public string first_team_name;
    public string second_team_name;
    public string team_constant_duration;
    public int first_team_creator;
    public int second_team_creator;
    public int final_score;
    public string created_at;
    public string start_contest;
    public string end_contest;
}

[Serializable]
public class ContestResponse
{
    public Contest contest_data;
    public ContestRound[] contest_rounds;
    public int status;
}
/// <summary>
/// Round lacks [Serializable], so Unity will not serialize it as a field of another type.
/// </summary>
public class Round
{
    public int roundid;
    public int status;
}
[Serializable]
public class ContestRound
{
    public int single_constant_id ;
    public int single_constant_player1_id ;
    public int single_constant_player2_id ;
    public int final_score ;
    /// <summary>
    /// Holds a player id, to be matched against the two player ids above.
    /// </summary>
    public int player_id_winner ;
    public string single_constant_status ;
    public int team_constant_id;
    public string created_at ;
    public string updated_at ;
    public string player1_name ;
    public string player2_name ;
}
[Serializable]
public class TeamInvitationsRespons
{
    public int status;
    public TeamInvitation[] ListOfInvitation;
}
[Serializable]
public class TeamInvitationsRespons2
{
    public int status;
    public TeamContestInvitation[] ListOfInvitation;
}

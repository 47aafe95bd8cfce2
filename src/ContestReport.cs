/*
 * Fills a contest summary from UserManager.instance.currentContest when it starts: both team
 * names, both scores, rounds played, and one row per round naming the winner and then the loser.
 * HideReport closes it and sets the static hidden flag, which the team screens check before
 * showing the report again.
 */
using UnityEngine;
using UnityEngine.UI;
using ZalvoLia;

public class ContestReport : MonoBehaviour
{
	public Text firstTeamName;
	public Text SecondTeamName;
 	public  Text firstTeamScore;
     public Text secondTeamScore;
      public Text rounds;
      public GameObject parentObject;
    	public GameObject roundPrefab;
    public static bool hidden = false;

    void Start ()
    {
        firstTeamName.text = UserManager.instance.currentContest.contest_data.first_team_name;
        SecondTeamName.text = UserManager.instance.currentContest.contest_data.second_team_name;
        firstTeamScore.text = UserManager.instance.currentContest.contest_data.team1_score + "";
        secondTeamScore.text = UserManager.instance.currentContest.contest_data.team2_score + "";
        // Rounds played is total minus remaining; for example, 5 total and 2 remaining show "3".
        rounds.text = (UserManager.instance.currentContest.contest_data.total_rounds_no-UserManager.instance.currentContest.contest_data.remaining_rounds_no) + "";
        ContestRound[] contestRounds = UserManager.instance.currentContest.contest_rounds;
        // Destroy takes effect at the end of the frame, so childCount stays the same during this
        // loop and indexing by childs reaches every old row.
        for(int childs=0;childs < parentObject.transform.childCount;childs++) {
  	        Destroy(parentObject.transform.GetChild(childs).gameObject);
        }
        for(int i=0; i < contestRounds.Length; i++) {
			var instantiatedPrefab = Instantiate(roundPrefab);
			instantiatedPrefab.SetActive(true);
			instantiatedPrefab.transform.SetParent(parentObject.transform, false);
            if(instantiatedPrefab.GetComponent<ContestRoundItem>())
            {
                ContestRoundItem roundItem = instantiatedPrefab.GetComponent<ContestRoundItem>();
                // The winner's name goes first: if the winning id is player1's, player1 won, and
                // any other id counts as a win for player2.
                if(contestRounds[i].player_id_winner == contestRounds[i].single_constant_player1_id)
                {
                    roundItem.setData(contestRounds[i].player1_name, contestRounds[i].player2_name);
                }
                else
                {
                    roundItem.setData(contestRounds[i].player2_name, contestRounds[i].player1_name);
                }
			}
        }
    }
    public void HideReport()
    {
        hidden = true;
        this.gameObject.SetActive(false);
    }	
}

/*
 * Fills a leaderboard row: Score gets data.data.value, LevelNo gets data.data.rank, and Name gets
 * user_name.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderBoardViewItem : MonoBehaviour
{

    public Text Score;
    public Text Name;
    public Text LevelNo;

    public void setData(LeaderBoardItem data)
    {
        Score.text = string.Empty+ data.data.value;
        LevelNo.text = string.Empty + data.data.rank;
        Name.text =string.Empty+ data.user_name;
    }

	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}

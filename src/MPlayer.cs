/*
 * A networked player that registers itself with the game manager as player1 when it is the local
 * player, and as player2 otherwise. It holds the turn state, counters and hand stones that the
 * manager reads and changes. Each frame it writes its line and gain counters to the UI texts bound
 * in Start.
 */
using UnityEngine;
using UnityEngine.Networking;

public class MPlayer : NetworkBehaviour {

    public MPlayingStates playingState;
    public enum MPlayingStates {idle, addStone, removeStone , moveStone};

    public int numberOfFreezedLines = 0;
    public int numberOfGainedStones = 0;

    public UnityEngine.UI.Text playerLines;
    public UnityEngine.UI.Text playerGainedStones;

    public int numberOfStones = 12;
    public int numberOfStonesOnBoard = 0;
    public MGameManager manager;

    public GameObject[] stones = new GameObject[12];
    public int numberOfNextPlays = 1;

	// Use this for initialization
	void Start () {
        // Finds the manager by tag. The local instance becomes player1 and starts in addStone
        // state, so it places first. The remote instance becomes player2, starts idle, and uses
        // the manager's otherPlayerStones.
        GameObject tempObj = GameObject.FindWithTag("DGameManger");
        manager = tempObj.GetComponent(typeof(MGameManager)) as MGameManager;
        if (!isLocalPlayer)
        {
            manager.player2 = this;
            manager.player2.playingState = MPlayingStates.idle;
            GameObject linesObject = GameObject.FindWithTag("Player2Line");
            GameObject stonesObject = GameObject.FindWithTag("Player2Stones");
            manager.player2.playerLines = linesObject.GetComponent(typeof(UnityEngine.UI.Text)) as UnityEngine.UI.Text;
            manager.player2.playerGainedStones = stonesObject.GetComponent(typeof(UnityEngine.UI.Text)) as UnityEngine.UI.Text;
            manager.player2.stones = manager.otherPlayerStones;
        }
        else
        {
            manager.player1 = this;
            manager.player1.playingState = MPlayingStates.addStone;
            GameObject linesObject = GameObject.FindWithTag("Player1Line");
            GameObject stonesObject = GameObject.FindWithTag("Player1Stones");
            manager.player1.playerLines = linesObject.GetComponent(typeof(UnityEngine.UI.Text)) as UnityEngine.UI.Text;
            manager.player1.playerGainedStones = stonesObject.GetComponent(typeof(UnityEngine.UI.Text)) as UnityEngine.UI.Text;
            manager.player1.stones = manager.stones;
        }
	}
	
	// Update is called once per frame
	void Update () {

        if (playerLines != null)
        {
            playerLines.text = "Lines: " + numberOfFreezedLines;
        }
        if (playerGainedStones != null)
        {
            playerGainedStones.text = "Gain: " + numberOfGainedStones;
        }
    }

    public void play()
    {

    }

    public void hideStone()
    {
        // Hides hand stones from index 0 upward. With 12 in hand it hides stones[0], and with 1
        // left it hides stones[11]. numberOfStones must be between 1 and 12 for the index to stay
        // in range.
        stones[12 - numberOfStones].SetActive(false);
        numberOfStones--;
    }
}

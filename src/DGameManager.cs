/*
 * Runs one match of a stone-placing game on a 3 by 8 board whose columns wrap around, against the
 * computer or another player. Local taps enter through notifyDPointTouched, and actions given as
 * coordinates enter through HandleMove. Both paths end in addStone, removeStone, moveStone,
 * shuffleStone or changeStoneColor, which hand off to checkLines. checkLines freezes completed
 * lines and decides whether the same player acts again or the turn passes, through changeTurn or,
 * in multiplayer, multiplayerController.sendTurn. All of these share the turn number, the board
 * grid, the selection fields and a single countdown coroutine, and the match ends in GameOver or
 * gameOverAction, which show a result panel and record scores.
 */
using System.Collections;
using System.Collections.Generic;
using ArabicSupport;
using DG.Tweening;
using ZalvoLia;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DGameManager : MonoBehaviour
{

    /// <summary>
    /// player1 acts when turn is 1 and is the only side whose taps are handled; player2 acts when
    /// turn is 2 and may be the computer or, in multiplayer, the other player. Board occupancy uses
    /// the same numbers 1 and 2, with 0 for empty.
    /// </summary>
    public DPlayer player1;
    public DPlayer player2;
    public Animator sebarLogoAnimator;
    /// <summary>
    /// Source and target of a slide. The source is set by a first tap or by HandleMove and is
    /// cleared by moveStone; only HandleMove fills the target.
    /// </summary>
    public DPoint selectedPointToMove;
    public DPoint selectedMovePoint;

    /// <summary>
    /// Source and target of a shuffle, kept the same way as the move pair; shuffleStone clears the
    /// source after the swap.
    /// </summary>
    public DPoint selectedPointToShuffle;
    public DPoint selectedShufflePoint;

    public GameObject yourTurn;
    public GameObject removeStoneObject;
    public GameObject waitingPlayer;

    //WinnerUI
    public GameObject WinnerUI;
    public GameObject LosserUI;
    public GameObject DrawUI;
    public GameObject recoverConnectionPanel;
    public GameObject MultiplayerWinnerUI;
    public GameObject MultiplayerLosserUI;
    public GameObject MultiplayerDrawUI;
    public GameObject BackUI;
    public GameObject DeclineUI;
    public GameObject ChatUI;
    public Text declineName;
    public Text TimerText;
    public Text waitingPlayerTimer;
    public Text recoverConnectionTxt;
    public GameObject TimerUI;
    public bool isShowWaitnig = false;

    //EndOfWinnerUI


    public DPoint[,] boardPoints = new DPoint[3, 8];
    /// <summary>
    /// Filled into boardPoints, indexed [row, column], during Start, so each row array must hold 8
    /// points in column order. The row arrays are also scanned directly when searching for empty,
    /// removable or movable points.
    /// </summary>
    public DPoint[] boardRow1 = new DPoint[8];
    public DPoint[] boardRow2 = new DPoint[8];
    public DPoint[] boardRow3 = new DPoint[8];
    /// <summary>
    /// Whose turn it is, 1 or 2. getCurrentPlayer, canRemoveStone, canMoveStone and the tap handler
    /// all read it, and taps are ignored unless it is 1.
    /// </summary>
    public int turn = 1;
    
    public bool enableTimer;
    /// <summary>
    /// Seconds per turn. Hard mode sets 15 and startGame sets 30.
    /// </summary>
    public int timerMax = 15;
    private int waitingTimerMax = 59;
    /// <summary>
    /// Handle of the running countdown. Restarts in startGame and changeTurn stop the stored handle
    /// before starting a new one, so stopping only works on the coroutine stored here.
    /// </summary>
    IEnumerator timerCroutine;

    public bool roundeSent = false;

    public MultiplayerController multiplayerController;

    //No player Can
    public GameObject noPlayerCanvas;

    public SuperPowers superPowers;

    public bool playerFocus = true;

    AudioSource myaudio;

    public Round contestRound = new Round();

    /// <summary>
    /// When true, a countdown reaching zero calls stopGameNoPlayer instead of handling the turn,
    /// and Start counts from waitingTimerMax.
    /// </summary>
    private bool enableWaitingTimer = false;

    /// <summary>
    /// While true, the countdown keeps waking each second but does not decrement, so the shown time
    /// holds still.
    /// </summary>
    public bool pauseTimer;

    public enum WinState { lose, win, draw }
    public WinState winState;

    public GameObject ad;

    // Use this for initialization
    void Start()
    {
        // The ad is loaded up front and hidden; gameOverAction shows it when the match ends.
        ad.GetComponent<NativeAdTest>().LoadAd();
        ad.SetActive(false);
        // Copies the three 8-point rows into the grid so rules can address points by [row,
        // column].
        for (int i = 0; i < boardRow1.Length; i++)
        {
            boardPoints[0, i] = boardRow1[i];
            boardPoints[1, i] = boardRow2[i];
            boardPoints[2, i] = boardRow3[i];
        }
        myaudio = GetComponent<AudioSource>();
        multiplayerController = GetComponent<MultiplayerController>();
        // In Medium, ice strength is random (1 or 2): fillRandomIce(3,..) places one or two pieces
        // and fillRandomIce(2,..) places exactly one, since the upper bound of the count is
        // excluded.
        if (UserManager.instance.selectedPlayingMode == UserManager.PlayingLevel.Meduim)
        {
            fillRandomIce(3, 0, true);
            fillRandomIce(2, 1, true);
            fillRandomIce(3, 2, true);
            multiplayerController.enabled = false;
            ChatUI.SetActive(false);
        }
        else if (UserManager.instance.selectedPlayingMode == UserManager.PlayingLevel.Hard)
        {
            // In Hard, a 15 second turn timer is used and every ice piece has strength 2: one to
            // five on row 0, one or two on row 1, and one to four on row 2.
            enableTimer = true;
            timerMax = 15;
            fillRandomIce(6, 0, false);
            fillRandomIce(3, 1, false);
            fillRandomIce(5, 2, false);
            multiplayerController.enabled = false;
            ChatUI.SetActive(false);
        }
        else if (UserManager.instance.selectedPlayingMode == UserManager.PlayingLevel.Multiplayer)
        {
            // Both sides are human here. player2 is flagged as the other player, and chat and the
            // multiplayer controller are enabled only in this mode.
            player1.isComputerPlayer = false;
            player2.isComputerPlayer = false;
            player2.isOtherPlayer = true;
            multiplayerController.enabled = true;
            ChatUI.SetActive(true);
        }
        else
        {
            multiplayerController.enabled = false;
            ChatUI.SetActive(false);
        }

        // Only Hard turns the timer on in Start; other modes keep whatever enableTimer holds until
        // startGame forces it on.
        if(enableTimer){
            TimerUI.SetActive(true);
            timerCroutine = StartCountdown(timerMax);
            StartCoroutine (timerCroutine);
        }
        else{
            TimerUI.SetActive(false);
        }

        if(enableWaitingTimer)
        {
            timerCroutine = StartCountdown(waitingTimerMax);
            StartCoroutine(timerCroutine);
        }
    }

    /// <summary>
    /// int.Parse throws on text that is not a whole number, so the round id must arrive as digits.
    /// </summary>
    public void SetRoundID(string _roundid)
    {
        Debug.Log("SetRoundID " + _roundid);
        contestRound.roundid = int.Parse(_roundid);
        Debug.Log("contestRound " + contestRound.roundid);
    }

    /// <summary>
    /// Asks the server for a contest round, sending the token, contest id and opponent id, and
    /// stores the parsed Round. Its roundid is later posted by addContestScore.
    /// </summary>
    IEnumerator playRound()
    {
        PlayerPrefs.SetInt("update",1);
        WWWForm form = new WWWForm();
        form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
        form.AddField("contestid", UserManager.instance.currentContest.contest_data.team_constant_id);
        form.AddField("seconduser", UserManager.instance.otherPlayer.sebar_user_id);
        Debug.Log("seconduser " + UserManager.instance.otherPlayer.sebar_user_id);
        UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Post(Constants.URL_PLAY_ROUND, form);
        yield return www.Send();
        if (www.isNetworkError)
        {
            Debug.Log("Error www is " + www.error);
        }
        else
        {
            contestRound = JsonUtility.FromJson<Round>(www.downloadHandler.text);
            Debug.Log("SendTeamChat result " + www.downloadHandler.text);
            // A round id of zero or less, which also covers a reply with no id field, triggers one
            // retry with the same fields. A second failure leaves whatever that reply parsed to.
            if(contestRound.roundid <= 0)
            {
                Debug.Log("play Round " + contestRound.roundid);
                WWWForm form2 = new WWWForm();
                form2.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
                form2.AddField("contestid", UserManager.instance.currentContest.contest_data.team_constant_id);
                form2.AddField("seconduser", UserManager.instance.otherPlayer.sebar_user_id);
                Debug.Log("seconduser " + UserManager.instance.otherPlayer.sebar_user_id);
                UnityEngine.Networking.UnityWebRequest www2 = UnityEngine.Networking.UnityWebRequest.Post(Constants.URL_PLAY_ROUND, form2);
                yield return www2.Send();
                if (www2.isNetworkError)
                {
                    Debug.Log("Error www is " + www2.error);
                }
                else
                {
                    contestRound = JsonUtility.FromJson<Round>(www2.downloadHandler.text);
                    Debug.Log("get Round " + contestRound.roundid);
                }
                www2.Dispose();
            }
        }
        www.Dispose();
    }

    /// <summary>
    /// Starts a networked match. _start decides who places first, and the turn timer is switched on
    /// at 30 seconds whatever the difficulty.
    /// </summary>
    public void startGame(bool _start){
        Debug.Log(" startGame1 ");
        Debug.Log(" contest  " + PlayerPrefs.GetInt("contest"));
        // Only contest matches fetch a round id, and they do it in the background while play
        // begins.
        if(PlayerPrefs.GetInt("contest")==1)
        {
            Debug.Log(" startContestGame ");
            StartCoroutine(playRound());
        }
        Debug.Log(" startGame2 ");
        enableTimer = true;
        timerMax = 30;
        UserManager.instance.canStart = _start;
        Debug.Log("can start " + UserManager.instance.canStart);
        // With _start false, turn 2 places first and the local player waits idle.
        if (!UserManager.instance.canStart)
        {
            turn = 2;
            player1.playingState = DPlayer.DPlayingStates.idle;
            player2.playingState = DPlayer.DPlayingStates.addStone;
        }
        else
        {
            turn = 1;
            player1.playingState = DPlayer.DPlayingStates.addStone;
            player2.playingState = DPlayer.DPlayingStates.idle;
        }
        if (enableTimer)
        {
            // Any earlier countdown is stopped, so two countdowns never decrement the shared value
            // at once.
            if (timerCroutine != null)
            {
                StopCoroutine(timerCroutine);
            }
            TimerUI.SetActive(true);
            
            timerCroutine = StartCountdown(timerMax);
            StartCoroutine(timerCroutine);
        }
    }



    /// <summary>
    /// Applies an action given as a playing state and two coordinates, the same comma-separated
    /// shape the tap handler sends with SendChat. Apart from the bounds checks, it does no rule
    /// checks and applies the action as given.
    /// </summary>
    public void HandleMove(DPlayer.DPlayingStates playingAction, int fromPointRow, int fromPointColumn, int toPointRow, int toPointColumn)
    {
        // Out-of-range coordinates would throw on the grid index, so such actions are dropped with
        // a log entry.
        if (!isOnBoard(fromPointRow, fromPointColumn))
        {
            Debug.Log("HandleMove: point out of board " + fromPointRow + "," + fromPointColumn);
            return;
        }
        // Only move and shuffle use the target point; the other actions carry 0,0 there, so only
        // these two have their target checked.
        if ((playingAction == DPlayer.DPlayingStates.moveStone || playingAction == DPlayer.DPlayingStates.shuffleStones)
            && !isOnBoard(toPointRow, toPointColumn))
        {
            Debug.Log("HandleMove: point out of board " + toPointRow + "," + toPointColumn);
            return;
        }

        if (playingAction == DPlayer.DPlayingStates.addStone)
        {

            addStone(boardPoints[fromPointRow, fromPointColumn]);
        }

        else if (playingAction == DPlayer.DPlayingStates.removeStone)
        {
            removeStone(boardPoints[fromPointRow, fromPointColumn]);

        }
        else if (playingAction == DPlayer.DPlayingStates.changeColor)
        {
            changeStoneColor(boardPoints[fromPointRow, fromPointColumn]);

        }
        else if (playingAction == DPlayer.DPlayingStates.moveStone)
        {
            selectedPointToMove = boardPoints[fromPointRow, fromPointColumn];
            selectedMovePoint = boardPoints[toPointRow, toPointColumn];
            // The glow is computed first so the board shows the same highlights before moveStone
            // clears them and moves the stone.
            showMovableStonesOfStone(selectedPointToMove);
            doMoveActionToPoint();

        }
        else if (playingAction == DPlayer.DPlayingStates.selectStone)
        {
            selectedPointToMove = boardPoints[fromPointRow, fromPointColumn];
            showMovableStonesOfStone(selectedPointToMove);
        }
        else if (playingAction == DPlayer.DPlayingStates.selectStoneToShuffle)
        {
            selectedPointToShuffle = boardPoints[fromPointRow, fromPointColumn];
            showShufflableStonesOfStone(selectedPointToShuffle);
        }else if (playingAction == DPlayer.DPlayingStates.shuffleStones)
        {
            selectedPointToShuffle = boardPoints[fromPointRow, fromPointColumn];
            selectedShufflePoint = boardPoints[toPointRow, toPointColumn];
            // Marks the shufflable neighbours, as the local second tap would see them, before the
            // swap clears the marks.
            showShufflableStonesOfStone(selectedPointToShuffle);
            doShuffleActionToPoint();

        }

    }


    /// <summary>
    /// GetLength(0) is 3 rows and GetLength(1) is 8 columns, so valid points run from (0,0) to
    /// (2,7).
    /// </summary>
    private bool isOnBoard(int row, int col)
    {
        return row >= 0 && row < boardPoints.GetLength(0) && col >= 0 && col < boardPoints.GetLength(1);
    }

    /// <summary>
    /// Puts ice on random columns of a row, between 1 and max-1 times, since Random.Range excludes
    /// its upper bound. For example, max 3 gives 1 or 2 picks. A column may be picked twice, and
    /// then the later value stands. With random set, the ice value is 1 or 2; otherwise it is
    /// always 2.
    /// </summary>
    private void fillRandomIce(int max, int row, bool random)
    {
        for (int j = Random.Range(1, max); j > 0; j--)
        {
            int col = Random.Range(0, 8);
            if (random)
            {
                boardPoints[row, col].setHf(Random.Range(1, 3));
            }
            else
            {
                boardPoints[row, col].setHf(2);
            }
        }
    }

    int currCountdownValue;
    
    /// <summary>
    /// Counts whole seconds down in currCountdownValue, which Update shows as text. For example, 30
    /// gives thirty one-second waits if nothing pauses it. The zero handling runs once, on the
    /// wake-up that reaches zero, and then the loop ends.
    /// </summary>
    public IEnumerator StartCountdown(int countdownValue = 10)
    {
        currCountdownValue = countdownValue;
        while (currCountdownValue > 0)
        {

            yield return new WaitForSeconds(1.0f);

            // A paused second still waits but is not counted, so pauses stretch the turn without a
            // jump on resume.
            if (!pauseTimer)
            {
                currCountdownValue--;
            }
            
            // The waiting timer takes precedence over the turn timer when both flags are set.
            if (currCountdownValue == 0 && enableWaitingTimer)
            {
                stopGameNoPlayer();
            }else if (currCountdownValue == 0 && enableTimer)
            {
                
                // In multiplayer a timeout ends the match: if the local player (turn 1) ran out of
                // time it is a loss, otherwise a win. Elsewhere the turn just passes, and
                // changeTurn restarts the countdown.
                if (UserManager.instance.selectedPlayingMode== UserManager.PlayingLevel.Multiplayer)
                {
                    Debug.Log("sendTurn1");
                    if (turn == 1)
                    {
                        gameOverAction(WinState.lose);
                    }
                    else
                    {
                        gameOverAction(WinState.win);
                    }

                }
                else
                {
                    Debug.Log("changeTurn1");
                    changeTurn();
                }
            }
        }
    }
    /// <summary>
    /// Stops the countdown, shows the no-player panel and, in multiplayer, leaves the room and
    /// resets the mode to Idel, so later mode checks no longer treat the match as networked.
    /// </summary>
    public void stopGameNoPlayer()
    {
        if (enableTimer|| enableWaitingTimer)
        {
            StopCoroutine(timerCroutine);
        }
        noPlayerCanvas.SetActive(true);
        if (UserManager.instance.selectedPlayingMode == UserManager.PlayingLevel.Multiplayer)
        {
            multiplayerController.myWarpClient.LeaveRoom(UserManager.instance.room_id);
            UserManager.instance.room_id = null;
            UserManager.instance.currentRoom = null;
            UserManager.instance.selectedPlayingMode = UserManager.PlayingLevel.Idel;
        }
    }

    /// <summary>
    /// Escape opens the same back dialog as the on-screen back button.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BackUI.SetActive(true);
        }

        if (enableTimer)
        {
            // Single digits are padded: 7 shows as "00:07" and 15 as "00:15".
            if(currCountdownValue < 10)
            {
                TimerText.text = "00:0"+ currCountdownValue;
            } else
            {
                TimerText.text = "00:" + currCountdownValue;
            }
        }
    }

    public void OnBackPressed()
    {
        BackUI.SetActive(true);
    }

    /// <summary>
    /// Posts the contest result for the current round; gameOverAction passes the local user id for
    /// a win and 0 for a draw.
    /// </summary>
    IEnumerator addContestScore(int winnerid)
    {
        //adding the round score
        WWWForm form = new WWWForm();
        form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
        form.AddField("contestid", UserManager.instance.currentContest.contest_data.team_constant_id);
        form.AddField("roundid", contestRound.roundid);
        form.AddField("winnerid", winnerid);
        Debug.Log("contestid " + UserManager.instance.currentContest.contest_data.team_constant_id);
        Debug.Log("roundid " + contestRound.roundid);
        Debug.Log("winnerid " + winnerid);
        UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Post(Constants.ADD_SCORE, form);
        yield return www.Send();
        if (www.isNetworkError)
        {
            Debug.Log("Error www is " + www.error);
        }
        else
        {
            Debug.Log("SendTeamChat result " + www.downloadHandler.text);
        }
        www.Dispose();
    }

    /// <summary>
    /// The winner is chosen by captured stones, not by who triggered the end: with 6 against 4
    /// player1 wins, and with 5 against 5 it is a draw. Only a loss here costs a life, through the
    /// "p_lifes" preference.
    /// </summary>
    void GameOver()
    {
        if (player1.numberOfGainedStones > player2.numberOfGainedStones)
        {
            winState = WinState.win;
        }
        else if (player1.numberOfGainedStones == player2.numberOfGainedStones)
        {
            winState = WinState.draw;
        }
        else
        {
            winState = WinState.lose;
            int lifes = PlayerPrefs.GetInt("p_lifes");
            PlayerPrefs.SetInt("p_lifes", (lifes - 1));
            PlayerPrefs.Save();
        }
        
        gameOverAction(winState);


    }

    /// <summary>
    /// Shows the ad and the result panel and records scores. Setting enableTimer to false means a
    /// countdown reaching zero no longer acts, and Update stops refreshing the timer text.
    /// </summary>
    public void gameOverAction(WinState winState)
    {
        ad.SetActive(true);
        enableTimer = false;
        if (UserManager.instance.selectedPlayingMode == UserManager.PlayingLevel.Multiplayer)
        {
            // Multiplayer scoring: a contest win adds 2 and posts the contest score; any other win
            // adds 5 and reports the captured count. A draw adds 1, and a loss adds nothing.
            if (winState == WinState.win)
            {
                if (PlayerPrefs.GetInt("contest") == 1)
                {
                    ZalvoLia.DataUtil.AddScore(2);
                    StartCoroutine(addContestScore(UserManager.instance.UserData.user_data.sebar_user_id));
                }
                else
                {
                    ZalvoLia.DataUtil.AddScore(5);
                    StartCoroutine(ZalvoLia.DataUtil.playWithPlayer(true, player1.numberOfGainedStones));
                }
                MultiplayerWinnerUI.SetActive(true);
                // The opponent is told of its loss only from the winner's side.
                multiplayerController.sendLoser();
            }
            else if (winState == WinState.draw)
            {
                ZalvoLia.DataUtil.AddScore(1);
                MultiplayerDrawUI.SetActive(true);
                if (PlayerPrefs.GetInt("contest") == 1)
                {
                    StartCoroutine(addContestScore(0));
                }
                else
                {
                    StartCoroutine(ZalvoLia.DataUtil.playWithPlayer(true, player1.numberOfGainedStones));
                }
            }
            else
            {
                MultiplayerLosserUI.SetActive(true);
                if (PlayerPrefs.GetInt("contest") != 1)
                {
                    StartCoroutine(ZalvoLia.DataUtil.playWithPlayer(false, player1.numberOfGainedStones));
                }
            }
            // After any multiplayer result the room is left and the mode drops to Idel, so the
            // multiplayer branches in the turn logic stop applying.
            multiplayerController.myWarpClient.LeaveRoom(UserManager.instance.room_id);
            UserManager.instance.room_id = null;
            UserManager.instance.currentRoom = null;
            UserManager.instance.selectedPlayingMode = UserManager.PlayingLevel.Idel;
        }
        else if (winState == WinState.win)
        {
            // Against the computer, only a win adds a point, and draw and loss report false to
            // playWithComputer.
            WinnerUI.SetActive(true);
            ZalvoLia.DataUtil.AddScore(1);
            StartCoroutine(ZalvoLia.DataUtil.playWithComputer(true, player1.numberOfGainedStones));
        }
        else if (winState == WinState.draw)
        {
            DrawUI.SetActive(true);
            StartCoroutine(ZalvoLia.DataUtil.playWithComputer(false, player1.numberOfGainedStones));
        }
        else
        {
            LosserUI.SetActive(true);
            StartCoroutine(ZalvoLia.DataUtil.playWithComputer(false, player1.numberOfGainedStones));
        }
    }

    /// <summary>
    /// Disconnects from the multiplayer client when one exists, then reloads the current scene to
    /// reset all match state.
    /// </summary>
    public void playAgain()
    {
        if (multiplayerController.myWarpClient != null)
        {
            multiplayerController.myWarpClient.Disconnect();
        }
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void goHome()
    {
        // A user id of -1 routes to the HomeNoLogin scene instead of Home.
        if (UserManager.instance.UserData.user_data.sebar_user_id == -1)
            SceneManager.LoadScene("HomeNoLogin");
        else
            SceneManager.LoadScene("Home");
    }

    public void continuePressed()
    {
        BackUI.SetActive(false);
    }

    /// <summary>
    /// Leaving mid-match costs one life, the same as losing in GameOver, before returning home.
    /// </summary>
    public void goHomeAndLose()
    {
        if (multiplayerController.myWarpClient != null)
        {
            multiplayerController.myWarpClient.Disconnect();
        }
        int lifes = PlayerPrefs.GetInt("p_lifes");
        PlayerPrefs.SetInt("p_lifes", (lifes - 1));
        PlayerPrefs.Save();
        if (UserManager.instance.UserData.user_data.sebar_user_id == -1)
            SceneManager.LoadScene("HomeNoLogin");
        else
            SceneManager.LoadScene("Home");
    }

    /// <summary>
    /// Hands play to the other side and picks that side's state in priority order: place from hand,
    /// then slide, then remove, and otherwise end the match.
    /// </summary>
    public void changeTurn()
    {
        Debug.Log("ChangeTurn");
        // Counted before the switch, so this is how many stones the departing player could slide.
        int previousMovableStones = getMovableStones().Count;
        getCurrentPlayer().playingState = DPlayer.DPlayingStates.idle;
        // A second play not taken in this turn is lost with it.
        getCurrentPlayer().numberOfNextPlays = 1;
        if (turn == 1)
        {
            turn = 2;
        }
        else
        {
            turn = 1;
            // The your-turn marker appears only when control comes back to player1.
            yourTurn.SetActive(true);
        }


        int currentMovableStones = getMovableStones().Count;


        // A player with stones left in hand always places, even when sliding or removing would be
        // possible.
        if (canAddStone())
        {
            getCurrentPlayer().playingState = DPlayer.DPlayingStates.addStone;
            Debug.Log("turn "+ turn);
            Debug.Log("can add stone");
            
        }
        else if (getMovableStones().Count > 0 && getCurrentPlayer().numberOfStones == 0)
        {
            // With either count at 1 or less the match ends. For example, 3 before and 1 now ends
            // it, 0 before ends it, and 3 before and 4 now continues with a slide.
            if (previousMovableStones == currentMovableStones && previousMovableStones == 1)
            {
                GameOver();

            }
            else if (previousMovableStones <= 1 || currentMovableStones <= 1)
            {
                GameOver();
            }
            else
            {
                getCurrentPlayer().playingState = DPlayer.DPlayingStates.moveStone;
                Debug.Log("turn "+ turn);
                Debug.Log("can move stone");
            }
        }
        else if (getRemovableStones().Count > 0)
        {
            getCurrentPlayer().playingState = DPlayer.DPlayingStates.removeStone;
            Debug.Log("turn "+ turn);
            Debug.Log("can remove stone");
        }
        else
        {
            GameOver();
        }

        // The computer's action is scheduled after the state is chosen, so it reads the new state.
        if (getCurrentPlayer().isComputerPlayer)
        {
            computerTurn();
        }
        // Every turn change restarts the full countdown.
        if (enableTimer)
        {
            StopCoroutine(timerCroutine);
            
            timerCroutine = StartCountdown(timerMax);
            StartCoroutine(timerCroutine);
        }

    }

    /// <summary>
    /// Schedules the computer's action for its current state after a short delay: 0.8 s to place, 2
    /// s to remove, and 1 s to select a stone to slide. Other states schedule nothing.
    /// </summary>
    private void computerTurn()
    {

        if (getCurrentPlayer().isComputerPlayer)
        {
            if (getCurrentPlayer().playingState == DPlayer.DPlayingStates.addStone)
            {
                Invoke("doComputerAddAction", 0.8f);
            }
            else if (getCurrentPlayer().playingState == DPlayer.DPlayingStates.removeStone)
            {
                Invoke("doComputerRemoveAction", 2);
            }
            else if (getCurrentPlayer().playingState == DPlayer.DPlayingStates.moveStone)
            {
                Invoke("doComputerSelectMoveAction", 1);
            }
        }
    }

    /// <summary>
    /// Picks a point with getEmptyStoneToPlay. If that point still has ice, the computer spends its
    /// turn cracking it instead of placing, just as a tap on ice does.
    /// </summary>
    private void doComputerAddAction()
    {
        DPoint point = getEmptyStoneToPlay();
        if (point.getHf() > 0)
        {
            point.crackIce();
            if (UserManager.instance.selectedPlayingMode == UserManager.PlayingLevel.Multiplayer)
            {
                Debug.Log("sendTurn2");
                multiplayerController.sendTurn();
            }
            else
            {
                Debug.Log("changeTurn2");
                changeTurn();
            }
        }
        else if (canAddStoneAtPoint(point))
        {
            addStone(point);
        }
    }

    /// <summary>
    /// When no opponent stone on the board can be taken, because all are frozen or there are none,
    /// the computer takes one from the opponent's hand instead and adds it to its own count.
    /// </summary>
    private void doComputerRemoveAction()
    {
        DPoint stone = getRemovableStoneToPlay();
        if (stone == null && getOtherPlayer().numberOfStones > 0)
        {
            getOtherPlayer().hideStone();
            getCurrentPlayer().numberOfGainedStones += 1;
        }
        else if (stone != null && canRemoveStone(stone))
        {
            removeStone(stone);
        }
    }

    /// <summary>
    /// Picks a random movable stone, lights its free neighbours and, 0.8 s later, slides it with
    /// doComputerMoveAction.
    /// </summary>
    private void doComputerSelectMoveAction()
    {
        List<DPoint> availableMovableStones = getMovableStones();
        int rnd = Random.Range(0, availableMovableStones.Count);
        selectedPointToMove = availableMovableStones[rnd];
        showMovableStonesOfStone(selectedPointToMove);
        Invoke("doComputerMoveAction", 0.8f);

    }

    private void doMoveActionToPoint()
    {
        moveStone(selectedMovePoint);
    }

    private void doShuffleActionToPoint()
    {
        shuffleStone(selectedShufflePoint);
    }


    /// <summary>
    /// Chooses at random among free, ice-free neighbours of the stone picked by
    /// doComputerSelectMoveAction.
    /// </summary>
    private void doComputerMoveAction()
    {
        List<DPoint> availableMovablePoints = getAvailableMovablePointsOfStone(selectedPointToMove);
        int rnd = Random.Range(0, availableMovablePoints.Count);
        moveStone(availableMovablePoints[rnd]);
    }

    /// <summary>
    /// Removes a random removable stone when canRemoveStone allows it.
    /// </summary>
    private void doComputerRemovAction()
    {
        DPoint stone = getRemovableStoneToPlay();
        if (canRemoveStone(stone))
        {
            removeStone(stone);
        }
    }

    public DPlayer getCurrentPlayer()
    {
        if (turn == 1)
        {
            return player1;
        }
        else
        {
            return player2;
        }
    }

    public DPlayer getOtherPlayer()
    {
        if (turn == 1)
        {
            return player2;
        }
        else
        {
            return player1;
        }
    }

    public void notifyDPointTouched(DPoint point)
    {
        // Only player1's taps are handled; taps during turn 2 do nothing.
        if (turn == 1)
        {
            // A selected super power overrides whatever state the player was in, so the tap below
            // is read as that power's action.
            if(superPowers.selected == SuperPowers.SuperPowersTypes.removeStone){
                getCurrentPlayer().playingState = DPlayer.DPlayingStates.removeStone;
            }else if(superPowers.selected == SuperPowers.SuperPowersTypes.changeColor){
                getCurrentPlayer().playingState = DPlayer.DPlayingStates.changeColor;
            }else if (superPowers.selected == SuperPowers.SuperPowersTypes.shuffleTwoStones)
            {
                getCurrentPlayer().playingState = DPlayer.DPlayingStates.shuffleStones;
            }

            // With the mind-ice power, a tap on an iced point clears all its ice at once, uses up
            // the power and ends the turn.
            if (point.getHf() > 0 && superPowers.selected == SuperPowers.SuperPowersTypes.mindIce)
            {
                point.removeIce();
                if(turn==1)
                {
                    superPowers.superPowerHasBeenConsumed();
                }
                if(UserManager.instance.selectedPlayingMode == UserManager.PlayingLevel.Multiplayer)
                {
                    Debug.Log("sendTurn3");
                    multiplayerController.sendTurn();
                }else{
                    Debug.Log("changeTurn3");
                    changeTurn();
                }
            }
            else if (point.getHf() > 0)
            {
                
                point.crackIce();
                
                if (UserManager.instance.selectedPlayingMode == UserManager.PlayingLevel.Multiplayer)
                {
                    Debug.Log("sendTurn4");
                    multiplayerController.sendTurn();
                }
                else
                {
                    Debug.Log("changeTurn4");
                    changeTurn();
                }
            }
            else if (getCurrentPlayer().playingState == DPlayer.DPlayingStates.addStone)
            {
                if (canAddStoneAtPoint(point))
                {
                    if (UserManager.instance.selectedPlayingMode == UserManager.PlayingLevel.Multiplayer)
                    {
                        // Network format is state,row,col,toRow,toCol with zeros for unused
                        // fields. For example, a placement at row 1, column 5 sends the addStone
                        // number, then 1,5,0,0. It is sent before the local board changes.
                        string message = (int)DPlayer.DPlayingStates.addStone + "," +point.myPlace.row + "," + point.myPlace.col+ "," + 0 + "," + 0;
                        Debug.Log("Message: "+message);
                        multiplayerController.myWarpClient.SendChat(message);
                    }
                    addStone(point);
                }
            }
            else if (getCurrentPlayer().playingState == DPlayer.DPlayingStates.removeStone)
            {
                if (canRemoveStone(point))
                {
                    if (UserManager.instance.selectedPlayingMode == UserManager.PlayingLevel.Multiplayer)
                    {
                        string message = (int)DPlayer.DPlayingStates.removeStone + "," + point.myPlace.row + "," + point.myPlace.col + "," + 0 + "," + 0;
                        Debug.Log("Message: " + message);
                        multiplayerController.myWarpClient.SendChat(message);
                    }
                    // The remove power is used up only when it was the source of this removal, not
                    // for a removal earned by a line.
                    if(superPowers.selected == SuperPowers.SuperPowersTypes.removeStone && turn ==1){
                        superPowers.superPowerHasBeenConsumed();
                    }
                    removeStone(point);
                }
            }
            else if (getCurrentPlayer().playingState == DPlayer.DPlayingStates.changeColor)
            {
                // Recolouring accepts the same targets as removal: an opponent stone that is not
                // frozen.
                if (canRemoveStone(point))
                {
                    if (UserManager.instance.selectedPlayingMode == UserManager.PlayingLevel.Multiplayer)
                    {
                        string message = (int)DPlayer.DPlayingStates.changeColor + "," + point.myPlace.row + "," + point.myPlace.col + "," + 0 + "," + 0;
                        Debug.Log("Message: " + message);
                        multiplayerController.myWarpClient.SendChat(message);
                    }
                    if (turn == 1)
                    {
                        superPowers.superPowerHasBeenConsumed();
                    }
                    changeStoneColor(point);
                }
            }else if (getCurrentPlayer().playingState == DPlayer.DPlayingStates.shuffleStones)
            {

                
                // First tap: an own unfrozen stone next to an unfrozen opponent stone becomes the
                // shuffle source and its candidates are marked.
                if (canShuffleStone(point))
                {
                    selectedPointToShuffle = point;

                    if (UserManager.instance.selectedPlayingMode == UserManager.PlayingLevel.Multiplayer)
                    {
                        string message = (int)DPlayer.DPlayingStates.selectStoneToShuffle + "," + selectedPointToShuffle.myPlace.row + "," + selectedPointToShuffle.myPlace.col + "," + 0 + "," + 0;
                        Debug.Log("Message: " + message);
                        multiplayerController.myWarpClient.SendChat(message);
                    }
                    showShufflableStonesOfStone(point);
                }
                else if (!canAddStoneAtPoint(point) && selectedPointToShuffle != null && point.isShuffling())
                {
                    if (UserManager.instance.selectedPlayingMode == UserManager.PlayingLevel.Multiplayer)
                    {
                        string message = (int)DPlayer.DPlayingStates.shuffleStones + "," + selectedPointToShuffle.myPlace.row + "," + selectedPointToShuffle.myPlace.col + "," + point.myPlace.row + "," + point.myPlace.col;
                        Debug.Log("Message: " + message);
                        multiplayerController.myWarpClient.SendChat(message);
                    }
                    if (turn == 1)
                    {
                        superPowers.superPowerHasBeenConsumed();
                    }
                    shuffleStone(point);
                }
            }
            else if (getCurrentPlayer().playingState == DPlayer.DPlayingStates.moveStone)
            {
                // First tap: an own stone that can slide is selected and its free neighbours glow.
                // Tapping another own stone reselects it.
                if (canMoveStone(point))
                {
                    selectedPointToMove = point;
                    if (UserManager.instance.selectedPlayingMode == UserManager.PlayingLevel.Multiplayer)
                    {
                        string message = (int)DPlayer.DPlayingStates.selectStone + "," + selectedPointToMove.myPlace.row + "," + selectedPointToMove.myPlace.col + "," + 0 + "," + 0;
                        Debug.Log("Message: " + message);
                        multiplayerController.myWarpClient.SendChat(message);
                    }
                    showMovableStonesOfStone(point);
                }
                else if (canAddStoneAtPoint(point) && selectedPointToMove != null && point.isGlowing())
                {
                    if (UserManager.instance.selectedPlayingMode == UserManager.PlayingLevel.Multiplayer)
                    {
                        string message = (int)DPlayer.DPlayingStates.moveStone + "," + selectedPointToMove.myPlace.row + "," + selectedPointToMove.myPlace.col + "," + point.myPlace.row + "," + point.myPlace.col;
                        Debug.Log("Message: " + message);
                        multiplayerController.myWarpClient.SendChat(message);
                    }
                    moveStone(point);
                }
            }
        }
    }


    /// <summary>
    /// Runs after every stone lands. It counts the lines the point completes and then decides
    /// whether the same player continues or the turn passes.
    /// </summary>
    public void checkLines(DPoint point)
    {
        int inLines = this.inLines(point);

        // A point closing two lines at once counts once on an even column. On an odd column it
        // counts 2 and grants a second play: for example, column 3 adds 2 frozen lines and sets
        // numberOfNextPlays to 2.
        if (inLines == 2)
        {
            if (point.myPlace.col % 2 == 0)
            {
                inLines = 1;
            }
            else
            {
                getCurrentPlayer().numberOfNextPlays = 2;
            }
        }

        if (inLines > 0)
        {
            getCurrentPlayer().numberOfFreezedLines += inLines;
        }

        // A player with at least 2 frozen lines and 6 captures ends the match; GameOver then
        // decides the winner by captures.
        if (getCurrentPlayer().numberOfFreezedLines >= 2 && getCurrentPlayer().numberOfGainedStones >= 6)
        {
            GameOver();
            return;
        }
        if (inLines > 0)
        {
            sebarLogoAnimator.SetBool("Show", true);
            // The sound plays only when the sound-effects setting reads 0.
            if(ThemeManager.instance.getSoundEffects()==0)
                myaudio.Play();
            // A line earns a capture. The player removes an unfrozen opponent stone from the board
            // if any exists, otherwise takes one from the opponent's hand, otherwise slides if out
            // of hand stones, and otherwise the match ends.
            if (getRemovableStones().Count > 0)
            {
                getCurrentPlayer().playingState = DPlayer.DPlayingStates.removeStone;
                if (turn == 1)
                {
                    // The remove prompt appears 3 s later and only for player1.
                    StartCoroutine(removeStoneText());
                }
                computerTurn();
            }
            else if (getOtherPlayer().numberOfStones > 0)
            {
                getOtherPlayer().hideStone();
                getCurrentPlayer().numberOfGainedStones += 1;
                if (UserManager.instance.selectedPlayingMode == UserManager.PlayingLevel.Multiplayer)
                {
                    Debug.Log("sendTurn5");
                    multiplayerController.sendTurn();
                }
                else
                {
                    Debug.Log("changeTurn5");
                    changeTurn();
                }
            }
            else if (getMovableStones().Count > 0 && getCurrentPlayer().numberOfStones == 0)
            {
                getCurrentPlayer().playingState = DPlayer.DPlayingStates.moveStone;
                computerTurn();
            }
            else
            {
                GameOver();
            }
        }
        else
        {
            // No line was made. A pending second play, set by a double line on an odd column,
            // gives one more action here; otherwise the turn passes.
            getCurrentPlayer().playingState = DPlayer.DPlayingStates.idle;
            if (getCurrentPlayer().numberOfNextPlays == 2)
            {
                getCurrentPlayer().numberOfNextPlays = 1;
                if (getRemovableStones().Count > 0)
                {
                    getCurrentPlayer().playingState = DPlayer.DPlayingStates.removeStone;
                    computerTurn();
                }
                else if (getMovableStones().Count > 0 && getCurrentPlayer().numberOfStones == 0)
                {
                    getCurrentPlayer().playingState = DPlayer.DPlayingStates.moveStone;
                    computerTurn();
                }
                else
                {
                    GameOver();
                }
            }
            else
            {
                if (UserManager.instance.selectedPlayingMode == UserManager.PlayingLevel.Multiplayer)
                {
                    multiplayerController.sendTurn();
                }
                else
                {
                    changeTurn();
                }
            }
        }
    }

    /// <summary>
    /// Shows the remove-stone prompt after 3 s; nothing here hides it again.
    /// </summary>
    IEnumerator removeStoneText()
    {
        yield return new WaitForSeconds(3);
        removeStoneObject.SetActive(true);
    }

    /// <summary>
    /// Checks both lines through a point without freezing anything, unlike inLines.
    /// </summary>
    public bool isInTwoLines(DPoint point)
    {
        return
            isInLine(point, boardPoints[point.p1.row, point.p1.col], boardPoints[point.p2.row, point.p2.col])
            &&
            isInLine(point, boardPoints[point.p3.row, point.p3.col], boardPoints[point.p4.row, point.p4.col]);
    }

    /// <summary>
    /// Returns 0, 1 or 2 and freezes every point of each completed line. Frozen stones can no
    /// longer be removed, recoloured, slid or shuffled.
    /// </summary>
    public int inLines(DPoint point)
    {
        int inLines = 0;
        if (isInLine(point, boardPoints[point.p1.row, point.p1.col], boardPoints[point.p2.row, point.p2.col]))
        {
            point.freez = true;
            boardPoints[point.p1.row, point.p1.col].freez = true;
            boardPoints[point.p2.row, point.p2.col].freez = true;
            inLines++;
        }
        if (isInLine(point, boardPoints[point.p3.row, point.p3.col], boardPoints[point.p4.row, point.p4.col]))
        {
            point.freez = true;
            boardPoints[point.p3.row, point.p3.col].freez = true;
            boardPoints[point.p4.row, point.p4.col].freez = true;
            inLines++;
        }
        return inLines;
    }

    /// <summary>
    /// Compares occupancy only, so three empty points also match. checkLines only passes a point it
    /// has just occupied.
    /// </summary>
    public bool isInLine(DPoint point1, DPoint point2, DPoint point3)
    {
        return point1.getOccupiedWith() == point2.getOccupiedWith() && point1.getOccupiedWith() == point3.getOccupiedWith();
    }

    /// <summary>
    /// Places the current player's stone and takes one from that player's hand, then lets
    /// checkLines decide what follows.
    /// </summary>
    public void addStone(DPoint point)
    {
        point.setOccupiedWith(turn);
        getCurrentPlayer().hideStone();
        checkLines(point);

    }

    /// <summary>
    /// Recolours in place without touching either hand, then checks for lines formed by the new
    /// colour.
    /// </summary>
    public void changeStoneColor(DPoint point)
    {
        point.setOccupiedWith(turn);
        checkLines(point);
    }

    public bool canAddStone()
    {
        return getCurrentPlayer().numberOfStones > 0;
    }

    /// <summary>
    /// Empty means unoccupied; an iced point still counts as empty here.
    /// </summary>
    public bool canAddStoneAtPoint(DPoint point)
    {
        return point.getOccupiedWith() == 0;
    }

    /// <summary>
    /// Collects empty points whose ice is at most hf, so the sets overlap: hf 1 also returns the
    /// ice-free points.
    /// </summary>
    public List<DPoint> getEmptyStonesOfHF(int hf)
    {
        List<DPoint> emptyStones = new List<DPoint>();
        emptyStones.AddRange(findEmptyStonesInList(boardRow1, hf));
        emptyStones.AddRange(findEmptyStonesInList(boardRow2, hf));
        emptyStones.AddRange(findEmptyStonesInList(boardRow3, hf));
        return emptyStones;
    }

    public List<DPoint> findEmptyStonesInList(DPoint[] list, int hf)
    {
        List<DPoint> availableEmptyPoints = new List<DPoint>();
        for (int i = 0; i < list.Length; i++)
        {
            if (canAddStoneAtPoint(list[i]) && list[i].getHf() <= hf)
            {
                availableEmptyPoints.Add(list[i]);
            }
        }
        return availableEmptyPoints;
    }

    /// <summary>
    /// Computer placement, searched by ice level from none to 2. Within a level it prefers a point
    /// that closes two own lines, then one line, then one that sets up a line, and otherwise picks
    /// at random. Returns null when no empty point exists.
    /// </summary>
    public DPoint getEmptyStoneToPlay()
    {
        List<DPoint> emptyStonesHF0 = getEmptyStonesOfHF(0);
        List<DPoint> emptyStonesHF1 = getEmptyStonesOfHF(1);
        List<DPoint> emptyStonesHF2 = getEmptyStonesOfHF(2);

        if (emptyStonesHF0.Count > 0)
        {
            for (int a = 0; a < emptyStonesHF0.Count; a++)
            {
                if (willBeInTwoLines(emptyStonesHF0[a], turn))
                {
                    return emptyStonesHF0[a];
                }
            }

            for (int a = 0; a < emptyStonesHF0.Count; a++)
            {
                if (willBeInOneLine(emptyStonesHF0[a], turn))
                {
                    return emptyStonesHF0[a];
                }
            }

            for (int a = 0; a < emptyStonesHF0.Count; a++)
            {
                if (canMakeOneLine(emptyStonesHF0[a], turn))
                {
                    return emptyStonesHF0[a];
                }
            }

            int rnd = Random.Range(0, emptyStonesHF0.Count);
            return emptyStonesHF0[rnd];
        }
        else if (emptyStonesHF1.Count > 0)
        {
            for (int a = 0; a < emptyStonesHF1.Count; a++)
            {
                if (willBeInTwoLines(emptyStonesHF1[a], turn))
                {
                    return emptyStonesHF1[a];
                }
            }
            for (int a = 0; a < emptyStonesHF1.Count; a++)
            {
                if (willBeInOneLine(emptyStonesHF1[a], turn))
                {
                    return emptyStonesHF1[a];
                }
            }

            for (int a = 0; a < emptyStonesHF1.Count; a++)
            {
                if (canMakeOneLine(emptyStonesHF1[a], turn))
                {
                    return emptyStonesHF1[a];
                }
            }

            int rnd = Random.Range(0, emptyStonesHF1.Count);
            return emptyStonesHF1[rnd];
        }
        else if (emptyStonesHF2.Count > 0)
        {
            for (int a = 0; a < emptyStonesHF2.Count; a++)
            {
                if (willBeInTwoLines(emptyStonesHF2[a], turn))
                {
                    return emptyStonesHF2[a];
                }
            }

            for (int a = 0; a < emptyStonesHF2.Count; a++)
            {
                if (willBeInOneLine(emptyStonesHF2[a], turn))
                {
                    return emptyStonesHF2[a];
                }
            }
            for (int a = 0; a < emptyStonesHF2.Count; a++)
            {
                if (canMakeOneLine(emptyStonesHF2[a], turn))
                {
                    return emptyStonesHF2[a];
                }
            }
            int rnd = Random.Range(0, emptyStonesHF2.Count);
            return emptyStonesHF2[rnd];
        }
        return null;
    }

    /// <summary>
    /// The candidate point itself is empty, so only its two partner pairs are checked for the given
    /// player's stones.
    /// </summary>
    private bool willBeInTwoLines(DPoint point, int player)
    {
        return
            willBeInLine(boardPoints[point.p1.row, point.p1.col], boardPoints[point.p2.row, point.p2.col], player)
            &&
            willBeInLine(boardPoints[point.p3.row, point.p3.col], boardPoints[point.p4.row, point.p4.col], player);
    }
    private bool willBeInOneLine(DPoint point, int player)
    {
        return
            willBeInLine(boardPoints[point.p1.row, point.p1.col], boardPoints[point.p2.row, point.p2.col], player)
            ||
            willBeInLine(boardPoints[point.p3.row, point.p3.col], boardPoints[point.p4.row, point.p4.col], player);
    }
    private bool canMakeOneLine(DPoint point, int player)
    {
        return
            canMakeLine(boardPoints[point.p1.row, point.p1.col], boardPoints[point.p2.row, point.p2.col], player)
            ||
            canMakeLine(boardPoints[point.p3.row, point.p3.col], boardPoints[point.p4.row, point.p4.col], player);
    }

    private bool willBeInLine(DPoint point2, DPoint point3, int player)
    {
        return point2.getOccupiedWith() == player && point3.getOccupiedWith() == player;
    }

    /// <summary>
    /// True when one partner holds the player's stone and the other is empty, so one more placement
    /// there would complete the line.
    /// </summary>
    private bool canMakeLine(DPoint point2, DPoint point3, int player)
    {
        return (point2.getOccupiedWith() == player && point3.getOccupiedWith() == 0)
            ||
            (point3.getOccupiedWith() == player && point2.getOccupiedWith() == 0);
    }

    /// <summary>
    /// Clears the point and credits the current player with a capture, then applies the same
    /// continue-or-pass logic as checkLines' no-line branch.
    /// </summary>
    public void removeStone(DPoint point)
    {
        point.setOccupiedWith(0);
        getCurrentPlayer().numberOfGainedStones += 1;
        // The win check must come before the state changes below, because GameOver returns early
        // and skips them.
        if (getCurrentPlayer().numberOfFreezedLines >= 2 && getCurrentPlayer().numberOfGainedStones >= 6)
        {

            GameOver();
            return;
        }
        getCurrentPlayer().playingState = DPlayer.DPlayingStates.idle;
        if (getCurrentPlayer().numberOfNextPlays == 2)
        {
            getCurrentPlayer().numberOfNextPlays = 1;
            if (getRemovableStones().Count > 0)
            {
                getCurrentPlayer().playingState = DPlayer.DPlayingStates.removeStone;
                computerTurn();
            }
            else if (getMovableStones().Count > 0 && getCurrentPlayer().numberOfStones == 0)
            {
                getCurrentPlayer().playingState = DPlayer.DPlayingStates.moveStone;
                computerTurn();
            }
            else
            {
                GameOver();
            }
        }
        else
        {
            if (UserManager.instance.selectedPlayingMode == UserManager.PlayingLevel.Multiplayer)
            {
                Debug.Log("sendTurn6");
                multiplayerController.sendTurn();
            }
            else
            {
                Debug.Log("changeTurn6");
                changeTurn();
            }
        }
    }

    /// <summary>
    /// Only an opponent's unfrozen stone qualifies.
    /// </summary>
    public bool canRemoveStone(DPoint point)
    {
        if (turn == 1)
        {
            return point.getOccupiedWith() == 2 && !point.freez;
        }
        else
        {
            return point.getOccupiedWith() == 1 && !point.freez;
        }
    }

    public List<DPoint> getRemovableStones()
    {
        List<DPoint> removableStones = new List<DPoint>();
        removableStones.AddRange(findRemovableStonesInList(boardRow1));
        removableStones.AddRange(findRemovableStonesInList(boardRow2));
        removableStones.AddRange(findRemovableStonesInList(boardRow3));
        return removableStones;
    }

    public List<DPoint> findRemovableStonesInList(DPoint[] list)
    {
        List<DPoint> availableRemovableStones = new List<DPoint>();
        for (int i = 0; i < list.Length; i++)
        {
            if (canRemoveStone(list[i]))
            {
                availableRemovableStones.Add(list[i]);
            }
        }
        return availableRemovableStones;
    }

    /// <summary>
    /// The computer removes uniformly at random, or gets null when nothing is removable.
    /// </summary>
    public DPoint getRemovableStoneToPlay()
    {
        List<DPoint> removableStones = getRemovableStones();
        if (removableStones.Count > 0)
        {
            int rnd = Random.Range(0, removableStones.Count);
            return removableStones[rnd];
        }
        return null;
    }

    /// <summary>
    /// selectedPointToMove must be set before this call; the source is emptied and cleared before
    /// the target is filled, and then lines are checked at the target.
    /// </summary>
    public void moveStone(DPoint point)
    {
        resetGlow();
        selectedPointToMove.setOccupiedWith(0);
        selectedPointToMove = null;
        point.setOccupiedWith(turn);

        checkLines(point);
    }
    /// <summary>
    /// Swaps colours between the selected own stone and the tapped stone. For example, if the
    /// source holds 1 and the target holds 2, the source becomes 2 and the target 1, and lines are
    /// checked only at the target.
    /// </summary>
    public void shuffleStone(DPoint point)
    {
        resetShuffle();
        selectedPointToShuffle.setOccupiedWith(point.getOccupiedWith());
        selectedPointToShuffle = null;
        point.setOccupiedWith(turn);

        checkLines(point);
    }
    /// <summary>
    /// The loop bounds 3 and 8 match the grid size set at declaration.
    /// </summary>
    public void resetGlow()
    {
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                boardPoints[i, j].setGlowing(false);
            }
        }
    }

    public void resetShuffle()
    {
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                boardPoints[i, j].setShuffling(false);
            }
        }
    }

    /// <summary>
    /// Clears old highlights, then lights only the neighbours the stone could slide to.
    /// </summary>
    public void showMovableStonesOfStone(DPoint stone)
    {
        resetGlow();
        List<DPoint> movablePointsOfStone = getMovablePointsOfStone(stone);
        for (int i = 0; i < movablePointsOfStone.Count; i++)
        {
            if (canMoveStoneToPoint(stone, movablePointsOfStone[i]))
            {
                movablePointsOfStone[i].setGlowing(true);
            }
        }
    }

    public void showShufflableStonesOfStone(DPoint stone)
    {
        
        resetShuffle();
        List<DPoint> movablePointsOfStone = getMovablePointsOfStone(stone);
        for (int i = 0; i < movablePointsOfStone.Count; i++)
        {
            
            if (canShuffleStoneToPoint(stone, movablePointsOfStone[i]))
            {
                movablePointsOfStone[i].setShuffling(true);
            }
        }
    }

    /// <summary>
    /// A stone can slide if it is unfrozen, belongs to the side whose turn it is, and has at least
    /// one free, ice-free neighbour.
    /// </summary>
    public bool canMoveStone(DPoint stone)
    {
        if (stone.freez)
        {
            return false;
        }
        if (stone.getOccupiedWith() == turn)
        {
            List<DPoint> movablePointsOfStone = getMovablePointsOfStone(stone);
            for (int i = 0; i < movablePointsOfStone.Count; i++)
            {
                if (canMoveStoneToPoint(stone, movablePointsOfStone[i]))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool canShuffleStone(DPoint stone)
    {
        if (stone.freez)
        {
            return false;
        }
        if (stone.getOccupiedWith() == turn)
        {
            List<DPoint> movablePointsOfStone = getMovablePointsOfStone(stone);
            for (int i = 0; i < movablePointsOfStone.Count; i++)
            {
                if (canShuffleStoneToPoint(stone, movablePointsOfStone[i]))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool canShuffleStoneToPoint(DPoint stone, DPoint otherPoint)
    {
        // A shuffle target must hold an opponent stone that is not frozen.
        return otherPoint.getOccupiedWith() != 0 && otherPoint.getOccupiedWith() != turn && !otherPoint.freez;
    }

    /// <summary>
    /// The target must be empty and free of ice, so iced points block sliding although they accept
    /// placement.
    /// </summary>
    public bool canMoveStoneToPoint(DPoint stone, DPoint otherPoint)
    {
        return canAddStoneAtPoint(otherPoint) && otherPoint.getHf() == 0;
    }

    /// <summary>
    /// Same neighbour walk as getMovablePointsOfStone, kept only where a slide is allowed. For
    /// example, (1,0) checks (1,1), (1,7), (0,0) and (2,0).
    /// </summary>
    public List<DPoint> getAvailableMovablePointsOfStone(DPoint stone)
    {
        List<DPoint> movablePointsOfStone = new List<DPoint>();
        // Column 7 wraps to 0 and column 0 to 7, so each row is a ring.
        int colPoint = stone.myPlace.col + 1 == 8 ? 0 : stone.myPlace.col + 1;
        if (canMoveStoneToPoint(stone, boardPoints[stone.myPlace.row, colPoint]))
        {
            movablePointsOfStone.Add(boardPoints[stone.myPlace.row, colPoint]);
        }

        colPoint = stone.myPlace.col - 1 == -1 ? 7 : stone.myPlace.col - 1;
        if (canMoveStoneToPoint(stone, boardPoints[stone.myPlace.row, colPoint]))
        {
            movablePointsOfStone.Add(boardPoints[stone.myPlace.row, colPoint]);
        }

        if (stone.myPlace.row > 0 && canMoveStoneToPoint(stone, boardPoints[stone.myPlace.row - 1, stone.myPlace.col]))
        {
            movablePointsOfStone.Add(boardPoints[stone.myPlace.row - 1, stone.myPlace.col]);
        }

        if (stone.myPlace.row < 2 && canMoveStoneToPoint(stone, boardPoints[stone.myPlace.row + 1, stone.myPlace.col]))
        {
            movablePointsOfStone.Add(boardPoints[stone.myPlace.row + 1, stone.myPlace.col]);
        }

        return movablePointsOfStone;
    }
    /// <summary>
    /// Every neighbour, occupied or not: two along the row with wrap-around, plus the same column
    /// one row in and out when those rows exist. That gives 3 neighbours on rows 0 and 2 and 4 on
    /// row 1.
    /// </summary>
    public List<DPoint> getMovablePointsOfStone(DPoint stone)
    {
        List<DPoint> movablePointsOfStone = new List<DPoint>();

        int colPoint = stone.myPlace.col + 1 == 8 ? 0 : stone.myPlace.col + 1;
        movablePointsOfStone.Add(boardPoints[stone.myPlace.row, colPoint]);

        colPoint = stone.myPlace.col - 1 == -1 ? 7 : stone.myPlace.col - 1;
        movablePointsOfStone.Add(boardPoints[stone.myPlace.row, colPoint]);

        if (stone.myPlace.row > 0)
        {
            movablePointsOfStone.Add(boardPoints[stone.myPlace.row - 1, stone.myPlace.col]);
        }

        if (stone.myPlace.row < 2)
        {
            movablePointsOfStone.Add(boardPoints[stone.myPlace.row + 1, stone.myPlace.col]);
        }

        return movablePointsOfStone;
    }

    /// <summary>
    /// Stones of the current turn that could slide now; changeTurn compares these counts before and
    /// after a switch.
    /// </summary>
    public List<DPoint> getMovableStones()
    {
        List<DPoint> movableStones = new List<DPoint>();
        movableStones.AddRange(findMovableStonesInList(boardRow1));
        movableStones.AddRange(findMovableStonesInList(boardRow2));
        movableStones.AddRange(findMovableStonesInList(boardRow3));
        return movableStones;
    }

    public List<DPoint> findMovableStonesInList(DPoint[] list)
    {
        List<DPoint> availabeMovableStones = new List<DPoint>();
        for (int i = 0; i < list.Length; i++)
        {
            if (canMoveStone(list[i]))
            {
                availabeMovableStones.Add(list[i]);
            }
        }
        return availabeMovableStones;
    }

    /// <summary>
    /// In Arabic, the text is run through ArabicFixer and the Arabic font is set; otherwise an
    /// English message is used with the English font.
    /// </summary>
    public void ShowDeclineScreen(Message message)
    {
        Debug.Log("ShowDeclineScreen");
        if(ThemeManager.instance.isArabic())
        {
            declineName.text =ArabicFixer.Fix( message.sender_user_name+ "رفض اللعب", false, false);
            declineName.font = ThemeManager.instance.arabicFont;
        }else
        {
            declineName.text = message.sender_user_name + " declined your invitaton";
            declineName.font = ThemeManager.instance.englishFont;
        }
        DeclineUI.SetActive(true);
        
    }

    /// <summary>
    /// The playerFocus check lets only one waiting countdown run at a time; StopShowWaitnigPlayer
    /// sets it back to end that countdown.
    /// </summary>
    public void ShowWaitnigPlayer()
    {
        Debug.Log("ShowWaitnigPlayer");
        if (playerFocus)
        {
            playerFocus = false;
            StartCoroutine(startShowWaitingPlayer());
        }
    }

    public void StopShowWaitnigPlayer()
    {
        Debug.Log("StopShowWaitnigPlayer");
        
        playerFocus = true;

    }

    /// <summary>
    /// Pauses the turn timer and counts 30 down to 0, about 31 seconds. If focus returns, the timer
    /// resumes; otherwise the waiting player is counted as gone and the local side wins.
    /// </summary>
    IEnumerator startShowWaitingPlayer()
    {
        int counter = 30;
        pauseTimer = true;
        waitingPlayer.SetActive(true);
        while (counter >=0 && !playerFocus)
        {
            waitingPlayerTimer.text = counter + "";
            yield return new WaitForSeconds(1);
            counter--;
        }
        if (playerFocus)
        {
            pauseTimer = false;
            waitingPlayer.SetActive(false);
        }
        else
        {
            waitingPlayer.SetActive(false);
            gameOverAction(WinState.win);
        }
    }

/// <summary>
/// Only in multiplayer: losing focus pauses the turn timer and sends "Pause:" with the opponent's
/// id, and regaining focus resumes it and sends "Focus:".
/// </summary>
void OnApplicationFocus(bool hasFocus)
    {
        if(!hasFocus){
            if (UserManager.instance.selectedPlayingMode == UserManager.PlayingLevel.Multiplayer)
            {
                pauseTimer = true;
                multiplayerController.myWarpClient.SendChat("Pause:" + UserManager.instance.otherPlayer.sebar_user_id);
            }
        }else
        {
            if (UserManager.instance.selectedPlayingMode == UserManager.PlayingLevel.Multiplayer)
            {
                pauseTimer = false;
                multiplayerController.myWarpClient.SendChat("Focus:"+ UserManager.instance.otherPlayer.sebar_user_id);
            }
        }
    }
    
}

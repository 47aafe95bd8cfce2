/*
 * Shows one of two leaderboards held by UserManager as rows built from LeaderBoard_Prefab under
 * parentObject. Update compares GlobalLeaderBoard with current, the value last built. On a change
 * it destroys the old rows and builds new ones: from publicLeaderboard when GlobalLeaderBoard is
 * 1, and from socialLeaderboard for any other value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZalvoLia;
using UnityEngine.Networking;

public class LeaderBoardScrollView : MonoBehaviour
{
    public GameObject LeaderBoard_Prefab;
    private List<GameObject> _leaderbaorditems;
    public GameObject parentObject;
    public int current;
    /// <summary>
    /// Defaults to 1 while current starts at 0, so the first Update builds the public list without
    /// any caller setting it.
    /// </summary>
    public int GlobalLeaderBoard = 1;

    private void Awake()
    {
        current = 0;
        _leaderbaorditems = new List<GameObject>();
    }

    // Use this for initialization
    void Start()
    {
        current = 0;
    }

    // Update is called once per frame
    void Update()
    {

        if (current != GlobalLeaderBoard)
        {
            reload();
            // Recorded after reload, so the list is rebuilt once per change and not every frame.
            current = GlobalLeaderBoard;
        }
    }

    private void reload()
    {
        removeChildren();
        if (GlobalLeaderBoard == 1)
        {
            foreach (LeaderBoardItem item in UserManager.instance.publicLeaderboard)
            {
                GameObject temp = Instantiate(LeaderBoard_Prefab);
                temp.SetActive(true);
                // Passing false keeps the row's local position and scale relative to parentObject
                // instead of preserving its world transform.
                temp.transform.SetParent(parentObject.transform, false);
                LeaderBoardViewItem lbItem = temp.GetComponent<LeaderBoardViewItem>();
                lbItem.setData(item);
                _leaderbaorditems.Add(temp);
            }
        }
        else
        {
            foreach (LeaderBoardItem item in UserManager.instance.socialLeaderboard)
            {
                GameObject temp = Instantiate(LeaderBoard_Prefab);
                temp.SetActive(true);
                temp.transform.SetParent(parentObject.transform, false);
                LeaderBoardViewItem lbItem = temp.GetComponent<LeaderBoardViewItem>();
                lbItem.setData(item);
                _leaderbaorditems.Add(temp);

            }
        }
    }

    private void removeChildren()
    {
        if (_leaderbaorditems == null)
        {
            _leaderbaorditems=new List<GameObject>();
        }

        int size = _leaderbaorditems.Count;
        Debug.Log(size + " leaderboard will be deleted");
        if (size > 0)
        {
            // Walks backwards so each RemoveAt drops the last entry and the remaining indices stay
            // valid.
            for (int i = size - 1; i >= 0; i--)
            {
                _leaderbaorditems[i].SetActive(false);
                Destroy(_leaderbaorditems[i]);
                _leaderbaorditems.RemoveAt(i);
            }
        }
    }
}

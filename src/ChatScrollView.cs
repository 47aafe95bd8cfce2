/*
 * Draws chat messages as rows in a scroll view and scrolls to the newest. Messages sit in a static
 * list shared by all views, so a view starting later replays them in Start; a new message arriving
 * before Start is only queued there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChatScrollView : MonoBehaviour {

    public GameObject parentObject;
    int count;
    bool started;
    public GameObject Chat_Prefab1;
    public GameObject Chat_Prefab2;
    /// <summary>
    /// Static, so it outlives any one view and every view adds to it.
    /// </summary>
    public static List<Message> messages = new List<Message>();
	void Start () {
        started = true;
        foreach (Message m in messages)
        {
            addMessage(m,false);
        }
	}

    public void addMessage(Message message,bool newMessage)
    {
        if (newMessage && !started)
        {
            messages.Add(message); // Start shows it with the others
            return;
        }
        // Rows alternate prefabs: the first drawn uses Chat_Prefab1, the second Chat_Prefab2, and
        // so on.
        var myitem = Instantiate(count % 2 == 1 ? Chat_Prefab2 : Chat_Prefab1);
        
        
        myitem.SetActive(true);
        ChatItem item = myitem.GetComponent<ChatItem>();
        item.setData(message);
        myitem.transform.SetParent(parentObject.transform, false);
        count++;

        if(newMessage)
            messages.Add(message);

        StartCoroutine(ScrollDown());
    }

    IEnumerator  ScrollDown()
    {
        // Waiting for the end of the frame lets the new row be laid out before the view moves to
        // the bottom.
        yield return new WaitForEndOfFrame();
        this.GetComponent<UnityEngine.UI.ScrollRect>().normalizedPosition = new Vector2(0, 1);
        this.GetComponent<UnityEngine.UI.ScrollRect>().verticalNormalizedPosition = 0;
    }
	// Update is called once per frame
	void Update () {
	}
}

using UnityEngine;
using UnityEngine.UI;

public class ChatItem : MonoBehaviour {
    public Text userName, userMessage,messageTime;
    public Image userImage;
	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    /// <summary>
    /// The message text is fixed for Arabic shaping; the time is shown in the short local time
    /// format.
    /// </summary>
    public void setData(Message data)
    {
        userName.text = data.sender_user_name;
        userMessage.text = ArabicSupport.ArabicFixer.Fix(data.message,false,false);
        messageTime.text = data.date.ToShortTimeString();
    }
}

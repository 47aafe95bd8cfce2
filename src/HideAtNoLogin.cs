using UnityEngine;

/// <summary>
/// Runs once in Start against the user data already loaded into UserManager.
/// </summary>
public class HideAtNoLogin : MonoBehaviour


{
    // Use this for initialization
    void Start()
    {

        // A sebar_user_id of -1 marks a user with no login.
        if (UserManager.instance.UserData.user_data.sebar_user_id == -1 )
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);

        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}

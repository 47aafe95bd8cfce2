/*
 * Serializable reply with status text, a token and user data, plus a plain User holding a name and
 * an id.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
[Serializable]


public class Reply
{
    public String status = string.Empty;
    public String token;
    public UserData user_data;
    /// <summary>
    /// Builds a placeholder with empty status and token and the UserData from
    /// UserData.getFakeObject().
    /// </summary>
    public static Reply getFakeObject()
    {
        return new Reply { status = string.Empty, token = string.Empty, user_data = UserData.getFakeObject() };
    }
}
[Serializable]
public class User
{
    public String name;
    public String id;
}

/*
 * Serializable reply with a status and an array of OnlineUser records.
 */
using System;
using UnityEngine;

[Serializable]
public class OnlineUsers
{
    public int status;
    public OnlineUser[] users;
}

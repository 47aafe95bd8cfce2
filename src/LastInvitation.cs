/*
 * Serializable record of one invitation; getMessage turns it into a Message.
 */
using UnityEngine;
using System;
[Serializable]
public class LastInvitation
{
    public int notification_history_id;
    public string body;
    public string created_at;
    public string message_type;
    public string room_id;
    public string sender_user_id;
    public string sender_user_name;
    public string sender_user_image;
    public LastInvitation()
    {

    }
    /// <summary>
    /// Copies only sender, room and type; body, created_at and notification_history_id are dropped,
    /// and the Message is dated at the time of the call.
    /// </summary>
    public Message getMessage()
    {
        return new Message { sender_user_id = sender_user_id, sender_user_image = sender_user_image, sender_user_name = sender_user_name, room_id = room_id , message_type = message_type };
    }
}

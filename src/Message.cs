/*
 * Serializable message with sender, room, type and team_topic fields.
 */
using UnityEngine;
using System;

[Serializable]
public class Message
{
    public String message;
    public string sender_user_id;
    public string sender_user_name;
    public string sender_user_image;
    public string message_type;
    public string room_id;
    public string team_topic;
    public DateTime date;
	public Message () {
		// Local clock time at construction, not a time taken from any reply.
		this.date = DateTime.Now;
	}
}

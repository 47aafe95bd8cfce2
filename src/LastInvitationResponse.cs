/*
 * Serializable reply with a status and one LastInvitation record.
 */
using System;
using UnityEngine;

[Serializable]
public class LastInvitationResponse
{
    public int status;
    public LastInvitation LastInvitation;
}

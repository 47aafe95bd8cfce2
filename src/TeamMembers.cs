/*
 * Serializable reply with a status and a Members array.
 */
using UnityEngine;
using System;
[Serializable]
public class TeamMembers
{
    public int status;
    /// <summary>
    /// Starts as an empty array, not null.
    /// </summary>
    public Members [] Members = new Members[0];
}

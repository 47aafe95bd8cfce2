/*
 * Serializable reply read only for its integer status field.
 */
using System;
using UnityEngine;
[Serializable]
public class GetStatus
{

    public int status;
}

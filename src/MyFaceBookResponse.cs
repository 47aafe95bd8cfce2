/*
 * Serializable reply with an id string and a name string.
 */
using System;
using UnityEngine;
[Serializable]
public class MyFaceBookResponse
{
    public string id;
    public string name;
}

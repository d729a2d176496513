/*
 * Serializable holder for a PVP login: a token, a character name and a free info string.
 */
using UnityEngine;
using System;

[Serializable]
public class PVPLoginData
{
    public string token;
    public string characterName;

    public string info;

    /// <summary>
    /// Leaves all fields null, so a serializer can create the object and fill it afterward.
    /// </summary>
    public PVPLoginData()
    {
    }

    public PVPLoginData(string token, string charName)
    {
        this.token = token;
        characterName = charName;
    }
}

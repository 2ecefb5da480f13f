/*
 * Serializable holder for a list of atlas names, empty by default.
 */
using UnityEngine;

[System.Serializable]
public class ABAtlasLink
{
    public string[] atlasNames = new string[0];
}

/*
 * Serializable inspector entry pairing a group id with a description and icon object.
 */
using UnityEngine;

[System.Serializable]
public class KnapsackGroup
{
    public int id;
    public string desc;
    public GameObject preIcon;
}

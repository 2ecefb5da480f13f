/*
 * Island kinds valued 1 and 3; values 0 and 2 name nothing.
 */
using UnityEngine;

public enum IslandType
{
    Normal = 1,
    Trade = 3,
}

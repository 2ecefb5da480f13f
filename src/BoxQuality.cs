/*
 * Box quality grades numbered from Best 1 down to Normal 3; None is 0.
 */
using UnityEngine;

public enum BoxQuality
{
    None = 0,
    Best = 1,
    Good = 2,
    Normal = 3
}

/*
 * Three named ints, 10, 300 and 798; default 0 matches none of them.
 */
using UnityEngine;

public enum WeakTipDepth
{
    Lower = 10,
    Normal = 300,
    Height = 798,
}

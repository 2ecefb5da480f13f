/*
 * World map text keys 0 to 4; world_map is the default.
 */
using UnityEngine;

public enum LanguageWorldMapKeys
{
    world_map = 0,

    pacific = 1,

    atlantic = 2,

    indian = 3,

    arctic = 4
}

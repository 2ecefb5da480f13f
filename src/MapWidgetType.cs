/*
 * Map widget kinds 0 to 2 in order; Building is the default.
 */
using UnityEngine;

public enum MapWidgetType
{
    Building,

    Obstacle,

    Animal
}

/*
 * Editor helper: ticking move reparents this object to the child of its grandparent named
 * parnetName, then removes this component at once.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ObstacleMoveHelper : MonoBehaviour
{
    public string parnetName;
    public bool move;

    void Update()
    {
        if (move)
        {
            transform.parent = transform.parent.parent.Find(parnetName);
            move = false;
            DestroyImmediate(this);
        }
    }
}

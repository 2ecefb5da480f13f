/*
 * Stores each child's local position through the Execute context menu, then destroys the children.
 * GetPos reads the stored points back by index.
 */
using UnityEngine;

public class RecordVe3 : MonoBehaviour
{
    [SerializeField]
    private Vector3[] ve3;

    [ContextMenu("Execute")]
    void Record()
    {
        ve3 = new Vector3[transform.childCount];
        for (int i = 0, imax = ve3.Length; i < imax; ++i)
        {
            ve3[i] = transform.GetChild(i).localPosition;
        }
        NGUITools.DestroyChildren(transform);
    }

    public Vector3 GetPos(int index)
    {
        // An index past the end returns the last point. A negative index or an empty array throws.
        return index < ve3.Length ? ve3[index] : ve3[ve3.Length - 1];
    }
}

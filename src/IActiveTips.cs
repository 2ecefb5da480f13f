/*
 * Contract with a read-only Tips flag and a parameterless Refresh method.
 */
using UnityEngine;

public interface IActiveTips
{
    bool Tips
    {
        get;
    }

    void Refresh();
}

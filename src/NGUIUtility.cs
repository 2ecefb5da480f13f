using UnityEngine;

/// <summary>
/// Helpers for NGUI lists and for moving objects under a UI parent.
/// </summary>
public static class NGUIUtility
{
    /// <summary>
    /// Puts child under parent at the parent's origin, unrotated and unscaled, on the parent's
    /// layer.
    /// </summary>
    public static void SetParent(GameObject child, GameObject parent)
    {
        UIHelper.ResetTransform(child, parent, true);
    }

    /// <summary>
    /// Height of one row of the grid on container.
    /// </summary>
    public static float GetItemSize(GameObject container)
    {
        return container.GetComponent<UIGrid>().cellHeight;
    }

    /// <summary>
    /// Rows the grid fills with its active children, maxPerLine to a row (one row per child when
    /// maxPerLine is 0). For example, 7 children at 3 a row give 3 rows.
    /// </summary>
    public static int GetListRowCount(GameObject container)
    {
        int count = 0;
        foreach (Transform tr in container.transform)
        {
            if (tr.gameObject.activeSelf)
            {
                count++;
            }
        }
        int perLine = Mathf.Max(1, container.GetComponent<UIGrid>().maxPerLine);
        return (count + perLine - 1) / perLine;
    }
}

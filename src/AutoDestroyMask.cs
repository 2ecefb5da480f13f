/*
 * Spawns a mask panel under the given panel, one depth and sorting step below it, either nearly
 * invisible (alpha 0.01) or dimmed (0.8).
 */
using UnityEngine;

/// <summary>
/// 屏幕操作锁定
/// </summary>

public static class AutoDestroyMask {

    const string GUI_PATH = "MaskPanel";

    /// <summary>
    /// 创建
    /// </summary>
    public static void Create(UIPanel panel,float maskTime, bool transparent = true) {
        GameObject obj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
        UIHelper.ResetTransform(obj, panel.gameObject, true);
        UIPanel mask_panel = obj.GetComponent<UIPanel>();
        mask_panel.alpha = transparent ? 0.01f : 0.8f;
        mask_panel.depth = panel.depth - 1;
        mask_panel.sortingOrder = panel.sortingOrder - 1;
        // A maskTime of zero or less adds no AutoDestroy, so the mask stays until something else
        // removes it.
        if(maskTime > 0)
        {
            obj.AddComponent<AutoDestroy>().SetLifeTime(maskTime);
        }
    }
}

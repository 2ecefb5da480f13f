/*
 * Loads effects through AssetBundleLoad in one of two ways: placed at a world position under a new
 * wrapper object, or parented under a given transform. Both can be given a timed lifetime through
 * AutoDestroy. Parented effects are then raised in render order by the nearest enclosing UIPanel's
 * sortingOrder.
 */
using UnityEngine;

public static class EffectHelper
{
    /// <summary>
    /// 根据场景坐标创建特效
    /// </summary>
    public static GameObject Create(string name, Vector3 worldPos, float lifeTime)
    {
        GameObject effect = AssetBundleLoad.Instance.CreateGameObject(name);

        // The AutoDestroy is added to this wrapper rather than to the effect, so the lifetime
        // applies to the whole root.
        GameObject parent = new GameObject(name + "Root");
        effect.transform.parent = parent.transform;
        effect.transform.position = worldPos;
        // A lifeTime of zero or less adds no AutoDestroy, and the effect stays until something
        // else removes it.
        if (lifeTime > 0f)
        {
            AutoDestroy autoDestroy = parent.AddComponent<AutoDestroy>();
            autoDestroy.SetLifeTime(lifeTime);
        }
        return effect;
    }

    public static GameObject Create(string name, Transform parent, float lifeTime = 0f)
    {
        // A missing parent returns null before anything is loaded.
        if(parent == null)
        {
            return null;
        }
        GameObject effect = AssetBundleLoad.Instance.CreateGameObject(name);

        if (lifeTime > 0f)
        {
            AutoDestroy autoDestroy = effect.AddComponent<AutoDestroy>();
            autoDestroy.SetLifeTime(lifeTime);
        }

        //特效创建统一
        UIHelper.ResetTransform(effect, parent.gameObject, true);

        AdjustModel(effect);
        return effect;
    }

    public static void AdjustModel(GameObject go)
    {
        //将model的渲染队列调整到ui的最上层
        UIPanel panel = go.GetComponentInParent<UIPanel>();
        if (panel != null)
        {
            Renderer[] mrs = go.GetComponentsInChildren<Renderer>(true);
            foreach (Renderer mr in mrs)
            {
                // The offset is added on each call. For example, a renderer at order 2 under a
                // panel at 10 ends at 12, and calling again on the same object adds 10 once more.
                mr.sortingOrder += panel.sortingOrder;
            }
        }
    }
}

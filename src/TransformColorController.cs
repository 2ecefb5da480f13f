using UnityEngine;

/// <summary>
/// Tints the renderers under an object with the colour of a state ("build": the building colour).
/// One controller per object; a second Create on the same object reuses it.
/// </summary>
public class TransformColorController : MonoBehaviour
{
    public string colorKey;

    public static TransformColorController Create(GameObject go, string colorKey)
    {
        TransformColorController ctrl = go.GetComponent<TransformColorController>();
        if (ctrl == null)
        {
            ctrl = go.AddComponent<TransformColorController>();
        }
        ctrl.colorKey = colorKey;
        ctrl.SetColor(colorKey == "build" ? ColorUtil.ColorFactory(ColorType.BuildNormal) : Color.white);
        return ctrl;
    }

    public void SetColor(Color color)
    {
        foreach (Renderer render in GetComponentsInChildren<Renderer>(true))
        {
            render.material.color = color;
        }
    }
}

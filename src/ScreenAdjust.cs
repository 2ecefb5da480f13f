using UnityEngine;

/// <summary>
/// Relates the UI's virtual screen, UIHelper.SCREEN_WIDTH wide, to the real screen.
/// </summary>
public class ScreenAdjust : MonoBehaviour
{
    /// <summary>
    /// Real pixels per virtual pixel; for example, a 1920-wide screen gives 1.5.
    /// </summary>
    public float GetScale()
    {
        return Screen.width / UIHelper.SCREEN_WIDTH;
    }
}

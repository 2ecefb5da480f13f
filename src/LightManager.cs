/*
 * Picks one of two lights at startup from CPU core count and system memory, and switches both
 * lights' shadows on or off when the camera view size changes through the MultiTouch pinch event.
 */
using UnityEngine;

public class LightManager : MonoBehaviour 
{
    bool IsInit = false;
    public Light lightMedium;
    public Light lightHeight;
	// Use this for initialization
	void Start () 
    {
        lightMedium.enabled = false;
        lightHeight.enabled = false;
        SystemAnalyze();
        MultiTouch.Instance.OnCameraViewSizeEvent += EnjustShadowWhenPinch;
	}

    void SystemAnalyze()
    {
        // Example: 4 cores and 3072 MB pass this test but fail the stricter one below, so the
        // medium light is used; fewer than 2 cores or under 2048 MB removes shadows.
        if (SystemInfo.processorCount >=2 && SystemInfo.systemMemorySize >= 2048)
        {
            if (SystemInfo.processorCount > 4 && SystemInfo.systemMemorySize > 4096)
            {
                ShowHeight();
            }
            else
            {
                ShowMedium();
            }
        }
        else
        {
            HidShadow();
        }
    }

    void ShowMedium()
    {
        lightMedium.enabled = true;
        lightHeight.enabled = false;
    }

    void ShowHeight()
    {
        lightMedium.enabled = false;
        lightHeight.enabled = true;
    }

    /// <summary>
    /// Low-end devices still get the medium light, just with its shadows turned off.
    /// </summary>
    void HidShadow() 
    {
        lightMedium.enabled = true;
        lightHeight.enabled = false;
        lightMedium.shadows = LightShadows.None;
    }
    void EnjustShadowWhenPinch(float value)
    {
        // At 0.6 or above both lights get soft shadows, even after HidShadow removed them.
        if (value < 0.6f)
        {
            lightMedium.shadows = LightShadows.None;
            lightHeight.shadows = LightShadows.None;
        }
        else
        {
            lightMedium.shadows = LightShadows.Soft;
            lightHeight.shadows = LightShadows.Soft;
        }
    }
}

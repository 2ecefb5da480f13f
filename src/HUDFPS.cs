using UnityEngine;
using System.Collections;

/// <summary>
/// Unity3d游戏性能测试脚本
/// 游戏FPS性能监控脚本
/// Heads-Up Display FPS
/// </summary>
[AddComponentMenu("Utilities/HUDFPS")]
public class HUDFPS : MonoBehaviour {
    public Rect startRect = new Rect(10f, 10f, 75f, 50f); // The rect the window is initially displayed at.
    public bool updateColor = true; // Do you want to update the color?
    public bool allowDrag = true; // Do you want to allow the dragging of the FPS window
    public float frequency = 0.5F; // The update frequency of the fps
    public int nbDecimal = 1; // How many decimal do you want to display

    private float accum = 0; // FPS accumulated over the interval
    private int frames = 0; // Frames drawn over the interval
    private Color color = Color.white; // The color of the GUI, depending of the FPS ( R < 10, Y < 30, G >= 30 )
    private string sFPS = ""; // The fps formatted into a string.
    private GUIStyle style; // The style the text will be displayed at, based en defaultSkin.label.


    void Start()
    {
        StartCoroutine(FPS());
    }

    void Update()
    {
        // Adds one per-frame FPS sample scaled by timeScale, so every sample is 0 while paused.
        // Sixty frames of 0.0167 seconds add about 3600, which averages to 60.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;
    }
	
	// Coroutine to update the fps
    IEnumerator FPS()
    {
        while (true)
        {
            // Update the FPS
            float fps = accum / frames;
            // Decimal places are clamped to 0 through 10, so nbDecimal 1 gives text such as
            // "59.8".
            sFPS = fps.ToString("f" + Mathf.Clamp(nbDecimal, 0, 10));

            // Green at 30 or above, yellow above 10, red otherwise.
            color = (fps >= 30) ? Color.green : ((fps > 10) ? Color.yellow : Color.red);

            // Resetting here makes each reading cover only the frames since the previous reading.
            accum = 0.0F;
            frames = 0;

            // WaitForSeconds counts scaled time, so frequency is in game seconds.
            yield return new WaitForSeconds(frequency);
        }
    }
	
	void OnGUI()
    {
        if (style == null) 
        {
            style = new GUIStyle(GUI.skin.label);
            style.normal.textColor = Color.white;
            style.alignment = TextAnchor.MiddleCenter;
        }

        GUI.color = updateColor ? color : Color.white;
        // Storing the returned rect keeps the position the window was dragged to.
        startRect = GUI.Window(0, startRect, DoMyWindow, "");
    }

    void DoMyWindow(int windowID)
    {
        GUI.Label(new Rect(0, -23, startRect.width, startRect.height), sFPS, style);
        GUI.Label(new Rect(0, -8, startRect.width, startRect.height), SystemInfo.processorCount + " CPU", style);
        GUI.Label(new Rect(0, 8, startRect.width, startRect.height), SystemInfo.systemMemorySize + " M", style);
        GUI.Label(new Rect(0, 23, startRect.width, startRect.height), SystemInfo.graphicsMemorySize + " GM", style);
        // The drag area covers the whole window.
        if(allowDrag)
            GUI.DragWindow(new Rect(0, 0, Screen.width, Screen.height));
    }
}

using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Takes a picture of the screen at the end of the frame and passes it on with the file name to
/// save it under.
/// </summary>
public class CaptureScreen : MonoBehaviour
{
    public static CaptureScreen Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    public void Capture(Action<Texture2D, string> callback, string file)
    {
        StartCoroutine(CaptureImpl(callback, file));
    }

    private IEnumerator CaptureImpl(Action<Texture2D, string> callback, string file)
    {
        yield return new WaitForEndOfFrame();
        Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        tex.Apply();
        callback(tex, file);
    }
}

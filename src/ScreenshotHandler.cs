using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Saves the current frame as a PNG with a time-stamped name in Application.persistentDataPath.
/// </summary>
public static class ScreenshotHandler
{
    public static void TakeScreenshot_Static()
    {
        string path = Path.Combine(Application.persistentDataPath, "Screenshot_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss-fff") + ".png");
        ScreenCapture.CaptureScreenshot(path);
        Debug.Log("Screenshot saved to " + path);
    }
}

/*
 * Captures a PNG screenshot when Right Control is held and keypad 8 is pressed, or when
 * TakeHiResShot is called. Requests are latched in a flag and served in LateUpdate, which writes
 * the file into a Screenshots folder beside the data folder. With _useScreenRes, the size comes
 * from the screen and Unity's built-in capture is used. Otherwise the attached camera renders once
 * into an offscreen texture of resWidth by resHeight, which is read back and encoded.
 */
using UnityEngine;
using System;
using System.IO;

/// <summary>
/// Allow to take screenshots in runtime with key shortcut
/// </summary>
[AddComponentMenu("Scripts/Tools/CYREVIO_ScreenshotManager")]
public class CYREVIO_ScreenshotManager : MonoBehaviour
{
    [SerializeField]
    private bool _useScreenRes;

    private bool takeHiResShot;

    [SerializeField]
    private int resWidth = 1920;
    [SerializeField]
    private int resHeight = 1080;

    /// <summary>
    /// Forge the screen shot name
    /// </summary>
    public static string ScreenShotName(int width, int height)
    {
        // The path climbs one level above the data folder, so shots land beside it and not inside
        // it.
        string strPath = Application.dataPath + "/../Screenshots";
        if (!Directory.Exists(strPath))
            Directory.CreateDirectory(strPath);

        // For example, 1920 by 1080 gives screen_1920x1080_ followed by the timestamp and .png;
        // the stamp stops at seconds, so two shots in the same second map to one path.
        return string.Format("{0}/screen_{1}x{2}_{3}.png",
                             strPath,
                             width, height, System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
    }

    private void Awake()
    {
        if (_useScreenRes)
        { 
            // The screen size is read only once, here, so a later window resize does not change
            // the capture size.
            resWidth = Screen.width;
            resHeight = Screen.height;
        }
    }

    /// <summary>
    /// Takes the screen shot with high resolution
    /// </summary>
    public void TakeHiResShot()
    {
        takeHiResShot = true;
    }

    private void LateUpdate()
    {
        // The or-assignment keeps a request already set by TakeHiResShot.
        takeHiResShot |= (Input.GetKeyDown(KeyCode.Keypad8) && Input.GetKey(KeyCode.RightControl));
        if (takeHiResShot)
        {
            string filename = ScreenShotName(resWidth, resHeight);

            if (_useScreenRes)
            {
                Application.CaptureScreenshot(filename);
            }
            else
            {
                RenderTexture rt = new RenderTexture(resWidth, resHeight, 24);
                // The camera is redirected to the texture for one Render call, and
                // RenderTexture.active must be that texture for ReadPixels to read from it.
                camera.targetTexture = rt;
                Texture2D screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);
                camera.Render();
                RenderTexture.active = rt;
                screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
                // Both are reset so the camera draws to the screen again.
                camera.targetTexture = null;
                RenderTexture.active = null; // added to avoid errors
                Destroy(rt);
                byte[] bytes = screenShot.EncodeToPNG();
                File.WriteAllBytes(filename, bytes);
            }
            Debug.Log(string.Format("Took screenshot to: {0}", filename));
            // Cleared after each capture, so one request yields one file.
            takeHiResShot = false;
        }
    }
}

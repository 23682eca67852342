/*
 * Captures the screen into a texture shown in a UI image, saves a PNG copy, and keeps only the
 * latest saved file on disk. It shares that file through an Android send intent. TakeScreenShot is
 * a coroutine and sets screenshotName, which ShareScreenshotWithText uses to rebuild the file
 * path, so a share sends the most recent capture.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.IO;
public class NativeShare : MonoBehaviour
{
    public static NativeShare Instance;
    public string screenshotName;
    public Image screenshotUIImage;
    private Texture2D screenshotTexture;
    public RectTransform uiParent;
    string lastImageTaken;
    WaitForSeconds delayOnScreenshot = new WaitForSeconds(0.15f);

    private void Awake()
    {
        Instance = this;
    }

    public IEnumerator TakeScreenShot(float delayOnShow)
    {
        // ReadPixels must run after rendering finishes, otherwise it reads an incomplete frame.
        yield return new WaitForEndOfFrame();
        float timeScreenshotTaken = Time.time;
        screenshotName = "Handbrake" + Time.time.ToString();
        // Dots from the time are removed, so a capture at time 12.5 is named Handbrake125.png.
        screenshotName = screenshotName.Replace(".", string.Empty);
        screenshotName += ".png";

        //create screenshot texture, destroying the previous one and its sprite
        if (screenshotTexture != null)
        {
            // The previous sprite and texture are destroyed before being replaced, since
            // runtime-created textures are not freed automatically.
            Destroy(screenshotUIImage.sprite);
            Destroy(screenshotTexture);
        }
        screenshotTexture = new Texture2D(Screen.width, Screen.height); //screenshot
        screenshotTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        SaveScreenshot(screenshotName); //save screenshot to phone as a file

        yield return new WaitForSeconds(delayOnShow); //wait 
        // Pixels read earlier are uploaded to the GPU only here, after the delay, just before the
        // sprite is built from them.
        screenshotTexture.Apply();
        screenshotUIImage.sprite = Sprite.Create(screenshotTexture, new Rect(0, 0, screenshotTexture.width, screenshotTexture.width), new Vector2(0.5f, 0.5f));
        screenshotUIImage.SetAllDirty();
        screenshotUIImage.gameObject.SetActive(true);
        // The panel pops in only at game over; otherwise only the image itself is activated.
        if (GameManager.Instance.gameState == GameManager.GameState.gameOver)
        {
            uiParent.gameObject.SetActive(true);
            uiParent.DOScale(1, 0.5f);
            AudioManager.Instance.PlayClip(AudioManager.Instance.screenshotShow);
        }
    }

    void SaveScreenshot(string filename)
    {
        //save the screenshot
        if (Application.isMobilePlatform)
        {
            // On mobile, CaptureScreenshot treats a bare filename as relative to
            // persistentDataPath, matching the path ShareScreenshotWithText builds.
            Application.CaptureScreenshot(filename); //mobile app
        }
        else
        {
            Application.CaptureScreenshot(Application.persistentDataPath + "/" + filename); //pc build
        }

        //check for previous files and delete them
        lastImageTaken = PlayerPrefs.GetString("lastImageTaken");
        if (lastImageTaken != string.Empty)
        {
            string fullPath = Application.persistentDataPath + "/" + lastImageTaken;
            if (File.Exists(fullPath))
                File.Delete(fullPath);
        }

        PlayerPrefs.SetString("lastImageTaken", filename);
    }

    public void HideScreenshot(float delay = 0)
    {
        uiParent.DOScale(0.01f, 0.25f).SetDelay(delay).OnComplete(DeactivateScreenshot);
    }

    public void DeactivateScreenshot()
    {
        uiParent.gameObject.SetActive(false);
    }

    public void ShareScreenshotWithText(string text)
    {
        string path = Application.persistentDataPath + "/" + screenshotName;
        Share(text, path, string.Empty);
        // Called on every share; ReportAchievement returns early once the achievement is stored as
        // reported.
        LeaderboardsAndAchievements.Instance.ReportAchievement(LeaderboardsAndAchievements.Achievements.ShareAnImage);
    }

    public void Share(string shareText, string imagePath, string url, string subject = "")
    {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        // The image is passed as a file URI with PNG type and the text as extra text; the chooser
        // is titled with subject.
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + imagePath);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
        intentObject.Call<AndroidJavaObject>("setType", "image/png");

        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareText);
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, subject);
        currentActivity.Call("startActivity", chooser);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.P))
        {
            // The P key saves a capture at four times screen resolution, with the raw time in its
            // name.
            Application.CaptureScreenshot(Application.persistentDataPath + "/Valet" + Time.time.ToString() + ".png",4);
        }
    }
}

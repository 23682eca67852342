/*
 * Runs a timed video ad panel. Show rewinds the video, hides the close button and shows the panel,
 * then starts playback after 0.5 seconds and reveals the close button after 10.5 seconds. Closing
 * or downloading rewinds the video, then hides the panel and stops playback 0.1 seconds later, and
 * resumes the continue panel when the ad was shown for the Continue location.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Video;

public class HouseAdPanel : MonoBehaviour
{
    [SerializeField] private VideoPlayer videoPlayer = default;
    [SerializeField] private GameObject closeButton = default;

    private UIObject uIObject = default;

    private HouseAdLocation houseAdLocation = default;

    private string downloadURL = "https://play.google.com/store/apps/details?id=com.dorsabex.gentlemanninja";
    public void Show(HouseAdLocation _location)
    {
        houseAdLocation = _location;

        videoPlayer.time = 0;

        closeButton.SetActive(false);

        // UIObject is fetched lazily on the first Show, so StopVideo depends on Show having run
        // before any close.
        if(!uIObject)
        {
            uIObject = GetComponent<UIObject>();
        }
        
        uIObject.Show(0, false);

        DOVirtual.DelayedCall(0.5f, () =>
        {
            videoPlayer.Play();
        });

        DOVirtual.DelayedCall(10.5f, () =>
        {
            closeButton.SetActive(true);
        });
    }

    public void OnDownloadButton()
    {
        // The close sequence starts first, and the link opens while the delayed hide is still
        // pending.
        OnCloseButton();
        Application.OpenURL(downloadURL);
    }

    public void OnCloseButton()
    {
        videoPlayer.time = 0;
        StartCoroutine(StopVideo());
    }

    IEnumerator StopVideo()
    {
        yield return new WaitForSeconds(0.1f);
        
        uIObject.Hide(0, false);
        videoPlayer.Stop();

        AdComplete();
    }
    
    void AdComplete()
    {
        if(houseAdLocation == HouseAdLocation.Continue)
        {
            UIManager.Instance.continuePanel.ContinueFromHouseAd();
        }
    }
}

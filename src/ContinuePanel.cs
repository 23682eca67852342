/*
 * Offers one continue after a failed run, paid for with a rewarded video from AdMob or Unity Ads,
 * or free when the removeAds preference is 1. Continuing hides the panel and calls
 * GameManager.Continue. Dismissing calls GameManager.GameOver, which now ends the run because the
 * continue is already spent.
 */
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;

public class ContinuePanel : MonoBehaviour
{
	public GameObject buttonContinueWithAd;
	public GameObject buttonContinue;

	UIObject uiObject;
	RewardBasedVideoAd admobRewardAd;
	const string adUnitId = "ca-app-pub-0000000000000000/0000000000";

	void Awake()
    {
		uiObject = GetComponent<UIObject>();
	}

	private void Start()
	{
		admobRewardAd = RewardBasedVideoAd.Instance;
		admobRewardAd.OnAdRewarded += OnAdmobRewardEnded;
		RequestAdmobRewarded();
		// Subscribes and starts loading the first AdMob ad before hiding the panel, so an ad may
		// be ready by the first game over.
		gameObject.SetActive(false);
	}

	public void Show(float delay = 0)
    {
		// The panel appears only if some ad is ready, even for players who removed ads; otherwise
		// the run ends after one second.
		if (admobRewardAd.IsLoaded() || Advertisement.IsReady("rewardedVideo"))
		{
			bool noAds = false;
			if (PlayerPrefs.GetInt("removeAds") == 1)
			{
				noAds = true;
			}
			buttonContinueWithAd.SetActive(!noAds);
			buttonContinue.SetActive(noAds);
			uiObject.Show(delay);
			UIManager.Instance.pauseButton.Hide();
			Debug.Log("---------------------found ad");
		}
		else
		{
			Debug.Log("-----------------not found ad");
			Dismiss(1);
		}
    }

	public void Continue()
    {
		uiObject.Hide();
		GameManager.Instance.Continue();
		UIManager.Instance.pauseButton.Show();
	}

	public void ContinueWithVideoAd()
	{
		// AdMob is tried first; its reward arrives through OnAdmobRewardEnded, while Unity Ads
		// results go to AdCallbackhandler.
		if (admobRewardAd.IsLoaded())
		{
			admobRewardAd.Show();
		}
		else if (Advertisement.IsReady("rewardedVideo"))
		{
			var options = new ShowOptions { resultCallback = AdCallbackhandler };
			Advertisement.Show("rewardedVideo", options);
		}
		else
		{
			uiObject.Hide();
			GameManager.Instance.Continue();
			UIManager.Instance.pauseButton.Show();
		}
	}

	public void Dismiss(float delay)
    {
		GameManager.Instance.GameOver(delay);
		uiObject.Hide();
	}

	void AdCallbackhandler(ShowResult result)
	{
		// Only a finished video continues the run; a skipped or failed one leaves the panel open.
		switch (result)
		{
			case ShowResult.Finished:
				uiObject.Hide();
				StartCoroutine(ContinueWithDelay());
				Debug.Log("Ad Finished. Rewarding player...");
				break;
			case ShowResult.Skipped:
				Debug.Log("Ad skipped. Son, I am dissapointed in you");
				break;
			case ShowResult.Failed:
				Debug.Log("I swear this has never happened to me before");
				break;
		}
	}
	void OnAdmobRewardEnded(object sender, System.EventArgs args)
	{
		uiObject.Hide();
		StartCoroutine(ContinueWithDelay());
		// Loads the next AdMob ad for a later game over.
		RequestAdmobRewarded();
	}


	public void ContinueFromHouseAd()
	{
		uiObject.Hide();
		StartCoroutine(ContinueWithDelay());
	}

	IEnumerator ContinueWithDelay()
	{
		// Waits one second of scaled time before play resumes.
		yield return new WaitForSeconds(1);
		UIManager.Instance.pauseButton.Show();
		GameManager.Instance.Continue();
	}

	void RequestAdmobRewarded()
	{
		AdRequest request = new AdRequest.Builder().Build();
		admobRewardAd.LoadAd(request, adUnitId);
	}
}

/*
 * Plays the menus and services through Play's helpers and Program.Do, then checks PlayerPrefs,
 * Debug.log, what Shown reports and the screenshot files. Each fact starts with Launch or Begin,
 * which rebuild the scene, so no fact depends on another's state. Service outcomes are switched by
 * static flags such as signInWorks, answerPaid, fill and Application.platform, set between Launch
 * and the first wait.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static Play;

/// <summary>Game over, sharing, the social services, the store, the error message, the house ad.</summary>
public class MenuTests
{
	/// <summary>
	/// Matches file names in the persistent data folder with a wildcard, such as "Handbrake*.png".
	/// </summary>
	static string[] Screenshots(string pattern) => Directory.GetFiles(Application.persistentDataPath, pattern);

	[Fact]
	public void GameOverKeepsTheHighScoreAndShowsAScreenshot()
	{
		Begin();
		Park();
		int score = GameManager.Instance.score;
		GameOver();
		Assert.Equal(score, PlayerPrefs.GetInt("highScore"));
		Assert.True(Logged("Successfully reported score"));
		Assert.True(Shown(UIManager.Instance.tapToBegin.gameObject));
		Assert.True(Shown(NativeShare.Instance.uiParent.gameObject));
		// Assert.Single both requires exactly one screenshot file and returns its path.
		string first = Assert.Single(Screenshots("Handbrake*.png"));
		Sprite shot = NativeShare.Instance.screenshotUIImage.sprite;
		// The high score only rises; the previous screenshot goes, its file, texture and sprite.
		Do("click begin");
		Do("wait 1");
		// The screenshot view is hidden by deactivation, so activeSelf is checked rather than
		// Shown.
		Assert.False(NativeShare.Instance.uiParent.gameObject.activeSelf);
		GameOver();
		Assert.Equal(score, PlayerPrefs.GetInt("highScore"));
		Assert.NotEqual(first, Assert.Single(Screenshots("Handbrake*.png")));
		// Unity's == null is true for a destroyed object, so this requires the old texture and
		// sprite to be destroyed, not just replaced.
		Assert.True(shot.texture == null && shot == null);
	}

	[Fact]
	public void SharingSendsTheScreenshotToTheAndroidShareIntent()
	{
		Begin();
		GameOver();
		Do("click share");
		string path = Application.persistentDataPath + "/" + NativeShare.Instance.screenshotName;
		// Logged matches a substring, and the text stops at TEXT=, so the share text itself is not
		// checked.
		Assert.True(Logged("startActivity android.content.Intent.createChooser(android.content.Intent{action=android.intent.action.SEND, android.intent.extra.STREAM=android.net.Uri.parse(file://"
			+ path + "), type=image/png, android.intent.extra.TEXT="));
		Assert.Equal(1, PlayerPrefs.GetInt("AchievementShareAnImage"));
	}

	[Fact]
	public void LeaderboardsShowWhenSignedInElseTheErrorMessage()
	{
		Launch();
		Do("wait 1");
		Assert.True(UIManager.Instance.socialAuthenticated);
		Do("click leaderboards");
		Assert.True(Logged("Leaderboard shown"));
		Launch();
		// Set after the relaunch and before time first advances, so the first sign-in attempt
		// fails.
		GooglePlayGames.PlayGamesPlatform.signInWorks = false;
		Do("wait 1");
		Do("click leaderboards");
		Do("wait 0.5");
		Assert.True(Logged("Authentication failed"));
		// The first half logged this same text, so this holds only because the relaunch starts a
		// new log.
		Assert.False(Logged("Leaderboard shown"));
		Assert.Equal("please login to google play to use the leaderboards", ErrorMessage.Instance.body.text);
	}

	[Fact]
	public void ErrorMessageShowsOverTapToBeginUntilClosed()
	{
		Launch();
		Do("wait 1");
		// Called directly rather than through a click, then given half a second to show.
		ErrorMessage.Instance.ShowErrorMessage("leaderboards", "please login");
		Do("wait 0.5");
		Assert.True(Shown(ErrorMessage.Instance.gameObject));
		// While the error message is up, tap to begin is hidden.
		Assert.False(Shown(UIManager.Instance.tapToBegin.gameObject));
		Do("click ok");
		Do("wait 0.5");
		Assert.False(ErrorMessage.Instance.showing);
		Assert.False(Shown(ErrorMessage.Instance.gameObject));
		Assert.True(Shown(UIManager.Instance.tapToBegin.gameObject));
	}

	[Fact]
	public void RemovingAdsFailsUnpaidAndRemovesThemWhenPaid()
	{
		Launch();
		Do("wait 1");
		Assert.Equal("$0.99", UIManager.Instance.removeAdsPrice.text);
		Do("click removeads");
		// The in-progress object is shown by activation, so activeSelf is the check.
		Assert.True(UIManager.Instance.purchaseInProgress.activeSelf);
		Do("wait 1.5");
		Assert.False(UIManager.Instance.purchaseInProgress.activeSelf);
		Assert.Equal("purchase failed. please try again.", ErrorMessage.Instance.body.text);
		Assert.Equal(0, PlayerPrefs.GetInt("removeAds"));
		Do("click ok");
		Do("wait 0.5");
		// From here the simulated store answers the purchase as paid.
		UnityPurchasing.answerPaid = true;
		Do("click removeads");
		Do("wait 1.5");
		Assert.Equal(1, PlayerPrefs.GetInt("removeAds"));
		// The remove-ads button is hidden by deactivation after a paid purchase.
		Assert.False(UIManager.Instance.removeAdsButton.activeSelf);
	}

	[Fact]
	public void RestoringPurchasesRunsOnlyOnApplePlatforms()
	{
		Launch();
		Do("wait 1");
		Do("click restore");
		Assert.True(Logged("RestorePurchases FAIL. Not supported on this platform. Current = Android"));
		// Only the second attempt runs under an Apple platform, and it needs a further wait before
		// it logs.
		Application.platform = RuntimePlatform.IPhonePlayer;
		Do("click restore");
		Do("wait 1.5");
		Assert.True(Logged("RestorePurchases continuing: True"));
	}

	[Fact]
	public void AchievementsAreReportedOnceWhenEarned()
	{
		Begin();
		// Crash inside GameOver makes these 99 crashes 100.
		for (int i = 0; i < 99; i++)
		{
			LeaderboardsAndAchievements.Instance.Crashed();
		}
		// The click on begin after game over makes these 24 retries 25.
		for (int i = 0; i < 24; i++)
		{
			LeaderboardsAndAchievements.Instance.Retried();
		}
		GameOver();
		Assert.Equal(1, PlayerPrefs.GetInt("Achievementcrash100Times"));
		Do("click begin");
		Assert.Equal(1, PlayerPrefs.GetInt("AchievementRetry25Times"));
		LeaderboardsAndAchievements.Instance.ReportScore(50);
		Assert.Equal(1, PlayerPrefs.GetInt("AchievementScore10"));
		Assert.Equal(1, PlayerPrefs.GetInt("AchievementScore50"));
		// A second ReportScore(50) must add no report lines, because both score achievements are
		// already earned.
		int reports = Debug.log.FindAll(l => l.StartsWith("Successfully reported achievement")).Count;
		LeaderboardsAndAchievements.Instance.ReportScore(50);
		Assert.Equal(reports, Debug.log.FindAll(l => l.StartsWith("Successfully reported achievement")).Count);
	}

	[Fact]
	public void TheHouseAdPlaysThenContinuesTheRunWhenClosed()
	{
		Begin();
		Crash();
		Car crashed = CurrentCar;
		HouseAdPanel houseAd = Scene.houseAdPanel;
		var video = HouseAdField<UnityEngine.Video.VideoPlayer>("videoPlayer");
		GameObject closeButton = HouseAdField<GameObject>("closeButton");
		// Shown directly; the video plays within 0.6 seconds, and the close button appears only
		// after the further 10-second wait.
		houseAd.Show(HouseAdLocation.Continue);
		Do("wait 0.6");
		Assert.True(video.isPlaying);
		Assert.False(closeButton.activeSelf);
		Do("wait 10");
		Assert.True(closeButton.activeSelf);
		houseAd.OnDownloadButton();
		Do("wait 1.2");
		Assert.False(video.isPlaying);
		Assert.True(Logged("OpenURL https://play.google.com/store/apps/details?id="));
		// Closing through the download button must bring a new car in Prebrake, as a continue
		// does.
		Assert.NotEqual(crashed, CurrentCar);
		Assert.Equal(Car.BrakingState.Prebrake, CurrentCar.brakingState);
	}

	/// <summary>
	/// Reads a private field with the same flags as Scene.Set; a wrong name makes GetField return
	/// null and throw, and a wrong T throws InvalidCastException.
	/// </summary>
	static T HouseAdField<T>(string name) =>
		(T)typeof(HouseAdPanel).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Scene.houseAdPanel);

	[Fact]
	public void ThePKeySavesADebugScreenshot()
	{
		Launch();
		// The p key must write exactly one "Valet*.png" file.
		Do("key p");
		Assert.Single(Screenshots("Valet*.png"));
	}
}

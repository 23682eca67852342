/*
 * Activates Google Play Games as the Social platform, signs the player in at start and stores the
 * result in UIManager, and reports scores and five achievements. Crash and retry counts and each
 * achievement's reported flag persist in PlayerPrefs, so a threshold triggers its achievement once
 * and a reported achievement is not sent again.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using UnityEngine.SocialPlatforms.GameCenter;
using GooglePlayGames.BasicApi;

public class LeaderboardsAndAchievements : MonoBehaviour
{
	public static LeaderboardsAndAchievements Instance;

	const string leaderboardId = "LEADERBOARD_ID_PLACEHOLDER";

	const string achievementIdScore10 = "ACHIEVEMENT_ID_SCORE10_PLACEHOLDER";
	const string achievementIdScore50 = "ACHIEVEMENT_ID_SCORE50_PLACEHOLDER";
	const string achievementIdRetry25 = "ACHIEVEMENT_ID_RETRY25_PLACEHOLDER";
	const string achievementIdShareImage = "ACHIEVEMENT_ID_SHAREIMAGE_PLACEHOLDER";
	const string achievementIdCrash100 = "ACHIEVEMENT_ID_CRASH100_PLACEHOLDER";

	private int crashCount;
	private int retryCount;

	/// <summary>
	/// Member names are part of the PlayerPrefs key for each achievement's reported flag, so
	/// renaming one forgets that it was reported.
	/// </summary>
	public enum Achievements { Score10, Score50, Retry25Times, ShareAnImage, crash100Times };
	// Use this for initialization
	void Awake()
	{
		Instance = this;
		crashCount = PlayerPrefs.GetInt("crashCount");
		retryCount = PlayerPrefs.GetInt("retryCount");
		// Runs in Awake so the platform is active before Start calls Authenticate.
		PlayGamesPlatform.Activate();
	}

	// Use this for initialization
	void Start()
	{
		Social.localUser.Authenticate((bool success) =>
		{ //Authenticate the player on startup
			if (success)
			{
				Debug.Log("Authentication successful");
				UIManager.Instance.socialAuthenticated = true;

			}

			else
			{
				Debug.Log("Authentication failed");
				UIManager.Instance.socialAuthenticated = false;
			}
		});
	}

	public void ReportAchievement(Achievements achievementEnum)
	{
		string achievementId = GetAchievementId(achievementEnum);
		// The flag is written only in the success callback below, so a report that failed is sent
		// again on the next call.
		if (PlayerPrefs.GetInt("Achievement" + achievementEnum.ToString()) == 1)
		{
			//this achievement has already been achieved
			return;
		}


		// Progress 100 marks the achievement complete.
		Social.ReportProgress(achievementId, 100, (bool result) =>
		{ 
			if (result)
			{
				Debug.Log("Successfully reported achievement progress: " + achievementId);
				PlayerPrefs.SetInt("Achievement" + achievementEnum.ToString(), 1);
			}
			else
			{
				Debug.Log("Failed to report achievement: " + achievementId);
			}
		});
	}

	string GetAchievementId(Achievements achievementEnum)
	{
		switch (achievementEnum)
		{
			case Achievements.Score10:
				return achievementIdScore10;
			case Achievements.Score50:
				return achievementIdScore50;
			case Achievements.Retry25Times:
				return achievementIdRetry25;
			case Achievements.ShareAnImage:
				return achievementIdShareImage;
			case Achievements.crash100Times:
				return achievementIdCrash100;
		}
		// Reached only for a value outside the five cases.
		return string.Empty;
	}

	public void ReportScore(int score)
	{
		//report score
		Social.ReportScore(score, leaderboardId, (bool result) =>
		{ // function that is called after report is done
			if (result)
			{
				Debug.Log("Successfully reported score");
			}
			else
			{
				Debug.Log("Failed to report score");
			}
		});

		if (score >= 10)
		{
			ReportAchievement(Achievements.Score10);
		}
		if (score >= 50)
		{
			ReportAchievement(Achievements.Score50);
		}
	}

	public void ShowLeaderboards()
	{

		// Outside a mobile build the error is shown even when the player is signed in.
		if (!Application.isMobilePlatform)
		{
			ErrorMessage.Instance.ShowErrorMessage("leaderboards", "please login to google play to use the leaderboards");
			return;
		}

		if (UIManager.Instance.socialAuthenticated)
		{
			Social.ShowLeaderboardUI();
		}
		else
		{
			ErrorMessage.Instance.ShowErrorMessage("leaderboards", "please login to google play to use the leaderboards");
		}
	}

	public void Crashed()
	{
		crashCount++;
		PlayerPrefs.SetInt("crashCount", crashCount);

		// Equality means only the crash that brings the count to exactly 100 reports; later
		// crashes do not.
		if (crashCount == 100)
		{
			ReportAchievement(Achievements.crash100Times);
		}
	}

	public void Retried()
	{
		retryCount++;
		PlayerPrefs.SetInt("retryCount", retryCount);

		if (retryCount == 25)
		{
			ReportAchievement(Achievements.Retry25Times);
		}
	}
}

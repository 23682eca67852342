using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Singleton for the menus: tap to begin (with the leaderboards, remove-ads and restore buttons), the pause
/// button, the continue panel and the purchase state.
/// </summary>
public class UIManager : MonoBehaviour
{
	public static UIManager Instance;

	public bool paused;
	public bool socialAuthenticated;
	public UIObject tapToBegin;
	public UIObject pauseButton;
	public ContinuePanel continuePanel;
	public GameObject removeAdsButton;
	public Text removeAdsPrice;
	public GameObject purchaseInProgress;

	void Awake()
	{
		Instance = this;
	}

	public void ShowTapToBegin(float delay, bool instant = false)
	{
		tapToBegin.Show(delay, !instant);
		pauseButton.Hide();
	}

	public void ShowTapToBeginJustUI()
	{
		tapToBegin.Show();
	}

	public void HideTapToBeginJustUI()
	{
		tapToBegin.Hide();
	}

	public void OnTapToBegin()
	{
		// An error message is closed with its own button first.
		if (ErrorMessage.Instance.showing)
		{
			return;
		}
		if (GameManager.Instance.gameState == GameManager.GameState.gameOver)
		{
			LeaderboardsAndAchievements.Instance.Retried();
		}
		tapToBegin.Hide();
		pauseButton.Show();
		GameManager.Instance.ResetGame();
	}

	public void OnPauseButton()
	{
		paused = !paused;
		Time.timeScale = paused ? 0 : 1;
	}

	public void ForceUnpause()
	{
		paused = false;
		Time.timeScale = 1;
	}

	public void TogglePurchaseInProgress(bool inProgress)
	{
		purchaseInProgress.SetActive(inProgress);
	}

	public void UpdateRemoveAdsPrice(string price)
	{
		removeAdsPrice.text = price;
	}

	public void RemoveAds()
	{
		removeAdsButton.SetActive(false);
	}
}

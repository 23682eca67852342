/*
 * Drives the game from typed lines. Main builds the scene once, then passes each console line to
 * Do until input ends. Do splits the line into words and runs Command. It then gathers only the
 * Debug.log entries added since the previous call, which are counted in logged, adds any answer
 * and always ends with one Status line. Command turns wait into Engine.Run over game time. Tap,
 * key and an accepted click become input followed by one Engine.Frame. Click calls a button's
 * handler only while Shown reports the button's gating object as visible.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The host's part of the start: builds the scene, then turns each typed line into frames and input, and
/// answers with what the game logged and one status line.
/// </summary>
public static class Program
{
	// The share button's text, as the scene's button would pass it.
	const string shareText = "Can you park like this?";
	/// <summary>
	/// The only words a key command accepts; any other word is answered with "no key WORD", and no
	/// frame runs.
	/// </summary>
	static readonly Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode>
	{
		["left"] = KeyCode.LeftArrow, ["right"] = KeyCode.RightArrow, ["p"] = KeyCode.P,
	};
	/// <summary>
	/// Count of Debug.log entries already returned, so each log line is printed once; Launch sets
	/// it back to zero after Scene.Build.
	/// </summary>
	static int logged;

	public static void Main()
	{
		Launch();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Console.WriteLine(Do(line));
		}
	}

	public static void Launch()
	{
		Scene.Build();
		logged = 0;
	}

	/// <summary>wait SECONDS, tap X Y, key left|right|p, or click NAME.</summary>
	public static string Do(string line)
	{
		// RemoveEmptyEntries makes a blank or all-space line yield no words; then no command runs,
		// but the new log lines and the status are still returned.
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string answer = words.Length == 0 ? null : Command(words);
		// If the log held 5 entries at the previous call and holds 8 now, entries 6 to 8 are
		// returned and logged becomes 8.
		List<string> lines = Debug.log.Skip(logged).ToList();
		logged = Debug.log.Count;
		if (answer != null)
		{
			lines.Add(answer);
		}
		lines.Add(Status());
		return string.Join(Environment.NewLine, lines);
	}

	static string Command(string[] words)
	{
		// Arguments are read by position, so a command given without them throws
		// IndexOutOfRangeException; float.Parse with the invariant culture throws FormatException
		// on text such as "1,5".
		switch (words[0])
		{
			case "wait":
				// Returns at once, so a wait gets no extra Engine.Frame beyond what Engine.Run
				// advances.
				Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
				return null;
			case "tap":
				Input.Tap(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
				break;
			case "key":
				if (!keys.ContainsKey(words[1]))
				{
					return "no key " + words[1];
				}
				Input.PressKey(keys[words[1]]);
				break;
			case "click":
				string said = Click(words[1]);
				if (said != null)
				{
					return said;
				}
				break;
			default:
				return "unknown command " + words[0];
		}
		// Tap, key and an accepted click reach here and get exactly one frame; an unknown key, an
		// unknown command or a refused click returned above without one.
		Engine.Frame();
		return null;
	}

	// A button reaches its handler only while its panel is shown.
	static string Click(string name)
	{
		UIManager ui = UIManager.Instance;
		ContinuePanel panel = ui.continuePanel;
		GameObject menu = ui.tapToBegin.gameObject;
		// Each entry pairs the object whose visibility gates the button with the handler that
		// button calls; begin, leaderboards and restore all share the tap-to-begin panel as their
		// gate.
		var buttons = new Dictionary<string, (GameObject panel, Action press)>
		{
			["begin"] = (menu, ui.OnTapToBegin),
			["pause"] = (ui.pauseButton.gameObject, ui.OnPauseButton),
			["continue"] = (panel.buttonContinue, panel.Continue),
			["watch"] = (panel.buttonContinueWithAd, panel.ContinueWithVideoAd),
			["nothanks"] = (panel.gameObject, () => panel.Dismiss(1)),
			["share"] = (NativeShare.Instance.uiParent.gameObject, () => NativeShare.Instance.ShareScreenshotWithText(shareText)),
			["leaderboards"] = (menu, LeaderboardsAndAchievements.Instance.ShowLeaderboards),
			["removeads"] = (ui.removeAdsButton, Scene.purchaser.BuyRemoveAds),
			["restore"] = (menu, Scene.purchaser.RestorePurchases),
			["ok"] = (ErrorMessage.Instance.gameObject, ErrorMessage.Instance.HideErrorMessage),
		};
		if (!buttons.ContainsKey(name))
		{
			return "no button " + name;
		}
		// A hidden button is answered with "NAME is not shown", and its handler is not called.
		if (!Shown(buttons[name].panel))
		{
			return name + " is not shown";
		}
		buttons[name].press();
		return null;
	}

	public static bool Shown(GameObject go)
	{
		// Scene.Panel hides panels by a zero scale while leaving them active, so activeInHierarchy
		// alone would count them as shown; lossyScale includes parents, so a child of a
		// zero-scaled panel, such as the remove-ads button, is hidden too.
		return go.activeInHierarchy && go.transform.lossyScale.x > 0;
	}

	public static string Status()
	{
		GameManager gm = GameManager.Instance;
		UIManager ui = UIManager.Instance;
		Car car = gm.car;
		// UnityEngine.Object's bool conversion is false for null and for destroyed objects, so a
		// destroyed car prints "no car"; the spot printed is parkingSpotZPosition - 5, the z that
		// the callers treat as the spot's centre.
		string carState = car ? string.Format(CultureInfo.InvariantCulture, "car {0} speed {1:0.0} z {2:0.0}, spot {3:0.0} {4}",
			car.brakingState, car.speed, car.transform.position.z, car.parkingSpotZPosition - 5, car.parkingSpotOnLeft ? "left" : "right") : "no car";
		var panels = new (string name, GameObject go)[]
		{
			("tap to begin", ui.tapToBegin.gameObject), ("remove ads " + ui.removeAdsPrice.text, ui.removeAdsButton),
			("pause", ui.pauseButton.gameObject), ("continue panel", ui.continuePanel.gameObject),
			("watch", ui.continuePanel.buttonContinueWithAd), ("continue", ui.continuePanel.buttonContinue),
			("error message: " + ErrorMessage.Instance.body.text, ErrorMessage.Instance.gameObject),
			("screenshot", NativeShare.Instance.uiParent.gameObject), ("purchase in progress", ui.purchaseInProgress),
			("parking spot marker", gm.parkingSpotMarker.visualMarker),
		};
		// PlayerPrefs.GetInt returns 0 while "highScore" has never been set; the shown list keeps
		// the order of panels, filtered by Shown, with the price and error texts read at this
		// moment.
		return string.Format("[{0}{1}] score {2}, high score {3} | {4} | shown: {5}", gm.gameState, ui.paused ? ", paused" : "",
			gm.score, PlayerPrefs.GetInt("highScore"), carState, string.Join(", ", panels.Where(p => Shown(p.go)).Select(p => p.name)));
	}
}

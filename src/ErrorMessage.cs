/*
 * Singleton dialog that shows a title and body error text, hides the tap-to-begin UI while it is
 * visible and restores it on close, with showing tracking whether it is up.
 */
using UnityEngine;
using UnityEngine.UI;

public class ErrorMessage : MonoBehaviour
{
	public static ErrorMessage Instance;
	public bool showing;
	UIObject uiObject;
	public Text title;
	public Text body;

	void Awake()
	{
		Instance = this;
		uiObject = GetComponent<UIObject>();
	}

	public void ShowErrorMessage(string titleText, string bodyText)
	{
		showing = true;
		UIManager.Instance.HideTapToBeginJustUI();
		title.text = titleText;
		body.text = bodyText;
		uiObject.Show();
	}

	public void HideErrorMessage()
	{
		UIManager.Instance.ShowTapToBeginJustUI();
		showing = false;
		uiObject.Hide();
	}
}

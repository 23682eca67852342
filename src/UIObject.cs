using UnityEngine;
using DG.Tweening;

/// <summary>
/// A panel or button that scales in when shown and out when hidden. Hiding leaves its GameObject active, so
/// coroutines that its components start right after Hide still run.
/// </summary>
public class UIObject : MonoBehaviour
{
	const float animationTime = 0.25f;

	public void Show(float delay = 0, bool animate = true)
	{
		transform.DOKill();
		gameObject.SetActive(true);
		transform.localScale = Vector3.zero;
		transform.DOScale(1, animate ? animationTime : 0).SetDelay(delay);
	}

	public void Hide(float delay = 0, bool animate = true)
	{
		transform.DOKill();
		transform.DOScale(0, animate ? animationTime : 0).SetDelay(delay);
	}
}

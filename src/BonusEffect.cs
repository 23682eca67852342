using UnityEngine;
using DG.Tweening;

/// <summary>
/// The pop of the bonus effect shown when a large vehicle parks.
/// </summary>
public class BonusEffect : MonoBehaviour
{
	public void StartAnimation()
	{
		transform.DOKill();
		transform.localScale = Vector3.zero;
		transform.DOScale(1, 0.5f).SetEase(Ease.OutCubic);
	}
}

/*
 * A marker for a parking spot. PlaceMarker shows it beside the road at the given depth, and after
 * 0.25 seconds it reveals its visual, plays a sound, stretches its sides and pulses the material
 * color without end. ClearMarker stops those tweens, restores color and scale and hides it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ParkingSpotMarker : MonoBehaviour
{
	public GameObject sides;
	public Material material;
	public Color materialColor;
	public Color materialColorFullAlpha;
	public GameObject visualMarker;

	// Use this for initialization
	void Awake ()
	{
		gameObject.SetActive(false);
		visualMarker.SetActive(false);
	}

	public void PlaceMarker(float positionZ, bool onLeftSide)
	{
		material.color = materialColor;
		Vector3 pos = Vector3.zero;
		pos.y = 0.5f;
		// For positionZ 120 on the left, the marker lands at (-8, 0.5, 115).
		pos.z = positionZ - 5;
		if (onLeftSide)
		{
			pos.x = -8;
		}
		else
		{
			pos.x = 8;
		}
		transform.position = pos;
		gameObject.SetActive(true);
		StartCoroutine(ActivateMarkerAfterDelay(0.25f));
	}

	IEnumerator ActivateMarkerAfterDelay(float delay)
	{
		yield return new WaitForSeconds(delay);
		visualMarker.SetActive(true);
		AudioManager.Instance.PlayClip(AudioManager.Instance.parkingSpotMissed);
		sides.transform.DOScaleZ(15, 0.25f).SetEase(Ease.OutCubic);
		material.DOColor(materialColorFullAlpha, 0.5f).SetLoops(-1, LoopType.Yoyo);
	}

	public void ClearMarker()
	{
		transform.DOKill();
		sides.transform.DOKill();
		material.DOKill();
		material.color = materialColor;
		sides.transform.localScale = new Vector3(1, 1, 1);
		visualMarker.SetActive(false);
		gameObject.SetActive(false);
	}
}

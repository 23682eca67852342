using UnityEngine;

/// <summary>
/// Follows the current car along z from behind, shakes after a crash and goes back to its start pose for a
/// new run.
/// </summary>
public class CameraFollow : MonoBehaviour
{
	public float distanceBehind;
	public float followSpeed;
	public float shakeTime;
	public float shakeAmount;

	Transform target;
	Vector3 startPosition;
	Quaternion startRotation;
	float shakeTimeLeft;

	void Awake()
	{
		startPosition = transform.position;
		startRotation = transform.rotation;
	}

	public void SetNewTransform(Transform newTarget)
	{
		target = newTarget;
	}

	public void ResetCamera()
	{
		target = null;
		shakeTimeLeft = 0;
		transform.position = startPosition;
		transform.rotation = startRotation;
	}

	public void ScreenShake()
	{
		shakeTimeLeft = shakeTime;
	}

	void LateUpdate()
	{
		Vector3 pos = transform.position;
		if (target)
		{
			pos.z = Mathf.Lerp(pos.z, target.position.z - distanceBehind, followSpeed * Time.deltaTime);
		}
		shakeTimeLeft -= Time.deltaTime;
		pos.x = startPosition.x;
		if (shakeTimeLeft > 0)
		{
			pos.x += Random.Range(-shakeAmount, shakeAmount);
		}
		transform.position = pos;
	}
}

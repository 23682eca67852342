/*
 * Turns the particle system's start rotation to face the direction the object moved since the last
 * frame, leaving it unchanged while the object is still.
 */
using UnityEngine;

public class ParticleRotator : MonoBehaviour
{

	ParticleSystem particleSystem;
	Vector3 particleRotation;
	Vector3 lastPosition;

	// Use this for initialization
	void Awake ()
	{
		particleSystem = GetComponent<ParticleSystem>(); 
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (transform.position != lastPosition)
		{
			Vector3 normalizedVector = Vector3.Normalize(transform.position - lastPosition);
			particleRotation.x = Mathf.PI / 2;
			// startRotation3D takes radians, so the heading in degrees is converted.
			particleRotation.y = Mathf.Deg2Rad * Quaternion.LookRotation(normalizedVector).eulerAngles.y;
			particleSystem.startRotation3D = particleRotation;
		}

		lastPosition = transform.position;
	}
}

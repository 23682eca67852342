using UnityEngine;

/// <summary>
/// Singleton that holds the game's clips and plays the ones that belong to no car.
/// </summary>
public class AudioManager : MonoBehaviour
{
	public static AudioManager Instance;

	public AudioClip[] handbrakeClips;
	public float handbrakeVolue;
	public AudioClip[] crashClips;
	public float crashVolume;
	public AudioClip goodHandbrake;
	public AudioClip screenshotShow;
	public AudioClip parkingSpotMissed;

	AudioSource audioSource;

	void Awake()
	{
		Instance = this;
		audioSource = GetComponent<AudioSource>();
	}

	public AudioClip GetHandbrakeClip()
	{
		return handbrakeClips[Random.Range(0, handbrakeClips.Length)];
	}

	public AudioClip GetCrashClip()
	{
		return crashClips[Random.Range(0, crashClips.Length)];
	}

	public void PlayClip(AudioClip clip)
	{
		audioSource.PlayOneShot(clip);
	}
}

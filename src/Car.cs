/*
 * Drives one player car along z and runs its parking state machine. Prebrake takes arrow-key or
 * tap input, or triggers on its own for the demo car. WaitingForTurningThreshold slows the car,
 * Braking slides it sideways and spins it into the spot, and BrakingComplete stops it. GameManager
 * spawns the car, hands it trail objects and shared smoke emitters, and scores each park. Hitting
 * a layer-10 object turns the car into a physics body and ends the run, and so does passing the
 * missed-spot trigger. Cars that fall 15 units behind the current car are reset and deactivated
 * for reuse.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using DG.Tweening;
using System.Collections.Generic;

public class Car : MonoBehaviour
{
	public float decellerationRate;
	public float turningThreshold;
	public enum BrakingState{Prebrake, WaitingForTurningThreshold, Braking, BrakingComplete, SpotMissed}
	public enum Direction{Left,Right}
	public float initialDecellerationModifier;
	public float parkingSpotZPosition;
	public bool parkingSpotOnLeft;
	public GameObject passedParkingSpotTrigger;
	public TextMeshPro scoreText;
	public GameObject[] trails;
	public bool largeVehicle;

	public Transform[] frontWheels;

	public float speed;
	/// <summary>
	/// Speed when the Braking phase began; UpdateHandbraking divides by it to get turn progress
	/// from 0 to 1.
	/// </summary>
	float speedAtInitialBrake;
	float xPosition;

	Direction brakeDirection;

	bool shouldDestroy;
	bool emittingSmoke;

	public BrakingState brakingState;

	bool demoVehicle;

	Rigidbody rb;

	WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();

	float turnAngle;
	float turnPosition;
	AudioSource audioSource;

	/// <summary>
	/// Per-frame change in yaw and position recorded during Braking, so a crash can pass the car's
	/// current motion on to the Rigidbody.
	/// </summary>
	Vector3 angularVelocity;
	Vector3 velocity;

	/// <summary>
	/// Sideways distance the car slides to reach the spot: x ends at +8 when braking right and at
	/// -8 when braking left.
	/// </summary>
	const float distanceToOutsideEdge = 8f;

	float setPitch;

	void Awake()
	{
		rb = GetComponent<Rigidbody>();
		audioSource = GetComponent<AudioSource>();
	}

	public void StartCar(bool _demoVehicle)
	{
		demoVehicle = _demoVehicle;

		audioSource.volume = 1;
		if (GameManager.Instance.score < GameManager.Instance.lateGameLevel)
		{
			speed = Random.Range(GameManager.Instance.speedBoundsEarlyGame.x, GameManager.Instance.speedBoundsEarlyGame.y);
		}
		else
		{
			speed = Random.Range(GameManager.Instance.speedBoundsLateGame.x, GameManager.Instance.speedBoundsLateGame.y);
		}
		// Base engine pitch grows with speed; with a late-game top speed of 40, a speed of 20
		// gives 0.75 + 0.5 = 1.25.
		setPitch = 0.75f + speed / GameManager.Instance.speedBoundsLateGame.y;
		if (frontWheels.Length > 0)
		{
			for (int i = 0; i < frontWheels.Length; i++)
			{
				frontWheels[i].transform.localRotation = Quaternion.Euler(Vector3.zero);
			}
		}

		// Starts a self-repeating pitch wobble of plus or minus 10% around setPitch, one tween per
		// second, which runs until HandbrakePark kills the AudioSource tweens.
		ModulatePitch();
	}

	// Update is called once per frame
	void Update()
	{
		UpdateIsCarVisible();
		bool moveCar = true;
		if (brakingState == BrakingState.BrakingComplete)
		{
			moveCar = false;
		}
		else if (brakingState == BrakingState.Braking)
		{
			UpdateHandbraking();
		}
		else if (brakingState == BrakingState.WaitingForTurningThreshold)
		{
			// Slows with the extra modifier until the turning threshold, then calls HandbrakePark
			// again. Speed is now at or below the threshold, so that call goes straight to Braking
			// and records this lower speed as the starting speed.
			speed -= decellerationRate * Time.deltaTime * initialDecellerationModifier;
			if (speed <= turningThreshold)
			{
				HandbrakePark(brakeDirection);
			}
		}
		else if (brakingState == BrakingState.Prebrake)
		{
			if (!demoVehicle)
			{
				if (!UIManager.Instance.paused)
				{
					if (Input.GetKeyDown(KeyCode.LeftArrow))
					{
						HandbrakePark(Direction.Left);
					}
					else if (Input.GetKeyDown(KeyCode.RightArrow))
					{
						HandbrakePark(Direction.Right);
					}

					if (Input.GetMouseButtonDown(0))
					{
						// Taps in the top fifth of the screen are ignored, since mouse y counts
						// from the bottom; lower taps brake toward the half of the screen that was
						// touched.
						if (Input.mousePosition.y < Screen.height * 0.8f)
						{
							if (Input.mousePosition.x > Screen.width / 2f)
							{
								HandbrakePark(Direction.Right);
							}
							else
							{
								HandbrakePark(Direction.Left);
							}
						}
					}
				}
            }
		}
		// The car keeps moving forward in every state except BrakingComplete, including while it
		// slides sideways during Braking and after a missed spot.
		if (moveCar)
		{
			transform.position += new Vector3(0, 0, speed * Time.deltaTime);
			if (brakingState == BrakingState.Prebrake)
			{
				if (GameManager.Instance.gameState == GameManager.GameState.demo)
				{
					// Demo cars park on their own once within 35 units of the spot; GameManager
					// puts the demo spot 500 units ahead, so this fires 465 units after the spawn.
					if (parkingSpotZPosition > 0)
					{
						if (transform.position.z >= parkingSpotZPosition - 35)
						{
							if(parkingSpotOnLeft)
							{
								HandbrakePark(Direction.Left);
							}
							else
							{
								HandbrakePark(Direction.Right);
							}
						}
					}
				}
			}
		}
	}

	public void ProvideInput(Direction direction)
    {
		if (!demoVehicle)
		{
			HandbrakePark(direction);
		}
    }

	void UpdateHandbraking()
	{
		speed -= decellerationRate * Time.deltaTime;
		speed = Mathf.Clamp(speed, 0, 100);
		// Turn progress rises from 0 to 1 as speed drops to zero. Starting at 10, a speed of 5
		// gives 0.5, which puts a right-braking car at x = 4 with yaw 270 and wheels at 20
		// degrees; at speed 0 it sits at x = 8 with yaw 360. The left branch mirrors these values.
		float lerp = speed / speedAtInitialBrake;
		lerp = 1f - lerp;
		float previousangle = transform.rotation.eulerAngles.y;
		float preX = transform.position.x;
		if (emittingSmoke)
		{
			// Smoke stops once the car is 80% of the way through the turn.
			if (lerp > 0.8f)
			{
				StopEmittingSmoke();
			}
		}

		if (brakeDirection == Direction.Right)
		{
			xPosition = distanceToOutsideEdge * lerp;
			transform.rotation = Quaternion.Euler(new Vector3(0, 180 + (180 * lerp), 0));
			if (frontWheels.Length > 0)
            {
				for (int i = 0; i < frontWheels.Length; i++)
				{
					frontWheels[i].transform.localRotation = Quaternion.Euler(new Vector3(0, 40 - (40 * lerp), 0));
				}
			}
		}
		else
		{
			xPosition = distanceToOutsideEdge * lerp * -1;
			transform.rotation = Quaternion.Euler(new Vector3(0, 180 - (180 * lerp), 0));
			if (frontWheels.Length > 0)
			{
				for (int i = 0; i < frontWheels.Length; i++)
				{
					frontWheels[i].transform.localRotation = Quaternion.Euler(new Vector3(0, -40 + (40 * lerp), 0));
				}
			}
		}

		// Only ActivateRigidbody reads these values, and only after a crash; the z velocity is the
		// raw speed rather than a per-frame delta.
		angularVelocity = new Vector3(0,transform.rotation.eulerAngles.y - previousangle,0);
		velocity = new Vector3(xPosition - preX, 0 ,speed);
		transform.position = new Vector3(xPosition, transform.position.y, transform.position.z);

		// The clamp above makes speed land on exactly 0. The next car spawns 0.25 s later, so
		// GameManager.car still points at this car when GoodParkFeedback reads it.
		if (speed == 0)
		{
			DeactivateVehicle();
			GameManager.Instance.GoodParkFeedback(transform.position);
			StartCoroutine(GameManager.Instance.SpawnNewCarAfterDelay(0.25f));
			FinishTurnAnimation();
		}
	}

	void UpdateIsCarVisible()
    {
		if (GameManager.Instance.car)
		{
			// Compares this car against the current player car, so the current car never removes
			// itself; BecameInvisible then resets only cars that are already in BrakingComplete.
			if (GameManager.Instance.car.transform.position.z > transform.position.z + 15)
            {
				GameManager.Instance.RemoveCarFromList(this);
				BecameInvisible();
			}
        }
    }

	void HandbrakePark(Direction direction)
	{
		// Killing the tweens ends the ModulatePitch loop before the pitch is set to 1 and the
		// volume fades to 0.25 over half a second.
		audioSource.DOKill();
		audioSource.pitch = 1;
		audioSource.DOFade(0.25f, 0.5f);
		audioSource.PlayOneShot(AudioManager.Instance.GetHandbrakeClip(), AudioManager.Instance.handbrakeVolue);

		brakeDirection = direction;
		speedAtInitialBrake = speed;
		
		// speedAtInitialBrake was just set to speed, so the Braking branch starts its turn
		// progress at 0.
		if (speed > turningThreshold)
		{
			brakingState = BrakingState.WaitingForTurningThreshold;
		}
		else
		{
			brakingState = BrakingState.Braking;
		}
		for (int i = 0; i < trails.Length; i++)
		{
			trails[i].SetActive(true);
		}
		GetSmokeTrails();
	}

    void OnTriggerEnter(Collider other)
    {
		// Only a car still in Prebrake can miss its spot; once the player has braked, driving
		// through the trigger has no effect.
		if (brakingState == BrakingState.BrakingComplete)
		{
			return;
		}
		if (passedParkingSpotTrigger != null)
		{
			if (brakingState == BrakingState.Prebrake)
			{
				if (other.gameObject == passedParkingSpotTrigger)
				{
					ParkingSpotMissed();
				}
            }
        }
    }

	void OnCollisionEnter(Collision collision)
    {
		if (brakingState == BrakingState.BrakingComplete)
		{
			return;
		}
		// ActivateRigidbody reuses the motion last recorded by UpdateHandbraking, scaled by 4 for
		// spin and by 0.5 for velocity, and the brief pause sets timeScale to 0 before the
		// collision particles are scheduled.
		if (collision.gameObject.layer == 10)
        {
			//car hit
			ActivateRigidbody();
			DeparentTrailsOnCrash();
			StartCoroutine(PauseGameBriefly(0.2f));
			GameManager.Instance.PlayCollisionPartlces(collision.contacts[0].point);
			DeactivateVehicle(true);
			LeaderboardsAndAchievements.Instance.Crashed();
			collision.gameObject.GetComponent<StationaryCar>().SetWheelsActive(true);
		}
    }

	void ModulatePitch()
    {
		float pitch = Random.Range(setPitch * 0.9f, setPitch * 1.1f);
		audioSource.DOPitch(pitch, 1).OnComplete(ModulatePitch);
    }

	/// <summary>
	/// Freezes scaled time, so the wait has to run on real time; the crash clip and the normal time
	/// scale return after the delay.
	/// </summary>
	IEnumerator PauseGameBriefly(float delay)
    {
		Time.timeScale = 0;
		yield return StartCoroutine(WaitForRealSeconds(delay));
		audioSource.PlayOneShot(AudioManager.Instance.GetCrashClip(),AudioManager.Instance.crashVolume);
		Time.timeScale = 1;
	}

	/// <summary>
	/// Polls the unscaled clock each frame, which keeps working while timeScale is 0, then shakes
	/// the camera when the wait ends.
	/// </summary>
	public static IEnumerator WaitForRealSeconds(float delay)
	{
		float start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < start + delay)
		{
			yield return null;
		}
		GameManager.Instance.cameraFollow.ScreenShake();
	}

	public void BecameInvisible()
    {
        // Resets only cars that have finished or crashed, destroying their missed-spot trigger
        // along with them.
        if (brakingState == BrakingState.BrakingComplete)
        {
            if (passedParkingSpotTrigger != null)
            {
                Destroy(passedParkingSpotTrigger);
            }
            ResetCar();
        }
    }

	void DeactivateVehicle(bool gameOver = false)
    {
		brakingState = BrakingState.BrakingComplete;
		// Demo cars and normal parks only change state; a non-demo crash ends the run through
		// GameOver and reports an analytics event.
		if (!demoVehicle && gameOver)
		{
			GameManager.Instance.GameOver(1);
			Dictionary<string, object> eventData = new Dictionary<string, object>();
			eventData.Add("FailType", "Crash");
			eventData.Add("Score", GameManager.Instance.score);
			GameManager.Instance.ReportAnalytics("GameOver", eventData);
		}
	}

	void ParkingSpotMissed()
    {
		// SpotMissed has no branch in Update, so the car just keeps driving and takes no input.
		brakingState = BrakingState.SpotMissed;
		GameManager.Instance.parkingSpotMarker.PlaceMarker(parkingSpotZPosition, parkingSpotOnLeft);
		if (!demoVehicle)
		{
			GameManager.Instance.GameOver(2);
			Dictionary<string, object> eventData = new Dictionary<string, object>();
			eventData.Add("FailType", "SpotMissed");
			eventData.Add("Score", GameManager.Instance.score);
			GameManager.Instance.ReportAnalytics("GameOver", eventData);
		}
	}

	void FinishTurnAnimation()
    {
		StartCoroutine(FinishRotation());
    }

	IEnumerator FinishRotation()
    {
		// The pivot is one unit to the left of the car at ground level; the car rocks around the
		// world z axis by a growing angle for 0.1 s and then back again.
		Vector3 pos = new Vector3(transform.position.x - 1, 0, transform.position.z);

		float seconds = 0f;
		float timeTo = 0.1f;
		float timeFrom = 0.1f;
		while (seconds < timeTo)
		{
			float angle = 1 * (seconds / timeTo);
			transform.RotateAround(pos, Vector3.forward, angle);
			yield return waitForEndOfFrame;
			seconds += Time.deltaTime;
		}

		seconds = 0f;
		while (seconds < timeFrom)
		{
			float angle = -1 * (seconds / timeFrom);
			transform.RotateAround(pos, Vector3.forward, angle);
			yield return waitForEndOfFrame;
			seconds += Time.deltaTime;
		}
	}

	void ActivateRigidbody()
    {
		this.rb.isKinematic = false;
		this.rb.useGravity = true;
		this.rb.angularVelocity = angularVelocity * 4f;
		this.rb.velocity = velocity * 0.5f;
	}

	void ResetCar()
    {
		// Returns the body to kinematic and places the object at its parent's origin, inactive, so
		// SpawnNewCar can activate and position it again.
		rb.isKinematic = true;
		rb.useGravity = false;
		rb.angularVelocity = Vector3.zero;
		rb.velocity = Vector3.zero;
		transform.rotation = Quaternion.Euler(Vector3.zero);
		if (GameManager.Instance.car == this)
		{
			GameManager.Instance.car = null;
		}
		transform.localPosition = Vector3.zero;
		gameObject.SetActive(false);

		for (int i = 0; i < trails.Length; i++)
        {
			trails[i].SetActive(false);
        }
	}

	/// <summary>
	/// Borrows GameManager's shared smoke emitters by parenting them to this car and placing each
	/// one at trails[i + 2], so trails needs at least two more entries than smokeTrails; Stop
	/// followed by Play restarts each emitter.
	/// </summary>
	public void GetSmokeTrails()
    {
		emittingSmoke = true;
		for (int i = 0; i < GameManager.Instance.smokeTrails.Length; i++)
        {
			GameManager.Instance.smokeTrails[i].transform.SetParent(this.transform);
			Vector3 pos = trails[i + 2].transform.position;
			pos.y = 1f;
			GameManager.Instance.smokeTrails[i].transform.position = pos;
			GameManager.Instance.smokeTrails[i].GetComponent<ParticleSystem>().Stop(true);
			GameManager.Instance.smokeTrails[i].GetComponent<ParticleSystem>().Play(true);
        }
    }

	public void StopEmittingSmoke()
    {
		emittingSmoke = false;
		for (int i = 0; i < GameManager.Instance.smokeTrails.Length; i++)
        {
			GameManager.Instance.smokeTrails[i].GetComponent<ParticleSystem>().Stop();
        }
    }

	public void DeparentTrailsOnCrash()
    {
		for (int i = 0; i < trails.Length; i++)
        {
			// Detaches the trail objects that SetTrails placed under each holder, so they stay in
			// the world when the car flies off.
			trails[i].transform.GetChild(0).SetParent(null);
        }
		StopEmittingSmoke();
    }

	public void SetTrails(GameObject[] _trails)
    {
		// Parents each supplied trail under the matching holder, 0.2 units up, with a 3-second
		// trail time; _trails must not be longer than trails.
		for (int i = 0; i < _trails.Length; i++)
        {
			_trails[i].transform.SetParent(trails[i].transform);
			_trails[i].transform.position = trails[i].transform.position + new Vector3(0, 0.2f, 0);
			_trails[i].GetComponent<TrailRenderer>().time = 3;
		}
    }
}

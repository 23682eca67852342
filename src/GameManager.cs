/*
 * Runs the game loop as a singleton. It spawns player cars one after another from a fixed set,
 * places parking spots through the stationary car pools, keeps score, and moves between the demo,
 * playing and gameOver states. Cars call back into it when they park, crash or miss. GameOver
 * first offers the single continue before really ending the run, and ResetGame rebuilds the road
 * for a new run. It also keeps stored z values in step when FloatingOrigin shifts the scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.Analytics;
public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    public enum GameState { demo, preGame, gameOver, playing }

    public GameObject[] stationaryCarPrefabs;
    public StationaryCarsPool[] stationaryCarPools;
    public Car car;
    public int nCarsBetweenParkingSpots;
    public GameObject[] playerCars;

    public GameObject[] testCars;

    public CameraFollow cameraFollow;
    public Vector2 parkingSpotBounds;
    public Vector2 parkingSpotBoundsLarge;
    public Vector2 speedBoundsEarlyGame;
    public Vector2 speedBoundsLateGame;
    public int lateGameLevel;
    public GameObject passedParkingSpotPrefab;
    public GameState gameState;
    public Ground[] groundObjects;
    public int score;
    public ParkingSpotMarker parkingSpotMarker;
    /// <summary>
    /// Every spawned car that has not yet been reset; used to clear the road and to shift stored
    /// spot positions.
    /// </summary>
    List<Car> carsStillOnTheRoad = new List<Car>();
    public bool slowMo;
    public ParticleSystem collisionParticles;
    public GameObject[] trails;
    public GameObject[] trailsb;
    public GameObject[] smokeTrails;
    public ParticleSystem normalParkEffect;
    public ParticleSystem bigParkEffect;
    public GameObject allObjects;
    public Vector3 scoreTextScale2Digit;
    public Vector3 scoreTextScale3Digit;

	/// <summary>
	/// Flips on each spawn, so consecutive cars get different trail sets.
	/// </summary>
	bool useFirstTrailSet;
	bool hasUsedContinue;

    int lastCarSpawnedIndex;

	private void Awake()
	{
        Instance = this;
		// slowMo halves time, and a non-empty testCars replaces the spawn list.
		if(slowMo)
        {
			Time.timeScale = 0.5f;
        }

		if (testCars.Length > 0)
        {
            playerCars = testCars;
        }
	}

	void Start()
	{
		StartGame();
	}

	public void StartGame()
    {
        gameState = GameState.demo;
        SpawnNewCar(true);
        UIManager.Instance.ShowTapToBegin(0, true);
    }

    public IEnumerator SpawnNewCarAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        SpawnNewCar();
    }

    public void SpawnNewCar(bool firstCar = false, bool startingFromContinue = false)
    {
        // Points are added only for a park in a real run, never for the first car, a continue
        // spawn or the demo. A large vehicle is worth 2.
        if (!startingFromContinue)
        {
            if (gameState != GameState.demo)
            {
                if (!firstCar)
                {
                    if (car.largeVehicle)
                    {
                        score+=2;
                    }
                    else
                    {
                        score++;
                    }
                }
            }
        }
        // The new car starts 18 units behind a reference z: the previous car, the camera after a
        // continue, or the origin for the first car.
        Vector3 previousPos = Vector3.zero;
		if (!firstCar && !startingFromContinue)
		{
            previousPos = car.transform.position;
        }
        if (startingFromContinue)
        {
            previousPos.z = cameraFollow.transform.position.z;
        }

        int index = Random.Range(0, playerCars.Length);
        // Avoids repeating the last car by stepping to the next index with wraparound; with 4 cars
        // and last index 3, a roll of 3 becomes 0.
        if (index == lastCarSpawnedIndex)
        {
            index += 1;
            if (index >= playerCars.Length)
            {
                index = 0;
            }
        }
        lastCarSpawnedIndex = index;
        playerCars[index].SetActive(true);
        playerCars[index].transform.position = new Vector3(0, previousPos.y, previousPos.z - 18);
        playerCars[index].transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));

        car = playerCars[index].GetComponent<Car>();
        cameraFollow.SetNewTransform(car.transform);
        if (gameState == GameState.demo)
        {
            car.StartCar(true);
            car.speed = speedBoundsEarlyGame.x;
            car.scoreText.gameObject.SetActive(false);

            // Gives the demo car a spot 500 units ahead, which Car uses to park on its own once
            // within 35 units.
            car.parkingSpotZPosition = car.transform.position.z + 500;
        }
        else
        {
            car.StartCar(false);
            car.scoreText.gameObject.SetActive(true);
        }
        if (firstCar)
        {
            // The first car always starts at the lowest early-game speed, and any leftover smoke
            // is stopped.
            car.speed = speedBoundsEarlyGame.x;
            for (int i = 0; i < smokeTrails.Length; i++)
            {
                smokeTrails[i].GetComponent<ParticleSystem>().Stop(true);
            }
        }
        car.scoreText.text = score.ToString();

        // Scores of 100 or more use the smaller three-digit text scale.
        if (score > 99)
        {
            car.scoreText.transform.localScale = scoreTextScale3Digit;
        }
        else
        {
            car.scoreText.transform.localScale = scoreTextScale2Digit;
        }
        carsStillOnTheRoad.Add(car);

        MakeNewParkingSpace(firstCar);

        if (useFirstTrailSet)
        {
            car.SetTrails(trails);
        }
        else
        {
            car.SetTrails(trailsb);
        }
        useFirstTrailSet = !useFirstTrailSet;

        // Set last, once the car is fully configured; Prebrake is the state in which Car reads
        // input.
        car.brakingState = Car.BrakingState.Prebrake;
    }

    void MakeNewParkingSpace(bool firstCar = false)
    {
        int index = Random.Range(0, stationaryCarPools.Length);
        stationaryCarPools[index].MakeNewParkingSpot(firstCar);
    }

    public void GameOver(float delayBeforeEndingModal)
    {
        // The first failure in a run opens the continue panel instead of ending it.
        // ContinuePanel.Dismiss calls back here, and with the flag set the run ends, a new high
        // score is saved and a screenshot is taken.
        if (!hasUsedContinue)
		{
            hasUsedContinue = true;
            UIManager.Instance.continuePanel.Show(1);
        }
		else
		{
		
		int highScore = PlayerPrefs.GetInt("highScore");
		if (score > highScore)
		{
			PlayerPrefs.SetInt("highScore", score);
			LeaderboardsAndAchievements.Instance.ReportScore(score);
		}


		UIManager.Instance.ShowTapToBegin(delayBeforeEndingModal);

		gameState = GameState.gameOver;
            StartCoroutine(NativeShare.Instance.TakeScreenShot(delayBeforeEndingModal));
        }
    }

	public void Continue()
	{
        // Clears the old cars, refills the stationary pools from 10 units behind the camera, and
        // spawns a car near the camera without awarding points.
        RemoveCarsFromRoad();
        for (int i = 0; i < stationaryCarPools.Length; i++)
        {
            stationaryCarPools[i].InstantiateCars(cameraFollow.transform.position.z - 10);
        }
        parkingSpotMarker.ClearMarker();
        SpawnNewCar(false,true);
    }


    public void ResetGame()
    {
        // Stays in gameOver during the 0.75 s before the first car spawns and play begins.
        gameState = GameState.gameOver;

        score = 0;
        hasUsedContinue = false;
        for (int i = 0; i < stationaryCarPools.Length; i++)
        {
            stationaryCarPools[i].InstantiateCars();
        }
        for (int i = 0; i < groundObjects.Length; i++)
        {
            groundObjects[i].ResetPosition();
        }
        RemoveCarsFromRoad();
        cameraFollow.ResetCamera();
        StartCoroutine(SpawnFirstCarAfterDelay(0.75f));
    }

    void RemoveCarsFromRoad()
    {
        for (int i = 0; i < carsStillOnTheRoad.Count; i++)
        {
            // BecameInvisible resets only cars in BrakingComplete, so that state is forced first.
            carsStillOnTheRoad[i].brakingState = Car.BrakingState.BrakingComplete;
            carsStillOnTheRoad[i].BecameInvisible();
        }
        carsStillOnTheRoad.Clear();
    }

    IEnumerator SpawnFirstCarAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (NativeShare.Instance.gameObject.activeSelf)
        {
            NativeShare.Instance.HideScreenshot();
        }
        if (UIManager.Instance.paused)
        {
            UIManager.Instance.ForceUnpause();
        }
		
		gameState = GameState.playing;
		SpawnNewCar(true);
        parkingSpotMarker.ClearMarker();
    }

    public void RemoveCarFromList(Car car)
    {
        carsStillOnTheRoad.Remove(car);
    }

    public void PlayCollisionPartlces(Vector3 position)
    {
        collisionParticles.transform.position = position + new Vector3(0, 3, 0);
        // When this is called during a crash, Car has already set timeScale to 0, so this
        // scaled-time wait holds the particles until the pause ends.
        StartCoroutine(PlayParticleEffectAfterDelay(0.01f));
    }

    IEnumerator PlayParticleEffectAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        collisionParticles.Play();
    }

	public void GoodParkFeedback(Vector3 position)
    {
		// Does nothing for the demo. It reads the current car, which is still the parking car
		// because the next spawn is delayed.
		if (gameState != GameState.demo)
        {
			if (car.largeVehicle)
            {
				bigParkEffect.gameObject.transform.position = position + new Vector3(0, 4, 0);
				bigParkEffect.gameObject.SetActive(true);
				bigParkEffect.Play(true);
				bigParkEffect.GetComponent<BonusEffect>().StartAnimation();
				AudioManager.Instance.PlayClip(AudioManager.Instance.goodHandbrake);
			}
			else
            {
				normalParkEffect.gameObject.transform.position = position + new Vector3(0, 4, 0);
				normalParkEffect.gameObject.SetActive(true);
				normalParkEffect.Play(true);
				AudioManager.Instance.PlayClip(AudioManager.Instance.goodHandbrake);
			}
        }
    }

    public void ReportAnalytics(string _eventName, Dictionary<string, object> _eventData)
    {
        Analytics.CustomEvent(_eventName, _eventData);
    }

	public void ResetFloatingOrigin(float resetAmount)
    {
        // Moves the world z values that live outside transforms back with the world.
        for (int i = 0; i < carsStillOnTheRoad.Count; i++)
        {
            // parkingSpotZPosition is a plain number, so it must be shifted by the same amount
            // that FloatingOrigin moved the scene.
            carsStillOnTheRoad[i].parkingSpotZPosition -= resetAmount;
        }
        for (int i = 0; i < stationaryCarPools.Length; i++)
        {
            stationaryCarPools[i].ResetFloatingOrigin(resetAmount);
        }
    }
}

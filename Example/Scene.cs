/*
 * Builds in code the object graph that a Unity scene would hold, so the game's own component
 * classes run with set field values. Build resets the engine, creates the game manager and fills
 * it with car prefabs, pools, the camera, ground tiles, the marker, effects and trails. It then
 * adds the UI panels, the share, house ad, social, purchase and audio objects, and calls
 * Engine.Load last. The helpers make a named object with one component, a child placed at its
 * parent's origin, a panel hidden by zero scale, or set a private field by reflection. purchaser
 * and houseAdPanel are kept in statics so Program and the tests can reach them after Build.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using TMPro;

/// <summary>
/// The scene a Unity editor would hold, made in code: the game's real classes with the values a scene sets.
/// </summary>
public static class Scene
{
	/// <summary>
	/// Set again on every Build, so after a relaunch it refers to the new scene's object.
	/// </summary>
	public static Purchaser purchaser;
	public static HouseAdPanel houseAdPanel;

	/// <summary>Launches the game: a fresh engine, the scene's objects, and Awake for the active ones.</summary>
	public static void Build()
	{
		// Runs before any object is created, so every object made below belongs to the fresh
		// engine.
		Engine.Reset();
		GameManager gm = Make<GameManager>("GameManager");
		gm.allObjects = new GameObject("All objects");
		gm.testCars = new GameObject[0];
		gm.nCarsBetweenParkingSpots = 10;
		gm.parkingSpotBounds = new Vector2(12, 14);
		gm.parkingSpotBoundsLarge = new Vector2(16, 18);
		gm.speedBoundsEarlyGame = new Vector2(25, 30);
		gm.speedBoundsLateGame = new Vector2(30, 40);
		gm.lateGameLevel = 10;
		gm.scoreTextScale2Digit = Vector3.one;
		gm.scoreTextScale3Digit = new Vector3(0.7f, 0.7f, 0.7f);
		// Two regular cars and one van, the only one with largeVehicle true; PlayerCar returns
		// each of them inactive.
		gm.playerCars = new[] { PlayerCar("Car", 2, 4, false), PlayerCar("Car 2", 2, 4.2f, false), PlayerCar("Van", 2.5f, 6, true) };
		gm.stationaryCarPrefabs = new[] { StationaryCar("Parked car"), StationaryCar("Parked car 2") };
		// The trigger and the stationary cars go through Engine.Prefab, whereas the player cars
		// are plain objects left inactive.
		GameObject trigger = Engine.Prefab(new GameObject("Passed parking spot"));
		BoxCollider triggerBox = trigger.AddComponent<BoxCollider>();
		triggerBox.isTrigger = true;
		// A trigger 12 wide, 2 high and 1 deep, centred on its object, so it spans x from -6 to 6.
		triggerBox.size = new Vector3(12, 2, 1);
		gm.passedParkingSpotPrefab = trigger;
		gm.stationaryCarPools = new[] { Pool("Stationary cars left", true), Pool("Stationary cars right", false) };

		GameObject camera = new GameObject("Main Camera");
		camera.AddComponent<Camera>();
		// The camera starts here, tilted 50 degrees down; a new run must put it back at exactly
		// (0, 30, -28).
		camera.transform.position = new Vector3(0, 30, -28);
		camera.transform.rotation = Quaternion.Euler(new Vector3(50, 0, 0));
		gm.cameraFollow = camera.AddComponent<CameraFollow>();
		gm.cameraFollow.distanceBehind = 10;
		gm.cameraFollow.followSpeed = 5;
		gm.cameraFollow.shakeTime = 0.3f;
		gm.cameraFollow.shakeAmount = 0.5f;
		// RoadTests expects this to move the world, particles and the game's own z values back
		// once the camera has gone 50 units on.
		camera.AddComponent<FloatingOrigin>();

		gm.groundObjects = new Ground[3];
		// Tiles 50 long centred at z -25, 25 and 75 lie end to end and cover z from -50 to 100.
		for (int i = 0; i < 3; i++)
		{
			Ground ground = Make<Ground>("Ground " + i);
			ground.gameObject.AddComponent<MeshRenderer>();
			ground.transform.position = new Vector3(0, 0, -25 + 50 * i);
			ground.transform.localScale = new Vector3(30, 1, 50);
			ground.frequencyOfRareObjects = 3;
			ground.rareObjects = new[] { Child("Rare object", ground.transform) };
			// Each tile gets its own index as sortingOrder: 0, 1 and 2.
			ground.sortingOrder = i;
			gm.groundObjects[i] = ground;
		}

		ParkingSpotMarker marker = Make<ParkingSpotMarker>("Parking spot marker");
		marker.sides = Child("Sides", marker.transform);
		marker.visualMarker = Child("Visual marker", marker.transform);
		// The two colours differ only in alpha, 0.3 against 1.
		marker.material = new Material { name = "Marker" };
		marker.materialColor = new Color(1, 0.2f, 0.2f, 0.3f);
		marker.materialColorFullAlpha = new Color(1, 0.2f, 0.2f, 1);
		gm.parkingSpotMarker = marker;

		gm.collisionParticles = Particles("Collision particles");
		gm.normalParkEffect = Particles("Park effect");
		gm.bigParkEffect = Particles("Bonus park effect");
		gm.bigParkEffect.gameObject.AddComponent<BonusEffect>();
		// Only the two park effects start inactive; the collision particles stay active.
		gm.normalParkEffect.gameObject.SetActive(false);
		gm.bigParkEffect.gameObject.SetActive(false);
		// Two sets of four trails, matching the four anchors each car gets; RunTests finds one set
		// parented to the current car's anchors and the other set on the next car.
		gm.trails = Trails("Trail");
		gm.trailsb = Trails("Trail b");
		gm.smokeTrails = new GameObject[2];
		for (int i = 0; i < 2; i++)
		{
			gm.smokeTrails[i] = Particles("Smoke " + i).gameObject;
			gm.smokeTrails[i].AddComponent<ParticleRotator>();
		}

		GameObject canvas = new GameObject("Canvas");
		UIManager ui = Make<UIManager>("UIManager");
		ui.tapToBegin = Panel("Tap to begin", canvas);
		// A child of tap to begin, so through lossyScale it is shown only while that panel is
		// scaled up.
		ui.removeAdsButton = Child("Remove ads", ui.tapToBegin.transform);
		ui.removeAdsPrice = Child("Price", ui.removeAdsButton.transform).AddComponent<Text>();
		ui.pauseButton = Panel("Pause button", canvas);
		ui.purchaseInProgress = Child("Purchase in progress", canvas.transform);
		// A plain child rather than a Panel, so it is hidden by deactivation and checked with
		// activeSelf.
		ui.purchaseInProgress.SetActive(false);
		// ContinuePanel sits on the same object as the panel's UIObject, so the zero scale hides
		// its buttons too.
		ui.continuePanel = Panel("Continue panel", canvas).gameObject.AddComponent<ContinuePanel>();
		ui.continuePanel.buttonContinueWithAd = Child("Continue with ad", ui.continuePanel.transform);
		ui.continuePanel.buttonContinue = Child("Continue", ui.continuePanel.transform);
		ErrorMessage error = Panel("Error message", canvas).gameObject.AddComponent<ErrorMessage>();
		error.title = Child("Title", error.transform).AddComponent<Text>();
		error.body = Child("Body", error.transform).AddComponent<Text>();

		NativeShare share = Make<NativeShare>("NativeShare");
		// Hidden by deactivation, not scale, as is its image, which is a child of it.
		share.uiParent = new GameObject("Screenshot").AddComponent<RectTransform>();
		share.uiParent.SetParent(canvas.transform);
		share.uiParent.gameObject.SetActive(false);
		share.screenshotUIImage = Child("Screenshot image", share.uiParent).AddComponent<Image>();
		share.screenshotUIImage.gameObject.SetActive(false);

		houseAdPanel = Panel("House ad", canvas).gameObject.AddComponent<HouseAdPanel>();
		// The names must match private instance fields of HouseAdPanel exactly; otherwise Set
		// throws.
		Set(houseAdPanel, "videoPlayer", Child("Video", houseAdPanel.transform).AddComponent<VideoPlayer>());
		Set(houseAdPanel, "closeButton", Child("Close button", houseAdPanel.transform));
		houseAdPanel.gameObject.SetActive(false);

		Make<LeaderboardsAndAchievements>("Leaderboards and achievements");
		purchaser = Make<Purchaser>("Purchaser");
		AudioManager audio = Make<AudioManager>("AudioManager");
		audio.gameObject.AddComponent<AudioSource>();
		audio.handbrakeClips = new[] { Clip("handbrake 1"), Clip("handbrake 2") };
		audio.handbrakeVolue = 0.8f;
		audio.crashClips = new[] { Clip("crash 1"), Clip("crash 2") };
		audio.crashVolume = 1;
		audio.goodHandbrake = Clip("good handbrake");
		audio.screenshotShow = Clip("screenshot show");
		audio.parkingSpotMissed = Clip("parking spot missed");
		// Comes after every field and reference above is assigned, so the Awake calls it makes
		// find the whole scene.
		Engine.Load();
	}

	static T Make<T>(string name) where T : Component, new()
	{
		// The new object has exactly one added component, T, which is returned instead of the
		// object.
		return new GameObject(name).AddComponent<T>();
	}

	static GameObject Child(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent);
		// Zeroing the local position after parenting puts the child at its parent's origin,
		// wherever the parent stands.
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	// Unity's serializer sets private [SerializeField] fields from the scene.
	static void Set(object target, string field, object value)
	{
		// GetField returns null for a wrong name, and SetValue on null throws
		// NullReferenceException; the flags find only private instance fields declared on that
		// type.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	static AudioClip Clip(string name)
	{
		return new AudioClip { name = name };
	}

	// Panels start hidden: active, scaled to nothing.
	static UIObject Panel(string name, GameObject canvas)
	{
		UIObject panel = Child(name, canvas.transform).AddComponent<UIObject>();
		// A zero scale rather than SetActive(false), so Awake still runs for the panel while
		// Program.Shown counts it as hidden.
		panel.transform.localScale = Vector3.zero;
		return panel;
	}

	static ParticleSystem Particles(string name)
	{
		ParticleSystem particles = Make<ParticleSystem>(name);
		// Particles simulate in world space, so they keep their world positions rather than
		// following their object.
		particles.simulationSpace = ParticleSystemSimulationSpace.World;
		return particles;
	}

	static GameObject[] Trails(string name)
	{
		GameObject[] trails = new GameObject[4];
		for (int i = 0; i < trails.Length; i++)
		{
			trails[i] = new GameObject(name + " " + i);
			trails[i].AddComponent<TrailRenderer>();
		}
		return trails;
	}

	static BoxCollider Box(GameObject go, float width, float height, float length)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(width, height, length);
		// The centre is raised by half the height so the box rests on y 0; a height of 1.5 gives a
		// centre of 0.75 and a span from 0 to 1.5.
		box.center = new Vector3(0, height / 2, 0);
		return box;
	}

	static GameObject PlayerCar(string name, float width, float length, bool large)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<Rigidbody>().isKinematic = true;
		Box(go, width, 1.5f, length);
		go.AddComponent<AudioSource>();
		Car car = go.AddComponent<Car>();
		car.decellerationRate = 10;
		car.turningThreshold = 20;
		car.initialDecellerationModifier = 1.125f;
		car.largeVehicle = large;
		// Trail anchors at the front wheels, then the rear wheels, where the smoke comes from.
		car.trails = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			car.trails[i] = Child("Trail anchor " + i, go.transform);
			// For the 2 by 4 car this gives anchors at (-1, 0, 1.33), (1, 0, 1.33), (-1, 0, -1.33)
			// and (1, 0, -1.33); even i is the left side.
			car.trails[i].transform.localPosition = new Vector3(i % 2 == 0 ? -width / 2 : width / 2, 0, i < 2 ? length / 3 : -length / 3);
			car.trails[i].SetActive(false);
		}
		car.frontWheels = new[] { Child("Front wheel left", go.transform).transform, Child("Front wheel right", go.transform).transform };
		car.scoreText = Child("Score", go.transform).AddComponent<TextMeshPro>();
		car.scoreText.transform.localPosition = new Vector3(0, 3, 0);
		// Player cars are returned inactive.
		go.SetActive(false);
		return go;
	}

	static GameObject StationaryCar(string name)
	{
		GameObject go = Engine.Prefab(new GameObject(name));
		go.layer = 10;
		go.AddComponent<Rigidbody>().isKinematic = true;
		Box(go, 2, 1.5f, 4);
		StationaryCar car = go.AddComponent<StationaryCar>();
		// The wheels start inactive; RunTests finds no Wheel objects while demo cars park, and
		// four after a crash.
		car.wheels = new Wheel[4];
		for (int i = 0; i < 4; i++)
		{
			car.wheels[i] = Child("Wheel " + i, go.transform).AddComponent<Wheel>();
			car.wheels[i].gameObject.SetActive(false);
		}
		return go;
	}

	static StationaryCarsPool Pool(string name, bool leftSide)
	{
		StationaryCarsPool pool = Make<StationaryCarsPool>(name);
		pool.leftSide = leftSide;
		// startZ -40 is the lowest stationary-car z that RunTests expects when a run begins.
		pool.numberOfCars = 32;
		pool.carSpacing = 5;
		pool.startZ = -40;
		return pool;
	}
}

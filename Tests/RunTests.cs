/*
 * Covers a run from its start to game over: beginning, scoring, large vehicles, taps, crashes,
 * misses, continues with their ad fallbacks, pause and skid effects. Each fact starts from Launch
 * or Begin and plays with Play's Do, Frame, Park and Crash. A time scale below 1 marks the pause
 * after a crash, and static flags set after Launch switch ad fill. Scores, logs, PlayerPrefs and
 * panel visibility are read straight from the game's instances.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>A run: begin, park, crash, miss, continue and pause.</summary>
public class RunTests
{
	[Fact]
	public void TapToBeginStartsARunUnlessAnErrorMessageIsUp()
	{
		Launch();
		Do("wait 1");
		ErrorMessage.Instance.ShowErrorMessage("title", "body");
		// Called directly, since a click would be refused while the error message hides tap to
		// begin; the state must stay demo.
		UIManager.Instance.OnTapToBegin();
		Assert.Equal(GameManager.GameState.demo, GameManager.Instance.gameState);
		Do("wait 0.5");
		Do("click ok");
		Do("wait 0.5");
		Do("click begin");
		// Right after the click there is no car; one arrives within 0.75 seconds.
		Assert.False(CurrentCar);
		Do("wait 0.75");
		Assert.Equal(GameManager.GameState.playing, GameManager.Instance.gameState);
		Assert.True(CurrentCar.scoreText.gameObject.activeSelf);
		Assert.InRange(CurrentCar.transform.position.z, -18, -17);
		// The lowest parked car sits at the pool's startZ of -40.
		Assert.Equal(-40, Object.FindObjectsOfType(typeof(StationaryCar)).Min(c => ((StationaryCar)c).transform.position.z));
		Assert.True(Shown(UIManager.Instance.pauseButton.gameObject));
	}

	[Fact]
	public void ParkingScoresAndTheNextCarShowsTheScore()
	{
		Begin();
		Park();
		int score = GameManager.Instance.score;
		// A single park scores 1 or 2.
		Assert.InRange(score, 1, 2);
		Assert.Equal(score.ToString(), CurrentCar.scoreText.text);
		Assert.True(GameManager.Instance.normalParkEffect.gameObject.activeSelf || GameManager.Instance.bigParkEffect.gameObject.activeSelf);
		Assert.True(Logged("Sound good handbrake"));
		// A caller's input brakes the same way.
		DriveToBrakePoint();
		Car parked = CurrentCar;
		// ProvideInput is called on the car directly, without going through Program.
		parked.ProvideInput(parked.parkingSpotOnLeft ? Car.Direction.Left : Car.Direction.Right);
		UntilNextCar(parked);
		Assert.True(GameManager.Instance.score > score);
	}

	[Fact]
	public void ALargeVehicleScoresTwoWithTheBonusEffect()
	{
		Begin();
		// Keeps parking until a large vehicle comes; any crash on the way fails the loop.
		while (!CurrentCar.largeVehicle)
		{
			Park();
		}
		int score = GameManager.Instance.score;
		Park();
		Assert.Equal(score + 2, GameManager.Instance.score);
		Assert.True(GameManager.Instance.bigParkEffect.gameObject.activeSelf);
		Assert.InRange(GameManager.Instance.bigParkEffect.transform.localScale.x, 0.1f, 0.99f);
	}

	[Fact]
	public void TapsBrakeTowardsTheirHalfOfTheScreenButNeverInTheTopFifth()
	{
		Begin();
		// The tap at y 1600 must leave the car in Prebrake; the one at y 1500 brakes to the right,
		// since x 900 lies on that half.
		Do("tap 900 1600");
		Assert.Equal(Car.BrakingState.Prebrake, CurrentCar.brakingState);
		Do("tap 900 1500");
		Do("wait 0.5");
		Assert.True(CurrentCar.transform.position.x > 0);
	}

	[Fact]
	public void CrashingPausesThenOffersTheContinue()
	{
		Begin();
		Do(TowardsSpot);
		// The time scale drops below 1 at the crash pause.
		while (Time.timeScale == 1)
		{
			Frame();
		}
		Assert.False(Logged("Sound crash"));
		// The crash sound comes only after a quarter second of the pause.
		Do("wait 0.25");
		Assert.True(Logged("Sound crash"));
		// GetParticles returns the count, so exactly one collision particle was emitted.
		Assert.Equal(1, GameManager.Instance.collisionParticles.GetParticles(new ParticleSystem.Particle[9]));
		Assert.Equal(4, Object.FindObjectsOfType(typeof(Wheel)).Length);
		// Only the car that was hit is a live body; the pool placed the others kinematic.
		Assert.Single(Object.FindObjectsOfType(typeof(StationaryCar)), c => !((StationaryCar)c).GetComponent<Rigidbody>().isKinematic);
		Assert.Equal(1, PlayerPrefs.GetInt("crashCount"));
		Assert.True(Logged("Analytics GameOver FailType=Crash, Score=0"));
		// The continue offer is not shown at the crash; it appears 1.25 seconds later.
		Assert.False(Shown(UIManager.Instance.continuePanel.gameObject));
		Do("wait 1.25");
		Assert.True(Shown(UIManager.Instance.continuePanel.buttonContinueWithAd));
		Assert.False(Shown(UIManager.Instance.pauseButton.gameObject));
	}

	[Fact]
	public void MissingTheSpotMarksItAndOffersTheContinue()
	{
		Begin();
		// With no input for 4 seconds the car drives past its spot.
		Do("wait 4");
		Assert.Equal(Car.BrakingState.SpotMissed, CurrentCar.brakingState);
		Transform marker = GameManager.Instance.parkingSpotMarker.transform;
		// The marker goes to (-8 or 8, 0.5, parkingSpotZPosition - 5), the same x at which demo
		// cars park.
		Assert.Equal(new Vector3(CurrentCar.parkingSpotOnLeft ? -8 : 8, 0.5f, CurrentCar.parkingSpotZPosition - 5), marker.position);
		Assert.True(GameManager.Instance.parkingSpotMarker.visualMarker.activeSelf);
		Assert.True(Logged("Sound parking spot missed"));
		Assert.True(Logged("Analytics GameOver FailType=SpotMissed"));
		Assert.True(Shown(UIManager.Instance.continuePanel.gameObject));
	}

	[Fact]
	public void WatchingTheAdContinuesOnceARun()
	{
		Begin();
		Park();
		int score = GameManager.Instance.score;
		Crash();
		Car crashed = CurrentCar;
		float cameraZ = GameManager.Instance.cameraFollow.transform.position.z;
		Do("click watch");
		UntilNextCar(crashed);
		Assert.True(Logged("AdMob showing"));
		// After the ad, the new car stands 18 behind the camera's earlier z and the parked cars
		// restart 10 behind it, both to the nearest unit.
		Assert.Equal(cameraZ - 18, CurrentCar.transform.position.z, 0);
		Assert.Equal(cameraZ - 10, Object.FindObjectsOfType(typeof(StationaryCar)).Min(c => ((StationaryCar)c).transform.position.z), 0);
		Assert.Equal(score, GameManager.Instance.score);
		// The second crash of the run ends it at once, without the continue panel.
		Crash();
		Assert.Equal(GameManager.GameState.gameOver, GameManager.Instance.gameState);
		Assert.False(Shown(UIManager.Instance.continuePanel.gameObject));
	}

	[Fact]
	public void UnityAdsServeWhenAdMobHasNoAdAndNoAdEndsTheRunAtOnce()
	{
		Launch();
		// Set after Launch, so only AdMob lacks an ad and Unity Ads serves the continue.
		GoogleMobileAds.Api.RewardBasedVideoAd.fill = false;
		Do("wait 1");
		Do("click begin");
		Do("wait 1");
		Crash();
		Do("click watch");
		Do("wait 2.5");
		Assert.True(Logged("Unity Ads showing rewardedVideo"));
		Assert.Equal(Car.BrakingState.Prebrake, CurrentCar.brakingState);
		Launch();
		// With neither network filled, the crash ends the run without an offer.
		GoogleMobileAds.Api.RewardBasedVideoAd.fill = UnityEngine.Advertisements.Advertisement.fill = false;
		Do("wait 1");
		Do("click begin");
		Do("wait 1");
		Crash();
		Assert.Equal(GameManager.GameState.gameOver, GameManager.Instance.gameState);
	}

	[Fact]
	public void ARemoveAdsBuyerContinuesWithoutAnAd()
	{
		Begin();
		// Set mid-run, just before the crash that reads it.
		PlayerPrefs.SetInt("removeAds", 1);
		Crash();
		Assert.False(Shown(UIManager.Instance.continuePanel.buttonContinueWithAd));
		Do("click continue");
		Assert.Equal(Car.BrakingState.Prebrake, CurrentCar.brakingState);
		// "showing" matches both networks' log lines, so neither ad was shown.
		Assert.False(Logged("showing"));
	}

	[Fact]
	public void PauseStopsPlayAndInputAndANewRunLiftsIt()
	{
		Begin();
		Do("click pause");
		float z = CurrentCar.transform.position.z;
		Do("key left");
		Do("wait 1");
		// While paused, a second of waiting and a key press change neither the car's z nor its
		// state.
		Assert.Equal(z, CurrentCar.transform.position.z);
		Assert.Equal(Car.BrakingState.Prebrake, CurrentCar.brakingState);
		Do("click pause");
		Do("wait 0.1");
		Assert.True(CurrentCar.transform.position.z > z);
		// Paused during the crash pause, play goes on paused until a new run.
		Do(TowardsSpot);
		while (Time.timeScale == 1)
		{
			Frame();
		}
		Do("click pause");
		// 2.5 seconds is longer than the crash pause and offer delay, yet the pause must still
		// hold.
		Do("wait 2.5");
		Assert.True(UIManager.Instance.paused);
		Do("click nothanks");
		Do("wait 2");
		Do("click begin");
		Do("wait 1");
		Assert.False(UIManager.Instance.paused);
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void AFinishedCarCannotEndTheRunTwice()
	{
		Begin();
		Crash();
		// Moves the crashed car onto its passed-spot trigger, which must not log a second ending.
		CurrentCar.transform.position = CurrentCar.passedParkingSpotTrigger.transform.position;
		Do("wait 0.1");
		Assert.False(Logged("SpotMissed"));
		Assert.Equal(GameManager.GameState.playing, GameManager.Instance.gameState);
	}

	[Fact]
	public void SkidTrailsAndSmokeFollowTheBrakingAndTrailsStayAfterACrash()
	{
		Begin();
		// The engine pitch differs from 1 while driving and becomes 1 once braking starts.
		Assert.NotEqual(1, CurrentCar.GetComponent<AudioSource>().pitch);
		GameObject[] trails = GameManager.Instance.trails, otherTrails = GameManager.Instance.trailsb;
		Assert.Equal(CurrentCar.trails[0].transform, trails[0].transform.parent);
		DriveToBrakePoint();
		Do(TowardsSpot);
		ParticleSystem smoke = GameManager.Instance.smokeTrails[0].GetComponent<ParticleSystem>();
		Assert.True(smoke.isPlaying);
		Assert.True(CurrentCar.trails.All(t => t.activeSelf));
		Assert.Equal(1, CurrentCar.GetComponent<AudioSource>().pitch);
		// Once the speed is 4 or less, the smoke must have stopped.
		while (CurrentCar.speed > 4)
		{
			Frame();
		}
		Assert.False(smoke.isPlaying);
		Assert.Equal(Mathf.PI / 2, smoke.startRotation3D.x);
		Park();
		// After a park, the next car's front anchor holds the second trail set.
		Assert.Equal(CurrentCar.trails[0].transform, otherTrails[0].transform.parent);
		Crash();
		// After a crash the second set is detached and left in the world with no parent.
		Assert.All(otherTrails, t => Assert.Null(t.transform.parent));
	}
}

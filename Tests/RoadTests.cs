/*
 * Checks the road in demo and in play: demo cars park in their gaps, the floating origin shifts
 * the world back, ground tiles leapfrog ahead, and the camera follows, shakes and resets. Each
 * loop steps Play.Frame and is bounded by game or real time, so a stall fails with a message
 * instead of hanging.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>Launch, the road and the camera.</summary>
public class RoadTests
{
	[Fact]
	public void DemoCarsParkInTheirGapsOneAfterAnother()
	{
		Launch();
		int parks = 0, shifts = 0;
		Car parked = null;
		float cameraZ = 0;
		while (parks < 3)
		{
			Frame();
			// Three parks must happen within 80 seconds of game time.
			Assert.True(Time.time < 80, "demo cars stopped parking");
			float z = GameManager.Instance.cameraFollow.transform.position.z;
			// A camera drop of more than 50 in one frame is counted as an origin shift, since
			// following a car only raises z.
			shifts += z < cameraZ - 50 ? 1 : 0;
			cameraZ = z;
			// Each car is counted once, on the first frame it reaches BrakingComplete; parked
			// remembers it.
			if (CurrentCar && CurrentCar != parked && CurrentCar.brakingState == Car.BrakingState.BrakingComplete)
			{
				parked = CurrentCar;
				parks++;
				// A parked car stands within 2 of x -8 or 8, and within 1 of parkingSpotZPosition
				// - 5 in z.
				Assert.Equal(CurrentCar.parkingSpotOnLeft ? -8 : 8, CurrentCar.transform.position.x, 2);
				Assert.InRange(CurrentCar.transform.position.z, CurrentCar.parkingSpotZPosition - 6, CurrentCar.parkingSpotZPosition - 4);
			}
		}
		Assert.Equal(GameManager.GameState.demo, GameManager.Instance.gameState);
		Assert.True(shifts >= 2);
		Assert.Empty(Object.FindObjectsOfType(typeof(Wheel)));
		Assert.True(Shown(UIManager.Instance.tapToBegin.gameObject));
	}

	[Fact]
	public void FloatingOriginMovesTheWorldAndTheGamesOwnZValuesBack()
	{
		Launch();
		GameManager.Instance.collisionParticles.transform.position = new Vector3(0, 0, 90);
		GameManager.Instance.collisionParticles.Play();
		Engine.Frame();
		Transform camera = GameManager.Instance.cameraFollow.transform;
		float before;
		float spotAhead;
		do
		{
			before = camera.position.z;
			spotAhead = CurrentCar.parkingSpotZPosition - CurrentCar.transform.position.z;
			Frame();
		}
		while (camera.position.z > before - 50);
		var particles = new ParticleSystem.Particle[1];
		GameManager.Instance.collisionParticles.GetParticles(particles);
		// A particle at 90 moves by the same shift: with before at 55 it must sit near 35.
		Assert.Equal(90 - before, particles[0].position.z, 0);
		// The distance from car to spot shrinks by at most one frame of driving, so the spot's z
		// moved back together with the car.
		Assert.InRange(CurrentCar.parkingSpotZPosition - CurrentCar.transform.position.z, spotAhead - 1, spotAhead);
		Assert.InRange(camera.position.z, -1, 1);
	}

	[Fact]
	public void GroundTilesLeapfrogAheadAndShowRareObjectsEveryNthTime()
	{
		Launch();
		Ground[] ground = GameManager.Instance.groundObjects;
		while (!ground.Any(g => g.rareObjects[0].activeSelf))
		{
			Frame();
			Assert.True(Time.time < 30, "no rare objects");
		}
		float[] z = ground.Select(g => g.transform.position.z).OrderBy(p => p).ToArray();
		// After leapfrogging, the three tiles stay 50 apart, within 1.
		Assert.Equal(50, z[1] - z[0], 1);
		Assert.Equal(50, z[2] - z[1], 1);
		Assert.InRange(CurrentCar.transform.position.z, z[0] - 25, z[2] + 25);
	}

	[Fact]
	public void CameraFollowsEachCarShakesAfterACrashAndResetsForANewRun()
	{
		Begin();
		Transform camera = GameManager.Instance.cameraFollow.transform;
		Assert.InRange(camera.position.z, CurrentCar.transform.position.z - 16, CurrentCar.transform.position.z - 10);
		Do(TowardsSpot);
		bool crashPause = false;
		// The camera's x stays 0 until the shake begins.
		while (camera.position.x == 0)
		{
			crashPause |= Time.timeScale == 0;
			Assert.True(Time.realtimeSinceStartup < 10, "no shake");
			Frame();
		}
		Assert.True(crashPause);
		Do("wait 2");
		Assert.Equal(0, camera.position.x);
		Do("click nothanks");
		Do("wait 2");
		Do("click begin");
		// A new run puts the camera exactly back at the position Scene gave it.
		Assert.Equal(new Vector3(0, 30, -28), camera.position);
	}
}

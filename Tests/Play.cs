using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the example's scene with typed lines, as a player would.</summary>
static class Play
{
	public static Car CurrentCar => GameManager.Instance.car;
	/// <summary>A typed line; a click must reach a shown button.</summary>
	public static string Do(string line)
	{
		string answer = Program.Do(line);
		Assert.DoesNotContain(" is not shown", answer);
		return answer;
	}

	public static bool Logged(string text) => Debug.log.Any(l => l.Contains(text));
	public static bool Shown(GameObject go) => Program.Shown(go);

	public static void Launch()
	{
		Program.Launch();
		// A new launch of the app starts with no store connection.
		typeof(Purchaser).GetField("m_StoreController", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
	}

	public static void Begin()
	{
		Launch();
		Do("wait 1");
		Do("click begin");
		Do("wait 1");
	}

	/// <summary>One frame; play must not take longer than a minute of game time.</summary>
	public static void Frame()
	{
		Assert.True(Time.realtimeSinceStartup < 90, "waited too long");
		Engine.Frame();
	}

	public static string TowardsSpot => CurrentCar.parkingSpotOnLeft ? "key left" : "key right";

	// How far the car slides once it brakes at its present speed.
	static float BrakingDistance(Car car)
	{
		float v = car.speed, t = car.turningThreshold, d = car.decellerationRate;
		return (v * v - t * t) / (2 * d * car.initialDecellerationModifier) + t * t / (2 * d);
	}

	/// <summary>Drives on until braking now brings the car to rest at its spot's centre.</summary>
	public static void DriveToBrakePoint()
	{
		while (CurrentCar.transform.position.z < CurrentCar.parkingSpotZPosition - 5 - BrakingDistance(CurrentCar))
		{
			Frame();
		}
	}

	/// <summary>Parks in the spot, until the next car comes.</summary>
	public static void Park()
	{
		DriveToBrakePoint();
		Car parked = CurrentCar;
		Do(TowardsSpot);
		UntilNextCar(parked);
	}

	public static void UntilNextCar(Car previous)
	{
		while (!CurrentCar || CurrentCar == previous)
		{
			Frame();
		}
	}

	/// <summary>Brakes at once, far short of the spot, into the parked cars, and waits for the continue offer.</summary>
	public static void Crash()
	{
		Do(TowardsSpot);
		while (CurrentCar.brakingState != Car.BrakingState.BrakingComplete)
		{
			Frame();
		}
		Do("wait 1.5");
	}

	public static void GameOver()
	{
		Crash();
		Do("click nothanks");
		Do("wait 2");
	}
}

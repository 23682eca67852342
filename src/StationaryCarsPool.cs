using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The row of stationary cars along one side of the road. Cars left behind the camera are laid again at the
/// front of the row, which skips the gap of this side's last parking spot.
/// </summary>
public class StationaryCarsPool : MonoBehaviour
{
	public bool leftSide;
	public int numberOfCars;
	public float carSpacing;
	public float startZ;

	const float distanceToOutsideEdge = 8f;
	const float distanceBehindCamera = 20f;

	List<StationaryCar> cars = new List<StationaryCar>();
	float nextZ;
	float gapStart = float.MinValue;
	float gapEnd = float.MinValue;

	void Start()
	{
		if (cars.Count == 0)
		{
			InstantiateCars();
		}
	}

	void Update()
	{
		while (cars[0].transform.position.z < GameManager.Instance.cameraFollow.transform.position.z - distanceBehindCamera)
		{
			StationaryCar car = cars[0];
			cars.RemoveAt(0);
			PlaceCar(car);
			cars.Add(car);
		}
	}

	public void InstantiateCars()
	{
		InstantiateCars(startZ);
	}

	public void InstantiateCars(float z)
	{
		GameObject[] prefabs = GameManager.Instance.stationaryCarPrefabs;
		while (cars.Count < numberOfCars)
		{
			StationaryCar car = Instantiate(prefabs[cars.Count % prefabs.Length]).GetComponent<StationaryCar>();
			car.parentPool = this;
			cars.Add(car);
		}
		nextZ = z;
		gapStart = gapEnd = float.MinValue;
		for (int i = 0; i < cars.Count; i++)
		{
			PlaceCar(cars[i]);
		}
	}

	void PlaceCar(StationaryCar car)
	{
		// A car that would stand in the gap goes just past it.
		if (nextZ + carSpacing / 2 > gapStart && nextZ - carSpacing / 2 < gapEnd)
		{
			nextZ = gapEnd + carSpacing / 2;
		}
		car.transform.position = new Vector3(leftSide ? -distanceToOutsideEdge : distanceToOutsideEdge, 0, nextZ);
		car.ResetRigidbody();
		nextZ += carSpacing;
	}

	public void MakeNewParkingSpot(bool firstCar)
	{
		if (cars.Count == 0)
		{
			InstantiateCars();
		}
		Car car = GameManager.Instance.car;
		Vector2 bounds = car.largeVehicle ? GameManager.Instance.parkingSpotBoundsLarge : GameManager.Instance.parkingSpotBounds;
		float length = Random.Range(bounds.x, bounds.y);
		// A demo car keeps the spot GameManager gave it. Any other gap follows nCarsBetweenParkingSpots cars
		// ahead of the car and past this side's last gap, so a car parked there keeps its place.
		if (GameManager.Instance.gameState != GameManager.GameState.demo)
		{
			float after = Mathf.Max(car.transform.position.z, gapEnd);
			int index = cars.FindIndex(c => c.transform.position.z > after) + GameManager.Instance.nCarsBetweenParkingSpots;
			car.parkingSpotZPosition = cars[index].transform.position.z - carSpacing / 2 + length / 2 + 5;
		}
		// The spot's centre is 5 units short of parkingSpotZPosition, where ParkingSpotMarker draws it.
		gapStart = car.parkingSpotZPosition - 5 - length / 2;
		gapEnd = gapStart + length;
		int first = cars.FindIndex(c => c.transform.position.z + carSpacing / 2 > gapStart);
		if (first >= 0)
		{
			nextZ = cars[first].transform.position.z;
			for (int i = first; i < cars.Count; i++)
			{
				PlaceCar(cars[i]);
			}
		}
		car.parkingSpotOnLeft = leftSide;
		car.passedParkingSpotTrigger = Instantiate(GameManager.Instance.passedParkingSpotPrefab);
		car.passedParkingSpotTrigger.transform.position = new Vector3(0, 0, car.parkingSpotZPosition);
	}

	public void ResetFloatingOrigin(float resetAmount)
	{
		nextZ -= resetAmount;
		gapStart -= resetAmount;
		gapEnd -= resetAmount;
	}
}

/*
 * A road tile that moves ahead of the player's car. Each frame, unless the car has missed its
 * spot, the tile checks whether the car is more than 70 units past it. If so, the tile jumps
 * forward by three times its z scale. Every few jumps it shows its rare objects for one pass, then
 * hides them again.
 */
using UnityEngine;

public class Ground : MonoBehaviour
{

	public Vector3 initialPosition;
	int repositionCount;
	public int frequencyOfRareObjects;
	public GameObject[] rareObjects;
	public int sortingOrder;

	// Use this for initialization
	void Awake()
	{
		initialPosition = transform.position;
		ToggleRareObjects(false);

		//assign sorting layer and order
		GetComponent<MeshRenderer>().sortingLayerName = "Default";
		GetComponent<MeshRenderer>().sortingOrder = sortingOrder;
	}

	// Update is called once per frame
	void Update()
	{
		if (GameManager.Instance.car && GameManager.Instance.car.brakingState != Car.BrakingState.SpotMissed)
		{
			if (GameManager.Instance.car.transform.position.z > transform.position.z + 70)
			{
				RepositionGround();
			}
		}
	}

	public void ResetPosition()
	{
		transform.position = initialPosition;
	}

	void RepositionGround()
	{
		if (GameManager.Instance.gameState == GameManager.GameState.gameOver)
		{
			return;
		}

		transform.position += new Vector3(0, 0, transform.localScale.z * 3);
		repositionCount++;
		// With frequencyOfRareObjects 4, the fourth jump shows the rare objects, the fifth hides
		// them and resets the count, so they appear on one pass out of five.
		if (repositionCount == frequencyOfRareObjects)
		{
			ToggleRareObjects(true);
		}
		else if (repositionCount == frequencyOfRareObjects + 1)
		{
			ToggleRareObjects(false);
			repositionCount = 0;
		}
	}

	void ToggleRareObjects(bool on)
	{
		if (rareObjects.Length > 0)
		{
			for (int i = 0; i < rareObjects.Length; i++)
			{
				rareObjects[i].SetActive(on);
			}
		}
	}
}

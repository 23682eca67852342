using UnityEngine;

/// <summary>
/// Marks a wheel of a stationary car, which StationaryCar shows when the car is hit.
/// </summary>
public class Wheel : MonoBehaviour
{
}

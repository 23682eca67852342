/*
 * A parked car that stays a still, kinematic body without wheels until SetWheelsActive shows its
 * wheels and turns on its physics. ResetRigidbody clears motion and rotation and puts it back to
 * rest.
 */
using UnityEngine;

public class StationaryCar : MonoBehaviour
{
    public StationaryCarsPool parentPool;
    Rigidbody rb;
    public Wheel[] wheels;

    // Use this for initialization
    void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

    public void ResetRigidbody()
    {
        rb.angularVelocity = Vector3.zero;
        rb.velocity = Vector3.zero;
        transform.rotation = Quaternion.Euler(Vector3.zero);
        rb.isKinematic = true;
        rb.useGravity = false;
        SetWheelsActive(false);
    }

    public void SetWheelsActive(bool activate = true)
    {
        for (int i = 0; i < wheels.Length; i++)
        {
            wheels[i].gameObject.SetActive(activate);
        }
        if (activate)
        {
            ActivateRigidbody();
        }
    }

    public void ActivateRigidbody()
    {
        rb.isKinematic = false;
        rb.useGravity = true;
    }
}

using UnityEngine;

[RequireComponent(typeof(Camera))]
public class FloatingOrigin : MonoBehaviour
{
    private ParticleSystem.Particle[] parts;

    public float threshold = 100.0f;
    public float physicsThreshold = 1000.0f;
    public float defaultSleepThreshold = 0.14f;

    private void LateUpdate()
    {
        Vector3 cameraPosition = gameObject.transform.position;
        // Only horizontal distance counts.
        cameraPosition.y = 0f;
        // Example: with threshold 100, a camera at z 120 shifts every root object by -120 on z.
        if (cameraPosition.magnitude > threshold)
        {
            // Move all transform root objects back towards the origin.
            Object[] objects = GameObject.FindObjectsOfType(typeof(Transform));
            foreach (Object o in objects)
            {
                Transform t = (Transform)o;
                // Only root objects move, and their children follow.
                if (t.parent == null){
                    t.position -= cameraPosition;
                }
            }

            // Move all particles.
            // This would look nicer if it didn't affect all particles in the scene,
            // even ones that you want to stay in place, like a cloud layer.
            // You could fix that by excluding some layers here.
            objects = GameObject.FindObjectsOfType(typeof(ParticleSystem));
            foreach (Object o in objects)
            {
                ParticleSystem p = (ParticleSystem)o;
                // Local-space particles already follow their transforms.
                if (p.simulationSpace != ParticleSystemSimulationSpace.World){
                    continue; }
                // The buffer is reused and only ever grows.
                if (parts == null || parts.Length < p.maxParticles){
                    parts = new ParticleSystem.Particle[p.maxParticles]; }
                int n = p.GetParticles(parts);
                for (int i = 0; i < n; i++){
                    parts[i].position -= cameraPosition;
                }
                p.SetParticles(parts, n);
            }

            // Keep rigidbodies far from the origin awake, others use the default sleep threshold.
            if ( physicsThreshold > 0.0f )
            {
                // Compares squared lengths: a threshold of 1000 becomes 1,000,000.
                float power = physicsThreshold * physicsThreshold;
                
                objects = GameObject.FindObjectsOfType(typeof(Rigidbody));
                foreach (Object o in objects)
                {
                    Rigidbody r = (Rigidbody)o;
                    if( r.gameObject.transform.position.sqrMagnitude > power )
                    {
                        r.sleepThreshold = float.MaxValue;
                    }
                    else
                    {
                        r.sleepThreshold = defaultSleepThreshold;
                    }
                }
                
            }

            GameManager.Instance.ResetFloatingOrigin(cameraPosition.z);
        }
	}
}

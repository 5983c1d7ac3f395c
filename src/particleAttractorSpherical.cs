using UnityEngine;



//Particle Attractor Script for the Shuriken Particle System. This version can't change it's Attraction Speed.
[RequireComponent(typeof(ParticleSystem))]
public class particleAttractorSpherical : MonoBehaviour
{

    public float speed = 5f;
    private ParticleSystem ps;
    private ParticleSystem.Particle[] m_Particles;

    public Transform target;

    private int numParticlesAlive;
    // Use this for initialization
    void Start()
    {
        ps = GetComponent<ParticleSystem>();
        if (!GetComponent<Transform>())
            GetComponent<Transform>();
    }

    // Update is called once per frame
    void Update()
    {
        // Sized to maxParticles so GetParticles can fill every live particle.
        m_Particles = new ParticleSystem.Particle[ps.main.maxParticles];

        numParticlesAlive = ps.GetParticles(m_Particles);
        float realSpeed = speed * Time.deltaTime;
        // Change only the particles that are alive
        for (int i = 0; i < numParticlesAlive; i++)
        {
            // Slerp of positions interpolates direction and length from the world origin, so
            // particles arc toward the target. The fraction moved per frame is speed * deltaTime.
            m_Particles[i].position = Vector3.SlerpUnclamped(m_Particles[i].position, target.position, realSpeed);
        }

        // Apply the particle changes to the Particle System
        ps.SetParticles(m_Particles, numParticlesAlive);
    }
}

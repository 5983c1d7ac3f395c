using UnityEngine;



//Particle Attractor Script for the Shuriken Particle System. This version can't change it's Attraction Speed.
//Each particle is attracted to the particle that follows it.
[RequireComponent(typeof(ParticleSystem))]
public class particleAttractorSelf : MonoBehaviour
{

    public float speed = 5f;
    private ParticleSystem ps;
    private ParticleSystem.Particle[] m_Particles;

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
        for (int i = 0; i < numParticlesAlive - 1; i++)
        {
            // Particle i+1 is updated after i, so i heads for its neighbour's position from before
            // this frame. Slerp of positions arcs around the world origin, not straight toward the
            // neighbour.
            m_Particles[i].position = Vector3.SlerpUnclamped(m_Particles[i].position, m_Particles[i + 1].position, realSpeed);
        }

        // Apply the particle changes to the Particle System
        ps.SetParticles(m_Particles, numParticlesAlive);
    }
}

using UnityEngine;



//Particle Attractor Script for the Shuriken Particle System. This version can't change it's Attraction Speed.
[RequireComponent(typeof(ParticleSystem))]
public class particleAttractorLinear : MonoBehaviour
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
        // Sized to maxParticles so GetParticles can fill every live particle. The buffer is
        // allocated anew each frame.
        m_Particles = new ParticleSystem.Particle[ps.main.maxParticles];

        numParticlesAlive = ps.GetParticles(m_Particles);
        float realSpeed = speed * Time.deltaTime;
        // Change only the particles that are alive
        for (int i = 0; i < numParticlesAlive; i++)
        {
            // Moves each particle a fraction t = speed * deltaTime of the remaining gap, so
            // particles slow as they close in. Speed 5 at deltaTime 0.02 gives t 0.1, which is 10%
            // of the gap per frame. A t above 1 overshoots.
            m_Particles[i].position = Vector3.LerpUnclamped(m_Particles[i].position, target.position, realSpeed);
        }

        // Apply the particle changes to the Particle System
        ps.SetParticles(m_Particles, numParticlesAlive);
    }
}

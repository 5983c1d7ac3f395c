using UnityEngine;



//Particle Attractor Script for the Shuriken Particle System. This version can't change it's Attraction Speed.
[RequireComponent(typeof(ParticleSystem))]
public class particleAttractorMove : MonoBehaviour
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
            // Moves a fixed distance of speed units per second and stops exactly on the target.
            // Speed 5 at 60 fps gives about 0.083 units per frame.
            m_Particles[i].position = Vector3.MoveTowards(m_Particles[i].position, target.position, realSpeed);
        }

        // Apply the particle changes to the Particle System
        ps.SetParticles(m_Particles, numParticlesAlive);
    }
}

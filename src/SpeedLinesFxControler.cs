/*
 * Shows speed-line particles on the car above which this object sits, driven by TickingMachine
 * ticks rather than Update. The effect plays while wind effects are on, photo mode is off and the
 * car is fast enough. Its emission rate rises with speed, and the effect points along the car's
 * velocity. Pause stops the particles, and resume plays them again only if they were playing
 * before.
 */
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using SGP;

public class SpeedLinesFxControler : MonoBehaviour
{
    CarController car;
    float startEffectSpeed = 70f;
    float startNitroEffectSpeed = 60F;
    float maxEffectSpeed = 200f;
    ParticleSystem my_particleSystem;
    bool isPlayed = false;
    ParticleSystem.EmissionModule em;

    private void Awake()
    {
        my_particleSystem = GetComponent<ParticleSystem>();
        car = GetComponentInParent<CarController>();
    }
    void Start()
    {
        TickingMachine.Tick += NewUpdate;
        TickingMachine.OnPauseGame += Pause;
        TickingMachine.OnResumeGame += Return;
        my_particleSystem.Stop();

        // Owner IDs -1 and -2 get no speed lines. The object is removed in the same Start, and
        // OnDestroy then removes the tick handlers.
        if ((car.CarOwnerID == -1) || (car.CarOwnerID == -2))
        {
            gameObject.SetActive(false);
            my_particleSystem.Stop();
            Destroy(gameObject);
            return;
        }
        // Owners 0 to 3 each move the effect to their own layer; any other ID keeps the current
        // layer.
        if (car.CarOwnerID == 0)
        {
            gameObject.layer = 21;
        }
        if (car.CarOwnerID == 1)
        {
            gameObject.layer = 22;
        }
        if (car.CarOwnerID == 2)
        {
            gameObject.layer = 29;
        }
        if (car.CarOwnerID == 3)
        {
            gameObject.layer = 30;
        }
    }

    void OnDestroy()
    {
        TickingMachine.Tick -= NewUpdate;
        TickingMachine.OnPauseGame -= Pause;
        TickingMachine.OnResumeGame -= Return;
    }
    void Pause(float deltaTime)
    {
        my_particleSystem.Stop();
    }
    /// <summary>
    /// isPlayed outlives the pause, so only an effect that was showing comes back.
    /// </summary>
    void Return(float deltaTime)
    {
        if (isPlayed)
            my_particleSystem.Play();
    }
    void NewUpdate(float deltaTime)
    {
        if (LevelParameters.UseWindEffect && !car.GameState.IsPhotomode)
        {
            // && binds tighter than ||, so this reads as above 70, or above 60 while using nitro.
            if ((car.CurrentSpeed > startEffectSpeed) || (car.CurrentSpeed > startNitroEffectSpeed) && car.IsCarUsingNitro)
            {
                if (!isPlayed)
                {
                    my_particleSystem.Play();
                    isPlayed = true;
                }
                em = my_particleSystem.emission;
                // Mathf.Lerp clamps its factor to 0..1. At speed 100 the factor is 0.5, giving 135
                // and a multiplier of 136; at 200 or more the multiplier stays at 201.
                em.rateOverTimeMultiplier = 1 + Mathf.Lerp(startEffectSpeed, maxEffectSpeed, car.CurrentSpeed / maxEffectSpeed);
                // Turning the parent makes the lines stream along the direction the car is moving.
                transform.parent.rotation = Quaternion.LookRotation(car.M_Rigidbody.velocity);
            }
            else if (isPlayed)
            {
                my_particleSystem.Stop();
                isPlayed = false;
            }
        }
        else if (isPlayed)
        {
            my_particleSystem.Stop();
            isPlayed = false;
        }
    }
}

/*
 * Turns this car's collisions into sparks, sound, camera shake and controller vibration. Impact
 * strength is the dot product of the first contact normal with the relative velocity, times the
 * rigidbody mass, then divided and clamped to 0..1 differently for each effect. OnCollisionEnter
 * and OnCollisionStay share lastSpark as a cooldown timestamp (0.3 s and 0.5 s), and
 * OnCollisionExit stops the scraping sound loop. Cars whose owner ID is -1 skip everything unless
 * their AI reports the player in range.
 */
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

public class CollisionEffect : MonoBehaviour
{

    [SerializeField] private float fxDuration = 0.01f;
    [SerializeField] private ParticleSystem _psystem;

    private Transform _psystemTransform;
    private Transform myTrans;
    private CarController car;
    private float startAberration;
    private Rigidbody my_rigidbody;
    [SerializeField] LayerMask carsLayer;
    [SerializeField] LayerMask groundLayer;
    /// <summary>
    /// Time.time of the last handled contact; both collision handlers compare against it and return
    /// early while it is too recent.
    /// </summary>
    private float lastSpark;
    private CarSoundsController carSoundController;
    float force;
    Vector3 sparkPoint;
    Vector3 colRelativeVelocity;
    float dotProd;

    ContactPoint contact;
    private void Awake()
    {
        car = GetComponent<CarController>();
        my_rigidbody = GetComponent<Rigidbody>();
        carSoundController = GetComponent<CarSoundsController>();
        // The three components are fetched once here and then used by every handler without null
        // checks, so they must sit on this GameObject.
        myTrans = car.transform;
    }

    void Start()
    {

        _psystem.Stop();

        _psystemTransform = _psystem.transform;
    }

    void OnCollisionEnter(Collision col)
    {
        if (car.CarOwnerID == -1 && !car.CarAi.IsPlayerInRange)
        {
            return;
        }

        if (lastSpark > Time.time - 0.3f)
        {
            return;
        }

        colRelativeVelocity = col.relativeVelocity;
        contact = col.contacts[0];

        sparkPoint = contact.point;

        // Only the velocity along the contact normal counts, so a head-on hit gives a large value
        // and a glancing scrape a small one; the sign is dropped later by Mathf.Abs.
        dotProd = Vector3.Dot(col.contacts[0].normal, colRelativeVelocity);
        sparkPoint.y += 0.5f;
        _psystemTransform.position = sparkPoint;
        _psystem.Play();

        if (car.CarOwnerID != -1 && car.CarOwnerID != -3)
        {
            car.CarCamera.CarCollisionCameraEffect(Mathf.Abs(dotProd * my_rigidbody.mass / 600f));
        }

        carSoundController.PlayWallScraping(_psystemTransform, Mathf.Clamp01(Mathf.Abs(dotProd * my_rigidbody.mass / 100f) / 20f));

        // Bit test of the collider's layer against the mask, so a collider on layer 8 checks bit
        // 256.
        if ((carsLayer.value & (1 << col.collider.gameObject.layer)) != 0)
        {
            carSoundController.PlayOnceCarHitCar(col.gameObject, Mathf.Clamp01(Mathf.Abs(dotProd * my_rigidbody.mass / 1000f) / 40f), col.rigidbody);
        }
        else if ((groundLayer.value & (1 << col.collider.gameObject.layer)) != 0 && col.collider.sharedMaterial != null && col.collider.sharedMaterial.name == "asphalt")
        {
            // Example: mass 1200 and dotProd 10 give 10*1200/1000 = 12, then 12/20 = 0.6, above
            // 0.5, so the ground hit sound plays; the wall branch divides by 40 instead and would
            // get 0.3, too low to set drag.
            force = Mathf.Clamp01(Mathf.Abs(dotProd * my_rigidbody.mass / 1000f) / 20f);

            if (force > 0.5f)
            {
                carSoundController.PlayOnceCarHitGround(force);
            }
        }
        else
        {
            force = Mathf.Clamp01(Mathf.Abs(dotProd * my_rigidbody.mass / 1000f) / 40f);
            if (force > 0.5f)
            {
                my_rigidbody.drag = 1.0f;
            }
            if (car.GameState.IsTimerRunning)
            {
                car.GameState.AchNoHit++;
            }
            carSoundController.PlayOnceCarHitWall(contact.point, force);

            VibrationController.VibreOnCollisionEnter(car.CarOwnerID, force / 2f);
        }

        lastSpark = Time.time;
    }

    private void OnCollisionStay(Collision col)
    {
        if (car.CarOwnerID == -1 && !car.CarAi.IsPlayerInRange)
        {
            return;
        }

        if (car.CarOwnerID == -1 && !car.CarAi.CurrentBehaviour.IsPlayerBehindMe)
        {
            return;
        }

        if (lastSpark > Time.time - 0.5f)
        {
            return;
        }

        colRelativeVelocity = col.relativeVelocity;

        // A contact slower than 0.8 units/s silences the scrape and still refreshes lastSpark, so
        // the next check comes half a second later.
        if (colRelativeVelocity.magnitude < 0.8f)
        {
            carSoundController.StopWallScraping();
            lastSpark = Time.time;
            return;
        }

        contact = col.contacts[0];

        dotProd = Vector3.Dot(contact.normal, colRelativeVelocity);

        sparkPoint = contact.point;
        sparkPoint.y += 0.5f;
        _psystemTransform.position = sparkPoint;
        _psystem.Play();

        if (car.CarOwnerID != -1)
        {
            carSoundController.UpdateWallScraping(_psystemTransform, Mathf.Clamp01(Mathf.Abs(dotProd * my_rigidbody.mass / 1000f) / 20f));

            // Angle between the car's forward axis and the direction to the raised spark point.
            // Under 45 or over 135 degrees counts as a front or rear hit and vibrates both sides.
            // Between those values it counts as a side hit, and the sign of the cross product's y
            // picks one side. Exactly 45 or 135 matches neither test.
            float colAngle = Vector3.Angle(sparkPoint - myTrans.position, myTrans.forward);


            if (colAngle < 45f || colAngle > 135f)
            {
                VibrationController.VibreOnCollisionStay(car.CarOwnerID, Mathf.Clamp01(Mathf.Abs(dotProd * my_rigidbody.mass / 1000f) / 30f), true);
                VibrationController.VibreOnCollisionStay(car.CarOwnerID, Mathf.Clamp01(Mathf.Abs(dotProd * my_rigidbody.mass / 1000f) / 30f), false);
            }
            if (colAngle > 45f && colAngle < 135f)
            {
                if (Vector3.Cross(myTrans.forward, contact.normal).y > 0)
                {

                    VibrationController.VibreOnCollisionStay(car.CarOwnerID, Mathf.Clamp01(Mathf.Abs(dotProd * my_rigidbody.mass / 1000f) / 20f), false);
                }
                else
                {

                    VibrationController.VibreOnCollisionStay(car.CarOwnerID, Mathf.Clamp01(Mathf.Abs(dotProd * my_rigidbody.mass / 1000f) / 20f), true);
                }
            }
        }

        lastSpark = Time.time;
    }

    private void OnCollisionExit(Collision collision)
    {
        carSoundController.StopWallScraping();
    }
}

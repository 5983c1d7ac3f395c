/*
 * Drives an FMOD engine sound for one car from its physics state. Start creates one event
 * instance: engineNPC when CarOwnerID is -1, and engine otherwise. The pause, resume, stop and
 * destroy handlers pick the same instance by that test. On each TickingMachine tick, NewUpdate
 * stops the sound while the car is out of hearing range and restarts it on return. It then derives
 * speed, a smoothed pedal, RPM, gear and load, and writes them to the event's parameters.
 * CalculateRevs turns a gear factor into RPM and GearChanging shifts on that same factor, so
 * CalculateRevs runs first.
 */
using FMOD.Studio;
using FMODUnity;
using SGP;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using Random = UnityEngine.Random;

public class CarEngine : MonoBehaviour
{
    public GameState GameState;

    [SerializeField] private EventInstance engine;
    [SerializeField] private EventInstance engineNPC;

    [SerializeField] private float engineRPM;
    [SerializeField] private float engineLoad;
    [SerializeField] private float carSpeed;
    [SerializeField] private float carBurnout;
    [SerializeField] private float carAir;
    [SerializeField] private float carGear;
    [SerializeField] private float carCarbDepth;

    private CarController carController;
    private FlightScript carFlight;

    //Settings
    private float IdleRpm = 1250;
    private float MinRpm = 2500;
    public float MaxRpm = 4000;
    /// <summary>
    /// Read as overlapping bands: gear index CurrentGear spans GearSpeeds[CurrentGear] to
    /// GearSpeeds[CurrentGear + 1], and gears step by 2. The default table therefore gives five
    /// bands: 0–56, 43.3–106, 62–141, 75–172 and 90–205 km/h.
    /// </summary>
    public float[] GearSpeeds = {0, 56, 43.3f, 106, 62, 141, 75, 172, 90, 205 };

    /// <summary>
    /// Thresholds on the 0..1 GearFactor: above 0.98 allows an upshift, and below 0.4 forces a
    /// downshift.
    /// </summary>
    [SerializeField] private float changeUpGearFactor = 0.98f;
    [SerializeField] private float changeDownGearFactor = 0.4f;

    //Variables
    public float Rpm;
    /// <summary>
    /// GearUp and GearDown move this by 2, so from 0 it stays even, and the FMOD Gear parameter
    /// receives half of it.
    /// </summary>
    public int CurrentGear = 0;
    private int Gears;
    public float Speed = 0;
    public float GearFactor;
    public float AcceleratorPedal = 0;
    public float InputSmooth;
    public float Load;

    public float LastRPM; 

    private float gearChangingTimer;
    /// <summary>
    /// Remembers that a previous tick was airborne, so landing triggers exactly one downshift.
    /// </summary>
    private bool isFlight;
    

    private float wheelRadius;
    private float wheelLength;
    
    [SerializeField] private float wheelSpeed;
    [SerializeField] private float wheelRPM;

    private bool engineIsWorking;

    private Transform thisTransform;
    private Rigidbody thisRigidbody;
    
    private FMOD.ATTRIBUTES_3D carAttributes;

    private string engine1stPath = "event:/Vehicles/Engine";
    private string engineNPCPath = "event:/Vehicles/EngineNPC";
    private string engine3rdPath = "event:/Vehicles/Engine";

    private void Awake()
    {
        GameState = GameObject.Find("TrackLogic").GetComponent<GameState>();
        carController = gameObject.GetComponent<CarController>();
        carFlight = GetComponent<FlightScript>();

        thisTransform = GetComponent<Transform>();
        thisRigidbody = GetComponent<Rigidbody>();
    }

    private void Start()
    {
        TickingMachine.Tick += NewUpdate;
        TickingMachine.OnPauseGame += OnPauseGame;
        TickingMachine.OnResumeGame += OnResumeGame;
        
        // Captured once here and reused by StartCarEngine on every restart.
        carAttributes = RuntimeUtils.To3DAttributes(gameObject, thisRigidbody);
        
        // A CarOwnerID of -1 gets the NPC event, whose parameters are not read or checked here.
        if (carController.CarOwnerID == -1)
        {
            engineNPC = RuntimeManager.CreateInstance(engineNPCPath);
            engineNPC.set3DAttributes(carAttributes);
            RuntimeManager.AttachInstanceToGameObject(engineNPC, GetComponent<Transform>(), GetComponent<Rigidbody>());
            engineNPC.start();
            engineIsWorking = true;
        }
        else
        {
            engine = RuntimeManager.CreateInstance(carController.GameState.CurrentMode.IsMulti ? engine3rdPath : engine1stPath);
            engine.set3DAttributes(carAttributes);
            RuntimeManager.AttachInstanceToGameObject(engine, GetComponent<Transform>(), GetComponent<Rigidbody>());
            
            engine.getParameterByName("RPM", out engineRPM);
            engine.getParameterByName("Load", out engineLoad);
            engine.getParameterByName("Speed", out carSpeed);
            engine.getParameterByName("Burnout", out carBurnout);
            engine.getParameterByName("Air", out carAir);
            engine.getParameterByName("Gear", out carGear);
            engine.getParameterByName("CarbDepth", out carCarbDepth);

            // Each check returns on the first missing parameter. That also skips the wheel and
            // gear setup below and engine.start().
            if (engine.getParameterByName("RPM", out engineRPM) != FMOD.RESULT.OK)
            {
                Debug.LogError("Brak parametru RPM w engine");
                return;
            }

            if (engine.getParameterByName("Load", out engineLoad) != FMOD.RESULT.OK)
            {
                Debug.LogError("Brak parametru Load w engine");
                return;
            }

            if (engine.getParameterByName("Speed", out carSpeed) != FMOD.RESULT.OK)
            {
                Debug.LogError("Brak parametru Speed w engine");
                return;
            }

            if (engine.getParameterByName("Burnout", out carBurnout) != FMOD.RESULT.OK)
            {
                Debug.LogError("Brak parametru Burnout w engine");
                return;
            }

            if (engine.getParameterByName("Air", out carAir) != FMOD.RESULT.OK)
            {
                Debug.LogError("Brak parametru Air w engine");
                return;
            }

            if (engine.getParameterByName("Gear", out carGear) != FMOD.RESULT.OK)
            {
                Debug.LogError("Brak parametru Gear w engine");
                return;
            }

            if (engine.getParameterByName("CarbDepth", out carCarbDepth) != FMOD.RESULT.OK)
            {
                Debug.LogError("Brak parametru CarbDepth w engine");
                return;
            }

            isFlight = false;
            // Wheel collider 2's circumference in metres converts its RPM to a speed in NewUpdate;
            // a radius of 0.35 gives about 2.2 m.
            wheelRadius = (carController.m_WheelColliders[2].radius);
            wheelLength = 2 * Mathf.PI * wheelRadius;
            // Gears is 10 with the default table, so GearChanging allows upshifts only while
            // CurrentGear is below 8.
            Gears = GearSpeeds.Length; 
            
            engine.start();
            engineIsWorking = true;
        }
    }

    private void NewUpdate(float deltaTime)
    {
        // Out of hearing range the instance is stopped, not released, so StartCarEngine can start
        // it again once the car is back in range.
        if (!carController.CarSoundController.IsInHearingRadious)
        {
            StopCarEngine();
            return;
        }

        if (!engineIsWorking)
        {
            StartCarEngine();
        }

        Speed = Mathf.Abs(carController.CurrentSpeed);
        wheelRPM = carController.m_WheelColliders[2].rpm;
        // wheelRPM times circumference gives metres per minute, dividing by 60 gives m/s, and
        // multiplying by 3.6 gives km/h. For example, 600 rpm on a 2.2 m wheel is about 79 km/h.
        // The value eases toward that each tick and is clamped to 0..MaxSpeed.
        wheelSpeed = Mathf.Clamp(Mathf.Lerp(wheelSpeed, (((wheelRPM * wheelLength) / (60 )) * 3.6f), Time.deltaTime), 0, carController.MaxSpeed);

        if (carController.IsDoingSkids)
        {
            engine.setParameterByName("Burnout", 1.0f);
            // While skidding, the reported speed comes from the driven wheel rather than the car
            // body.
            Speed = wheelSpeed;
        }
        else
        {
            engine.setParameterByName("Burnout", 0);
        }

        if (carController.IsCarUsingNitro)
        {
            Rpm = Mathf.Lerp(Rpm, MaxRpm, Time.deltaTime * 1.5f);
            // With nitro, Speed is twice the wheel speed, which also raises the gear factor
            // CalculateGearFactor derives from it.
            Speed = wheelSpeed * 2;
        }

        if (carFlight.IsFlying)
        {
            Rpm = Mathf.Lerp(Rpm, MinRpm, Time.deltaTime * 1.2f);
            isFlight = true;
            engine.setParameterByName("Air", 1.0f);
        }
        else
        {
            engine.setParameterByName("Air", 0);
            // On the first grounded tick after flying, drop one gear unless already in neutral.
            if (isFlight)
            {
                if (CurrentGear > 0)
                    GearDown();

                isFlight = false;
            }
        }


        // Mathf.Lerp clamps its t to 0..1, so the pedal eases toward AccelInput at Time.deltaTime
        // / InputSmooth per tick. A larger InputSmooth makes it lag more.
        AcceleratorPedal = Mathf.Clamp01(Mathf.Lerp(AcceleratorPedal, carController.AccelInput, Time.deltaTime / InputSmooth));
        // The carburettor depth follows the pedal.
        engine.setParameterByName("CarbDepth", AcceleratorPedal);

        CalculateRevs();
        GearChanging();

        // Load chases the RPM change since the last tick, limited to ±1.
        float rpmChange = Mathf.Clamp(Rpm - LastRPM, -1.0f, 1.0f);

        // With more pedal, load rises faster (rate 0.5 up to 1 times deltaTime) and falls slower
        // (rate 1 down to 0.25 times deltaTime).
        if (rpmChange > 0)
        {
            Load = Mathf.Lerp(Load, rpmChange, Time.deltaTime * (0.5f + 0.5f * AcceleratorPedal));
        }
        else
        {
            Load = Mathf.Lerp(Load, rpmChange, Time.deltaTime * (1f - (0.75f * AcceleratorPedal)));
        }

        // Above half input, Load is kept at 0.3 or more. With some input it is held to 0..1. With
        // no input it is left as is and can reach -1.
        if (carController.AccelInput > 0.5f)
        {
            Load = Mathf.Clamp(Load, 0.3f, 1.0f);
        }
        else if (carController.AccelInput > 0.0f)
        {
            Load = Mathf.Clamp01(Load);
        }

        engine.setParameterByName("Speed", Speed);
        engine.setParameterByName("RPM", Rpm);
        engine.setParameterByName("Load", Load);

        // Only owner IDs of zero or above drive the HUD. The outline lights within 100 RPM of
        // MaxRpm, which is above 3900 with the default 4000.
        if (carController.CarOwnerID >= 0)
        {
            if (Rpm > MaxRpm - 100)
            {
                carController.Hud.ShowRPMOutline(true);
            }
            else
            {
                carController.Hud.ShowRPMOutline(false);
            }
        }

        // Kept for the next tick's rpmChange.
        LastRPM = Rpm;
    }

    /// <summary>
    /// Unclamped linear interpolation. Its callers pass factors that stay within 0..1, so Rpm stays
    /// between the endpoints.
    /// </summary>
    static float ULerp(float from, float to, float value)
    {
        return (1.0f - value) * from + value * to;
    }

    void CalculateGearFactor()
    {
        // Example: at gear index 2 the band is 43.3–106 km/h, so 74.65 km/h gives a target of 0.5.
        // Rpm then becomes 2500 + 0.5 × 1500 = 3250.
        float targetGearFactor = Mathf.InverseLerp(GearSpeeds[CurrentGear], GearSpeeds[CurrentGear + 1], Mathf.Abs(Speed));
        GearFactor = Mathf.Lerp(GearFactor, targetGearFactor, Time.deltaTime * 2.5f);
    }

    void CalculateNeutralGearFactor()
    {
        // Here the factor follows the pedal instead of a speed band, so Rpm moves between IdleRpm
        // and MaxRpm with throttle alone.
        GearFactor = Mathf.Lerp(GearFactor, AcceleratorPedal, Time.deltaTime * 1.5f);
    }

    void CalculateRevs()
    {
        if (!carController.IsOdcinka)
        {
            CalculateGearFactor();
            // Neutral starts from IdleRpm (1250) and any gear starts from MinRpm (2500) when the
            // factor is 0.
            if (CurrentGear == 0)
            {
                Rpm = ULerp(IdleRpm, MaxRpm, GearFactor);
            }
            else
            {
                Rpm = ULerp(MinRpm, MaxRpm, GearFactor);
            }
        }
        else
        {
            CalculateNeutralGearFactor();
            Rpm = ULerp(IdleRpm, MaxRpm, GearFactor);
        }
    }

    void GearChanging()
    {
        if (CurrentGear > 0 && GearFactor < changeDownGearFactor)
        {
            GearDown();
            carController.ChangeGearEffects(false);
        }

        // Upshifts need forward motion and a band above. Index 8 is the top, because index 10
        // would read GearSpeeds[11].
        if (CurrentGear < Gears - 2 && GearFactor > changeUpGearFactor && carController.IsRidingForward)
        {
            GearUp();
            carController.ChangeGearEffects(true);
        }

        // Indices 0, 2, 4… are sent as gears 0, 1, 2….
        engine.setParameterByName("Gear", CurrentGear / 2.0f);
    }

    void GearDown()
    {
        CurrentGear -= 2;
        // Zeroing the pedal on a shift makes it ease back up from 0, lowering CarbDepth and the
        // load rise rate until it recovers.
        AcceleratorPedal = 0;
    }

    void GearUp()
    {
        CurrentGear += 2;
        AcceleratorPedal = 0;
    }

    /// <summary>
    /// Pause and resume act on whichever instance Start created, chosen by the same owner test.
    /// </summary>
    private void OnPauseGame(float deltaTime)
    {
        if (carController.CarOwnerID == -1)
        {
            engineNPC.setPaused(true);
        }
        else
        {
            engine.setPaused(true);
        }
    }
    
    private void OnResumeGame(float deltaTime)
    {
        if (carController.CarOwnerID == -1)
        {
            engineNPC.setPaused(false);
        }
        else
        {
            engine.setPaused(false);
        }
    }

    private void OnDestroy()
    {
        // Unsubscribes first, so no later tick reaches the instance once it is stopped and
        // released.
        TickingMachine.Tick -= NewUpdate;
        TickingMachine.OnPauseGame -= OnPauseGame;
        TickingMachine.OnResumeGame -= OnResumeGame;

        if (carController.CarOwnerID == -1)
        {
            engineNPC.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            engineNPC.release();
        }
        else
        {
            engine.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            engine.release();
        }
    }

    public void StopCarEngineAfterFinish()
    {
        // Only Tick is detached here; the pause and resume handlers stay attached until OnDestroy.
        TickingMachine.Tick -= NewUpdate;

        if (carController.CarOwnerID == -1)
        {
            engineNPC.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            engineNPC.release();
        }
        else
        {
            engine.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            engine.release();
        }
    }

    public void StopCarEngine()
    {
        // Clearing the flag makes the next in-range tick call StartCarEngine.
        engineIsWorking = false;

        if (carController.CarOwnerID == -1)
        {
            engineNPC.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
        else
        {
            engine.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }
    
    /// <summary>
    /// Reapplies the 3D attributes captured in Start and reattaches the instance before starting
    /// it. Cars with owner IDs of zero or above also trigger an engine-start vibration.
    /// </summary>
    public void StartCarEngine()
    {
        engineIsWorking = true;
        if (carController.CarOwnerID == -1)
        {
            engineNPC.set3DAttributes(carAttributes);
            RuntimeManager.AttachInstanceToGameObject(engineNPC, GetComponent<Transform>(), GetComponent<Rigidbody>());
            engineNPC.start();
            engineIsWorking = true;
        }
        else
        {
            if (carController.CarOwnerID >= 0)
            {
                VibrationController.VibreOnEngineStart(carController.CarOwnerID);    
            }

            engine.set3DAttributes(carAttributes);
            RuntimeManager.AttachInstanceToGameObject(engine, GetComponent<Transform>(), GetComponent<Rigidbody>());
            
            engine.start();    
        }
    }
}

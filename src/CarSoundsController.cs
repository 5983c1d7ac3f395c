/*
 * Drives one car's FMOD Studio sounds, from creating one EventInstance per sound through playing,
 * updating and stopping them, to releasing them when the car is destroyed. Start creates the
 * instances. Other car code then calls the public Play, Update and Stop methods. OnDestroy stops
 * and releases every instance. Most methods return at once when the car's owner ID is -1, while
 * antilag and skidding are gated on IsInHearingRadious, which NewUpdate refreshes on
 * TickingMachine's one-fifth-second tick from listener distances. Collision, scraping, gear and
 * wheel-contact sounds are retriggered by releasing the old instance and creating, attaching and
 * starting a fresh one, and per-wheel counters let up to four wheels share one sidewall or
 * off-track loop.
 */
using System.Diagnostics;
using UnityEngine;
using TMPro;
using UnityStandardAssets.Vehicles.Car;
using FMOD.Studio;
using FMODUnity;
using SGP;
using Debug = UnityEngine.Debug;

public class CarSoundsController : MonoBehaviour
{

    #region GlobalVariables
    
    //sounds patches
    private string nitroLoopPatch = "event:/Vehicles/NitroLoop";
    private string nitroStart_LargePatch = "event:/Vehicles/NitroStart_Large";
    private string nitroStart_SmallPatch = "event:/Vehicles/NitroStart_Small";
    private string antiLagPatch = "event:/Vehicles/Antilag";
    private string skiddingPatch = "event:/Vehicles/TireSquealing";
    private string skiddingNPCPatch = "event:/Vehicles/TireSquealingNPC";
    private string carHitGroundPath = "event:/Vehicles/CarHit_Ground"; 
    private string carHitWallPatch = "event:/Vehicles/CarHit_Wall";
    private string carHitCarPatch = "event:/Vehicles/CarHit_Car";
    /// <summary>
    /// Start picks one of three catch-color path sets by owner ID and game mode; all three sets
    /// here point to the same two event paths.
    /// </summary>
    private string catchSoundPatch1st = "event:/FX/ChangeColor";
    private string wallScrapingPatch = "event:/Vehicles/WallScraping";
    private string GearUpPatch = "event:/Vehicles/GearUp";
    private string catchSoundAgainPatch1st = "event:/FX/ChangeColorAgain";
    private string catchSoundEmptyPatch = "event:/FX/ChangeColorEmpty";
    private string sideWallPatch = "event:/Vehicles/Sidewall";
    private string offTrackRidePatch = "event:/Vehicles/OffTrackRide";
    private string catchSoundPatch2nd = "event:/FX/ChangeColor";
    private string catchSoundAgainPatch2nd = "event:/FX/ChangeColorAgain";
    private string catchSoundPatch3rd = "event:/FX/ChangeColor";
    private string catchSoundAgainPatch3rd = "event:/FX/ChangeColorAgain";

    //instances
    private FMOD.Studio.EventInstance nitroLoopSound;
    private FMOD.Studio.EventInstance nitroStart_LargeSound;
    private FMOD.Studio.EventInstance nitroStart_SmallSound;
    private FMOD.Studio.EventInstance antiLagSound;
    private FMOD.Studio.EventInstance skiddingSound;
    private FMOD.Studio.EventInstance sidewallSound;
    private FMOD.Studio.EventInstance offTrackRideSound;
    private FMOD.Studio.EventInstance CarHit_GroundSound;
    private FMOD.Studio.EventInstance CarHit_WallSound;
    private FMOD.Studio.EventInstance wallScrapingSound;
    private FMOD.Studio.EventInstance CarHit_CarSound;
    /// <summary>
    /// catchAgainSound and catchEmptySound are created in Start only when the owner ID isn't -1,
    /// and their play methods return early for -1.
    /// </summary>
    private FMOD.Studio.EventInstance catchSound;
    private FMOD.Studio.EventInstance GearUpSound;
    private FMOD.Studio.EventInstance catchAgainSound;
    private FMOD.Studio.EventInstance catchEmptySound;

    //cached sound systems
    private CarController car;
    /// <summary>
    /// Assigned in Awake from the object named TrackLogic, so a value set in the Inspector is
    /// replaced at runtime.
    /// </summary>
    public GameState GameState;
   
    private Transform thisTransform;
    private Rigidbody thisRigidbody;
    
    /// <summary>
    /// The radius below is compared with each listener's distance in NewUpdate, in world units, to
    /// decide whether an NPC car can be heard.
    /// </summary>
    [Header("Sounds settings")]
    
    private float SoundsEmitionRadious = 400;

    //we cache all Studio listeners near and check them in NewUpdate
    public StudioListener[] listeners = new StudioListener[4];

    /// <summary>
    /// Set true in Start and always true for cars with owner ID 0 or above; only antilag and
    /// skidding sounds check it.
    /// </summary>
    public bool IsInHearingRadious;

    // FMOD
    private  FMOD.Studio.PLAYBACK_STATE stage;

    /// <summary>
    /// Blocks PlayNitroSound from restarting the start and loop events until StopNitroSound or a
    /// pause clears it.
    /// </summary>
    private bool isNitroPlaing;
    private bool isSkiddingPlaing;
    

    //cached attributes
    private FMOD.ATTRIBUTES_3D carAttributes; 


    /// <summary>
    /// The force of the last hit sound of each kind; a still-playing hit is replaced only by a
    /// harder one, and a stopped sound plays for any force.
    /// </summary>
    private float Last_CarHit_Wall_force;
    private float Last_CarHit_Car_force;
    private float Last_CarHit_Ground_force;

    /// <summary>
    /// Time.time until which a new nitro press gets the small start sound instead of the large one.
    /// </summary>
    private float largeNitroStartTimer;
    
    /// <summary>
    /// Count of wheels touching a sidewall or off track, kept between 0 and 4 by the Play and Stop
    /// methods.
    /// </summary>
    private float WheelsOnSidewallCounter;
    private float WheelsOffTrackCounter;

    
    /// <summary>
    /// While true, PlayNitroSound starts nothing.
    /// </summary>
    public bool IsColorDoesntMaterNitro;

    /// <summary>
    /// Read by StopWallScraping as its early-out check.
    /// </summary>
    private FMOD.Studio.PLAYBACK_STATE playbackState;

    #endregion GlobalVariables


    #region AudioApi

    /// <summary>
    /// Caches components in Awake so Start and the sound methods can use them without lookups.
    /// </summary>
    private void Awake()
    {
        // Needs a GameObject named TrackLogic with a GameState component; if Find returns null,
        // GetComponent throws here.
        GameState = GameObject.Find("TrackLogic").GetComponent<GameState>();
        car = GetComponent<CarController>();
        thisTransform = GetComponent<Transform>();
        thisRigidbody = GetComponent<Rigidbody>();
    }


    /// <summary>
    /// Runs after Awake, so car, thisRigidbody and GameState are set before the owner ID and mode
    /// are read.
    /// </summary>
    private void Start()
    {
        // These static-event subscriptions are removed in OnDestroy; NewUpdate then runs every
        // one-fifth second rather than every frame.
        TickingMachine.OneFifthSecTick += NewUpdate;
        TickingMachine.OnPauseGame += OnPauseGame;
        
        // Player or NPC Car settings
        carAttributes =  RuntimeUtils.To3DAttributes(gameObject, thisRigidbody);
        // Three cases: owner ID -1 gets only catchSound from the third path, a multiplayer mode
        // gets the second set, and everything else gets the first set.
        if (car.CarOwnerID == -1)
        {
            catchSound = RuntimeManager.CreateInstance(catchSoundPatch3rd);
        } else if (GameState.CurrentMode.IsMulti)
        {
            catchSound = RuntimeManager.CreateInstance(catchSoundPatch2nd);
            catchAgainSound = RuntimeManager.CreateInstance(catchSoundAgainPatch2nd);
            catchEmptySound = RuntimeManager.CreateInstance(catchSoundEmptyPatch);
        }
        else
        {
            catchSound = RuntimeManager.CreateInstance(catchSoundPatch1st);
            catchAgainSound = RuntimeManager.CreateInstance(catchSoundAgainPatch1st);
            catchEmptySound = RuntimeManager.CreateInstance(catchSoundEmptyPatch);
        }
        CarHit_WallSound = RuntimeManager.CreateInstance(carHitWallPatch);
        CarHit_GroundSound = RuntimeManager.CreateInstance(carHitGroundPath);
        CarHit_CarSound = RuntimeManager.CreateInstance(carHitCarPatch);
        wallScrapingSound = RuntimeManager.CreateInstance(wallScrapingPatch);
        // Any negative owner ID gets the NPC tire-squeal event here.
        skiddingSound = RuntimeManager.CreateInstance(car.CarOwnerID>= 0 ? skiddingPatch : skiddingNPCPatch);
        antiLagSound = RuntimeManager.CreateInstance(antiLagPatch);
        GearUpSound = RuntimeManager.CreateInstance(GearUpPatch);
        
        sidewallSound = RuntimeManager.CreateInstance(sideWallPatch);
        offTrackRideSound = RuntimeManager.CreateInstance(offTrackRidePatch);

        // The nitro instances are made once and never re-created, so each start() replays these
        // same instances.
        nitroStart_LargeSound = RuntimeManager.CreateInstance(nitroStart_LargePatch);
        nitroStart_SmallSound = RuntimeManager.CreateInstance(nitroStart_SmallPatch);
        nitroLoopSound = RuntimeManager.CreateInstance(nitroLoopPatch);

        // Initial positions come from the car at Start; re-created instances get their own
        // attributes later, and the nitro and catch instances get none here.
        CarHit_CarSound.set3DAttributes(carAttributes);
        CarHit_GroundSound.set3DAttributes(carAttributes);
        CarHit_WallSound.set3DAttributes(carAttributes);
        wallScrapingSound.set3DAttributes(carAttributes);

        skiddingSound.set3DAttributes(carAttributes);
        antiLagSound.set3DAttributes(carAttributes);
        GearUpSound.set3DAttributes(carAttributes);
        sidewallSound.set3DAttributes(carAttributes);
        offTrackRideSound.set3DAttributes(carAttributes);
        
        // Starts every car as audible, with no nitro or skid running, no previous hit forces and
        // no wheels on a sidewall.
        IsInHearingRadious = true;
        isNitroPlaing = false;
        isSkiddingPlaing = false;

        Last_CarHit_Car_force = 0;
        Last_CarHit_Ground_force = 0;
        Last_CarHit_Wall_force = 0;
        largeNitroStartTimer = 0;

        WheelsOnSidewallCounter = 0;

    }

    /// <summary>
    /// Every tick, sets whether an NPC car is within SoundsEmitionRadious of any cached listener.
    /// Example with three listeners [null, A at 500, B at 100]: slot 0 sets false, A is too far and
    /// sets false, and B sets true and returns. If no listener is close, the result is false. An
    /// empty array leaves the previous value unchanged.
    /// </summary>
    void NewUpdate(float deltaTime)
    {
        // Player always heard
        if (car.CarOwnerID >= 0)
        {
            // Returning here skips the distance check, so the listeners array is never read for
            // these cars.
            IsInHearingRadious = true;

            return;
        }

        // check if listeners near
        for (int i = 0; i < listeners.Length; i++)
        {
            // Null slots count as not hearing, but the loop continues so a later listener can
            // still set true.
            if (listeners[i] != null)
            {
                // Strict less-than, so a listener exactly 400 units away does not count.
                if (Vector3.Distance(listeners[i].transform.position, transform.position) < SoundsEmitionRadious)
                {
                    IsInHearingRadious = true;
                    return;
                }

                // Overwritten if a later listener is within range, because the loop keeps going.
                IsInHearingRadious = false;
            }
            else
            {
                IsInHearingRadious = false;
            }
        }
    }

    /// <summary>
    /// Play Car's Crash with Wall sound.
    /// </summary>   
    public void PlayOnceCarHitWall(Vector3 contactPoint, float force)
    {
        // Owner ID -1 plays no wall hits; the same early return guards most methods below.
        if (car.CarOwnerID == -1)
            return;
        
        FMOD.Studio.PLAYBACK_STATE status;
        CarHit_WallSound.getPlaybackState(out status);
        
        // STOPPED means the previous hit sound has finished or was never started.
        bool isStopped = status == PLAYBACK_STATE.STOPPED;

        // Equivalent to isStopped || Last < force. Example: a hit at force 5 is still playing; a
        // new hit at 3 is ignored, and one at 8 replaces it.
        if (isStopped || !isStopped && Last_CarHit_Wall_force < force)
        {
            // Create new instance of the same sounds so if one sounds will be played
            // twice in some time (but still be  playing), there will be some overlap visible
            CarHit_WallSound.release();
            // The old handle is released before a new instance is made, so each retrigger gets a
            // fresh event rather than restarting the old one.
            CarHit_WallSound = RuntimeManager.CreateInstance(carHitWallPatch);

            // Once attached, RuntimeManager keeps the instance's 3D position following the car;
            // the contact point below sets only its starting position.
            RuntimeManager.AttachInstanceToGameObject(CarHit_WallSound, thisTransform, thisRigidbody);
            CarHit_WallSound.set3DAttributes(RuntimeUtils.To3DAttributes(contactPoint));
            // Passes the hit strength to the event's Force parameter.
            CarHit_WallSound.setParameterByName("Force", force);
            CarHit_WallSound.start();
        
            // Remembered so the next call can compare against it while this sound is still
            // playing.
            Last_CarHit_Wall_force = force;
        }
    }

    /// <summary>
    /// Play Car's Crash with another Car sound.
    /// </summary>
    public void PlayOnceCarHitCar(GameObject collisionGO, float force, Rigidbody enemyRigidbody)
    {
        // Same rule as the wall hit: skip for owner ID -1, and retrigger only when stopped or
        // harder.
        if (car.CarOwnerID == -1)
            return;

        FMOD.Studio.PLAYBACK_STATE status;
        CarHit_CarSound.getPlaybackState(out status);

        bool isStopped = (status == PLAYBACK_STATE.STOPPED);

        if (isStopped || !isStopped && Last_CarHit_Car_force < force)
        {
            // Create new instance of the same sounds so if one sounds will be played
            // twice in some time (but still be  playing), there will be some overlap visible
            CarHit_CarSound.release();
            CarHit_CarSound = RuntimeManager.CreateInstance(carHitCarPatch);

            RuntimeManager.AttachInstanceToGameObject(CarHit_CarSound, thisTransform, thisRigidbody);
            // The starting position and velocity come from the other car's GameObject and
            // Rigidbody, not this car's.
            CarHit_CarSound.set3DAttributes(RuntimeUtils.To3DAttributes(collisionGO, enemyRigidbody));
            CarHit_CarSound.setParameterByName("Force", force);
            CarHit_CarSound.start();

            Last_CarHit_Car_force = force;
        }
    }
    /// <summary>
    /// Play Car's Crash with ground sound.
    /// </summary>
    public void PlayOnceCarHitGround(float force)
    {
        // Same retrigger rule as the wall and car hits, using Last_CarHit_Ground_force.
        if (car.CarOwnerID == -1)
            return;

        FMOD.Studio.PLAYBACK_STATE status;
        CarHit_GroundSound.getPlaybackState(out status);

        bool isStopped = (status == PLAYBACK_STATE.STOPPED);

        if (isStopped || !isStopped && Last_CarHit_Ground_force < force)
        {
            // Create new instance of the same sounds so if one sounds will be played
            // twice in some time (but still be  playing), there will be some overlap visible
            CarHit_GroundSound.release();
            CarHit_GroundSound = RuntimeManager.CreateInstance(carHitGroundPath);

            RuntimeManager.AttachInstanceToGameObject(CarHit_GroundSound, thisTransform, thisRigidbody);
            // Ground hits take their position from this car itself, since no contact point is
            // passed.
            CarHit_GroundSound.set3DAttributes(RuntimeUtils.To3DAttributes(gameObject, thisRigidbody));
            CarHit_GroundSound.setParameterByName("Force", force);
            CarHit_GroundSound.start();

            Last_CarHit_Ground_force = force;
        }
    }

    /// <summary>
    /// Play Sidewall sound.
    /// </summary>
    public void PlaySideWall(Transform wheelTransform)
    {
        // Owner ID -1 never touches the sidewall counter or sound.
        if (car.CarOwnerID == -1)
            return;

        FMOD.Studio.PLAYBACK_STATE status;
        sidewallSound.getPlaybackState(out status);

        bool isStopped = (status == PLAYBACK_STATE.STOPPED);

        // Calls past four wheels are ignored. Example: wheel A arrives (1) and the sound starts;
        // wheel B arrives (2); A leaves (1); B leaves (0) and the sound fades out.
        if (WheelsOnSidewallCounter < 4)
        {
            WheelsOnSidewallCounter++;
            // The sound starts only on the first wheel, and only if the previous loop has fully
            // stopped after its fade.
            if (isStopped && WheelsOnSidewallCounter == 1)
            {
                sidewallSound.release();
                sidewallSound = RuntimeManager.CreateInstance(sideWallPatch);
                // Attached to the first wheel that arrived; UpdateSideWall moves it to whichever
                // wheel calls next.
                RuntimeManager.AttachInstanceToGameObject(sidewallSound, wheelTransform, thisRigidbody);
                sidewallSound.set3DAttributes(RuntimeUtils.To3DAttributes(wheelTransform));
                sidewallSound.setParameterByName("Speed", car.CurrentSpeed);
                sidewallSound.start();
            }
        }
    }

    /// <summary>
    /// Update Sidewall sound.
    /// </summary>
    public void UpdateSideWall(Transform wheelTransform)
    {
        // Does nothing once the loop is stopped, so it cannot start the sound; that is left to
        // PlaySideWall.
        if (car.CarOwnerID == -1)
            return;

        FMOD.Studio.PLAYBACK_STATE status;
        sidewallSound.getPlaybackState(out status);

        bool isStopped = (status == PLAYBACK_STATE.STOPPED);

        if (!isStopped)
        {
            // Re-attaches on every call, so the sound follows the wheel passed in most recently.
            RuntimeManager.AttachInstanceToGameObject(sidewallSound, wheelTransform, thisRigidbody);
            sidewallSound.set3DAttributes(RuntimeUtils.To3DAttributes(wheelTransform));
            sidewallSound.setParameterByName("Speed", car.CurrentSpeed);
        }

    }

    /// <summary>
    /// Stop Sidewall sound.
    /// </summary>
    public void StopSideWall()
    {
        
        // Stop calls for owner ID -1 are ignored, matching PlaySideWall, so the counter never
        // moves for those cars.
        if (car.CarOwnerID == -1)
            return;

        // The guard keeps the counter from going below zero when Stop is called more often than
        // Play.
        if (WheelsOnSidewallCounter > 0)
        {
            WheelsOnSidewallCounter--;
            if (WheelsOnSidewallCounter == 0)
            {
                // The loop fades out only when the last wheel leaves.
                sidewallSound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            }
        }
    }

    /// <summary>
    /// Play a Wall Scraping sound.
    /// </summary>
    public void PlayWallScraping(Transform sparcleLightTransform, float force)
    {
        // Unlike the sidewall loop, scraping uses no wheel counter: a new scrape starts only when
        // the previous one is fully stopped.
        if (car.CarOwnerID == -1)
            return;

        FMOD.Studio.PLAYBACK_STATE status;
        wallScrapingSound.getPlaybackState(out status);

        // While scraping is still playing, this call changes nothing; position and parameters
        // change through UpdateWallScraping.
        if (status == PLAYBACK_STATE.STOPPED)
        {
            wallScrapingSound.release();
            wallScrapingSound = RuntimeManager.CreateInstance(wallScrapingPatch);

            // Follows the spark transform passed in, not the car body.
            RuntimeManager.AttachInstanceToGameObject(wallScrapingSound, sparcleLightTransform, thisRigidbody);
            wallScrapingSound.set3DAttributes(RuntimeUtils.To3DAttributes(sparcleLightTransform));
            wallScrapingSound.setParameterByName("Force", force);
            wallScrapingSound.setParameterByName("Speed", car.CurrentSpeed);
            wallScrapingSound.start();
        }
    }
    /// <summary>
    /// Update a Wall Scraping sound.
    /// </summary>
    public void UpdateWallScraping(Transform sparcleLightTransform, float force)
    {
        // Like UpdateSideWall, it only adjusts a playing scrape and never starts one.
        if (car.CarOwnerID == -1)
            return;

        FMOD.Studio.PLAYBACK_STATE status;
        wallScrapingSound.getPlaybackState(out status);

        bool isStopped = (status == PLAYBACK_STATE.STOPPED);

        // Force and Speed are refreshed together so the event tracks contact strength and car
        // speed.
        if (!isStopped)
        {
            RuntimeManager.AttachInstanceToGameObject(wallScrapingSound, sparcleLightTransform, thisRigidbody);
            wallScrapingSound.set3DAttributes(RuntimeUtils.To3DAttributes(sparcleLightTransform));
            wallScrapingSound.setParameterByName("Force", force);
            wallScrapingSound.setParameterByName("Speed", car.CurrentSpeed);
        }
    }

    /// <summary>
    /// Stop a Wall Scraping sound.
    /// </summary>
    public void StopWallScraping()
    {
        // There is no owner-ID check here; the early exit depends only on the playbackState field.
        if (playbackState == FMOD.Studio.PLAYBACK_STATE.STOPPED)
            return;

        // Fades out rather than cutting off.
        wallScrapingSound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    /// <summary>
    /// Play Change Color sound.
    /// </summary>
    public void PlayOnceCatchColorSound()
    {
        // The catch sounds are never re-created, so calling start on the same instance replays it
        // rather than layering copies.
        if (car.CarOwnerID == -1)
            return;

        // catchSound exists for every owner ID, but owner ID -1 returns above.
        catchSound.start();
    }

    /// <summary>
    /// Play Change Color Again sound.
    /// </summary>
    public void PlayOnceCatchColorAgainSound()
    {
        // The early return also means catchAgainSound, which isn't created for owner ID -1, is
        // never started for such cars.
        if (car.CarOwnerID == -1)
            return;

        catchAgainSound.start();
    }

    /// <summary>
    /// Play Change Color Empty sound.
    /// </summary>
    public void PlayOnceCatchColorEmptySound()
    {
        // Same replay-the-one-instance behavior as the other catch sounds.
        if (car.CarOwnerID == -1)
            return;

        catchEmptySound.start();
    }

 

    /// <summary>
    /// Play nitro sound.
    /// </summary>
    public void PlayNitroSound()
    {
        // Owner ID -1 never plays nitro.
        if (car.CarOwnerID == -1)
            return;
        
        // Only the loop's state ends up in stage; the next check uses the isNitroPlaing flag
        // instead.
        nitroStart_LargeSound.getPlaybackState(out stage);
        nitroLoopSound.getPlaybackState(out stage);

        // Fires once per press: the flag stays set until StopNitroSound or a pause. Example: a
        // press at t=5.0 sets the timer to 5.3; a release and re-press at 5.2 fail 5.2 > 5.3 and
        // get the small start, while a re-press at 5.4 gets the large one. The timer counts from
        // the press, not the release.
        if (!isNitroPlaing && !IsColorDoesntMaterNitro)
        {
            // check if the time between player uses nitroboost is too small , then don't play long start
            if (Time.time > largeNitroStartTimer)
            {
                nitroStart_LargeSound.start();
            }
            else
            {
                nitroStart_SmallSound.start();
            }

            // The loop starts alongside either start sound; StopNitroSound stops only the loop,
            // and the start sounds are left to finish on their own.
            nitroLoopSound.start();
            isNitroPlaing = true;

            // break time between start_nitro must be 0.3 for long start
            largeNitroStartTimer = Time.time + 0.3f;
        }
    }

    /// <summary>
    /// Stop nitro sound.
    /// </summary>
    public void StopNitroSound()
    {
        // Clears the flag so the next PlayNitroSound can start again.
        if (car.CarOwnerID == -1)
            return;

        // Fades the loop out instead of cutting it.
        nitroLoopSound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        isNitroPlaing = false;
    }

    /// <summary>
    /// Play once antilag sound.
    /// </summary>
    public void PlayOnceAntilagSound(Transform exthaustTransform)
    {
        // Gated by hearing radius instead of owner ID, so NPC cars near a listener also play
        // antilag.
        if (!IsInHearingRadious)
            return;

        antiLagSound.getPlaybackState(out stage);

        // A new antilag plays only after the previous one has stopped; calls made meanwhile are
        // dropped.
        if (stage == PLAYBACK_STATE.STOPPED)
        {
            antiLagSound.release();
            antiLagSound = RuntimeManager.CreateInstance(antiLagPatch);

            // Follows the car body after it starts, with the exhaust transform giving only its
            // starting position.
            RuntimeManager.AttachInstanceToGameObject(antiLagSound, thisTransform, thisRigidbody);
            antiLagSound.set3DAttributes(RuntimeUtils.To3DAttributes(exthaustTransform));
            antiLagSound.start();
        }
    }

    /// <summary>
    /// Play once gear up sound.
    /// </summary>
    public void PlayOnceGearUpSound()
    {
        // Owner ID -1 gets no gear-up sound.
        if (car.CarOwnerID == -1)
            return;

        
        GearUpSound.getPlaybackState(out stage);

        // Overlapping gear changes are dropped until the current sound ends.
        if (stage == PLAYBACK_STATE.STOPPED)
        {
            GearUpSound.release();
            GearUpSound = RuntimeManager.CreateInstance(GearUpPatch);

            RuntimeManager.AttachInstanceToGameObject(GearUpSound, thisTransform, thisRigidbody);
            GearUpSound.set3DAttributes(RuntimeUtils.To3DAttributes(gameObject, thisRigidbody));
            GearUpSound.start();
        }
    }

    /// <summary>
    /// Play skidding sound.
    /// </summary>
    public void PlaySkiddingSound(Transform WheelTransform, float force)
    {
        // Only the hearing radius gates skidding, so NPC cars skid audibly when near a listener.
        if (!IsInHearingRadious)
            return;
        
        skiddingSound.getPlaybackState(out stage);

        // The instance is re-created only after it has stopped; otherwise the existing one is
        // reused below.
        if (stage == PLAYBACK_STATE.STOPPED)
        {
            skiddingSound.release();
            // The owner ID of -1 selects the NPC squeal event, the same choice made in Start for
            // that ID.
            skiddingSound =
                RuntimeManager.CreateInstance(car.CarOwnerID != -1
                    ? skiddingPatch
                    : skiddingNPCPatch);
        }
        
        // Attached to the car, with the wheel transform giving the starting position.
        RuntimeManager.AttachInstanceToGameObject(skiddingSound, thisTransform, thisRigidbody);
        skiddingSound.set3DAttributes(RuntimeUtils.To3DAttributes(WheelTransform));
        skiddingSound.setParameterByName("Force", force);

        // Only non-NPC cars send the Speed parameter.
        if (car.CarOwnerID != -1)
        {
            skiddingSound.setParameterByName("Speed", car.CurrentSpeed);
        }
        // Start is called even when the skid is already playing, and FMOD restarts a playing
        // instance, so each call replays the event from its beginning.
        skiddingSound.start();
    }

    /// <summary>
    /// Stop skidding sound.
    /// </summary>
    public void StopSkiddingSound()
    {
        // Has no owner or hearing check, so it fades the current skid out for any car.
        skiddingSound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        
    }

    /// <summary>
    /// Unlike the sidewall and scraping updates, this one also creates and starts a new skid when
    /// the last one has stopped. It then refreshes position and Force on every call, and Speed for
    /// non-NPC cars.
    /// </summary>
    public void UpdateSkiddingSoundParam(Transform WheelTransform, float force)
    {
        // Cars outside the hearing radius keep any skid already playing but get no updates.
        if (!IsInHearingRadious)
            return;
        
        skiddingSound.getPlaybackState(out stage);

        // If the skid has stopped, a fresh instance is started here, before its parameters are set
        // below.
        if (stage == PLAYBACK_STATE.STOPPED)
        {
            skiddingSound.release();
            skiddingSound =
                RuntimeManager.CreateInstance(car.CarOwnerID != -1
                    ? skiddingPatch
                    : skiddingNPCPatch);
            skiddingSound.start();
        }
        
        // The same attach and parameter steps as PlaySkiddingSound, but with no start() call for
        // an instance that is already playing.
        RuntimeManager.AttachInstanceToGameObject(skiddingSound, thisTransform, thisRigidbody);
        skiddingSound.set3DAttributes(RuntimeUtils.To3DAttributes(WheelTransform));
        skiddingSound.setParameterByName("Force", force);

        if (car.CarOwnerID != -1)
        {
            skiddingSound.setParameterByName("Speed", car.CurrentSpeed);
        }
    }
    
    

    /// <summary>
    /// Plays off track ride sound.
    /// </summary>
    public void PlayOffTrackRide(Transform wheelTransform)
    {
        // Mirrors PlaySideWall with its own counter: up to four wheels, and the sound starts on
        // the first wheel only if stopped.
        if (car.CarOwnerID == -1)
            return;

        FMOD.Studio.PLAYBACK_STATE status;
        offTrackRideSound.getPlaybackState(out status);

        bool isStopped = (status == PLAYBACK_STATE.STOPPED);
        // Calls past four wheels are ignored, so Stop calls past four have no matching increment
        // to undo.
        if (WheelsOffTrackCounter < 4)
        {
            WheelsOffTrackCounter++;
            // Attached to the first wheel that leaves the track.
            if (isStopped && WheelsOffTrackCounter == 1)
            {
                offTrackRideSound.release();
                offTrackRideSound = RuntimeManager.CreateInstance(offTrackRidePatch);
                RuntimeManager.AttachInstanceToGameObject(offTrackRideSound, wheelTransform, thisRigidbody);
                offTrackRideSound.set3DAttributes(RuntimeUtils.To3DAttributes(wheelTransform));
                offTrackRideSound.setParameterByName("Speed", car.CurrentSpeed);
                offTrackRideSound.start();
            }
        }
    }

    /// <summary>
    /// Update off track ride sound.
    /// </summary>
    public void UpdateOffTrackRide(Transform wheelTransform)
    {
        // Only moves and re-parameterizes a playing loop; it never starts one.
        if (car.CarOwnerID == -1)
            return;

        FMOD.Studio.PLAYBACK_STATE status;
        offTrackRideSound.getPlaybackState(out status);

        bool isStopped = (status == PLAYBACK_STATE.STOPPED);

        // Re-attaches to the wheel passed in, so the loop follows the most recent caller.
        if (!isStopped)
        {
            RuntimeManager.AttachInstanceToGameObject(offTrackRideSound, wheelTransform, thisRigidbody);
            offTrackRideSound.set3DAttributes(RuntimeUtils.To3DAttributes(wheelTransform));
            offTrackRideSound.setParameterByName("Speed", car.CurrentSpeed);
        }
    }

    /// <summary>
    /// Stop off track ride sound.
    /// </summary>
    public void StopOffTrackRide()
    {
        // Mirrors StopSideWall: the count is decremented, and the loop fades out only when it
        // reaches zero.
        if (car.CarOwnerID == -1)
            return;

        // The guard keeps the counter from going below zero.
        if (WheelsOffTrackCounter > 0)
        {
            WheelsOffTrackCounter--;
            if (WheelsOffTrackCounter == 0)
            {
                // The fade-out runs only when the last off-track wheel returns.
                offTrackRideSound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            }
        }
    }

    /// <summary>
    /// Runs on TickingMachine's pause event and cuts the listed sounds off at once without
    /// releasing them. The two nitro start sounds, the car-to-car hit and the catch-again and
    /// catch-empty sounds are not in this list.
    /// </summary>
    private void OnPauseGame(float deltaTime)
    {
        nitroLoopSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        antiLagSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        skiddingSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        CarHit_GroundSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        CarHit_WallSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        catchSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        wallScrapingSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        GearUpSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        sidewallSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        offTrackRideSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);

        // Cleared so PlayNitroSound can start the loop again after the pause; the wheel counters
        // keep their values.
        isSkiddingPlaing = false;
        isNitroPlaing = false;
    }
    
    /// <summary>
    /// Stops and then releases every instance this class created. It also unsubscribes from
    /// TickingMachine's static events, which would otherwise keep calling this destroyed component.
    /// </summary>
    void OnDestroy()
    {
        // Stopping with IMMEDIATE before release cuts each sound off rather than letting it play
        // out.
        nitroStart_LargeSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        nitroStart_SmallSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        nitroLoopSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        
        nitroStart_LargeSound.release();
        nitroStart_SmallSound.release();
        nitroLoopSound.release();
        
        antiLagSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        antiLagSound.release();
        
        skiddingSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        skiddingSound.release();
        
        CarHit_GroundSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        CarHit_GroundSound.release();
        
        CarHit_WallSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        CarHit_WallSound.release();
        
        CarHit_CarSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        CarHit_CarSound.release();
        
        catchSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        catchSound.release();
        catchAgainSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        catchAgainSound.release();
        catchEmptySound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        catchEmptySound.release();
        
        wallScrapingSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        wallScrapingSound.release();
        
        GearUpSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        GearUpSound.release();
        
        sidewallSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        sidewallSound.release();
        
        offTrackRideSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        offTrackRideSound.release();
        isSkiddingPlaing = false;
        isNitroPlaing = false;
        
        // Matches the two subscriptions made in Start.
        TickingMachine.OneFifthSecTick -= NewUpdate;
        TickingMachine.OnPauseGame -= OnPauseGame;
    }

    #endregion AudioApi
}

/*
 * Puts a car back on the track at its last waypoint and keeps it out of collisions with other cars
 * while it rejoins. Awake collects sibling components and every child collider, and Start keeps
 * only the colliders then on the normal car layer: these are the only ones ever moved between
 * layers. A 1 Hz tick watches for a tilted, slow, airborne car and later ends the immunity.
 * ResetCar, guarded by flippingInProgress and the race timer, starts a coroutine that moves,
 * aligns and stops the car over three physics steps. ChangeCarLayer(true) applies the immune look
 * and layer, and ChangeCarLayer(false) restores the layer only once no other car is near.
 */
using System.Collections;
using UnityEngine;
using UnityStandardAssets.Utility;
using SGP;

namespace UnityStandardAssets.Vehicles.Car {
  public class CarResetScript : MonoBehaviour {
    [SerializeField]
    private float autoresetTime = 5f;

    private Vector3 posFromWaypoint;
    private Quaternion rotNormalToGround;
    private WaypointProgressTracker waypointSystem;
    private Rigidbody rb;
    private FlightScript flyControl;
    private bool flippingInProgress;
    /// <summary>
    /// Height above the track hit point at which a reset car is placed; the downward ray also
    /// starts at twice this above the waypoint.
    /// </summary>
    private float spawnDistance = 1.2f;
    private RaycastHit trackHit;
    private RaycastHit carHit;
    /// <summary>
    /// Time before which a key reset is refused and flippingInProgress is kept; the reset coroutine
    /// sets it 3 seconds after it ends.
    /// </summary>
    private float trashhold;
    [SerializeField]
    private Collider[] collidersTab;
    /// <summary>
    /// Sized to all child colliders, but only the first filtedCollidersCounter entries are filled,
    /// so every loop over it stops at the counter.
    /// </summary>
    [SerializeField]
    public Collider[] filtredCollidersTab;
    private int filtedCollidersCounter;
    private CarController car;
    private Transform myTransform;

    void Awake() {
      waypointSystem = gameObject.GetComponent<WaypointProgressTracker>();
      rb = gameObject.GetComponent<Rigidbody>();
      flyControl = gameObject.GetComponent<FlightScript>();
      car = gameObject.GetComponent<CarController>();
      // Only cars with owner ID -1 get their CarAIControl reference here, and only they are reset
      // automatically in NewOneHzUpdate.
      if (car.CarOwnerID == -1) {
        car.CarAi = car.GetComponent<CarAIControl>();
      }
      myTransform = transform;
      collidersTab = GetComponentsInChildren<Collider>();
      AllMaterials = GetComponentsInChildren<MaterialCeeper>();
    }
    private void Start() {
      filtredCollidersTab = new Collider[collidersTab.Length];
      filtedCollidersCounter = 0;
      for (int i = 0; i < collidersTab.Length; i++) {
        // The layer is read once, at Start. For example, with 5 colliders of which 3 are on the
        // normal layer, entries 0 to 2 are filled, the counter is 3 and entries 3 and 4 stay null.
        if (collidersTab[i].gameObject.layer == LayerMask.NameToLayer(NormalCarLayer)) {
          filtredCollidersTab[filtedCollidersCounter++] = collidersTab[i];
        }
      }
      // Both handlers are removed again in OnDestroy.
      TickingMachine.OneHzTick += NewOneHzUpdate;
      TickingMachine.FixedTick += NewFixedUpdate;

      flippingInProgress = false;
      trashhold = 0;
      layerChangeBackTrashhold = 0f;
      collidersTab = GetComponentsInChildren<Collider>();
      IsImmune = false;
      // Undoes what EliminateCar sets: the smoke is stopped and every MaterialCeeper goes back to
      // its starting materials.
      brokenEngine_particle.Stop();
      for (int i = 0; i < AllMaterials.Length; i++) {
        AllMaterials[i].BackToStartingMaterials();
      }
    }
    private void OnDestroy() {
      TickingMachine.OneHzTick -= NewOneHzUpdate;
      TickingMachine.FixedTick -= NewFixedUpdate;
    }
    private void NewFixedUpdate(float deltaTime) {
      // The body collider gets gripyMaterial while airborne and normalMaterial otherwise,
      // reapplied on every fixed tick.
      caroseria.material = flyControl.IsFlying ? gripyMaterial : normalMaterial;
    }

    private void NewOneHzUpdate(float deltaTime) {
      // While a reset is in progress, the tick only clears flippingInProgress once Time.time
      // passes trashhold; no new automatic reset is checked.
      if (flippingInProgress) {
        if (Time.time > trashhold) {
          flippingInProgress = false;
        }

      }
      else {
        // The angle between world down and the car's down exceeds 45 degrees once the car tilts
        // more than 45 degrees from upright. Together with a speed below 10, owner -1 cars are
        // reset after 0.5 s, and any car with a HUD is shown the reset tutorial.
        if (flyControl.IsFlying && Vector3.Angle(-Vector3.up, -myTransform.up) > 45) {
          if (rb.velocity.magnitude < 10) {
            if (car.CarOwnerID == -1) {
              Invoke("ResetCar", 0.5f);
            }

            if (car.Hud) {
              car.Hud.ShowResetTutorial(true);
            }
          }
        }
      }
      // The immunity deadline is checked only once per second, so the immunity can last up to
      // about a second past layerChangeTime.
      if (IsImmune && Time.time > layerChangeBackTrashhold) {
        ChangeCarLayer(false);
      }
    }

    public void ResetCarByKey() {
      // A key reset needs at least 3 seconds since the last reset finished, no reset in progress
      // and a running race timer.
      if (Time.time > trashhold && !flippingInProgress && car.GameState.IsTimerRunning) {
        ResetCar();
      }
    }
    /// <summary>
    /// The trigger path skips the trashhold wait; ResetCar still applies its own guards after the
    /// 0.01 s delay.
    /// </summary>
    public void ResetCarByResetTrigger() {
      if (car.Hud) {
        car.Hud.ShowResetTutorial(true);
      }
      Invoke("ResetCar", 0.01f);
    }
    /// <summary>
    /// Runs over three physics steps: it moves and orients the car at the waypoint, aligns it to
    /// the track and brakes it, then clears velocities on each step and arms the 3 s key cooldown.
    /// </summary>
    IEnumerator ResetCarProces() {
      var fixedUpdateWait = new WaitForFixedUpdate();
      rotNormalToGround = Quaternion.Euler(0, 0, 0);


      if (car.CarOwnerID != -1) {
        car.Hud.ShowResetingHint();
        car.CarCamera.StopShakeCameraEffect();
      }
      // The car is made immune before it is moved, so it can appear inside another car without
      // colliding with it.
      ChangeCarLayer(true);
      posFromWaypoint = waypointSystem.LastPoint.position;

      Quaternion waypointOrient = Quaternion.LookRotation(waypointSystem.LastPoint.direction, Vector3.up);
      myTransform.rotation = waypointOrient;
      rb.velocity = Vector3.zero;
      rb.angularVelocity = Vector3.zero;

      // The ray starts 2.4 above the waypoint and reaches 10 down against TrackLayers. A hit at y
      // 5 puts the car at y 6.2. On a miss the car keeps its position and only gets the waypoint
      // rotation.
      if (Physics.Raycast(new Vector3(posFromWaypoint.x, posFromWaypoint.y + 2 * spawnDistance, posFromWaypoint.z), -Vector3.up, out trackHit, 10, TrackLayers)) {
        posFromWaypoint.y = trackHit.point.y + spawnDistance;
        myTransform.position = posFromWaypoint;
      }

      // One physics step passes so the new transform is applied before the car is aligned and
      // braked.
      yield return fixedUpdateWait;
      // Aligns the car's up with the track normal from the ray, so it sits flat on a slope. If the
      // ray missed, trackHit still holds the normal from an earlier reset.
      myTransform.rotation = Quaternion.FromToRotation(myTransform.up, trackHit.normal) * myTransform.rotation;
      // All four wheels lose motor torque and get 1200 brake torque, so the car does not roll off
      // after landing.
      car.m_WheelColliders[0].motorTorque = 0;
      car.m_WheelColliders[1].motorTorque = 0;
      car.m_WheelColliders[2].motorTorque = 0;
      car.m_WheelColliders[3].motorTorque = 0;
      car.m_WheelColliders[0].brakeTorque = 1200;
      car.m_WheelColliders[1].brakeTorque = 1200;
      car.m_WheelColliders[2].brakeTorque = 1200;
      car.m_WheelColliders[3].brakeTorque = 1200;
      rb.velocity = Vector3.zero;
      rb.angularVelocity = Vector3.zero;
      rb.velocity.Set(0, 0, 0);
      rb.angularVelocity.Set(0, 0, 0);
      // Velocities are cleared again after each later physics step, because contact with the track
      // can give the car motion again.
      yield return fixedUpdateWait;
      car.IsRidingForward = true;
      rb.velocity = Vector3.zero;
      rb.angularVelocity = Vector3.zero;
      rb.velocity.Set(0, 0, 0);
      rb.angularVelocity.Set(0, 0, 0);
      yield return fixedUpdateWait;
      // The key reset stays blocked for 3 seconds from here.
      trashhold = Time.time + 3f;
      rb.velocity = Vector3.zero;
      rb.angularVelocity = Vector3.zero;
      rb.velocity.Set(0, 0, 0);
      rb.angularVelocity.Set(0, 0, 0);
      if (car.Hud) {
        car.Hud.ShowResetTutorial(false);
      }
      lapProgressAfter = car.ProgressTracker.LapProgress;
    }
    /// <summary>
    /// Seconds an immunity lasts before ChangeCarLayer(false) is tried.
    /// </summary>
    float layerChangeTime = 5f;
    public void ResetCar() {

      // A reset already in progress, or a stopped race timer, makes the call do nothing, so
      // repeated Invoke calls start only one reset.
      if (flippingInProgress) return;

      if (!car.GameState.IsTimerRunning) return;

      flippingInProgress = true;

      lapProgressBefore = car.ProgressTracker.LapProgress;

      // The reset sound plays only for cars with owner ID 0 or above, and not while the race is
      // ending.
      if (!car.GameState.IsRaceEnding && car.CarOwnerID >= 0) {
        car.GameState.globalSoundsController.PlayOnceCarReset();
      }
      car.IsRidingForward = true;
      StartCoroutine(ResetCarProces());
    }

    /// <summary>
    /// Same as immunity but with no timer, so the car stays non-colliding and keeps the immune
    /// look: an immunity still running from a reset is ended without restoring the car.
    /// </summary>
    public void EliminateCar() {
      IsImmune = false;
      if (collisionCheck != null) StopCoroutine(collisionCheck);
      for (int i = 0; i < AllMaterials.Length; i++) {
        AllMaterials[i].SwitchMaterialsTo(immuteMaterial);
          }
      for (int i = 0; i < filtedCollidersCounter; i++) {
        if (filtredCollidersTab[i]) {
          filtredCollidersTab[i].gameObject.layer = LayerMask.NameToLayer(NotCollideCarLayer);
        }
      }
      brokenEngine_particle.Play();
    }
    /// <summary>
    /// Puts the car's colliders on the non-colliding layer without a deadline or any look change.
    /// IsImmune stays false, so the 1 Hz tick never moves them back.
    /// </summary>
    public void SetCarImmuneAfterFinish() {
      IsImmune = false;
      if (collisionCheck != null) StopCoroutine(collisionCheck);
      for (int i = 0; i < filtedCollidersCounter; i++) {
        if (filtredCollidersTab[i]) {
          filtredCollidersTab[i].gameObject.layer = LayerMask.NameToLayer(NotCollideCarLayer);
        }
      }
    }
        /// <summary>
        /// True from ChangeCarLayer(true) until the layer is restored. The 1 Hz tick reads it to
        /// decide whether to try ending the immunity.
        /// </summary>
        public bool IsImmune;
    [SerializeField]
    private string NormalCarLayer = "Car";
    [SerializeField]
    private string NotCollideCarLayer = "CarNotCollide";

    [SerializeField]
    private LayerMask TrackLayers;
    [SerializeField]
    private PhysicMaterial normalMaterial, gripyMaterial;
    [SerializeField]
    private Collider caroseria;

    private MaterialCeeper[] AllMaterials;
    [SerializeField]
    private Material immuteMaterial;
    [SerializeField]
    private ParticleSystem brokenEngine_particle;
    /// <summary>
    /// Time at which the immunity may end; it is 0 when no immunity is pending.
    /// </summary>
    private float layerChangeBackTrashhold;
    private float lapProgressBefore;
    private float lapProgressAfter;
    private Coroutine collisionCheck;

    /// <summary>
    /// SetImmune true switches the materials and layers and sets the deadline. False restores the
    /// materials at once, but the layers only when no other car is within the sphere test, and
    /// otherwise hands off to CollisionCheck.
    /// </summary>
    public void ChangeCarLayer(bool SetImmune) {
      // A CollisionCheck still polling belongs to the earlier immunity: only one runs at a time.
      if (collisionCheck != null) StopCoroutine(collisionCheck);
      if (SetImmune) {
        for (int i = 0; i < AllMaterials.Length; i++) {
          AllMaterials[i].SwitchMaterialsTo(immuteMaterial);
        }
      IsImmune = true;
      for (int i = 0; i < filtedCollidersCounter; i++) {
        if (filtredCollidersTab[i]) {
          filtredCollidersTab[i].gameObject.layer = LayerMask.NameToLayer(NotCollideCarLayer);
        }
      }
      layerChangeBackTrashhold = Time.time + layerChangeTime;
      }
      else {
        for (int i = 0; i < AllMaterials.Length; i++) {
          AllMaterials[i].BackToStartingMaterials();
        }
        // Sphere of radius 4 cast 4 down from 2 above the car, against the normal car layer only;
        // a cast misses what overlaps its starting sphere, so that sphere is checked as well.
        // This car's colliders are on the other layer, so only other cars are found.
        if (Physics.CheckSphere(new Vector3(myTransform.position.x, myTransform.position.y + 2, myTransform.position.z), 4, 1 << LayerMask.NameToLayer(NormalCarLayer)) || Physics.SphereCast(new Vector3(myTransform.position.x, myTransform.position.y + 2, myTransform.position.z), 4, -myTransform.up, out carHit, 4, 1 << LayerMask.NameToLayer(NormalCarLayer))) {
          // IsImmune stays true while the coroutine polls, so each later 1 Hz tick calls this
          // method again, which stops the coroutine and starts a new one.
          collisionCheck = StartCoroutine(CollisionCheck());
        }
        else {
          IsImmune = false;
          ChangeNormalAllColliders();
        }
      }
    }

    /// <summary>
    /// Tests every 0.25 s with the same sphere test as ChangeCarLayer and restores the normal layer
    /// on the first test that finds no other car.
    /// </summary>
    IEnumerator CollisionCheck() {
      while (Physics.CheckSphere(new Vector3(myTransform.position.x, myTransform.position.y + 2, myTransform.position.z), 4, 1 << LayerMask.NameToLayer(NormalCarLayer)) || Physics.SphereCast(new Vector3(myTransform.position.x, myTransform.position.y + 2, myTransform.position.z), 4, -myTransform.up, out carHit, 4, 1 << LayerMask.NameToLayer(NormalCarLayer))) {
        yield return new WaitForSeconds(0.25f);
      }
      IsImmune = false;
      ChangeNormalAllColliders();
      yield return null;
    }

    /// <summary>
    /// Only the filtered colliders go back to the normal layer. Setting the deadline to 0 marks
    /// that no immunity is pending.
    /// </summary>
    private void ChangeNormalAllColliders() {
      for (int i = 0; i < filtedCollidersCounter; i++) {
        if (filtredCollidersTab[i]) {
          filtredCollidersTab[i].gameObject.layer = LayerMask.NameToLayer(NormalCarLayer);
        }
      }
      layerChangeBackTrashhold = 0;
    }
  }
}

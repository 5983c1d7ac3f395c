/*
 * Drives a car follow camera. FollowTarget either moves and turns the rig smoothly toward the
 * target's heading or velocity, or, in the static mode, snaps to the car's pose and pushes ahead
 * by speed. NewUpdate is subscribed to TickingMachine.Tick in Start and removed in OnDestroy. Each
 * tick it sets the field of view from speed plus a nitro blend, and tilts and lifts the pivot as
 * speed rises. SetNitroFov sets nitroFlag and resets the opposite blend timer, which NewUpdate
 * then advances.
 */
using System;
using SGP;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
namespace UnityStandardAssets.Cameras
{
    public class AutoCam_ER : PivotBasedCamera_Rig
    {
        [SerializeField]
        public float m_MoveHorizontalSpeed = 45f;
        [SerializeField]
        public float m_MoveVerticalSpeed = 24f;
        [SerializeField]
        public float m_TurnSpeed = 15f;
        [SerializeField]
        public float m_RollSpeed = 20f;
        [SerializeField]
        public bool m_FollowVelocity = true;
        [SerializeField]
        public bool m_FollowTilt = true;
        [SerializeField]
        public float m_SpinTurnLimit = 90f;
        [SerializeField]
        public float m_TargetVelocityLowerLimit = 4f;
        [SerializeField]
        private float m_SmoothTurnTime = 0.25f;
        public float minFOV = 50f;
        public float maxFOV = 75f;
        public float nitroFOV = 85f;
        [SerializeField]
        private float maxPivotRot = 13f;
        [SerializeField]
        private float maxPivotUp = 2.5f;
        [SerializeField]
        [Range(25f, 60f)]
        private float cameraSpeedfactor = 40f;
        [SerializeField]
        private float currentSpeedFov;
        [SerializeField]
        public bool IsCarStaticCamera;
        public bool IsSpeedFovChangeAvalible = true;
        private CarEngine targetEngine;
        private CarController targetCar;
        [HideInInspector]
        public Camera CameraToSteer;
        private Vector3 m_RollUp = Vector3.up;
        private float m_LastFlatAngle;
        private float m_CurrentTurnAmount;
        private float m_TurnSpeedVelocityChange;
        public float FotoModeInputX;
        public float FotoModeInputY;
        [SerializeField]
        private float nitroInLerpTimeAmount = 1f;
        [SerializeField]
        private float nitroOutLerpTimeAmount = 2f;
        /// <summary>
        /// Blend progress toward the boosted view, kept at or below 1 by the sine step;
        /// SetNitroFov(false) zeroes it so the next boost starts over.
        /// </summary>
        private float FromNormalToNitroLerpTime;
        private float FromNitroToNormalLerpTime;
        [SerializeField]
        private bool nitroFlag;
        [SerializeField]
        private CarCameraController carCameraController;

        protected override void Awake()
        {
            base.Awake();
            CameraToSteer = m_Cam.GetComponent<Camera>();
            carCameraController = GetComponent<CarCameraController>();
        }

        protected override void Start()
        {
            base.Start();
            TickingMachine.Tick += NewUpdate;
            // The target must carry a CarController, since NewUpdate and the static mode read
            // targetCar.
            targetEngine = m_Target.GetComponent<CarEngine>();
            targetCar = m_Target.GetComponent<CarController>();
            currentSpeedFov = minFOV;
        }

        protected void OnDestroy() => TickingMachine.Tick -= NewUpdate;

        protected override void FollowTarget(float deltaTime)
        {
            if (deltaTime <= 0 || m_Target == null)
                return;
            Vector3 forward = m_Target.forward;
            Vector3 axis = m_Target.up;
            // With velocity following, the rig aims along the rigidbody's velocity only above
            // m_TargetVelocityLowerLimit and otherwise along the target's forward; up is world up
            // in both cases.
            if (m_FollowVelocity && Application.isPlaying)
            {
                if (targetRigidbody.velocity.magnitude > m_TargetVelocityLowerLimit)
                {
                    forward = targetRigidbody.velocity.normalized;
                    axis = Vector3.up;
                }
                else
                    axis = Vector3.up;
                m_CurrentTurnAmount = Mathf.SmoothDamp(m_CurrentTurnAmount, 1f, ref m_TurnSpeedVelocityChange, m_SmoothTurnTime);
            }
            else
            {
                // Heading yaw in degrees on the ground plane; forward (1,0,0) gives 90.
                float currentFlatAngle = Mathf.Atan2(forward.x, forward.z) * Mathf.Rad2Deg;
                if (m_SpinTurnLimit > 0)
                {
                    // Degrees per second turned since last frame; t is 1 at or below 75% of the
                    // limit and 0 at or above it. With limit 90, 67.5 gives 1, 80 about 0.44 and
                    // 90 gives 0.
                    float spinSpeed = Mathf.Abs(Mathf.DeltaAngle(m_LastFlatAngle, currentFlatAngle)) / deltaTime;
                    float t = Mathf.InverseLerp(m_SpinTurnLimit, m_SpinTurnLimit * 0.75f, spinSpeed);
                    // A falling turn amount settles in 0.1 s, a rising one in 1 s.
                    float turnReactTime = m_CurrentTurnAmount > t ? 0.1f : 1f;
                    if (Application.isPlaying)
                        m_CurrentTurnAmount = Mathf.SmoothDamp(m_CurrentTurnAmount, t, ref m_TurnSpeedVelocityChange, turnReactTime);
                    else
                        m_CurrentTurnAmount = t;
                }
                else
                    m_CurrentTurnAmount = 1f;
                m_LastFlatAngle = currentFlatAngle;
            }
            if (!IsCarStaticCamera)
            {
                // Each axis covers deltaTime*speed of the remaining gap; at 60 fps and 45 that is
                // 0.75. Lerp clamps the fraction at 1, so long frames snap to the target.
                float x = Mathf.Lerp(transform.position.x, m_Target.position.x, deltaTime * m_MoveHorizontalSpeed);
                float y = Mathf.Lerp(transform.position.y, m_Target.position.y, deltaTime * m_MoveVerticalSpeed);
                float z = Mathf.Lerp(transform.position.z, m_Target.position.z, deltaTime * m_MoveHorizontalSpeed);
                transform.position = new Vector3(x, y, z);
            }
            else
            {
                // With factor 120 the fraction reaches 1 at any frame of 1/120 s or longer, so the
                // rig usually sits on the target.
                float x = Mathf.Lerp(transform.position.x, m_Target.position.x, deltaTime * 120f);
                float y = Mathf.Lerp(transform.position.y, m_Target.position.y, deltaTime * 120f);
                float z = Mathf.Lerp(transform.position.z, m_Target.position.z, deltaTime * 120f);
                transform.position = new Vector3(x, y, z);
                // transform.forward here is still last frame's rotation, because the rotation is
                // set further down.
                transform.position += transform.forward * targetCar.M_Rigidbody.velocity.magnitude / cameraSpeedfactor;
            }
            if (!m_FollowTilt)
            {
                // Without tilt the heading is flattened. If that leaves a near-zero vector (target
                // facing straight up or down), the current forward is kept so LookRotation gets a
                // usable direction.
                forward.y = 0.0f;
                if (forward.sqrMagnitude < float.Epsilon)
                    forward = transform.forward;
            }
            if (!IsCarStaticCamera)
            {
                // The up vector slerps toward axis, or stays world up when m_RollSpeed is zero or
                // below.
                m_RollUp = m_RollSpeed <= 0.0 ? Vector3.up : Vector3.Slerp(m_RollUp, axis, m_RollSpeed * deltaTime);
                // turnStep is also the slerp fraction for the free-look yaw and pitch below.
                float turnStep = m_TurnSpeed * deltaTime * 0.5f;
                Quaternion lookRotation = Quaternion.LookRotation(forward, m_RollUp);
                transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, turnStep);
                if (LevelParameters.SelectedController == LevelParameters.SteeringControllerEnum.Keyboard)
                {
                    // With keyboard and no horizontal input, the step shrinks to deltaTime*0.01,
                    // which also slows the pitch below.
                    if (Mathf.Abs(FotoModeInputX) == 0f)
                        turnStep = deltaTime * 0.01f;
                    FotoModeInputX = Mathf.Clamp(FotoModeInputX, -1f, 1f);
                    Vector3 angles = transform.rotation.eulerAngles;
                    // The target yaw is the current yaw plus 330 times the input. Slerp takes the
                    // short way, so input 1 turns the camera 30 degrees back rather than 330
                    // forward.
                    Quaternion yawRotation = Quaternion.Euler(angles.x, 330f * FotoModeInputX + angles.y, angles.z);
                    transform.rotation = Quaternion.Slerp(transform.rotation, yawRotation, turnStep);
                }
                else
                {
                    Vector3 angles = transform.rotation.eulerAngles;
                    Quaternion yawRotation = Quaternion.Euler(angles.x, 330f * FotoModeInputX + angles.y, angles.z);
                    transform.rotation = Quaternion.Slerp(transform.rotation, yawRotation, turnStep);
                }
                // Vertical input within ±0.1 is ignored.
                if (Mathf.Abs(FotoModeInputY) <= 0.1f)
                    return;
                Vector3 eulerAngles = transform.rotation.eulerAngles;
                // Pitch offset is input*45 with a floor of -35; the 360 ceiling is above 45 and
                // never binds. Input -1 gives -35, and input 1 gives 45.
                Quaternion pitchRotation = Quaternion.Euler(Mathf.Clamp(FotoModeInputY * 45f, -35f, 360f) + eulerAngles.x, eulerAngles.y, eulerAngles.z);
                transform.rotation = Quaternion.Slerp(transform.rotation, pitchRotation, turnStep);
            }
            else
            {
                // Rotation copies the target every frame. Side look blends toward the car's right
                // for positive X and left otherwise; with only Y input the fraction is zero.
                transform.rotation = m_Target.rotation;
                if (FotoModeInputX != 0f || FotoModeInputY != 0f)
                {
                    Quaternion sideLook = Quaternion.LookRotation(m_Target.right * (FotoModeInputX > 0.0 ? 1 : -1), Vector3.up);
                    transform.rotation = Quaternion.Lerp(transform.rotation, sideLook, m_TurnSpeed * Mathf.Abs(FotoModeInputX) * deltaTime);
                }
            }
        }

        /// <summary>
        /// With no target FollowTarget returns at once, but NewUpdate keeps using the car cached in
        /// Start.
        /// </summary>
        public void DropTarget() => m_Target = null;

        private void NewUpdate(float deltaTime)
        {
            if (IsSpeedFovChangeAvalible)
            {
                // Speed ratio is eased by a sine. At half speed the ease is 0.707 and the FOV is
                // about 67.7, and the boost adds nitroFOV-maxFOV (10) on top.
                float t = targetCar.CurrentSpeed / targetCar.MaxSpeed;
                float speedEase = Mathf.Sin(t * Mathf.PI * 0.5f);
                float speedFov = Mathf.Lerp(minFOV, maxFOV, speedEase);
                float boostFov = speedFov + (nitroFOV - maxFOV);
                if (nitroFlag)
                {
                    // The blend reads the timer before it advances, so the first boosted tick
                    // shows the plain speed FOV.
                    currentSpeedFov = Mathf.Lerp(speedFov, boostFov, FromNormalToNitroLerpTime);
                    if (FromNormalToNitroLerpTime < 1f)
                    {
                        // The timer steps by frame time over nitroInLerpTimeAmount and then passes
                        // through a sine, which speeds it up and keeps it at or below 1.
                        FromNormalToNitroLerpTime += Time.deltaTime / nitroInLerpTimeAmount;
                        FromNormalToNitroLerpTime = Mathf.Sin(FromNormalToNitroLerpTime * Mathf.PI * 0.5f);
                    }
                }
                else
                {
                    // This starts from the last applied FOV, so a boosted view eases back over
                    // nitroOutLerpTimeAmount.
                    currentSpeedFov = Mathf.Lerp(currentSpeedFov, speedFov, FromNitroToNormalLerpTime);
                    if (FromNitroToNormalLerpTime < 1f)
                    {
                        FromNitroToNormalLerpTime += Time.deltaTime / nitroOutLerpTimeAmount;
                        FromNitroToNormalLerpTime = Mathf.Sin(FromNitroToNormalLerpTime * Mathf.PI * 0.5f);
                    }
                }
                CameraToSteer.fieldOfView = currentSpeedFov;
            }
            else
                CameraToSteer.fieldOfView = minFOV;
            if (IsCarStaticCamera)
                return;
            // Pivot pitch runs from maxPivotRot at rest to -0.5 at top speed; half speed gives
            // 6.25 degrees.
            m_Pivot.transform.localRotation = Quaternion.AngleAxis(Mathf.Lerp(maxPivotRot, -0.5f, targetCar.CurrentSpeed / targetCar.MaxSpeed), Vector3.right);
            Vector3 localPosition = m_Pivot.transform.localPosition;
            // Pivot height runs from the current camera mode's preset height at rest toward
            // maxPivotUp at top speed.
            localPosition.y = Mathf.Lerp(targetCar.CameraPositions[carCameraController.currentCameraMode].localPosition.y, maxPivotUp, targetCar.CurrentSpeed / targetCar.MaxSpeed);
            m_Pivot.transform.localPosition = localPosition;
        }

        public void SetNitroFov(bool On)
        {
            if (On)
            {
                // Turning nitro on is ignored while the speed FOV is off, but turning it off
                // always applies.
                if (!IsSpeedFovChangeAvalible)
                    return;
                FromNitroToNormalLerpTime = 0.0f;
                nitroFlag = true;
            }
            else
            {
                FromNormalToNitroLerpTime = 0.0f;
                nitroFlag = false;
            }
        }
    }
}

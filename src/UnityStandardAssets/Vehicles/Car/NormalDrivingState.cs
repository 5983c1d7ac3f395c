/*
 * Drives an AI car on each physics tick. It blends points from the AI controller's track slices
 * into a target, steers toward it with Atan2, and turns a desired speed into throttle or brake
 * through ExecuteInput. The desired speed comes from a rubber-banding modifier, derived from the
 * gap to the closer player in track units, and is blended toward a cautious speed on sharp turns
 * or spins. Collision contacts and front raycasts share the avoidance fields m_AvoidOtherCarTime,
 * m_AvoidOtherCarSlowdown and m_AvoidPathOffset, which the fixed tick reads to slow down and
 * sidestep. A stuck counter fed by collisions and sensors is checked every frame and resets the
 * car once it passes its threshold or the tracker reports wrong way.
 */
using Assets.Scripts.AI;
using DG.Tweening;
using SGP;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityStandardAssets.Utility;

namespace UnityStandardAssets.Vehicles.Car {
    public class NormalDrivingState : SteeringBehaviour {

        public NormalDrivingState (Transform transform, CarController carController, CarAIControl aiControl,
            Rigidbody rigidbody, BotRubberbandingSettings rubberbandingSettings) :
            base (carController, aiControl, rigidbody) {

            _transform = transform;
            // The controller and rigidbody handed to the base constructor are replaced here by the
            // AI controller's own carController and m_Rigidbody, so those two constructor
            // arguments end up unused.
            AIController = aiControl;
            m_CarController = AIController.carController;
            m_Rigidbody = AIController.m_Rigidbody;
            RaycastObsticlesMask = AIController.RaycastObsticlesMask;
            RaycastOponentsMask = AIController.RaycastOponentsMask;
            LineAndCollectibleMask = AIController.LineAndCollectibleMask;
            waypointProgressTracker = AIController.waypointProgressTracker;
            // Starts with reachTarget cleared, so the stop check at the end of the fixed tick only
            // fires through the threshold rule until ReachTarget(true) is called.
            ReachTarget (false);
            frontSensorAngle = AIController.frontSensorAngle;
            collectibleDetectorRadious = AIController.collectibleDetectorRadious;
            minCollectibleDistToTurnFactor = AIController.minCollectibleDistToTurnFactor;
            catchCollectibleDist = AIController.catchCollectibleDist;
            reseter = AIController.reseter;
            // This is only the initial value; every driving fixed tick recomputes desiredSpeed
            // from MaxCarSpeed.
            desiredSpeed = m_CarController.MaxSpeed;
            SetRubberbandingSettings (rubberbandingSettings);
            // Assumes the car has at least two wheel colliders, taking indices 0 and 1.
            leftWheelColPos = m_CarController.m_WheelColliders[0].transform;
            rightWheelColPos = m_CarController.m_WheelColliders[1].transform;
        }

        /// <summary>
        /// Target speed for the current tick, compared with CurrentSpeed to choose accel or brake.
        /// </summary>
        protected float desiredSpeed;

        /// <summary>
        /// Set by sensor hits and by some collisions; it decides whether a collision recomputes
        /// m_AvoidPathOffset.
        /// </summary>
        private bool avoiding;

        private bool isReversing;
        /// <summary>
        /// Grows on blocked contacts and sensor hits and shrinks while moving above speed 5; once
        /// it exceeds stuckTrashhold, ImplOnUpdate resets the car.
        /// </summary>
        private float stuckCounter;
        protected float stuckTrashhold = 50f;
        /// <summary>
        /// Base amount per collision, further scaled by how slow the car is.
        /// </summary>
        private float collisionStuckAmount = 1f;
        private UnityStandardAssets.Utility.WaypointProgressTracker waypointProgressTracker;
        /// <summary>
        /// Multiplier on MaxCarSpeed for the non-cautious end of desiredSpeed; 1 means no
        /// rubber-banding effect.
        /// </summary>
        private float rubberbandingModifier = 1f;

        [Header ("Sensors")]
        public LayerMask RaycastObsticlesMask;
        public LayerMask RaycastOponentsMask;
        public LayerMask LineAndCollectibleMask;
        protected Vector3 frontSensorPosition;
        protected float frontSideSensorPosition;
        protected float frontSensorAngle;
        protected float collectibleDetectorRadious;
        protected float minCollectibleDistToTurnFactor;
        protected float catchCollectibleDist;

        private ColorBoostZone targetWaypoint;

        /// <summary>
        /// Deadline in Time.time seconds; while Time.time is below it, the fixed tick applies the
        /// slowdown and path offset.
        /// </summary>
        public float m_AvoidOtherCarTime;
        /// <summary>
        /// Speed multiplier during avoidance, clamped to 0.25..1.5 when applied.
        /// </summary>
        public float m_AvoidOtherCarSlowdown;
        /// <summary>
        /// Signed lateral offset along CloseSlice.EvadeVector; its sign follows the side of the
        /// obstacle in local space.
        /// </summary>
        public float m_AvoidPathOffset;
        private CarResetScript reseter;
        /// <summary>
        /// Gap distances and speed limits copied from BotRubberbandingSettings and used by
        /// RubberBanding.
        /// </summary>
        private float bandingDistanceForward;
        private float bandingDistanceBack;
        private float maxHandicap;
        private float maxSpeedup;
        private float cautiousSpeedFactor;
        private Vector3 forward;
        private Transform _transform;
        private Transform leftWheelColPos;
        private Transform rightWheelColPos;
        /// <summary>
        /// Scales how far the Perlin lateral wander may push the target while the car is not
        /// avoiding.
        /// </summary>
        private float NormalDriving_LateralWanderDistance;
        private float nextTurnAngle;
        private float spinningAngle;
        private float CautiousSpeedFactor;
        private float cautiousnessRequired;
        private float otherCarAngle;
        private float circuitLength;
        private float myDist;
        private float hisDist;
        /// <summary>
        /// Scratch values reused by the sensors and collision code to avoid per-call allocations.
        /// </summary>
        private Vector3 sensorStartPos = Vector3.zero;
        private Vector3 otherCarLocalDelta = Vector3.zero;

        /// <summary>
        /// Copies the banding limits into this state and writes both wander speeds straight onto
        /// the shared AI controller, so they affect anything else that reads them there.
        /// </summary>
        public override void SetRubberbandingSettings (BotRubberbandingSettings rubberbandingSettings) {
            bandingDistanceForward = rubberbandingSettings.bandingDistanceForward;
            bandingDistanceBack = rubberbandingSettings.bandingDistanceBack;
            maxHandicap = rubberbandingSettings.maxHandicap;
            maxSpeedup = rubberbandingSettings.maxSpeedup;
            cautiousSpeedFactor = rubberbandingSettings.CautiousSpeedFactor;
            AIController.m_AccelWanderSpeed = rubberbandingSettings.AccelWanderAmount;
            AIController.m_LateralWanderSpeed = rubberbandingSettings.LateralWanderSpeed;
            NormalDriving_LateralWanderDistance = rubberbandingSettings.NormalDriving_LateralWanderDistance;
        }

        /// <summary>
        /// Runs from Activate after the tick subscriptions; it clears any leftover stuck count and
        /// re-enables driving.
        /// </summary>
        protected override void ImplActivate () {
            stuckCounter = 0;
            m_Driving = true;
        }

        /// <summary>
        /// Distance is measured in track units as (LapProgress + Lap - 1) * circuitLength, e.g. lap 2 at
        /// 0.5 on a 1000 circuit gives 1500. Positive means this bot is ahead.
        /// </summary>
        private void CountDistanceToPlayer () {
            // distanceDiff is reset first so no value from the previous tick survives.
            distanceDiff = 0;
            circuitLength = AIController.waypointProgressTracker.CircutLength;
            if (AIController.CloserPlayerWaypointProgressTracker != null) {
                myDist = (AIController.waypointProgressTracker.LapProgress + AIController.waypointProgressTracker.Lap - 1) * circuitLength;
                hisDist = (AIController.CloserPlayerWaypointProgressTracker.LapProgress + AIController.CloserPlayerWaypointProgressTracker.Lap - 1) * circuitLength;

                distanceDiff = myDist - hisDist;
            } else {
                // With no closer player tracker, the bot counts as 10 units behind.
                // IsPlayerBehindMe becomes false, and RubberBanding takes its speedup branch with
                // a ratio of 10 / bandingDistanceForward.
                distanceDiff = -10f;
            }

            if (distanceDiff > 0) {
                IsPlayerBehindMe = true;
            } else {
                IsPlayerBehindMe = false;
            }
        }

        protected override void ImplOnFixedUpdate (float deltaTime) {

            // Without a target, or after driving has stopped, the car gets zero steer and zero
            // throttle with the fourth ExecuteInput argument set to true.
            if (AIController.m_Target == null || !m_Driving) {
                AIController.ExecuteInput (0f, 0f, 0f, true, deltaTime);
                return;
            }

            forward = _transform.forward;

            // if moving fast enough, use the velocity as the driving direction
            if (m_Rigidbody.velocity.magnitude > m_CarController.MaxSpeed * 0.1f) {
                // Above 10% of MaxSpeed the velocity vector replaces the facing, so turn angles
                // are measured against the real direction of travel, including sliding.
                forward = m_Rigidbody.velocity;
            }

            // Must run before RubberBanding and the sensor check, since both read distanceDiff or
            // IsPlayerBehindMe from this call.
            CountDistanceToPlayer ();

            if (AIController.MySkill != LevelParameters.BotSkillsLevelEnum.NoRubberbunding) {
                RubberBanding ();
            } else {
                // Bots without rubber-banding get a fixed top speed of 220 and the full maxSpeedup
                // modifier every tick.
                m_CarController.m_Topspeed = 220f;
                rubberbandingModifier = maxSpeedup;
            }

            // calculate the difference of speeds and forward direction to work out the accelleration
            nextTurnAngle = Vector3.Angle (AIController.FarSlice.Direction, forward);
            // Turns angular speed into an angle-like value so it can be compared with the turn
            // angle below.
            spinningAngle = m_Rigidbody.angularVelocity.magnitude * AIController.m_CautiousAngularVelocityFactor;
            // Whichever is larger, spin or upcoming turn, maps to 0..1 over 0..m_CautiousMaxAngle.
            // For example, a max angle of 50 and a 25° turn give 0.5, and anything past 50 gives
            // 1.
            cautiousnessRequired = Mathf.InverseLerp (0, AIController.m_CautiousMaxAngle, Mathf.Max (spinningAngle, nextTurnAngle));
            CautiousSpeedFactor = cautiousSpeedFactor;

            // Blends the fast speed toward the cautious speed. With MaxCarSpeed 100, modifier 1.1,
            // cautious factor 0.5 and cautiousness 0.5, this gives Lerp(110, 50, 0.5) = 80.
            desiredSpeed = Mathf.Lerp (AIController.MaxCarSpeed * rubberbandingModifier, AIController.MaxCarSpeed * CautiousSpeedFactor, cautiousnessRequired);

            // The farther the car has drifted from the closest track point, the more weight the
            // near point gets over the medium slice.
            var distToLastFramePoint = Vector3.Distance (AIController.CloseSlice.ClosestPoint, _transform.position);
            var distToMediumFramePoint = Vector3.Distance (AIController.CloseSlice.Position, AIController.FarSlice.Position);
            // For example, 2 units off the track and 8 between the slices gives weight 0.2 on the
            // near average and 0.8 on the medium position.
            var inverseLerpCloseMediumPosition = (distToLastFramePoint / (distToLastFramePoint + distToMediumFramePoint));
            var otherFactor = 1 - inverseLerpCloseMediumPosition;

            var closePointMediumPointAverage = (AIController.CloseSlice.ClosestPoint + AIController.CloseSlice.Position) * 0.5f;
            var mediumPosition = AIController.MediumSlice.Position;

            var finalTargetDestination = (closePointMediumPointAverage * inverseLerpCloseMediumPosition + mediumPosition * otherFactor);

            // Sensors only run while the player is in range and behind this bot, and the car is
            // not immune after a reset.
            if (AIController.IsPlayerInRange && m_Driving && IsPlayerBehindMe && !m_CarController.resetScript.IsImmune) 
                AvoidingSensorsNew ();

            // Keeps the deadline within one second in the past and five seconds ahead, so repeated
            // sensor and collision additions cannot stretch avoidance beyond five seconds.
            m_AvoidOtherCarTime = Mathf.Clamp (m_AvoidOtherCarTime, Time.time - 1f, Time.time + 5f);
            if (Time.time < m_AvoidOtherCarTime && !m_CarController.resetScript.IsImmune) {

                // A sensor value of -0.5, for example, is lifted to 0.25 here, so avoidance never
                // stops the car completely.
                desiredSpeed *= Mathf.Clamp (m_AvoidOtherCarSlowdown, 0.25f, 1.5f);
                finalTargetDestination += AIController.CloseSlice.EvadeVector * m_AvoidPathOffset;
            } else {

                // Leaving avoidance also ends reversing. If the car is then not riding forward, it
                // is reset.
                avoiding = false;
                if (isReversing) {
                    isReversing = false;
                    if (!AIController.carController.IsRidingForward) {
                        ResetCar ();
                    }
                }
                // Perlin noise of roughly 0..1 is mapped to roughly -1..1, so the target sways to
                // both sides by up to MaxWanderDistance times NormalDriving_LateralWanderDistance.
                finalTargetDestination += AIController.CloseSlice.EvadeVector * ((Mathf.PerlinNoise (Time.time * AIController.m_LateralWanderSpeed,
                    AIController.m_RandomPerlin) * 2 - 1) * AIController.CloseSlice.MaxWanderDistance * NormalDriving_LateralWanderDistance);
            }

            // Brake sensitivity applies whenever the car is faster than desired, accel sensitivity
            // otherwise.
            var sensitivity = desiredSpeed < m_CarController.CurrentSpeed ? AIController.m_BrakeSensitivity : AIController.m_AccelSensitivity;
            accel = 0f;
            // For example, desired 80, current 70 and sensitivity 0.05 give 0.5 throttle. A result
            // past ±1 is clipped.
            accel = Mathf.Clamp ((desiredSpeed - m_CarController.CurrentSpeed) * sensitivity, -1f, 1f);

            if (AIController.ImBoss) {
                // Overwrites the AI controller's wander amount on every tick for the boss,
                // whatever was set before.
                AIController.m_AccelWanderAmount = 0.05f;
            }
            // The throttle is scaled between 1 - amount and 1. With an amount of 0.05, full
            // throttle varies between 0.95 and 1.
            accel *= (1f - AIController.m_AccelWanderAmount)
                     + (Mathf.PerlinNoise (Time.time * AIController.m_AccelWanderSpeed, AIController.m_RandomPerlin) * AIController.m_AccelWanderAmount);

            // wheel the target position into local space
            var finalLocalDir = _transform.InverseTransformPoint (finalTargetDestination);

            // the target angle is simply the angle of that position
            var targetAngle = Mathf.Atan2 (finalLocalDir.x, finalLocalDir.z) * Mathf.Rad2Deg;

            // The angle is in degrees, so a 10° offset with sensitivity 0.05 gives steer 0.5, and
            // about 20° or more saturates.
            steer = Mathf.Clamp (targetAngle * AIController.m_SteerSensitivity, -1, 1);

            // send inputs to CarController.
            AIController.ExecuteInput (steer, accel > 0 ? accel : 0, accel < 0 ? accel : 0, false, deltaTime);

            // if appropriate, stop driving when we're close enough to the target.
            if (AIController.m_StopWhenTargetReached && finalLocalDir.magnitude < AIController.m_ReachTargetThreshold || reachTarget) {
                // Because && binds before ||, a set reachTarget stops driving on its own, while
                // the distance rule also needs m_StopWhenTargetReached.
                m_Driving = false;
            }
        }

        protected override void ImplOnUpdate (float deltaTime) {

            //UPDATE AI COLORS TO REFLECT SKILL LEVEL
            switch (AIController.MySkill) {
            // Skill values without a case leave the minimap colour as it is.
            case LevelParameters.BotSkillsLevelEnum.Easy:
                m_CarController.MiniMapWorldObject.SetColor (Color.green);
                break;
            case LevelParameters.BotSkillsLevelEnum.Medium:
                m_CarController.MiniMapWorldObject.SetColor (Color.yellow);
                break;
            case LevelParameters.BotSkillsLevelEnum.Hard:
                m_CarController.MiniMapWorldObject.SetColor (Color.red);
                break;
            case LevelParameters.BotSkillsLevelEnum.NoRubberbunding:
                m_CarController.MiniMapWorldObject.SetColor (Color.blue);
                break;
            }

            // A wrong-way report resets the car at once, whatever the stuck count.
            if (stuckCounter > stuckTrashhold || waypointProgressTracker.IsWrongWay) {
                ResetCar ();
            } else if (stuckCounter > 0f && m_CarController.CurrentSpeed > 5f) {
                // With the default threshold of 50, each frame above speed 5 removes about 0.83,
                // so a full counter drains in about 60 frames.
                stuckCounter -= stuckTrashhold / 60f;
                wasCollision = false;
            } else if (stuckCounter > 0f && m_CarController.CurrentSpeed > 5f) {
                ResetCar ();

            }
        }

        /// <summary>
        /// Besides calling the reset script when one is assigned, this clears all avoidance state.
        /// Setting the deadline one second into the past makes the next fixed tick take the normal
        /// branch.
        /// </summary>
        private void ResetCar () {
            reseter?.ResetCar ();
            stuckCounter = 0;
            m_AvoidOtherCarSlowdown = 1f;
            isReversing = false;
            m_AvoidOtherCarTime = Time.time - 1f;
            m_Driving = true;
            wasCollision = false;
        }

        /// <summary>
        /// Time of the last handled contact. It limits collision handling to one pass per 0.1
        /// seconds.
        /// </summary>
        float lastStuckCheck;
        bool wasCollision;

        protected override void ImplOnCollisionStay (Collision col) {

            bool IsCountdownActive = m_CarController.GameState.IsCountDownStart;


            // Contacts are ignored unless GameState.IsCountDownStart is true.
            if (!IsCountdownActive)
                return;
            if (lastStuckCheck > Time.time - 0.1f) {
                return;
            }

            wasCollision = true;
            lastStuckCheck = Time.time;

            var collidedRigidbody = col.rigidbody;
            // A contact with a body that has a Rigidbody keeps the car in avoidance for 2.5
            // seconds. Other contacts get 1 second below.
            if (collidedRigidbody != null) {
                m_AvoidOtherCarTime = Time.time + 2.5f;
                // This is the angle between the facing and the direction to the first contact
                // point: under 30° counts as ahead, over 160° as behind, and anything else as a
                // side hit.
                var angleToOtherCar = Vector3.Angle (col.contacts[0].point - _transform.position, _transform.forward);

                // A near-stopped car is reset at once unless the player is behind it.
                if (m_CarController.CurrentSpeed < 5) {
                    if (!IsPlayerBehindMe) {
                        ResetCar ();
                        return;
                    }
                }

                // Centres closer than 1 unit mean the bodies overlap, so the car is reset instead
                // of trying to steer out.
                if (Vector3.Distance (col.rigidbody.transform.position, _transform.position) < 1) {
                    ResetCar ();
                    return;
                }

                if (angleToOtherCar < 30) {
                    // Slower cars collect more: at standstill a hit adds 5, and at half MaxSpeed
                    // it adds 2.5.
                    stuckCounter += collisionStuckAmount * (1 - m_CarController.CurrentSpeed / m_CarController.MaxSpeed) * 5f;
                    m_AvoidOtherCarSlowdown = 0.95f;
                    avoiding = true;
                } else if (angleToOtherCar > 160) {
                    // A hit from behind speeds the car up by 20% to pull away.
                    m_AvoidOtherCarSlowdown = 1.2f;
                } else {
                    // On a side hit, a body heading the same way gets a speed-up, and one heading
                    // the other way gets a slowdown to 0.9.
                    if (Vector3.Dot (_transform.forward, col.rigidbody.transform.forward) > 0)
                        m_AvoidOtherCarSlowdown = 1.2f;
                    else
                        m_AvoidOtherCarSlowdown = 0.9f;
                    stuckCounter += collisionStuckAmount * (1 - m_CarController.CurrentSpeed / m_CarController.MaxSpeed) * 5f;
                }

                if (avoiding) {
                    otherCarLocalDelta = _transform.InverseTransformPoint (col.rigidbody.transform.position);
                    otherCarAngle = Mathf.Atan2 (otherCarLocalDelta.x, otherCarLocalDelta.z);
                    // Atan2(x, z) is positive when the other body is to the local right.
                    // Mathf.Sign returns 1 for 0, so a dead-ahead body counts as right.
                    m_AvoidPathOffset = AIController.m_LateralWanderDistance * Mathf.Sign (otherCarAngle);
                }
            } else {
                // Without a Rigidbody, the first contact point stands in for the other body's
                // position.
                var angleToOtherCar = Vector3.Angle (col.contacts[0].point - _transform.position, _transform.forward);

                if (m_CarController.CurrentSpeed < 5) {
                    // Here a slow car is also reset when the player is out of range, not only when
                    // the player is not behind.
                    if (!IsPlayerBehindMe || !AIController.IsPlayerInRange) {
                        ResetCar ();
                        return;
                    }
                }

                m_AvoidOtherCarTime = Time.time + 1f;



                if (angleToOtherCar < 30) {
                    stuckCounter += collisionStuckAmount * (1 - m_CarController.CurrentSpeed / m_CarController.MaxSpeed) * 5f;
                    avoiding = true;
                } else if (angleToOtherCar > 160) {
                    avoiding = true;
                    isReversing = false;
                } else {
                    avoiding = true;
                    m_AvoidOtherCarSlowdown = 1.2f;
                    // Side scrapes on a body without a Rigidbody add to the stuck count without
                    // the ×5 factor, so at standstill they add 1.
                    stuckCounter += collisionStuckAmount * (1 - m_CarController.CurrentSpeed / m_CarController.MaxSpeed);
                }

                // All three branches above set avoiding, so a contact without a Rigidbody always
                // recomputes the path offset.
                if (avoiding) {
                    otherCarLocalDelta = _transform.InverseTransformPoint (col.contacts[0].point);
                    otherCarAngle = Mathf.Atan2 (otherCarLocalDelta.x, otherCarLocalDelta.z);
                    m_AvoidPathOffset = AIController.m_LateralWanderDistance * Mathf.Sign (otherCarAngle);
                }
            }
        }
        /// <summary>
        /// Casts rays from the front-right and front-left points, and a speed-scaled sphere cast
        /// from the centre, adding avoidance time, slowdown and path offset for each obstacle
        /// found.
        /// </summary>
        private void AvoidingSensorsNew () {

            bool IsCountdownActive = m_CarController.GameState.IsCountDownStart;

            if (!IsCountdownActive) {
                return;
            }

            // Sets the deadline to now, so unless a ray hits and adds time, Time.time <
            // m_AvoidOtherCarTime fails in the fixed tick.
            avoiding = false;
            m_AvoidOtherCarTime = Time.time;
            m_AvoidPathOffset = 0f;
            m_AvoidOtherCarSlowdown = 1f;
            sensorStartPos = AIController.FrontRightRaycastPos.position;


            if (!isReversing) {
                // The angled side ray is only cast when the straight ray misses, so each corner
                // contributes at most one hit.
                if (Physics.Raycast (sensorStartPos, _transform.forward, out var hit, AIController.sensorLength, RaycastObsticlesMask.value)) {
                    Debug.DrawLine (sensorStartPos, hit.point, Color.green);

                    // Hits on layer 17 count only when the collider has a shared material whose
                    // name is not "asphalt". Hits on any other layer always count.
                    if (hit.collider.gameObject.layer != 17 || (hit.collider.gameObject.layer == 17 && hit.collider.sharedMaterial != null && hit.collider.sharedMaterial.name != "asphalt")) {
                        avoiding = true;
                        // Closeness is 1 - distance / length. A hit at 5 on a 20-unit ray gives
                        // 0.75: it adds 0.75 seconds and lowers the slowdown by 1.5, to -0.5,
                        // which the fixed tick clamps to 0.25.
                        m_AvoidOtherCarTime += (1 - (Vector3.Distance (hit.point, sensorStartPos)) / AIController.sensorLength);
                        m_AvoidOtherCarSlowdown -= (1 - (Vector3.Distance (hit.point, sensorStartPos)) / AIController.sensorLength) * 2;
                        otherCarLocalDelta = _transform.InverseTransformPoint (hit.point);
                        otherCarAngle = Mathf.Atan2 (otherCarLocalDelta.x, otherCarLocalDelta.z);
                        m_AvoidPathOffset += AIController.m_LateralWanderDistance * Mathf.Sign (otherCarAngle);
                    }
                }
                else if (Physics.Raycast (sensorStartPos, Quaternion.AngleAxis (frontSensorAngle, _transform.up) * _transform.forward, out hit, AIController.sideSensorLength, RaycastObsticlesMask.value)) {
                    Debug.DrawLine (sensorStartPos, hit.point, Color.blue);

                    if (hit.collider.gameObject.layer != 17 || (hit.collider.gameObject.layer == 17 && hit.collider.sharedMaterial != null && hit.collider.sharedMaterial.name != "asphalt")) {
                        avoiding = true;
                        // Side hits add time and half the lateral offset but leave the slowdown
                        // unchanged.
                        m_AvoidOtherCarTime += (1 - (Vector3.Distance (hit.point, sensorStartPos)) / AIController.sideSensorLength);
                        otherCarLocalDelta = _transform.InverseTransformPoint (hit.point);
                        otherCarAngle = Mathf.Atan2 (otherCarLocalDelta.x, otherCarLocalDelta.z);
                        m_AvoidPathOffset += AIController.m_LateralWanderDistance * Mathf.Sign (otherCarAngle) * 0.5f;

                    }
                }
                // The left corner mirrors the right, with its side ray rotated by
                // -frontSensorAngle.
                sensorStartPos = AIController.FrontLeftRaycastPos.position;
                if (Physics.Raycast (sensorStartPos, _transform.forward, out hit, AIController.sensorLength, RaycastObsticlesMask.value)) {
                    Debug.DrawLine (sensorStartPos, hit.point, Color.green);
                    if (hit.collider.gameObject.layer != 17 || (hit.collider.gameObject.layer == 17 && hit.collider.sharedMaterial != null && hit.collider.sharedMaterial.name != "asphalt")) {
                        avoiding = true;
                        m_AvoidOtherCarTime += (1 - (Vector3.Distance (hit.point, sensorStartPos)) / AIController.sensorLength);
                        m_AvoidOtherCarSlowdown -= (1 - (Vector3.Distance (hit.point, sensorStartPos)) / AIController.sensorLength) * 2;
                        otherCarLocalDelta = _transform.InverseTransformPoint (hit.point);
                        otherCarAngle = Mathf.Atan2 (otherCarLocalDelta.x, otherCarLocalDelta.z);
                        m_AvoidPathOffset += AIController.m_LateralWanderDistance * Mathf.Sign (otherCarAngle);

                    }
                }
                else if (Physics.Raycast (sensorStartPos, Quaternion.AngleAxis (-frontSensorAngle, _transform.up) * _transform.forward, out hit, AIController.sideSensorLength, RaycastObsticlesMask.value)) {
                    Debug.DrawLine (sensorStartPos, hit.point, Color.blue);

                    if (hit.collider.gameObject.layer != 17 || (hit.collider.gameObject.layer == 17 && hit.collider.sharedMaterial != null && hit.collider.sharedMaterial.name != "asphalt")) {
                        avoiding = true;
                        m_AvoidOtherCarTime += (1 - (Vector3.Distance (hit.point, sensorStartPos)) / AIController.sideSensorLength);
                        otherCarLocalDelta = _transform.InverseTransformPoint (hit.point);
                        otherCarAngle = Mathf.Atan2 (otherCarLocalDelta.x, otherCarLocalDelta.z);
                        m_AvoidPathOffset += AIController.m_LateralWanderDistance * Mathf.Sign (otherCarAngle) * 0.5f;
                    }
                }
                sensorStartPos = AIController.FrontCenterRaycastPos.position;
                // Only when neither corner hit. The cast length scales with speed: 0 at standstill
                // and half of brakeSensorLength at half MaxSpeed. Closeness below is still
                // measured against sensorLength.
                if (avoiding == false && isReversing == false &&
                    (Physics.SphereCast (sensorStartPos, 1f, _transform.forward, out hit,
                     Mathf.Lerp (0, AIController.brakeSensorLength, (m_CarController.CurrentSpeed / m_CarController.MaxSpeed)), RaycastObsticlesMask.value))) {
                    Debug.DrawLine (sensorStartPos, hit.point, Color.red);
                    if (hit.collider.gameObject.layer != 17 || (hit.collider.gameObject.layer == 17 && hit.collider.sharedMaterial != null && hit.collider.sharedMaterial.name != "asphalt")) {
                        // When moving, a centre hit brakes twice as hard as a corner hit. Near
                        // standstill it adds a fifth of the threshold instead, so six such calls
                        // pass the default 50.
                        if (m_CarController.CurrentSpeed > 5f) {
                            m_AvoidOtherCarTime += (1 - (Vector3.Distance (hit.point, sensorStartPos)) / AIController.sensorLength);
                            m_AvoidOtherCarSlowdown -= (1 - (Vector3.Distance (hit.point, sensorStartPos)) / AIController.sensorLength) * 4;
                            otherCarLocalDelta = _transform.InverseTransformPoint (hit.point);
                            otherCarAngle = Mathf.Atan2 (otherCarLocalDelta.x, otherCarLocalDelta.z);
                            m_AvoidPathOffset += AIController.m_LateralWanderDistance * Mathf.Sign (otherCarAngle);
                        } else {
                            stuckCounter += stuckTrashhold / 5;
                        }
                    }
                }
            }
            if (isReversing == true) {
                // Each sensor pass while reversing adds 1 to the stuck count with the default
                // threshold of 50.
                stuckCounter += stuckTrashhold / 50;
            }
        }

        /// <summary>
        /// Sets rubberbandingModifier and top speed from distanceDiff. The Easy and Medium
        /// final-lap rule takes priority over the general ahead and behind rule.
        /// </summary>
        private void RubberBanding () {

            // The final-lap rule needs the closer player past 75% of a lap on the lap equal to the
            // selected lap count.
            if ((AIController.CloserPlayerWaypointProgressTracker != null) && AIController.CloserPlayerWaypointProgressTracker.LapProgress > 0.75f && AIController.CloserPlayerWaypointProgressTracker.Lap == LevelParameters.SelectedLapsNr) {
                // This checks the globally selected skill level, not this bot's MySkill.
                if (LevelParameters.SelectedBotSkillsLevel == LevelParameters.BotSkillsLevelEnum.Easy || LevelParameters.SelectedBotSkillsLevel == LevelParameters.BotSkillsLevelEnum.Medium) {
                    if (distanceDiff > 0) {
                        m_CarController.m_Topspeed = m_CarController.m_Topspeed_AIBackup;
                        // Mathf.Lerp clamps t to 0..1. For example, a lead of half of
                        // bandingDistanceBack gives a value midway between 0.85 and maxHandicap.
                        rubberbandingModifier = Mathf.Lerp (0.85f, maxHandicap, distanceDiff / bandingDistanceBack);
                    } else {
                        m_CarController.m_Topspeed = m_CarController.m_Topspeed_AIBackup;
                        rubberbandingModifier = Mathf.Lerp (maxHandicap, 0.85f, distanceDiff / bandingDistanceForward);
                    }
                    return;
                }
            }

            // Slows down only when ahead by less than a lap (distanceDiff counts laps, so a bot
            // just over the line before the player is here); a lead of a whole lap or more goes
            // to the speedup branch.
            if (distanceDiff > 0 && distanceDiff < circuitLength) {
                // distanceDiff is in track units, so circuitLength here is one lap. With a 1000
                // circuit and bandingDistanceBack 500, a 250 lead gives Lerp(1, maxHandicap, 0.5).
                m_CarController.m_Topspeed = m_CarController.m_Topspeed_AIBackup;
                rubberbandingModifier = Mathf.Lerp (1f, maxHandicap, distanceDiff / bandingDistanceBack);
            } else {
                // Every other gap, including being behind, level, or at least a lap ahead, raises
                // the top speed to 220.
                m_CarController.m_Topspeed = 220f;
                // The speedup grows with the size of the gap, up to maxSpeedup at
                // bandingDistanceForward; the size, as Easy's distance is given as -2.
                rubberbandingModifier = Mathf.Lerp (1f, maxSpeedup, Mathf.Abs (distanceDiff / bandingDistanceForward));
            }
        }
    }
}

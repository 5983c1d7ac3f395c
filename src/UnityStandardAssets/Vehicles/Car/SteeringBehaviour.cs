/*
 * Base class for AI driving states. Activate subscribes the state to the TickingMachine fixed, AI
 * and frame events and then runs ImplActivate; Deactivate runs ImplDeactivate and then removes
 * those subscriptions. Each public hook forwards to its virtual Impl method only while
 * TickingMachine.isPause is false. The collision hooks are not subscribed here, so they run only
 * when something calls them. Subclasses share the steer, accel and driving flags, and publish
 * distanceDiff and IsPlayerBehindMe for other code to read.
 */
using Assets.Scripts.AI;
using SGP;
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car {
    public abstract class SteeringBehaviour {
        /// <summary>
        /// Public so other code can start or stop driving. Subclasses read it to decide whether to
        /// send inputs.
        /// </summary>
        public bool m_Driving;
        /// <summary>
        /// Set only through ReachTarget. A subclass may treat it as a reason to stop driving.
        /// </summary>
        protected bool reachTarget;
        protected CarController m_CarController; // Reference to actual car controller
        protected CarAIControl AIController; // Reference to the AI controlling this car
        protected Rigidbody m_Rigidbody;
        protected float steer;
        protected float accel;

        /// <summary>
        /// Written by subclasses from the lap-progress comparison; positive distanceDiff means this
        /// bot is ahead.
        /// </summary>
        public bool IsPlayerBehindMe;
        public float distanceDiff;

        protected SteeringBehaviour (CarController controller, CarAIControl aiController, Rigidbody rigidbody) {
            m_CarController = controller;
            AIController = aiController;
            m_Rigidbody = rigidbody;
        }

        public void ReachTarget (bool value) {
            reachTarget = value;
        }

        /// <summary>
        /// Each call adds another subscription to every event, so pair each Activate with exactly
        /// one Deactivate to avoid double ticks.
        /// </summary>
        public void Activate () {
            TickingMachine.FixedTick += this.OnFixedUpdate;
            TickingMachine.AITick += this.AIUpdate;
            TickingMachine.Tick += this.OnUpdate;
            ImplActivate ();
        }

        /// <summary>
        /// ImplDeactivate runs while the state is still subscribed, and the handlers are removed
        /// afterwards.
        /// </summary>
        public void Deactivate () {
            ImplDeactivate ();
            TickingMachine.FixedTick -= this.OnFixedUpdate;
            TickingMachine.AITick -= this.AIUpdate;
            TickingMachine.Tick -= this.OnUpdate;
        }

        protected void AIUpdate (float deltaTime) {
            if (TickingMachine.isPause == false) {
                ImplAIUpdate(deltaTime);
            }
        }

        public void OnFixedUpdate (float deltaTime) {

            if (TickingMachine.isPause == false) {
                ImplOnFixedUpdate(deltaTime);
            }
        }

        public void OnUpdate (float deltaTime) {

            if (TickingMachine.isPause == false) {
                ImplOnUpdate(deltaTime);
            }
        }

        public void OnCollisionStay (Collision collision) {

            if (TickingMachine.isPause == false) {

                ImplOnCollisionStay(collision);
            }
        }

        public void OnCollisionExit (Collision collision) {
            if (TickingMachine.isPause == false) {

                ImplOnCollisionExit(collision);
            }
        }

        protected virtual void ImplActivate () {
        }

        protected virtual void ImplDeactivate () {
        }

        protected virtual void ImplOnFixedUpdate (float deltaTime) {
        }

        protected virtual void ImplOnUpdate (float deltaTime) {
        }

        protected virtual void ImplAIUpdate (float deltaTime) {

        }

        protected virtual void ImplOnCollisionStay (Collision collision) {
        }

        protected virtual void ImplOnCollisionExit (Collision collision) {
        }

        public virtual void SetRubberbandingSettings (BotRubberbandingSettings rubberbandingSettings) {
        }




    }
}

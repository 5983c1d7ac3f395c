using Rewired;
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
    /// <summary>
    /// Rumbles the controller of the player who owns a car. owner is the car's CarOwnerID: bots
    /// (below 0) get none. Levels are 0..1, scaled by VibrationFactor (the settings' 0-100 % as
    /// 0..1). Motor 0 is the left (strong) motor, motor 1 the right (light) one.
    /// </summary>
    public static class VibrationController
    {
        public static float VibrationFactor = 0.5f;

        public static void VibreOnBrake(int owner, float level)
        {
            Vibre(owner, 1, level, 0.1f);
        }

        public static void VibreOnLanding(int owner)
        {
            Vibre(owner, 0, 0.6f, 0.2f);
            Vibre(owner, 1, 0.6f, 0.2f);
        }

        public static void VibreOnBurnout(int owner, float level)
        {
            Vibre(owner, 1, level, 0.1f);
        }

        public static void VibreOnEngineStart(int owner)
        {
            Vibre(owner, 0, 0.3f, 0.5f);
        }

        public static void VibreOnCollisionEnter(int owner, float level)
        {
            Vibre(owner, 0, level, 0.25f);
            Vibre(owner, 1, level, 0.25f);
        }

        /// <summary>
        /// rightSide picks the motor on the side of the contact.
        /// </summary>
        public static void VibreOnCollisionStay(int owner, float level, bool rightSide)
        {
            Vibre(owner, rightSide ? 1 : 0, level, 0.1f);
        }

        private static void Vibre(int owner, int motor, float level, float duration)
        {
            if (owner < 0)
            {
                return;
            }
            ReInput.players.GetPlayer(owner).SetVibration(motor, Mathf.Clamp01(level) * VibrationFactor, duration);
        }
    }
}

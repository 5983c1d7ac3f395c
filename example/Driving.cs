// The host's part: a player's hands on the pad for the `drive` command: throttle held, and the
// Steering axis turned toward a point some metres ahead on the circuit, as the driver sees the road.
using Rewired;
using UnityEngine;
using UnityStandardAssets.Utility;
using UnityStandardAssets.Vehicles.Car;

namespace GameHost
{
    public static class Driving
    {
        public static float LookAhead = 18f;

        public static void Drive(float seconds, int player)
        {
            RewiredHost.SetAxis(player, "Accelerator", 1f);
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds * 60f));
            float along = -1f;
            for (int i = 0; i < frames; i++)
            {
                var car = PlayerCar(player);
                var circuit = car != null ? car.GameState.Circuit : null;
                if (circuit != null)
                {
                    circuit.GetRoutePosition(0f);
                    along = Closest(circuit, car.transform.position, along);
                    Vector3 local = car.transform.InverseTransformPoint(circuit.GetRoutePosition(along + LookAhead));
                    float angle = Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg;
                    RewiredHost.SetAxis(player, "Steering", Mathf.Clamp(angle / 15f, -1f, 1f));
                }
                Host.Step();
            }
            RewiredHost.SetAxis(player, "Accelerator", 0f);
            RewiredHost.SetAxis(player, "Steering", 0f);
        }

        public static CarController PlayerCar(int player)
        {
            var logic = GameObject.Find("TrackLogic");
            var gs = logic != null ? logic.GetComponent<GameState>() : null;
            if (gs == null || gs.CarsList == null)
            {
                return null;
            }
            foreach (var info in gs.CarsList)
            {
                if (info.CarOwner == player && info.Car != null)
                {
                    return info.Car;
                }
            }
            return null;
        }

        // The route distance nearest the car: around the last one, or a whole lap at first or when
        // the car was put somewhere else (a reset).
        static float Closest(WaypointCircuit circuit, Vector3 position, float last)
        {
            if (last >= 0f)
            {
                float near = Closest(circuit, position, last - 30f, last + 30f, out float sqr);
                if (sqr < 100f)
                {
                    return near;
                }
            }
            return Closest(circuit, position, 0f, circuit.Length, out _);
        }

        static float Closest(WaypointCircuit circuit, Vector3 position, float from, float to, out float bestSqr)
        {
            float best = from;
            bestSqr = float.MaxValue;
            for (float d = from; d < to; d += 1f)
            {
                float sqr = (circuit.GetRoutePosition(d) - position).sqrMagnitude;
                if (sqr < bestSqr)
                {
                    bestSqr = sqr;
                    best = d;
                }
            }
            return best;
        }
    }
}

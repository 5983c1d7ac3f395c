/*
 * Applies surface grip and drag to cars whose wheels pass through this trigger. Awake turns the
 * inspector Surface into three multipliers, OnTriggerEnter pushes them onto the wheel's car, and
 * OnTriggerExit sets them back to 1. Only colliders tagged carWheel that carry an ICollider with a
 * car are handled. Cars with owner ID -1 are skipped on entry unless their AI reports the player
 * in range and CurrentBehaviour.IsPlayerBehindMe.
 */
using UnityEngine;

public class DragModificatorOnTrack : MonoBehaviour
{
    [SerializeField] Surface currentSurface;
    float ForwardStiffnesProcent = 1.0f;
    float SidewayStiffnesProcent = 1.0f;
    float DragProcent = 1.0f;

    ICollider icoll;

    private void Awake()
    {
        // Example: ice gives forward 0.8, sideways 0.3 and drag 0.5. The default branch keeps all
        // three at 1, so entry changes nothing.
        switch (currentSurface)
        {
            case Surface.sand:
                ForwardStiffnesProcent = 1f;             //100%
                SidewayStiffnesProcent = 1f;             //100%
                DragProcent = 1.25f;      //125%
                return;
            case Surface.snow:
                ForwardStiffnesProcent = 1f;             //100%
                SidewayStiffnesProcent = 0.9f;           //90%
                DragProcent = 1.25f;      //125%
                return;
            case Surface.ice:
                ForwardStiffnesProcent = 0.8f;           //80%
                SidewayStiffnesProcent = 0.3f;           //30%
                DragProcent = 0.5f;       //50%
                return;
            case Surface.oil:
                ForwardStiffnesProcent = 0.8f;           //80%
                SidewayStiffnesProcent = 0.65f;          //65%
                DragProcent = 0.5f;       //50%
                return;
            case Surface.water:
                ForwardStiffnesProcent = 1f;             //100%
                SidewayStiffnesProcent = 1f;             //100%
                DragProcent = 3f;         //300%
                return;
            case Surface.traficCone:
                ForwardStiffnesProcent = 1f;             //100%
                SidewayStiffnesProcent = 1f;             //100%
                DragProcent = 3f;         //300%
                return;
            case Surface.sandCentral:
                ForwardStiffnesProcent = 1f;             //100%
                SidewayStiffnesProcent = 1f;             //100%
                DragProcent = 1.25f;      //125%
                return;

            default:
                ForwardStiffnesProcent = 1f;             //100%
                SidewayStiffnesProcent = 1f;             //100%
                DragProcent = 1f;         //100%
                return;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("carWheel"))
        {
            icoll = other.GetComponent<ICollider>();

            if(icoll == null)
            {
                return;
            }

            if(icoll.Car == null)
            {
                return;
            }

            if (icoll.Car.CarOwnerID == -1 && !icoll.Car.CarAi.IsPlayerInRange)
            {
                icoll = null;
                return;
            }

            if (icoll.Car.CarOwnerID == -1 && !icoll.Car.CarAi.CurrentBehaviour.IsPlayerBehindMe)
            {
                icoll = null;
                return;
            }

            // Stiffness is set only when both multipliers differ from 1: ice and oil qualify,
            // while snow (forward 1, sideways 0.9) changes only drag. The argument order is
            // sideways first, then forward. Wheel ID 0 passes true and every other wheel passes
            // false.
            if (ForwardStiffnesProcent != 1f && SidewayStiffnesProcent != 1f)
            {
                if (icoll.MyWheelID == 0)
                {
                    icoll.Car.SetWheelsStiffnessFromOutside(SidewayStiffnesProcent, ForwardStiffnesProcent, true);
                }
                else
                {
                    icoll.Car.SetWheelsStiffnessFromOutside(SidewayStiffnesProcent, ForwardStiffnesProcent, false);
                }
            }
            // Sand, snow and sandCentral give 1.25, water and traficCone give 3, and ice and oil
            // give 0.5.
            if(DragProcent != 1f)
            {
                icoll.Car.DragSettedOutside = DragProcent;
            }
            // On layer 6, a car whose owner ID is not -1 gets SoundOnSurfaceFromDragMod set on
            // MyWheel1.
            if(gameObject.layer.Equals(6) && icoll.Car.CarOwnerID != -1 )
            {
                icoll.MyWheel1.SoundOnSurfaceFromDragMod = true;
            }
        }
        icoll = null;
    }

    private void OnTriggerExit(Collider other)
    {
        
        if (other.CompareTag("carWheel"))
        {
            icoll = other.GetComponent<ICollider>();

            if (icoll == null || icoll.Car == null)
            {
                return;
            }

            // Exit repeats entry's stiffness test but resets drag to 1 unconditionally, including
            // for cars that entry skipped because of their owner ID. It also clears the layer-6
            // sound flag without checking the owner.
            if (ForwardStiffnesProcent != 1f && SidewayStiffnesProcent != 1f)
            {
                if (icoll.MyWheelID == 0)
                {
                    icoll.Car.SetWheelsStiffnessFromOutside(1f, 1f, true);
                }
                else
                {
                    icoll.Car.SetWheelsStiffnessFromOutside(1f, 1f, false);
                }
            }
            icoll.Car.DragSettedOutside = 1f;
            if (gameObject.layer.Equals(6))
            {
                icoll.MyWheel1.SoundOnSurfaceFromDragMod = false;
            }
        }
        // icoll is only a scratch field, cleared at the end of a handled event so no wheel stays
        // referenced between triggers.
        icoll = null;
    }

    public enum Surface
    {
        sand,
        snow,
        ice,
        oil,
        water,
        traficCone,
        sandCentral
    }
}

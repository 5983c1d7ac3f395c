using UnityStandardAssets.Vehicles.Car;
using UnityEngine;

/// <summary>
/// Marks a car's collider (the body "caroseria" or a wheel) so that triggers find the car it
/// belongs to; on a wheel it also names the axle and the wheel's effects.
/// </summary>
public class ICollider : MonoBehaviour
{
    public CarController Car;
    /// <summary>
    /// 0 for a front wheel, 1 for a rear wheel.
    /// </summary>
    public int MyWheelID;
    public WheelEffects MyWheel1;

    private void Awake()
    {
        if (Car == null)
        {
            Car = GetComponentInParent<CarController>();
        }
        if (MyWheel1 == null)
        {
            MyWheel1 = GetComponent<WheelEffects>();
        }
    }
}

/*
 * Turns its own collider into a trigger and resets any car tagged Player or Bot that enters it.
 * The car is reached through the ICollider component on the entering collider's object.
 */
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car {
  [RequireComponent(typeof(Collider))]
  public class ResetCollision : MonoBehaviour {
    private Collider my_collider;
    private ICollider icoll;
    private CarController car;

    private void Awake() {
      my_collider = GetComponent<Collider>();
      my_collider.isTrigger = true;
    }
    private void OnTriggerEnter(Collider collider) {
      // A collider with the right tag but no ICollider component on its own object is ignored.
      if (collider.CompareTag("Player") || collider.CompareTag("Bot")) {
        icoll = collider.GetComponent<ICollider>();
        if (icoll != null) {
          Debug.Log("Reset trigger ");
          car = icoll.Car;
          if (car != null) {
            Debug.Log("Reset trigger car!=null");
            car.resetScript.ResetCarByResetTrigger();
          }
        }
      }
    }
  }
}

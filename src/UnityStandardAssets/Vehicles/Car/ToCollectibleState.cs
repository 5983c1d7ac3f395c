/*
 * Declares a class whose only member is an empty private Start method.
 */
using Assets.Scripts.AI;
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car {
    public class ToCollectibleState {

        private void Start () {


        }

    }
}

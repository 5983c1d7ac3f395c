/*
 * Declares a class that holds only an empty parameterless constructor.
 */
using Assets.Scripts.AI;
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car {
    public class OvertakingState {

        public OvertakingState () {

        }
    }
}

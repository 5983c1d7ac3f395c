/*
 * An empty component marked to run in edit mode; it adds no behaviour.
 */
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using SGP;


[ExecuteInEditMode]
public class CarRecorderEditor : MonoBehaviour
{

}

/*
 * Once a second, switches the attached Light off while it is more than 300 units from Camera.main
 * and back on otherwise. A distance of exactly 300 keeps it on, and the debug flag logs the
 * measured distance on each tick.
 */
using SGP;
using UnityEngine;

public class DistanceOff : MonoBehaviour
{
    int distanceToOff = 300;
    Light myLight;


    [SerializeField]
    bool debug;

    private void Awake()
    {
        myLight = GetComponent<Light>();
    }

    private void Start()
    {
        TickingMachine.OneHzTick += Tick;
    }

    private void OnDestroy()
    {
        TickingMachine.OneHzTick -= Tick;
    }

    private void Tick(float deltaTime)
    {
        if(debug == true)
        {
            Debug.Log(string.Format("dist = {0}", Vector3.Distance(transform.position, Camera.main.transform.position)));
        }
        if ( Vector3.Distance(transform.position, Camera.main.transform.position) > distanceToOff )
        {
            myLight.enabled = false;
        }
        else
        {
            myLight.enabled = true;
        }
    }
}

using Cinemachine;
using UnityEngine;

/// <summary>
/// Raises this virtual camera above others for 10 s when anything enters its trigger.
/// </summary>
public class CameraFollowTrap : MonoBehaviour
{
    private CinemachineVirtualCamera vCam;

    private Transform target;

    private void Awake()
    {
        vCam = GetComponent<CinemachineVirtualCamera>();
    }

    private void OnTriggerEnter(Collider other)
    {
        // Priority 15 and then 9 are meant to sit above and below the default camera's priority.
        // Each entry moves the Stop to 10 s after it.
        vCam.Priority = 15;
        CancelInvoke("Stop");
        Invoke("Stop",10f);
    }

    private void Stop()
    {
        vCam.Priority = 9;
    }
}

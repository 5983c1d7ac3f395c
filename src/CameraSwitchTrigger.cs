/*
 * Switches to a Cinemachine virtual camera when a collider tagged CarTag enters this object's
 * trigger. Awake sets the camera's starting enabled state. On entry the camera is enabled and can
 * aim at or follow the entering car's transform, and GOtoOn is activated if it is assigned.
 */
using UnityEngine;
using System.Collections;
using Cinemachine;

public class CameraSwitchTrigger : MonoBehaviour
{
    public CinemachineVirtualCamera MyCamera;
    public GameObject GOtoOn;
    public string CarTag;
    public bool LookAtCar = false;
    public bool FollowCar = false;
    public Collider ColliderInTrigger;
    public float workForSeconds=10;
    public bool IsCameraEnableOnStart;

    private void Awake()
    {
        MyCamera.enabled = IsCameraEnableOnStart;
    }

    private void OnTriggerEnter(Collider other)
    {        
        if (other.CompareTag(CarTag))
        {
            if (MyCamera.enabled==false)
            {
                MyCamera.enabled = true;
            }
            // Remembers the latest matching collider; each later entry overwrites it.
            ColliderInTrigger = other;
            if (LookAtCar == true)
            {
                MyCamera.m_LookAt = other.gameObject.transform;
            }

            if (FollowCar == true)
            {
                MyCamera.m_Follow = other.gameObject.transform;
            }

            if (GOtoOn)
            {
                GOtoOn.SetActive(true);
            }
        }        
    }

    private void OnTriggerExit(Collider other)
    {
    }

    IEnumerable Waiting(float value)
    {
        yield return new WaitForSeconds(value);
        GOtoOn.SetActive(false);
    }
}

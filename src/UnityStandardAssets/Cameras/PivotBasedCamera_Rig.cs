/*
 * Base for rigs whose camera sits two levels below the pivot: Awake takes the first child Camera
 * and uses its grandparent as the pivot.
 */
using UnityEngine;

namespace UnityStandardAssets.Cameras
{
    public abstract class PivotBasedCamera_Rig : AbstractTarget_Follower
    {
        protected Transform m_Cam;
        protected Transform m_Pivot;
        protected Vector3 m_LastTargetPosition;

        protected virtual void Awake()
        {
            m_Cam = GetComponentInChildren<Camera>().transform;
            m_Pivot = m_Cam.parent.parent;
        }
    }
}

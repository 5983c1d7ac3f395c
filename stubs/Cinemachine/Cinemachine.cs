// Stand-in for Cinemachine: virtual cameras by priority and the brain that moves the Camera (see README).
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public interface ICinemachineCamera
    {
        int Priority { get; set; }
        GameObject VirtualCameraGameObject { get; }
    }

    public struct CinemachineBlendDefinition
    {
        public enum Style { Cut, EaseInOut, EaseIn, EaseOut, HardIn, HardOut, Linear }

        public Style m_Style;
        public float m_Time;

        public CinemachineBlendDefinition(Style style, float time)
        {
            m_Style = style;
            m_Time = time;
        }
    }

    public abstract class CinemachineVirtualCameraBase : MonoBehaviour, ICinemachineCamera
    {
        internal static readonly List<CinemachineVirtualCameraBase> enabledCameras = new List<CinemachineVirtualCameraBase>();
        static int activations;
        internal int activation;

        public int m_Priority = 10;

        public int Priority { get => m_Priority; set => m_Priority = value; }
        public GameObject VirtualCameraGameObject => this ? gameObject : null;

        protected virtual void OnEnable()
        {
            activation = ++activations;
            if (!enabledCameras.Contains(this)) enabledCameras.Add(this);
        }

        protected virtual void OnDisable() => enabledCameras.Remove(this);

        internal virtual void UpdateCameraState() { }

        internal static CinemachineVirtualCameraBase Top()
        {
            CinemachineVirtualCameraBase best = null;
            foreach (CinemachineVirtualCameraBase c in enabledCameras)
            {
                if (!c || !c.isActiveAndEnabled) continue;
                if (best == null || c.m_Priority > best.m_Priority || (c.m_Priority == best.m_Priority && c.activation > best.activation)) best = c;
            }
            return best;
        }
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public Transform m_LookAt;
        public Transform m_Follow;
        Transform followed;
        Vector3 followOffset;

        public Transform LookAt { get => m_LookAt; set => m_LookAt = value; }
        public Transform Follow { get => m_Follow; set => m_Follow = value; }

        // Follow keeps the offset the camera had from its target when it was given; LookAt aims at the target.
        internal override void UpdateCameraState()
        {
            if (m_Follow != followed)
            {
                followed = m_Follow;
                if (m_Follow) followOffset = transform.position - m_Follow.position;
            }
            if (m_Follow) transform.position = m_Follow.position + followOffset;
            if (m_LookAt && m_LookAt.position != transform.position)
                transform.rotation = Quaternion.LookRotation(m_LookAt.position - transform.position, Vector3.up);
        }
    }

    public class CinemachineBrain : MonoBehaviour
    {
        public CinemachineBlendDefinition m_DefaultBlend = new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.EaseInOut, 2f);

        CinemachineVirtualCameraBase live;
        Vector3 fromPosition;
        Quaternion fromRotation;
        float blendTime, blendDuration;

        static CinemachineBrain() => Host.Resetting += CinemachineVirtualCameraBase.enabledCameras.Clear;

        public ICinemachineCamera ActiveVirtualCamera => CinemachineVirtualCameraBase.Top();
        public bool IsBlending => blendDuration > 0f;

        void LateUpdate()
        {
            foreach (CinemachineVirtualCameraBase c in CinemachineVirtualCameraBase.enabledCameras.ToArray())
                if (c && c.isActiveAndEnabled) c.UpdateCameraState();

            CinemachineVirtualCameraBase top = CinemachineVirtualCameraBase.Top();
            if (top != live)
            {
                bool blend = live != null && top != null && m_DefaultBlend.m_Style != CinemachineBlendDefinition.Style.Cut && m_DefaultBlend.m_Time > 0f;
                blendDuration = blend ? m_DefaultBlend.m_Time : 0f;
                blendTime = 0f;
                // The blend starts from a frozen snapshot of the Camera's pose, unlike
                // Cinemachine, which blends from the outgoing virtual camera's live state.
                fromPosition = transform.position;
                fromRotation = transform.rotation;
                live = top;
            }
            if (top == null) return;

            Vector3 position = top.transform.position;
            Quaternion rotation = top.transform.rotation;
            if (blendDuration > 0f)
            {
                blendTime += Time.deltaTime;
                float t = Mathf.Clamp01(blendTime / blendDuration);
                // In this stub only EaseInOut gets a curve, and every other style blends linearly,
                // unlike Cinemachine, which gives EaseIn, EaseOut, HardIn and HardOut their own
                // curves.
                if (m_DefaultBlend.m_Style == CinemachineBlendDefinition.Style.EaseInOut) t = t * t * (3f - 2f * t);
                position = Vector3.Lerp(fromPosition, position, t);
                rotation = Quaternion.Slerp(fromRotation, rotation, t);
                if (blendTime >= blendDuration) blendDuration = 0f;
            }
            transform.position = position;
            transform.rotation = rotation;
        }
    }
}

// Stand-in for the Unity Standard Assets pieces the game uses but does not carry (see README).
using UnityEngine;

namespace UnityStandardAssets.Cameras
{
    public abstract class AbstractTarget_Follower : MonoBehaviour
    {
        public enum UpdateType { FixedUpdate, LateUpdate, ManualUpdate }

        [SerializeField] protected Transform m_Target;
        // Public (Standard Assets keeps them private) so that the car camera and the host can set them.
        [SerializeField] public bool m_AutoTargetPlayer = true;
        [SerializeField] public UpdateType m_UpdateType;
        protected Rigidbody targetRigidbody;

        public Transform Target => m_Target;

        protected virtual void Start()
        {
            if (m_AutoTargetPlayer && m_Target == null) FindAndTargetPlayer();
            if (m_Target == null) return;
            targetRigidbody = m_Target.GetComponent<Rigidbody>();
        }

        void FixedUpdate() => Step(UpdateType.FixedUpdate);
        void LateUpdate() => Step(UpdateType.LateUpdate);
        public void ManualUpdate() => Step(UpdateType.ManualUpdate);

        void Step(UpdateType when)
        {
            if (m_AutoTargetPlayer && (m_Target == null || !m_Target.gameObject.activeSelf)) FindAndTargetPlayer();
            if (m_UpdateType == when) FollowTarget(Time.deltaTime);
        }

        protected abstract void FollowTarget(float deltaTime);

        public void FindAndTargetPlayer()
        {
            GameObject target = GameObject.FindGameObjectWithTag("Player");
            if (target) SetTarget(target.transform);
        }

        public virtual void SetTarget(Transform newTransform) => m_Target = newTransform;
    }
}

namespace UnityStandardAssets.ImageEffects
{
    public class VignetteAndChromaticAberration : MonoBehaviour { }
}

// The game's copy of Standard Assets' ParticleSystemMultiplier: Play starts every particle system under it.
public class ParticleSystemMultiplier : MonoBehaviour
{
    public void Play()
    {
        foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>()) system.Play();
    }
}

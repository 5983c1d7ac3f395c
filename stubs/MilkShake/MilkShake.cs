// Stand-in for MilkShake: Shaker, ShakePreset, ShakeInstance (see README).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MilkShake
{
    public enum ShakeType { Sustained, OneShot }
    public enum ShakeState { FadingIn, FadingOut, Sustained, Stopped }

    public interface IShakeParameters
    {
        ShakeType ShakeType { get; }
        float Strength { get; }
        float Roughness { get; }
        float FadeIn { get; }
        float FadeOut { get; }
        Vector3 PositionInfluence { get; }
        Vector3 RotationInfluence { get; }
    }

    public class ShakePreset : ScriptableObject, IShakeParameters
    {
        public ShakeType ShakeType { get; set; } = ShakeType.OneShot;
        public float Strength { get; set; } = 1f;
        public float Roughness { get; set; } = 1f;
        public float FadeIn { get; set; } = 0.1f;
        public float FadeOut { get; set; } = 0.75f;
        public Vector3 PositionInfluence { get; set; } = new Vector3(0.15f, 0.15f, 0.15f);
        public Vector3 RotationInfluence { get; set; } = new Vector3(1f, 1f, 1f);
    }

    public class ShakeInstance
    {
        public IShakeParameters ShakeParameters;
        public float StrengthScale = 1f;
        public float RoughnessScale = 1f;
        public bool RemoveWhenStopped;
        readonly float seed;
        float fade, fadeTime, noiseTime;

        public ShakeInstance(IShakeParameters shakeData, int? seed = null)
        {
            ShakeParameters = shakeData;
            this.seed = seed ?? UnityEngine.Random.Range(0, 1000);
            RemoveWhenStopped = shakeData.ShakeType == ShakeType.OneShot;
            Start(shakeData.FadeIn);
        }

        public ShakeState State { get; private set; }
        public bool IsFinished => State == ShakeState.Stopped && RemoveWhenStopped;
        public float CurrentStrength => ShakeParameters.Strength * StrengthScale * fade;

        public void Start(float fadeTime)
        {
            this.fadeTime = fadeTime;
            State = fadeTime > 0f ? ShakeState.FadingIn : ShakeState.Sustained;
            if (fadeTime <= 0f) fade = 1f;
            if (State == ShakeState.Sustained && ShakeParameters.ShakeType == ShakeType.OneShot) Stop(ShakeParameters.FadeOut, RemoveWhenStopped);
        }

        public void Stop(float fadeTime, bool removeWhenStopped)
        {
            this.fadeTime = fadeTime;
            RemoveWhenStopped = removeWhenStopped;
            State = fadeTime > 0f ? ShakeState.FadingOut : ShakeState.Stopped;
            if (fadeTime <= 0f) fade = 0f;
        }

        // Position and rotation offsets for this frame.
        internal (Vector3 position, Vector3 rotation) UpdateShake(float deltaTime)
        {
            if (State == ShakeState.FadingIn)
            {
                fade += deltaTime / fadeTime;
                if (fade >= 1f)
                {
                    fade = 1f;
                    State = ShakeState.Sustained;
                    if (ShakeParameters.ShakeType == ShakeType.OneShot) Stop(ShakeParameters.FadeOut, RemoveWhenStopped);
                }
            }
            else if (State == ShakeState.FadingOut)
            {
                fade -= deltaTime / fadeTime;
                if (fade <= 0f) Stop(0f, RemoveWhenStopped);
            }
            noiseTime += deltaTime * ShakeParameters.Roughness * RoughnessScale;
            float s = CurrentStrength;
            var noise = new Vector3(Wave(0f), Wave(17.3f), Wave(41.9f)) * s;
            return (Vector3.Scale(noise, ShakeParameters.PositionInfluence), Vector3.Scale(noise, ShakeParameters.RotationInfluence));
        }

        /// <summary>
        /// Each axis sums two sine waves, shifted by the seed and a fixed per-axis offset, where
        /// MilkShake samples Perlin noise, so the motion here is smooth and periodic rather than
        /// irregular.
        /// </summary>
        float Wave(float offset) => (float)(Math.Sin((noiseTime + seed + offset) * 6.283) * 0.6 + Math.Sin((noiseTime + seed + offset) * 15.7) * 0.4);
    }

    public class Shaker : MonoBehaviour
    {
        readonly List<ShakeInstance> activeShakes = new List<ShakeInstance>();
        Vector3 restPosition;
        Quaternion restRotation;

        // Stand-in only: every shake this shaker has started, oldest first.
        public readonly List<ShakeInstance> StartedShakes = new List<ShakeInstance>();

        void Awake()
        {
            restPosition = transform.localPosition;
            restRotation = transform.localRotation;
        }

        public ShakeInstance Shake(IShakeParameters shakeData, int? seed = null)
        {
            var shake = new ShakeInstance(shakeData, seed);
            activeShakes.Add(shake);
            StartedShakes.Add(shake);
            return shake;
        }

        void Update()
        {
            Vector3 position = Vector3.zero, rotation = Vector3.zero;
            foreach (ShakeInstance s in activeShakes.ToArray())
            {
                (Vector3 p, Vector3 r) = s.UpdateShake(Time.deltaTime);
                position += p;
                rotation += r;
                if (s.IsFinished) activeShakes.Remove(s);
            }
            transform.localPosition = restPosition + position;
            transform.localRotation = restRotation * Quaternion.Euler(rotation);
        }
    }
}

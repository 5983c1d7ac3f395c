// Stand-in for DOTween (DG.Tweening): tweens and sequences run on the player loop (see README).
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        public object id;
        internal object target;
        internal TweenCallback onComplete;
        internal float duration, elapsed;
        internal bool started, completed, killed;

        public bool IsActive() => !killed;

        internal abstract void Startup();

        // Moves the tween to `time` seconds into its run; true once it has reached its end.
        internal abstract bool Goto(float time);

        internal void Finish()
        {
            completed = true;
            onComplete?.Invoke();
        }
    }

    public class Tweener : Tween
    {
        readonly Action startup;
        readonly Action<float> apply;

        internal Tweener(object target, float duration, Action startup, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            this.apply = apply;
        }

        internal override void Startup()
        {
            started = true;
            startup();
        }

        // DOTween's default ease for tweeners is OutQuad.
        internal override bool Goto(float time)
        {
            float t = duration > 0f ? Mathf.Clamp01(time / duration) : 1f;
            apply(t * (2f - t));
            return t >= 1f;
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> children = new List<(float at, Tween tween)>();

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.tweens.Remove(t);
            int i = children.Count;
            while (i > 0 && children[i - 1].at > atPosition) i--;
            children.Insert(i, (atPosition, t));
            duration = Mathf.Max(duration, atPosition + t.duration);
            return this;
        }

        internal override void Startup() => started = true;

        internal override bool Goto(float time)
        {
            foreach ((float at, Tween tween) in children)
            {
                if (tween.completed || time < at) continue;
                // Safe mode keeps the sequence going without a nested tween whose target is gone.
                if (tween.target is UnityEngine.Object o && !o) { tween.completed = true; continue; }
                if (!tween.started) tween.Startup();
                if (tween.Goto(time - at)) tween.Finish();
            }
            return time >= duration;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            Host.AfterUpdate += Update;
            Host.Resetting += tweens.Clear;
        }

        static T Add<T>(T t) where T : Tween
        {
            tweens.Add(t);
            return t;
        }

        internal static Tweener Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            T start = default;
            return Add(new Tweener(target, duration, () => start = getter(), t => setter(lerp(start, endValue, t))));
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Make(null, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            Make(null, getter, setter, endValue, duration, Color.LerpUnclamped);

        // The end text replaces the start text character by character.
        public static Tweener To(DOGetter<string> getter, DOSetter<string> setter, string endValue, float duration) =>
            Make(null, getter, setter, endValue ?? "", duration, (a, b, t) =>
            {
                int n = Mathf.RoundToInt(b.Length * t);
                a = a ?? "";
                return b.Substring(0, n) + (n < a.Length ? a.Substring(n) : "");
            });

        public static Sequence Sequence() => Add(new Sequence());

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.killed || !(Equals(t.id, targetOrId) || Equals(t.target, targetOrId))) continue;
                if (complete && !t.completed)
                {
                    if (!t.started) t.Startup();
                    t.Goto(float.MaxValue);
                    t.Finish();
                }
                t.killed = true;
                tweens.Remove(t);
                n++;
            }
            return n;
        }

        static void Update(float _)
        {
            float dt = Time.deltaTime;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.killed) continue;
                // Safe mode: a tween whose target is gone, or whose getter/setter throws, is killed.
                if (t.target is UnityEngine.Object o && !o) { t.killed = true; tweens.Remove(t); continue; }
                try
                {
                    if (!t.started) t.Startup();
                    else t.elapsed += dt;
                    if (!t.Goto(t.elapsed)) continue;
                    t.Finish();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogWarning("DOTween safe mode: tween killed after an error: " + e.Message);
                }
                t.killed = true;
                tweens.Remove(t);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetId<T>(this T t, object objectId) where T : Tween
        {
            t.id = objectId;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            DOTween.Make(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration, Vector3.LerpUnclamped);

        public static Tweener DOColor(this Material target, Color endValue, string property, float duration) =>
            DOTween.Make(target, () => target.GetColor(property), v => target.SetColor(property, v), endValue, duration, Color.LerpUnclamped);

        public static Tweener DOColor(this Light target, Color endValue, float duration) =>
            DOTween.Make(target, () => target.color, v => target.color = v, endValue, duration, Color.LerpUnclamped);
    }
}

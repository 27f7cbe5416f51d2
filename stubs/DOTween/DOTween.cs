// Stand-in for DOTween (DG.Tweening): sequences and the two shortcuts the game uses, moving values linearly frame by frame.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal float duration, elapsed;
        internal bool done, dead;
        internal Object target;                 // a destroyed target kills the tween
        internal System.Action begin;           // reads the start value when the tween starts
        internal System.Action<float> set;      // applies the fraction 0..1
        bool begun;
        TweenCallback update, complete;

        public Tween OnUpdate(TweenCallback callback) { update = callback; return this; }
        public Tween OnComplete(TweenCallback callback) { complete = callback; return this; }
        public float ElapsedPercentage() { return duration > 0f ? elapsed / duration : 1f; }

        internal void MoveTo(float t)
        {
            if (done || dead) return;
            if (!ReferenceEquals(target, null) && target == null) { dead = true; return; }
            elapsed = Mathf.Clamp(t, 0f, duration);
            if (!begun) { begun = true; begin?.Invoke(); }
            Apply(elapsed);
            if (dead) return;
            update?.Invoke();
            if (elapsed >= duration) { done = true; complete?.Invoke(); }
        }

        /// <summary>
        /// Every tween moves linearly here, while DOTween eases with OutQuad by default.
        /// </summary>
        internal virtual void Apply(float t) { set?.Invoke(duration > 0f ? t / duration : 1f); }
    }

    public class Sequence : Tween
    {
        readonly List<Tween> parts = new List<Tween>();

        public Sequence Append(Tween t)
        {
            DOTween.Runner.tweens.Remove(t);    // the sequence drives it now
            parts.Add(t);
            duration += t.duration;
            return this;
        }

        internal override void Apply(float t)
        {
            float start = 0f;
            foreach (Tween p in parts)
            {
                if (t >= start) p.MoveTo(t - start);
                if (p.dead) { dead = true; return; }
                start += p.duration;
            }
        }
    }

    public static class DOTween
    {
        static DOTweenRunner runner;

        internal static DOTweenRunner Runner
        {
            get
            {
                if (runner == null)
                {
                    var go = new GameObject("[DOTween]");
                    Object.DontDestroyOnLoad(go);
                    runner = go.AddComponent<DOTweenRunner>();
                }
                return runner;
            }
        }

        public static Sequence Sequence() { return Play(new Sequence()); }

        internal static T Play<T>(T t) where T : Tween { Runner.tweens.Add(t); return t; }
    }

    // Hidden per-frame driver; EngineHost.Reset destroys it with its tweens and the next tween makes a new one.
    internal class DOTweenRunner : MonoBehaviour
    {
        internal readonly List<Tween> tweens = new List<Tween>();

        void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!tweens.Contains(t)) continue;
                t.MoveTo(t.elapsed + Time.deltaTime);
                if (t.done || t.dead) tweens.Remove(t);
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            float from = 0f;
            return DOTween.Play(new Tween
            {
                duration = duration, target = target,
                begin = () => from = target.localPosition.y,
                set = f => { Vector3 p = target.localPosition; p.y = from + (endValue - from) * f; target.localPosition = p; }
            });
        }

        public static Tween DOFade(this Material target, float endValue, float duration)
        {
            float from = 0f;
            return DOTween.Play(new Tween
            {
                duration = duration, target = target,
                begin = () => from = target.color.a,
                set = f => { Color c = target.color; c.a = from + (endValue - from) * f; target.color = c; }
            });
        }
    }
}

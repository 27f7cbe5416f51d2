// Stand-in for LeanTween: scale and move tweens with delay and the two easing curves the game uses.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only three of LeanTween's easing types exist here, while the real enum has many more, such as
/// easeInQuad.
/// </summary>
public enum LeanTweenType { linear, easeOutBounce, easeInOutBack }

public class LTDescr
{
    internal Transform target;
    internal bool scale;                // localScale, else world position
    internal Vector3 from, to;
    internal float time, delay, passed;
    internal bool begun;
    internal LeanTweenType ease;

    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
    public LTDescr setDelay(float seconds) { delay = seconds; return this; }

    // One frame; true when finished.
    internal bool Step(float dt)
    {
        if (target == null) return true;
        if (delay > 0f) { delay -= dt; if (delay > 0f) return false; dt = -delay; }
        if (!begun) { begun = true; from = scale ? target.localScale : target.position; }
        passed += dt;
        float r = time > 0f ? Mathf.Min(passed / time, 1f) : 1f;
        Vector3 v = from + (to - from) * Ease(ease, r);
        if (scale) target.localScale = v; else target.position = v;
        return r >= 1f;
    }

    static float Ease(LeanTweenType type, float t)
    {
        switch (type)
        {
            case LeanTweenType.easeOutBounce:
                if (t < 1f / 2.75f) return 7.5625f * t * t;
                if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
            case LeanTweenType.easeInOutBack:
                const float s = 1.70158f * 1.525f;
                t *= 2f;
                if (t < 1f) return 0.5f * (t * t * ((s + 1f) * t - s));
                t -= 2f; return 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
            default:
                return t;
        }
    }
}

public static class LeanTween
{
    static LeanTweenRunner runner;

    public static LTDescr scale(RectTransform rectTransform, Vector3 to, float time) { return Add(rectTransform, true, to, time); }
    public static LTDescr move(GameObject gameObject, Vector3 to, float time) { return Add(gameObject.transform, false, to, time); }

    static LTDescr Add(Transform target, bool scale, Vector3 to, float time)
    {
        if (runner == null)
        {
            var go = new GameObject("~LeanTween");
            Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<LeanTweenRunner>();
        }
        var d = new LTDescr { target = target, scale = scale, to = to, time = time };
        runner.tweens.Add(d);
        return d;
    }
}

// Hidden per-frame driver; EngineHost.Reset destroys it with its tweens and the next tween makes a new one.
internal class LeanTweenRunner : MonoBehaviour
{
    internal readonly List<LTDescr> tweens = new List<LTDescr>();

    void Update()
    {
        foreach (LTDescr d in tweens.ToArray())
            if (d.Step(Time.deltaTime)) tweens.Remove(d);
    }
}

// Stand-in for the LeanTween tween library (global namespace; library not rebuilt): moveLocal, scale
// and value tweens advanced once per frame from EngineLoop.OnFrame by Time.deltaTime, with the ease
// types, callbacks and repeats the scripts set. A tween whose GameObject is destroyed is dropped.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only five ease types exist in this stub, and every one but the bounce pair and easeShake runs
/// linearly; LeanTween's enum has many more, such as easeInQuad, easeOutElastic and punch.
/// </summary>
public enum LeanTweenType { notUsed, linear, easeOutBounce, easeInOutBounce, easeShake }

public class LTDescr
{
    internal enum Kind { MoveLocal, Scale, Value }

    internal Kind kind;
    internal GameObject target;
    internal Vector3 from, to;
    internal float time, passed;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal int repeat = 1;
    internal Action<float> onUpdate;
    internal Action onComplete;

    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
    public LTDescr setLoopClamp() { if (repeat == 1) repeat = -1; return this; }
    public LTDescr setRepeat(int count) { repeat = count; return this; }
    public LTDescr setTo(Vector3 to) { this.to = to; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }

    // Applies the state at the tween's current time; returns false once the tween has finished.
    internal bool Step(float dt)
    {
        passed += dt;
        bool loopEnds = passed >= time;
        float t = time > 0f ? Mathf.Clamp01(passed / time) : 1f;
        Apply(LeanTween.Ease(ease, t));
        if (!loopEnds) return true;
        if (repeat > 0) repeat--;
        if (repeat != 0) { passed = time > 0f ? passed % time : 0f; return true; }
        onComplete?.Invoke();
        return false;
    }

    private void Apply(float k)
    {
        // A shake swings around the start by the amount in "to" and comes back to the start.
        Vector3 v = ease == LeanTweenType.easeShake ? from + to * k : from + (to - from) * k;
        switch (kind)
        {
            case Kind.MoveLocal: target.transform.localPosition = v; break;
            case Kind.Scale: target.transform.localScale = v; break;
            case Kind.Value: onUpdate?.Invoke(v.x); return;
        }
        onUpdate?.Invoke(k);
    }
}

public static class LeanTween
{
    private static readonly List<LTDescr> tweens = new List<LTDescr>();

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) =>
        Add(new LTDescr { kind = LTDescr.Kind.MoveLocal, target = gameObject, from = gameObject.transform.localPosition, to = to, time = time });

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) =>
        Add(new LTDescr { kind = LTDescr.Kind.Scale, target = gameObject, from = gameObject.transform.localScale, to = to, time = time });

    public static LTDescr value(GameObject gameObject, float from, float to, float time) =>
        Add(new LTDescr { kind = LTDescr.Kind.Value, target = gameObject, from = new Vector3(from, 0f, 0f), to = new Vector3(to, 0f, 0f), time = time });

    private static LTDescr Add(LTDescr d)
    {
        tweens.Add(d);
        EngineLoop.OnFrame -= Pump;
        EngineLoop.OnFrame += Pump;
        return d;
    }

    private static void Pump()
    {
        float dt = Time.deltaTime;
        foreach (LTDescr d in tweens.ToArray())
            if (d.target == null || !d.Step(dt)) tweens.Remove(d);
        if (tweens.Count == 0) EngineLoop.OnFrame -= Pump;
    }

    internal static float Ease(LeanTweenType type, float t)
    {
        switch (type)
        {
            case LeanTweenType.easeOutBounce: return BounceOut(t);
            case LeanTweenType.easeInOutBounce: return t < 0.5f ? (1f - BounceOut(1f - 2f * t)) * 0.5f : (1f + BounceOut(2f * t - 1f)) * 0.5f;
            case LeanTweenType.easeShake: return Mathf.Sin(t * Mathf.PI * 2f);
            default: return t;
        }
    }

    private static float BounceOut(float t)
    {
        const float n = 7.5625f, d = 2.75f;
        if (t < 1f / d) return n * t * t;
        if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
        if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
        t -= 2.625f / d; return n * t * t + 0.984375f;
    }
}

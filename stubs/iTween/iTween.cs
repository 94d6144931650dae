// Stand-in for the iTween tween library (global namespace; library not rebuilt): PunchScale only.
// The scale jumps out by the given amount and springs back in a decaying wobble that ends exactly at
// the start scale; advanced once per frame from EngineLoop.OnFrame by Time.deltaTime. Punching an
// object again while it punches restarts from the original start scale.
using System.Collections.Generic;
using UnityEngine;

public static class iTween
{
    private class Punch { public GameObject target; public Vector3 start, amount; public float time, passed; }

    private static readonly List<Punch> punches = new List<Punch>();

    public static void PunchScale(GameObject target, Vector3 amount, float time)
    {
        Punch running = punches.Find(p => p.target == target && target != null);
        if (running != null) punches.Remove(running);
        punches.Add(new Punch { target = target, start = running != null ? running.start : target.transform.localScale, amount = amount, time = time });
        EngineLoop.OnFrame -= Pump;
        EngineLoop.OnFrame += Pump;
    }

    private static void Pump()
    {
        float dt = Time.deltaTime;
        foreach (Punch p in punches.ToArray())
        {
            if (p.target == null) { punches.Remove(p); continue; }
            p.passed += dt;
            float t = p.time > 0f ? Mathf.Clamp01(p.passed / p.time) : 1f;
            // Two and a half swings whose size falls off to zero at the end.
            float k = t >= 1f ? 0f : Mathf.Sin(t * Mathf.PI * 5f) * (1f - t);
            p.target.transform.localScale = p.start + p.amount * k;
            if (t >= 1f) punches.Remove(p);
        }
        if (punches.Count == 0) EngineLoop.OnFrame -= Pump;
    }
}

// Stand-in for the LeanTween tweening library: real tweens, advanced on the engine stand-in's Engine.FrameUpdate.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LTDescr
{
    internal GameObject go;
    internal bool done;
    internal Action<float> onUpdate;
    float time, delay, passed;
    int legs = 1;
    bool started;
    Vector3 from, to;
    Func<Vector3> getFrom;
    Action<Vector3> set;
    Func<float, float> ease = t => t;
    Action onComplete;

    internal LTDescr(GameObject go, float time, Func<Vector3> getFrom, Vector3 to, Action<Vector3> set)
    {
        this.go = go; this.time = time; this.getFrom = getFrom; this.to = to; this.set = set;
    }

    /// <summary>
    /// Only these few setters exist on this LTDescr; LeanTween also has setEase, setLoopCount and
    /// many more.
    /// </summary>
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
    public LTDescr setLoopPingPong(int loops) { legs = 2 * loops; return this; }
    /// <summary>
    /// Only linear, in-out quad and out-back easing exist here, unlike LeanTween, which offers many
    /// ease types.
    /// </summary>
    public LTDescr setEaseInOutQuad() { ease = t => t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t; return this; }
    public LTDescr setEaseOutBack()
    {
        ease = t => { t -= 1; return t * t * (2.70158f * t + 1.70158f) + 1; };
        return this;
    }

    internal void Step(float dt)
    {
        if (go == null) { done = true; return; }
        passed += dt;
        if (passed < delay) return;
        if (!started) { started = true; from = getFrom(); }
        float e = passed - delay;
        done = time <= 0 || e >= time * legs;
        float k = done ? legs : e / time;
        int leg = Math.Min((int)k, legs - 1);
        float f = k - leg;
        set(from + (to - from) * ease(leg % 2 == 1 ? 1 - f : f));
        if (done) onComplete?.Invoke();
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LeanTween()
    {
        Engine.FrameUpdate += () =>
        {
            foreach (LTDescr t in tweens.ToArray())
                if (!t.done)
                    try { t.Step(Time.deltaTime); }
                    catch (Exception e) { t.done = true; Debug.LogError(e.ToString()); }
            tweens.RemoveAll(t => t.done);
        };
    }

    static LTDescr Add(GameObject go, float time, Func<Vector3> from, Vector3 to, Action<Vector3> set)
    {
        LTDescr d = new LTDescr(go, time, from, to, set);
        tweens.Add(d);
        return d;
    }

    public static LTDescr scale(GameObject go, Vector3 to, float time)
        => Add(go, time, () => go.transform.localScale, to, v => go.transform.localScale = v);

    public static LTDescr move(GameObject go, Vector3 to, float time)
        => Add(go, time, () => go.transform.position, to, v => go.transform.position = v);

    public static LTDescr moveLocal(GameObject go, Vector3 to, float time)
        => Add(go, time, () => go.transform.localPosition, to, v => go.transform.localPosition = v);

    public static LTDescr value(GameObject go, float from, float to, float time)
    {
        LTDescr d = null;
        d = Add(go, time, () => new Vector3(from, 0, 0), new Vector3(to, 0, 0), v => d.onUpdate?.Invoke(v.x));
        return d;
    }

    public static void cancel(GameObject go)
    {
        foreach (LTDescr t in tweens)
            if (t.go == go) t.done = true;
    }
}

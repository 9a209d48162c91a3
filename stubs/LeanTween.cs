// Replacement for the LeanTween tweening library: the calls the scripts make (alpha, scale, value)
// with delay, ease and callbacks. Tweens advance with the frame loop, driven by a hidden component.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only linear and the two exponential eases exist here, while LeanTween's LeanTweenType offers
/// many more curves.
/// </summary>
public enum LeanTweenType { linear, easeInExpo, easeOutExpo }

public class LTDescr
{
    internal GameObject target;
    internal bool bound;
    internal float time, delay, elapsed;
    internal Action begin;
    internal Action<float> apply;
    LeanTweenType ease = LeanTweenType.linear;
    Action<float> onUpdate;
    Action onComplete;
    bool begun;

    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setEase(LeanTweenType ease) { this.ease = ease; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }

    internal void Update(float value) { onUpdate?.Invoke(value); }

    /// <summary>Advances the tween; true once it has finished or its object is gone.</summary>
    internal bool Tick(float dt)
    {
        if (bound && target == null) return true;
        if (delay > 0)
        {
            delay -= dt;
            if (delay > 0) return false;
            dt = -delay;
            delay = 0;
        }
        if (!begun)
        {
            begun = true;
            begin?.Invoke();
        }
        elapsed += dt;
        float ratio = time <= 0 ? 1 : Mathf.Clamp01(elapsed / time);
        apply(Ease(ratio));
        if (ratio < 1) return false;
        onComplete?.Invoke();
        return true;
    }

    float Ease(float r)
    {
        switch (ease)
        {
            case LeanTweenType.easeInExpo: return r <= 0 ? 0 : (float)Math.Pow(2, 10 * (r - 1));
            case LeanTweenType.easeOutExpo: return r >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * r);
            default: return r;
        }
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static Runner runner;

    class Runner : MonoBehaviour
    {
        void Update()
        {
            foreach (LTDescr t in tweens.ToArray())
                if (t.Tick(Time.deltaTime)) tweens.Remove(t);
        }
    }

    static LTDescr Add(GameObject target, float time, Action begin, Action<float> apply)
    {
        if (runner == null)
        {
            tweens.Clear();
            GameObject go = new GameObject("~LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<Runner>();
        }
        LTDescr d = new LTDescr { target = target, bound = target != null, time = time, begin = begin, apply = apply };
        tweens.Add(d);
        return d;
    }

    /// <summary>Fades the alpha of the renderer's material colour from where it is when the tween begins.</summary>
    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        Renderer renderer = gameObject.GetComponent<Renderer>();
        float from = 0;
        return Add(gameObject, time, () => from = renderer.material.color.a, e =>
        {
            Color c = renderer.material.color;
            c.a = from + (to - from) * e;
            renderer.material.color = c;
        });
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 from = Vector3.zero;
        return Add(gameObject, time, () => from = gameObject.transform.localScale,
            e => gameObject.transform.localScale = from + (to - from) * e);
    }

    public static LTDescr value(float from, float to, float time) => value(null, from, to, time);

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr d = null;
        d = Add(gameObject, time, null, e => d.Update(from + (to - from) * e));
        return d;
    }
}

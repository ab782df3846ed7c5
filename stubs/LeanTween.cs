// Stand-in for LeanTween, written from its callers: each tween moves a value from where it is to
// the target, linearly over the given seconds of engine time, advanced once a frame, ending
// exactly on the target.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LeanTween
{
    sealed class Tween
    {
        public float time, elapsed;
        public Action<float> step;
    }

    static readonly List<Tween> tweens = new List<Tween>();

    static void Add(float time, Action<float> step) => tweens.Add(new Tween { time = time, step = step });
    static float To(float from, float to, float k) => k >= 1 ? to : from + (to - from) * k;
    static Vector3 To(Vector3 from, Vector3 to, float k) => k >= 1 ? to : from + (to - from) * k;

    internal static void Update()
    {
        foreach (var t in tweens.ToArray())
        {
            t.elapsed += Time.deltaTime;
            float k = t.time > 0 ? t.elapsed / t.time : 1;
            t.step(k);
            if (k >= 1) tweens.Remove(t);
        }
    }

    /// <summary>
    /// Each tween call here returns nothing, unlike LeanTween, whose tween methods return an
    /// LTDescr for chaining.
    /// </summary>
    public static void move(GameObject go, Vector3 to, float time)
    {
        var t = go.transform;
        var from = t.position;
        Add(time, k => t.position = To(from, to, k));
    }

    public static void rotateZ(GameObject go, float to, float time)
    {
        var t = go.transform;
        float from = t.rotation.eulerAngles.z;
        Add(time, k => t.rotation = Quaternion.Euler(0, 0, To(from, to, k)));
    }

    public static void scale(GameObject go, Vector3 to, float time)
    {
        var t = go.transform;
        var from = t.localScale;
        Add(time, k => t.localScale = To(from, to, k));
    }

    public static void LeanAlpha(this CanvasGroup group, float to, float time)
    {
        float from = group.alpha;
        Add(time, k => group.alpha = To(from, to, k));
    }

    public static void LeanMove(this GameObject go, Vector3 to, float time) => move(go, to, time);

    public static void LeanMoveLocalY(this GameObject go, float to, float time) => go.transform.LeanMoveLocalY(to, time);

    public static void LeanMoveLocalY(this Transform t, float to, float time)
    {
        float from = t.localPosition.y;
        Add(time, k => t.localPosition.y = To(from, to, k));
    }
}

// Stand-in of the outside tweening library that the challenge screen calls, which can't be had:
// ScaleTo and MoveToX bring an object's local scale or local x to a target over a time with an
// ease, frame by frame.
using System;
using UnityEngine;

public class Tween : MonoBehaviour
{
    public enum EaseType { CubeIn, BackIn, BackOut }

    const float Back = 1.70158f;

    public static void ScaleTo(GameObject target, Vector3 scale, float seconds, EaseType ease)
    {
        Transform t = target.transform;
        Vector3 from = t.localScale;
        Run(target, seconds, ease, k => t.localScale = from + (scale - from) * k);
    }

    public static void MoveToX(GameObject target, float x, float seconds, EaseType ease, bool worldSpace)
    {
        Transform t = target.transform;
        float from = worldSpace ? t.position.x : t.localPosition.x;
        Run(target, seconds, ease, k =>
        {
            float v = from + (x - from) * k;
            if (worldSpace) t.position = new Vector3(v, t.position.y, t.position.z);
            else t.localPosition = new Vector3(v, t.localPosition.y, t.localPosition.z);
        });
    }

    static void Run(GameObject target, float seconds, EaseType ease, Action<float> apply)
    {
        Tween tween = target.AddComponent<Tween>();
        tween.start = Time.time;
        tween.end = Time.time + seconds;
        tween.ease = ease;
        tween.apply = apply;
        apply(0f);
    }

    float start, end;
    EaseType ease;
    Action<float> apply;

    // Driven by Update, which runs before the scripts' coroutines in a frame, and ending on the
    // clock WaitForSeconds uses: a script that waits the tween's time and then places the object
    // has the last word, as it has with an Update-driven tweening library.
    void Update()
    {
        if (Time.time >= end)
        {
            apply(1f);
            Destroy(this);
        }
        else apply(Ease(ease, (Time.time - start) / (end - start)));
    }

    static float Ease(EaseType ease, float t)
    {
        switch (ease)
        {
            case EaseType.CubeIn: return t * t * t;
            case EaseType.BackIn: return t * t * ((Back + 1) * t - Back);
            default: t -= 1; return t * t * ((Back + 1) * t + Back) + 1;
        }
    }
}

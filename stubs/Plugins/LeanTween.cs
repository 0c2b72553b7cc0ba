// Stand-in for the LeanTween plugin: each tween runs as a coroutine of a runner object, so the
// player advances it frame by frame with Time.deltaTime.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only linear and easeOutQuart exist in this stub, and Run treats every other case as linear; the
/// LeanTween plugin offers many more ease types.
/// </summary>
public enum LeanTweenType
{
    linear,
    easeOutQuart
}

public class LTDescr
{
    internal GameObject target;
    internal Action<float> apply;
    internal float from;
    internal float to;
    internal float duration;
    internal bool cancelled;
    private Action onComplete;
    private bool onCompleteOnStart;
    private LeanTweenType ease = LeanTweenType.linear;
    private Action<float> onUpdate;

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    /// <summary>
    /// The complete callback fires when the tween starts instead of when it ends.
    /// </summary>
    public LTDescr setOnCompleteOnStart(bool onCompleteOnStart)
    {
        this.onCompleteOnStart = onCompleteOnStart;
        return this;
    }

    public LTDescr setEase(LeanTweenType ease)
    {
        this.ease = ease;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        this.onUpdate = onUpdate;
        return this;
    }

    internal IEnumerator Run()
    {
        // Starts on the next frame, once its callbacks are set.
        yield return null;
        if (cancelled)
            yield break;
        if (onCompleteOnStart && onComplete != null)
            onComplete();

        float elapsed = 0f;
        while (true)
        {
            elapsed += Time.deltaTime;
            float progress = Math.Min(1f, elapsed / duration);
            if (ease == LeanTweenType.easeOutQuart)
                progress = 1f - (float)Math.Pow(1f - progress, 4);
            float value = from + (to - from) * progress;
            apply(value);
            if (onUpdate != null)
                onUpdate(value);
            if (elapsed >= duration)
            {
                LeanTween.tweens.Remove(this);
                if (!onCompleteOnStart && onComplete != null)
                    onComplete();
                yield break;
            }
            yield return null;
            if (cancelled)
                yield break;
        }
    }
}

public static class LeanTween
{
    internal static readonly List<LTDescr> tweens = new List<LTDescr>();
    private static TweenRunner runner;

    private class TweenRunner : MonoBehaviour
    {
    }

    public static void cancel(GameObject gameObject)
    {
        foreach (LTDescr tween in tweens.FindAll(t => t.target == gameObject))
        {
            tween.cancelled = true;
            tweens.Remove(tween);
        }
    }

    public static LTDescr move(RectTransform rectTransform, Vector2 to, float time)
    {
        Vector2 from = rectTransform.anchoredPosition;
        return Add(rectTransform.gameObject, 0f, 1f, time, progress =>
            rectTransform.anchoredPosition = new Vector2(from.x + (to.x - from.x) * progress, from.y + (to.y - from.y) * progress));
    }

    /// <summary>
    /// Tweens a number; setOnUpdate receives it.
    /// </summary>
    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        return Add(gameObject, from, to, time, number => { });
    }

    private static LTDescr Add(GameObject target, float from, float to, float time, Action<float> apply)
    {
        if (runner == null)
            runner = new GameObject("~LeanTween").AddComponent<TweenRunner>();
        LTDescr tween = new LTDescr();
        tween.target = target;
        tween.from = from;
        tween.to = to;
        tween.duration = time;
        tween.apply = apply;
        tweens.Add(tween);
        runner.StartCoroutine(tween.Run());
        return tween;
    }
}

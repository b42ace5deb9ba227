// Stand-in for NGUI's tweens: playing jumps straight to the end value.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    /// <summary>
    /// This stub stores duration but never waits on it. NGUI's tweens take this many seconds to
    /// reach the end value.
    /// </summary>
    public float duration = 1f;

    bool mForward = true;

    public void PlayForward() { mForward = true; Sample(true); }
    public void PlayReverse() { mForward = false; Sample(false); }
    // The start of the last direction played.
    public void ResetToBeginning() { Sample(!mForward); }

    // Applies the 'to' value (atTo) or the 'from' value.
    protected abstract void Sample(bool atTo);
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Sample(bool atTo) { transform.localPosition = atTo ? to : from; }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition tw = go.GetComponent<TweenPosition>();
        if (tw == null) tw = go.AddComponent<TweenPosition>();
        tw.from = go.transform.localPosition;
        tw.to = pos;
        tw.duration = duration;
        tw.PlayForward();
        return tw;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void Sample(bool atTo) { transform.localScale = atTo ? to : from; }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale tw = go.GetComponent<TweenScale>();
        if (tw == null) tw = go.AddComponent<TweenScale>();
        tw.from = go.transform.localScale;
        tw.to = scale;
        tw.duration = duration;
        tw.PlayForward();
        return tw;
    }
}

// Fades the UIWidget or the UIPanel on its object.
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void Sample(bool atTo) { SetAlpha(gameObject, atTo ? to : from); }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha tw = go.GetComponent<TweenAlpha>();
        if (tw == null) tw = go.AddComponent<TweenAlpha>();
        UIWidget w = go.GetComponent<UIWidget>();
        UIPanel p = go.GetComponent<UIPanel>();
        tw.from = w != null ? w.alpha : p != null ? p.alpha : 1f;
        tw.to = alpha;
        tw.duration = duration;
        tw.PlayForward();
        return tw;
    }

    static void SetAlpha(GameObject go, float a)
    {
        UIWidget w = go.GetComponent<UIWidget>();
        if (w != null) w.alpha = a;
        UIPanel p = go.GetComponent<UIPanel>();
        if (p != null) p.alpha = a;
    }
}

// Rotation is not shown here, so playing it changes nothing.
public class TweenRotation : UITweener
{
    protected override void Sample(bool atTo) { }
}

/*
 * NGUI tweener for a long value that reports each change through a UnityEvent; Begin starts or
 * retargets a tween on a GameObject from its current value.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class TweenValueLongCallback : UnityEvent<long>
{
}

public class TweenValueLong : UITweener
{
    public long from;
    public long to = 1;
    public TweenValueLongCallback onUpdate = new TweenValueLongCallback();

    // Tween's current value.
    private long mValue = -1;

    /// <summary>
    /// Tween's current value.
    /// </summary>

    public long value
    {
        get
        {
            return mValue;
        }
        set
        {
            // Listeners fire only on change; from the initial -1, any first value other than -1 is
            // reported.
            if (mValue != value)
            {
                mValue = value;
                onUpdate.Invoke(mValue);
            }
        }
    }

    /// <summary>
    /// Interpolates in decimal, so large long values keep full precision.
    /// </summary>
    protected override void OnUpdate(float factor, bool isFinished) { value = (long)(from + ((decimal)to - from) * (decimal)Mathf.Clamp01(factor)); }

    /// <summary>
    /// from is taken from the current value, so a retarget continues from where the tween stands; a
    /// duration of zero or less samples the end value at once and disables the tween.
    /// </summary>
    public static TweenValueLong Begin(GameObject go, float duration, long value, float delay = 0f)
    { 
        TweenValueLong comp = UITweener.Begin<TweenValueLong>(go, duration);
        comp.from = comp.value;
        comp.to = value;
        comp.delay = delay;

        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }

    public override void SetStartToCurrentValue() { from = value; }

    public override void SetEndToCurrentValue() { to = value; }
}

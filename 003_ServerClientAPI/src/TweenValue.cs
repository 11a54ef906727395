/*
 * Provides an NGUI tweener that interpolates one float from "from" to "to" and reports each change
 * through onUpdate. Begin starts or reuses the component on a GameObject, beginning from its
 * current value.
 */
using UnityEngine;

/// <summary>
/// 属性が変わったときの挙動を記述するためのイベントリスナー
/// </summary>
[System.Serializable]
public class TweenValueCallback : UnityEngine.Events.UnityEvent<float>
{
}

/// <summary>
/// TweenValue
/// SpringBoard機能をNGUIに合わせて独自に改行してみた
/// </summary>
public class TweenValue : UITweener
{
	public float from = 0;
	public float to = 1.0f;
	public TweenValueCallback onUpdate = new TweenValueCallback();
	/// <summary>
	/// Starts at -1, so the first set to any other value fires onUpdate; setting an equal value
	/// fires nothing.
	/// </summary>
	private float mValue = -1f;

	// イベントリスナー
	public float value
	{
		get
		{
			return this.mValue;
		}

		set
		{
			// 値が変わったときにイベントリスナーを呼びます
			if (this.mValue != value)
			{
				this.mValue = value;
				this.onUpdate.Invoke(this.mValue);
			}
		}
	}

	/// <summary>
	/// Tween function that sets the value.
	/// </summary>
	protected override void OnUpdate(float factor, bool isFinished) { this.value = Mathf.Lerp(this.from, this.to, factor); }

	/// <summary>
	/// Tween the value.
	/// </summary>

	static public TweenValue Begin(GameObject go, float duration, float value, float delay = 0)
	{
		TweenValue comp = UITweener.Begin<TweenValue>(go, duration);
		comp.from = comp.value;
		comp.to = value;
		comp.delay = delay;

		// A zero or negative duration jumps straight to the end value and disables the tween.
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

/*
 * Base for timed field buffs. BuffActivate starts a buff with a turn count and parameters,
 * TurnCount counts it down and deactivates it at zero, and Suspend/Resume carry the turns, with
 * subclasses adding genericData and pane handling through SetBuff and RemoveBuff.
 */
using UnityEngine;
using System;

public abstract class FieldBuff
{
	public class SuspendData
	{
		public int remainTurn;
		public int setTurn;
		public string genericData;
	}

	public bool IsBuffActivate { get { return remainTurn > 0; } }
	public int RemainTurn { get { return remainTurn; } }
	public int MaxTurn { get { return setTurn; } }

	protected int remainTurn;
	protected int setTurn;

	public static T GetInstance<T>() where T : FieldBuff
	{
		return SingletonMonoBehaviour<GameFieldFieldBuffManager>.Instance.GetInstance<T>();
	}

	public void BuffActivate<T>(int setTurn, Action<T> setParam = null) where T : FieldBuff
	{
		// Parameters are applied before SetBuff so that the pane shows them; setParam receives
		// null if this buff is not a T.
		this.remainTurn = this.setTurn = setTurn;

		if(setParam != null)
		{
		    setParam(this as T);
		}
		
		SetBuff();
	}
	
	public void BuffDeactivate()
	{
		remainTurn = 0;
		RemoveBuff();
	}

	public virtual void TurnCount()
	{
		// The count is clamped at zero, so a buff at 1 deactivates, and a buff already at 0 runs
		// BuffDeactivate again on every call.
		remainTurn = Mathf.Max(0, remainTurn - 1);

		if(IsBuffActivate == false)
		{
			BuffDeactivate();
		}
	}

	public virtual void Update()
	{
		
	}

    public virtual SuspendData Suspend()
	{
		return new SuspendData(){ remainTurn = this.remainTurn, setTurn = this.setTurn };
	}
	
	public virtual void Resume(SuspendData data)
	{
		this.remainTurn = data.remainTurn;
		this.setTurn = data.setTurn;
	}


	protected abstract void SetBuff();
	protected abstract void RemoveBuff();

    public abstract FieldBuffPanePartsBase GetBuffPane();
	public abstract string GetPopupMessage();
}

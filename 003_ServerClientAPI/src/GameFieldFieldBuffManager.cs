/*
 * Holds one instance of each field buff type, created in Awake in a fixed order, and forwards
 * per-frame updates, turn counts, and suspend and resume calls to them. Suspend and Resume match
 * saved data to buffs by list position, so the order in CreateBuffInstanceList must be the same
 * when saving and when restoring.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameFieldFieldBuffManager : SingletonMonoBehaviour<GameFieldFieldBuffManager>
{
    List<FieldBuff> buffs = new List<FieldBuff>();

    void CreateBuffInstanceList()
    {
        buffs.Add(new BreakAround());
        buffs.Add(new GemDropRateChange());
        buffs.Add(new DamageRateChange());
        buffs.Add(new HealRateChange());
        buffs.Add(new SealGoddess());
        buffs.Add(new HideEnemyElement());
        buffs.Add(new HideEnemyHP());
        buffs.Add(new GemShuffle());
        buffs.Add(new GemBreak());
        buffs.Add(new GemLock());
    }

    void Awake()
    {
        CreateBuffInstanceList();
    }
	
	// Update is called once per frame
	void Update()
    {
        foreach (var buff in buffs)
        {
            buff.Update();
        }
	}

    public List<FieldBuff> GetActiveBuff()
    {
        return buffs.Where(b => b.IsBuffActivate).ToList();
    }

    public T GetInstance<T>() where T : FieldBuff
    {
        // First throws InvalidOperationException if no buff is of type T. Given a base type, it
        // returns the earliest matching subclass in list order.
        return buffs.First(t => t is T) as T;
    }

    public void TurnCount()
    {
        foreach (var b in buffs)
        {
            if (b.IsBuffActivate)
            {
                b.TurnCount();
            }
        }
    }

    public List<FieldBuff.SuspendData> Suspend()
    {
        List<FieldBuff.SuspendData> data = new List<FieldBuff.SuspendData>();
        foreach (var buff in buffs)
        {
            data.Add(buff.Suspend());
        }
        return data;
    }

    public void Resume(List<FieldBuff.SuspendData> data)
    {
        // The loop runs over data.Count, so shorter data leaves the later buffs untouched and
        // longer data throws on buffs[i].
        for (int i = 0; i < data.Count; i++)
        {
            buffs[i].Resume(data[i]);
        }
    }
}

/*
 * Holds one queued overdive effect: its timing, its kind, its coroutine and its run order. Wait
 * builds a pause entry that lasts a fixed time and carries sameSortNumberUnregister.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OverDiveSkillEffectData
{
    public OverDiveSkillTiming timing; //発動タイミング
    public OverDiveSkillEffectType type; //効果タイプ
    public IEnumerator action; //アクション
    public int sort; //実行順番

    public bool sameSortNumberUnregister; //同じソート順番の効果を上書き

    public OverDiveSkillEffectData(OverDiveSkillTiming timing, IEnumerator action, int sort = -1)
    {
        this.timing = timing;
        this.sort = sort;
        this.action = action;
        this.type = OverDiveSkillEffectType.Action;
    }

    public static OverDiveSkillEffectData Wait(OverDiveSkillTiming timing, float time, int sort)
    {
        // action is a single iterator instance, so each entry's wait can be run through only once.
        return new OverDiveSkillEffectData(timing, WaitForSeconds(time), sort)
        {
            type = OverDiveSkillEffectType.Wait,
            sameSortNumberUnregister = true
        };
    }

    static IEnumerator WaitForSeconds(float time)
    {
        yield return new WaitForSeconds(time);
    }
}

/*
 * Runs scripted stages of an in-battle tutorial. The sibling EventObject calls StartEvent with a
 * tag, which eventList maps to a SEQ stage; unknown tags go straight to END. Each stage either
 * preloads forced gem pairs into the field's GemManager and ends at once, fills a skill gauge, or
 * sets InGameEvent, adds highlight blocks, shows a numbered pointer and waits. EventManager ends a
 * waiting stage through delegate_end or delegate_end_force, which clear eventActive. Update then
 * clears InGameEvent and moves to END, and on the next frame it invokes the EventObject callback
 * and returns to IDLE.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialEvent : MonoBehaviour
{

    //***********************************************************
    // WORK系 
    //***********************************************************

    /// <summary>
    /// シーケンス
    /// </summary>
    public enum SEQ
    {
        IDLE,		// 待機
        END,		// 処理終了

        /// <summary>
        /// TU0, TU10 and TU20 only preload forced gems. TU_SKILL fills a skill gauge. The other
        /// stages add highlight blocks and wait for input.
        /// </summary>
        TU0,
        TU1,
        TU2,		// 敵の攻撃が進行した時点
        TU3,		// 敵の攻撃が来てるがHP減る前
        TU4,		// 最初の自分の攻撃が入力される
        TU5,		// 魔神ゲージで今ここ
        TU6,		// 2回目の攻撃ターン（横４個消し）
        TU7,		// 3回目の連撃ターン（紫４回消しからの繋ぎでスキル溜まる）
        TU8,		// 4回目横３つ消し
        TU9,		// スキル画面出て発動
        TU10,
        TU11,
        TU12,
        TU13,
        TU14,
        TU15,
        TU16,
        TU17,
        TU20,		// 最後の回復（回復3顔１）
        TU_SKILL,
    }


    /// <summary>
    /// Current stage. IDLE is the default, and Update acts only on the waiting stages listed in its
    /// switch and on END.
    /// </summary>
    private SEQ Seq;
    /// <summary>
    /// Set true by StartEvent(SEQ). It is cleared by delegate_end with 0 or -3, by
    /// delegate_end_force, or directly by TU_SKILL.
    /// </summary>
    private bool eventActive;
    /// <summary>
    /// Instance made by createPointer; delegate_end destroys it and resets SelectIndex to -1.
    /// </summary>
    private GameObject pointerObject;
    /// <summary>
    /// Layer that ResetLayer moves each entry of layerObjectList back to.
    /// </summary>
    private int baseLayer;
    // テーブル
    public Dictionary<string, SEQ> eventList = new Dictionary<string, SEQ>();

    public List<GameObject> layerObjectList = new List<GameObject>();

    //***********************************************************
    // 通常系
    //***********************************************************
    void Awake()
    {
        // Requires an EventObject on the same object. Dictionary.Add throws on a repeated key, so
        // each stage name is listed once. There are no TU18 or TU19 keys.
        EventObject script = base.gameObject.GetComponent<EventObject>();
        script.callBackStart = StartEvent;

        eventList.Add("TU0",SEQ.TU0);
        eventList.Add("TU1",SEQ.TU1);
        eventList.Add("TU2",SEQ.TU2);
        eventList.Add("TU3",SEQ.TU3);
        eventList.Add("TU4",SEQ.TU4);
        eventList.Add("TU5",SEQ.TU5);
        eventList.Add("TU6",SEQ.TU6);
        eventList.Add("TU7",SEQ.TU7);
        eventList.Add("TU8",SEQ.TU8);
        eventList.Add("TU9",SEQ.TU9);
        eventList.Add("TU10",SEQ.TU10);
        eventList.Add("TU11", SEQ.TU11);
        eventList.Add("TU12", SEQ.TU12);
        eventList.Add("TU13", SEQ.TU13);
        eventList.Add("TU14", SEQ.TU14);
        eventList.Add("TU15", SEQ.TU15);
        eventList.Add("TU16", SEQ.TU16);
        eventList.Add("TU17", SEQ.TU17);
        eventList.Add("TU20",SEQ.TU20);
        eventList.Add("TU_SKILL",SEQ.TU_SKILL);
    }

    // Use this for initialization
    void Start()
    {
    }

    //***********************************************************
    // 共通処理
    //***********************************************************
    void StartEvent(string tag)
    {
        // Lookup uses the default case-sensitive comparer. "TU7" starts SEQ.TU7, while "TU18",
        // "tu7" or any other unknown tag sets END, so the next Update only fires the callback.
        if (eventList.ContainsKey(tag))
        {
            StartEvent(eventList[tag]	);
        }
        else
        {
            Seq = SEQ.END;
        }
    }

    /// <summary>
    /// Called through EventManager.EventEnd. Any existing pointer is removed whatever param is. 0
    /// ends the stage; -3 ends it and then sets SelectIndex to 6, overriding the -1 above; -3 is
    /// also the value TU2 passes to SetTouchParam. 1 or any other value leaves eventActive true, so
    /// the stage keeps waiting without a pointer.
    /// </summary>
    void delegate_end(int param)
    {
		if (pointerObject != null)
		{
			DestroyObject(pointerObject);
			pointerObject = null;
			SingletonMonoBehaviour<EventManager>.Instance.SelectIndex = -1;
		}
		switch (param)
		{
		case 0:
			eventActive = false;
			SingletonMonoBehaviour<EventManager>.Instance.ClearEventCallback();
			break;
		case -3:
			eventActive = false;
			SingletonMonoBehaviour<EventManager>.Instance.ClearEventCallback();
			SingletonMonoBehaviour<EventManager>.Instance.SelectIndex = 6;
			break;
		case 1:
			break;
		}
    }

    /// <summary>
    /// Ends the stage regardless of param, leaving pointerObject and SelectIndex untouched.
    /// </summary>
    void delegate_end_force(int param)
    {
        eventActive = false;
        SingletonMonoBehaviour<EventManager>.Instance.ClearEventCallback();
    }

    /// <summary>
    /// Instantiates the event/tr_pointer_01 prefab under GameSystem's Panel_Center_Center with
    /// NGUITools.AddChild, copies the prefab's layer onto the instance, and sets "play_no" to no.
    /// Stages pass their own number: TU1 passes 1, TU11 passes 11. pointerObject is overwritten, so
    /// only the latest pointer is destroyed later.
    /// </summary>
    void createPointer(int no )
    {
        var obj = Resources.Load<GameObject>("event/tr_pointer_01");
        pointerObject = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center, obj);
        MenuUtil.SetLayer(pointerObject, obj.layer);
        MenuUtil.SetInteger(pointerObject,null,"play_no", no);
    }

    /// <summary>
    /// eventActive is set true before the switch. Stages that finish at once either set Seq to END
    /// or clear eventActive. Every stage registers delegate_end as EventEnd, and SEQ values not in
    /// the switch only set Seq.
    /// </summary>
    void StartEvent(SEQ seq)
    {
        Seq = seq;
        eventActive = true;
        switch (Seq)
        {
            case SEQ.TU0:
                {
                    // Read as pairs: each even-position entry is the key and the next entry is the
                    // value for forceGem.Add, so "30,1" gives Add(30, 1). The count must be even,
                    // or splits[i + 1] runs past the end. int.Parse accepts the leading space in "
                    // 8".
                    string forceGem = "30,1,37,1,44,1,15,2,16,2,10,2,29,5,36,5,43,5,11,1,18,1,25,1,32,1,39,1,46,1, 8,2,9,2,17,2,12,3,19,3,20,3";
                    string[] splits = forceGem.Split(',');
                    for (int i = 0; i < splits.Length; i += 2)
                    {
                        SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.forceGem.Add(int.Parse(splits[i]), int.Parse(splits[i + 1]));
                    }
                    // With Seq already at END, Update skips the waiting branch and fires the
                    // callback on the next frame, even though EventEnd is also registered.
                    Seq = SEQ.END;
                    SingletonMonoBehaviour<EventManager>.Instance.EventEnd = delegate_end;
                }
                break;
            // 敵２人
            case SEQ.TU1:
                // Waiting stages share one pattern: InGameEvent on, delegate_end registered,
                // blocks added through AddHilightBlock, then a pointer numbered after the stage.
                SingletonMonoBehaviour<GameSystem>.Instance.InGameEvent = true;
                SingletonMonoBehaviour<EventManager>.Instance.EventEnd = delegate_end;
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(2, 4, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(2, 5, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(2, 6, ELEMENT.RED);
                createPointer(1);
                break;
            // 敵のターンその１
            case SEQ.TU2:
                SingletonMonoBehaviour<GameSystem>.Instance.InGameEvent = true;
                SingletonMonoBehaviour<EventManager>.Instance.EventEnd = delegate_end;
                // TU2 adds no highlight blocks. It sets SelectIndex to 1, passes -3 to
                // SetTouchParam, and stretches the BoxCollider found at
                // Enemy_Connect_02/enemy_atk_02.
                SingletonMonoBehaviour<EventManager>.Instance.SelectIndex = 1;
                SingletonMonoBehaviour<EventManager>.Instance.SetTouchParam(-3);
                BoxCollider targetColli = GameObject.Find("Enemy_Connect_02/enemy_atk_02").GetComponent<BoxCollider>();
                // The Vector2 converts to a Vector3 with z set to 0.
                targetColli.size = new Vector2(1200, 2000);
				createPointer(2);
                break;
            case SEQ.TU3:
                SingletonMonoBehaviour<GameSystem>.Instance.InGameEvent = true;
                SingletonMonoBehaviour<EventManager>.Instance.EventEnd = delegate_end;
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(1, 2, ELEMENT.BLUE);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(2, 2, ELEMENT.BLUE);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(3, 1, ELEMENT.BLUE);
				createPointer(3);
                break;
            case SEQ.TU4:
                SingletonMonoBehaviour<GameSystem>.Instance.InGameEvent = true;
                SingletonMonoBehaviour<EventManager>.Instance.EventEnd = delegate_end;
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(1, 3, ELEMENT.LIFE);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(1, 4, ELEMENT.LIFE);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(1, 5, ELEMENT.LIFE);
				createPointer(4);
                break;
            case SEQ.TU5:
                SingletonMonoBehaviour<GameSystem>.Instance.InGameEvent = true;
                SingletonMonoBehaviour<EventManager>.Instance.EventEnd = delegate_end;
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(1, 1, ELEMENT.GREEN);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(2, 1, ELEMENT.GREEN);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(2, 0, ELEMENT.GREEN);
				createPointer(5);
                break;
            case SEQ.TU6:
                SingletonMonoBehaviour<GameSystem>.Instance.InGameEvent = true;
                SingletonMonoBehaviour<EventManager>.Instance.EventEnd = delegate_end;
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(4, 1, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(4, 2, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(4, 3, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(4, 4, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(4, 5, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(4, 6, ELEMENT.RED);
				createPointer(6);
                break;
            case SEQ.TU7:
                SingletonMonoBehaviour<GameSystem>.Instance.InGameEvent = true;
                SingletonMonoBehaviour<EventManager>.Instance.EventEnd = delegate_end;
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(1, 1, ELEMENT.BLUE);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(2, 1, ELEMENT.BLUE);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(3, 1, ELEMENT.BLUE);
                // TU7 mixes elements in one stage: three BLUE, one MULTI and three GREEN entries.
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(4, 1, ELEMENT.MULTI);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(5, 1, ELEMENT.GREEN);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(5, 2, ELEMENT.GREEN);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(6, 2, ELEMENT.GREEN);
				createPointer(7);
                break;
            case SEQ.TU8:
                SingletonMonoBehaviour<GameSystem>.Instance.InGameEvent = true;
                SingletonMonoBehaviour<EventManager>.Instance.EventEnd = delegate_end;
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(2, 5, ELEMENT.GREEN);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(3, 5, ELEMENT.GREEN);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(4, 5, ELEMENT.GREEN);
				createPointer(8);
                break;
            case SEQ.TU9:
                SingletonMonoBehaviour<GameSystem>.Instance.InGameEvent = true;
                SingletonMonoBehaviour<EventManager>.Instance.EventEnd = delegate_end;
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(5, 2, ELEMENT.BLUE);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(5, 3, ELEMENT.BLUE);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(5, 4, ELEMENT.BLUE);
				createPointer(9);
                break;
            case SEQ.TU_SKILL:
                SingletonMonoBehaviour<GameSystem>.Instance.InGameEvent = true;
                SingletonMonoBehaviour<EventManager>.Instance.EventEnd = delegate_end;
                // Clearing eventActive here makes the next Update end the stage at once. No
                // pointer is made, and the only other effect is AddSkillGauge(255) on diver 0.
                eventActive = false;
                SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Diver(0).AddSkillGauge(255);
                break;
            case SEQ.TU10:
                {
                    // Same pair format as TU0. This class never clears forceGem, so these pairs
                    // are added alongside any from TU0.
                    string forceGem = "9,3,11,3,17,3,36,2,43,2,50,2,19,3,26,3,33,3,40,3,47,3,54,3";
                    string[] splits = forceGem.Split(',');
                    for (int i = 0; i < splits.Length; i += 2)
                    {
                        SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.forceGem.Add(int.Parse(splits[i]), int.Parse(splits[i + 1]));
                    }
                    Seq = SEQ.END;
                    SingletonMonoBehaviour<EventManager>.Instance.EventEnd = delegate_end;
                }
                break;
            case SEQ.TU20:
                {
                    // Same pair format as TU0 and TU10; the string holds 24 pairs.
                    string forceGem = "19,3,26,3,33,3,40,3,47,3,54,3,18,1,25,1,32,1,6,2,13,2,20,2,35,1,36,1,37,1,45,1,38,1,17,2,16,2,15,2,14,2,7,2,0,2";
                    string[] splits = forceGem.Split(',');
                    for (int i = 0; i < splits.Length; i += 2)
                    {
                        SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.forceGem.Add(int.Parse(splits[i]), int.Parse(splits[i + 1]));
                    }
                    Seq = SEQ.END;
                    SingletonMonoBehaviour<EventManager>.Instance.EventEnd = delegate_end;
                }
                break;
            case SEQ.TU11:
                SingletonMonoBehaviour<GameSystem>.Instance.InGameEvent = true;
                SingletonMonoBehaviour<EventManager>.Instance.EventEnd = delegate_end;
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(2, 1, ELEMENT.GREEN);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(3, 2, ELEMENT.GREEN);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(4, 1, ELEMENT.GREEN);
                createPointer(11);
                break;
            case SEQ.TU12:
                SingletonMonoBehaviour<GameSystem>.Instance.InGameEvent = true;
                SingletonMonoBehaviour<EventManager>.Instance.EventEnd = delegate_end;
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(1, 5, ELEMENT.BLUE);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(1, 6, ELEMENT.BLUE);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(1, 7, ELEMENT.BLUE);
                createPointer(12);
                break;
            case SEQ.TU13:
                SingletonMonoBehaviour<GameSystem>.Instance.InGameEvent = true;
                SingletonMonoBehaviour<EventManager>.Instance.EventEnd = delegate_end;
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(5, 2, ELEMENT.GREEN);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(5, 3, ELEMENT.GREEN);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(5, 4, ELEMENT.GREEN);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(5, 5, ELEMENT.GREEN);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(5, 6, ELEMENT.GREEN);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(5, 7, ELEMENT.GREEN);
                createPointer(13);
                break;
            case SEQ.TU14:
                SingletonMonoBehaviour<GameSystem>.Instance.InGameEvent = true;
                SingletonMonoBehaviour<EventManager>.Instance.EventEnd = delegate_end;
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(4, 2, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(4, 3, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(4, 4, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(5, 2, ELEMENT.MULTI);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(6, 0, ELEMENT.BLUE);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(6, 1, ELEMENT.BLUE);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(6, 2, ELEMENT.BLUE);
                createPointer(14);
                break;
            case SEQ.TU15:
                SingletonMonoBehaviour<GameSystem>.Instance.InGameEvent = true;
                SingletonMonoBehaviour<EventManager>.Instance.EventEnd = delegate_end;
                // ChangeBlock makes both blocks MULTI before they are highlighted with
                // ELEMENT.MULTI, so the highlight entries match what the blocks now hold.
                SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ChangeBlock(3, 3, ELEMENT.MULTI, false);
                SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ChangeBlock(3, 4, ELEMENT.MULTI, false);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(3, 3, ELEMENT.MULTI);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(3, 4, ELEMENT.MULTI);
                createPointer(15);
                break;
            case SEQ.TU16:
                SingletonMonoBehaviour<GameSystem>.Instance.InGameEvent = true;
                SingletonMonoBehaviour<EventManager>.Instance.EventEnd = delegate_end;
                // TU16 adds twelve highlight entries in one stage: five RED, one MULTI and six
                // BLUE.
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(0, 5, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(1, 5, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(2, 5, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(3, 5, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(3, 4, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(3, 3, ELEMENT.MULTI);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(3, 2, ELEMENT.BLUE);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(2, 2, ELEMENT.BLUE);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(1, 2, ELEMENT.BLUE);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(0, 2, ELEMENT.BLUE);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(0, 1, ELEMENT.BLUE);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(0, 0, ELEMENT.BLUE);
                createPointer(16);
                break;
            case SEQ.TU17:
                SingletonMonoBehaviour<GameSystem>.Instance.InGameEvent = true;
                SingletonMonoBehaviour<EventManager>.Instance.EventEnd = delegate_end;
                // TU17 adds eighteen RED highlight entries in one stage.
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(1, 6, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(2, 7, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(3, 6, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(4, 6, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(5, 6, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(5, 5, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(4, 4, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(3, 4, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(2, 4, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(1, 4, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(1, 3, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(1, 2, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(1, 1, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(2, 1, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(3, 2, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(4, 2, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(5, 2, ELEMENT.RED);
                SingletonMonoBehaviour<GameSystem>.Instance.field.AddHilightBlock(5, 1, ELEMENT.RED);
                createPointer(17);
                break;

        }

    }

    /// <summary>
    /// Moves every object in layerObjectList onto baseLayer; the list itself is kept.
    /// </summary>
    void ResetLayer()
    {
        foreach (GameObject obj in layerObjectList)
        {
            MenuUtil.SetLayer(obj, baseLayer);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Ending takes two frames. A waiting stage that sees eventActive false clears InGameEvent
        // and moves to END. On the following frame, END invokes the EventObject callback once and
        // drops to IDLE, where nothing runs until StartEvent is called again.
        switch (Seq)
        {
            case SEQ.TU1:
            case SEQ.TU2:
            case SEQ.TU3:
            case SEQ.TU4:
            case SEQ.TU5:
            case SEQ.TU6:
            case SEQ.TU7:
            case SEQ.TU8:
            case SEQ.TU9:
            case SEQ.TU11:
            case SEQ.TU12:
            case SEQ.TU13:
            case SEQ.TU14:
            case SEQ.TU15:
            case SEQ.TU16:
            case SEQ.TU17:
            case SEQ.TU20:
            case SEQ.TU_SKILL:
                if (!eventActive)
                {
                    SingletonMonoBehaviour<GameSystem>.Instance.InGameEvent = false;
                    Seq = SEQ.END;
                }
                break;
            case SEQ.END:
                {
                    // callBack may be null; when it is set, callBackParam is passed to it
                    // unchanged.
                    EventObject script = base.GetComponent<EventObject>();
                    if (script.callBack != null)
                    {
                        script.callBack(script.callBackParam);
                    }
                    Seq = SEQ.IDLE;
                }
                break;
        }
    }
}

using UnityEngine;
using System;
using System.Collections.Generic;

public class Skill
{
	protected const int FIELD_W = global.FIELD_W, FIELD_H1 = global.FIELD_H1, FIELD_H2 = global.FIELD_H2;
	/// <summary>
	/// Kinds of outcome a skill reports from Update; the base Update returns END.
	/// </summary>
	public enum RESULT
	{
		IDLE,
		FIELD,
		MOVE_BLOCK,
		DIVER_ATK_ALL,
		DIVER_ATK,
		DIVER_ATK_POISON,
		DIVER_ATK_RANDOM,
		DIVER_ATK_RANDOM_ALL,
		DIRECT,
		END,
		END_DO_NOTHING,
		END_MULTI_SKILL,
		NONE,
	}
	
	/// <summary>
	/// From READY (101) the values continue in sequence: START is 0x66 = 102, PLAY is 103, END is
	/// 104 and RESULT is 105.
	/// </summary>
	public enum TASK
	{
		IDLE = 99,
		CANCEL = 100,
		READY = 101,
		START = 0x66,
		PLAY = 0x67,
		END = 0x68,
		RESULT = 0x69
	}

	/// <summary>
	/// Slot indexes into pfData: panel prefab 0, select icon 1, NG icon 2, lock marker 3; NUM (4)
	/// matches the array lengths and bounds resetLabelScroll.
	/// </summary>
	private enum EFFECT
	{
		TICKER_PANEL = 0,
		SELECT_ICON,
		SELECT_NG_ICON,
		MARKER,
		NUM
	}
	
	/// <summary>
	/// Holds the data passed through Resume and Suspend.
	/// </summary>
	public class INFO
	{
		public int num = 0;
		public string str = string.Empty;
	}
	
	public Skill.TASK curTask {get; set;}
	
	public int Id {get; set;}
	public string ProgID {get; set;}
	public string GuideText {get; set;}
	public string SkillName {get; set;}
	public int SkillGauge {get; set;}
	public int SkillGaugeMax {get; set;}
	public float SkillAttackPower {get; set;}
	public float HealPoint {get; set;}
	public int ElementID {get; set;}
	public int Index {get; set;}
	public int PlayCount;

	protected UnityEngine.Texture2D cutin_tex;
	public Skill.INFO ResumeInfo = new Skill.INFO();

	/// <summary>
	/// pfData is filled by createSelPanel, createTouchIcon and createTouchNg. textObjects holds the
	/// panel's four labels as two pairs, and textFade[0] and textFade[1] choose which pair is
	/// shown.
	/// </summary>
	protected UnityEngine.GameObject[] pfData = new UnityEngine.GameObject[4];
	protected UnityEngine.GameObject[] textObjects = new UnityEngine.GameObject[4];
	protected UIPanel	sel_panel = null;
	protected bool[]	textFade = new bool[2];

	/// <summary>
	/// b_close_panel is set by closeSelPanel and makes updateSelPanel fade the panel out. Both
	/// flags are cleared by each startSelPanel.
	/// </summary>
	private 	bool	b_close_panel = false;
	private 	bool	b_cancel = false;

	protected 	UnityEngine.GameObject		touch_icon = null;
	protected 	ButtonObject				closeButton = null;
	private 	UnityEngine.GameObject		touch_ng_icon = null;

	protected 	bool b_skill_ready = false;
	
	private const float c_anim_alpha = 0.25f;
	
	private UnityEngine.Texture TextureChB;
	public bool IsLoadTexture;
	public bool autoExec_GameStart;
	public bool b_Active;
	public bool b_Ready;
	public bool skipCutin;
	
	public bool isShowPanelCancelButton = true;
	
	public int DiverID {get; set;}
	
	private List<GameObject> marker_lock = new List<GameObject>();
	
	public bool isActive
	{
		get { return this.b_Active; }
	}

	public Skill()
	{
	}

	~Skill()
	{
	}

	public virtual void StartSkill() {}
	public virtual void EndSkill() {}
	public virtual Skill.RESULT Update() { return Skill.RESULT.END; }
	public virtual void Reset() {}
	
	
	public virtual ELEMENT SkillElement() { return ELEMENT.NONE; }
	public virtual int SkillElementPower(){ return 0; }
	
	public virtual int Guard(ELEMENT element, int dmg){ return dmg;}
	public virtual bool Counter(ref ELEMENT element, ref int dmg){ return false;}
	
	public virtual int AttackCount(){ return 0; }
	public virtual bool IsBuffSkillActivate(){ return false; }

	protected BlockObject getBlock(int x, int y)
	{
		// x and y index fieldBlocks directly, so callers must pass in-range cell coordinates.
		return SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks[x,y];
	}
	
	public void AddSkillGauge(int gauge)
	{
		// Gauge changes are ignored while autoExec_GameStart is set. The result is clamped to
		// 0..SkillGaugeMax, so with max 100, a gauge of 90 plus 20 ends at 100.
		if(this.autoExec_GameStart == true) return;
		SkillGauge += gauge;
		SkillGauge = Mathf.Clamp(SkillGauge, 0, SkillGaugeMax);
	}

	public void MaxSkillGauge()
	{
		if(this.autoExec_GameStart == true) return;
		SkillGauge = SkillGaugeMax;
		SkillGauge = Mathf.Clamp(SkillGauge, 0, SkillGaugeMax);
	}


	public void DecSkillGauge(int gauge)
	{
		if(this.autoExec_GameStart == true) return;
		SkillGauge -= gauge;
		SkillGauge = Mathf.Clamp(SkillGauge, 0, SkillGaugeMax);

	}

	public bool IsSkillCharged()
	{
		// A skill counts as charged only when the gauge equals its max and that max is nonzero, so
		// a max of 0 is never charged.
		return SkillGauge != SkillGaugeMax || SkillGaugeMax == 0 ? false : true;
	}

	// カットイン
	/// <summary>
	/// Creates the cutin.
	/// </summary>
	protected void createCutin(int skillID, int imageID, int elementID)
	{
		// Stores the cut-in name and element, then loads the texture asynchronously. The texture
		// name is the image id padded to four digits (12 gives "chB_0012"), and IsLoadTexture
		// turns true in the callback once TextureChB is cached.
		SkillsData.SkillData skillData = (SingletonMonoBehaviour<GameSystem>.Instance).skillData.SkillSets[skillID];
		this.SkillName = skillData.name_cutin;
		this.ElementID = elementID;
		this.IsLoadTexture = false;
		Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.LoadTexture(string.Format("chB_{0:D4}", imageID),
			delegate() {
				{
			this.IsLoadTexture = true;
			this.TextureChB = (Texture)Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.Texture(string.Format("chB_{0:D4}", imageID));
				}
			});
	}
	
	/// <summary>
	/// Starts the cutin.
	/// </summary>

	protected void startCutin()
	{
		// Skipping also skips the wait below. When the cut-in does run, it uses whatever
		// TextureChB holds, so it relies on createCutin's load having finished.
		if( this.skipCutin == true ) return;
		(SingletonMonoBehaviour<GameFieldCutInManager>.Instance).StartDiverSkillCutIn((ELEMENT)this.ElementID, this.SkillName, this.TextureChB, DiverID);
		// The 96-frame wait is scaled by the time multiplier and truncated: a factor of 0.5 gives
		// 48 frames, which SetEvent registers as a field wait.
		float wait_frame = 96;
		wait_frame *= (SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
		SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(null, 0, (int)wait_frame, true, GameFieldObject.GAME_STATUS.NONE);
	}

	// 枠
	protected void createSelPanel()
	{
		this.pfData[0] = Resources.Load("ds_ticker_Panel") as GameObject;
	}

	protected void startSelPanel()
	{
		// Needs pfData[0] from createSelPanel. The panel goes under Anchor_Top and takes the
		// prefab's layer, and its back button and four labels are found by child path.
		GameObject panel_obj = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Anchor_Top, this.pfData[0]);
		MenuUtil.SetLayer(panel_obj, this.pfData[0].layer);
		this.sel_panel = panel_obj.gameObject.GetComponent<UIPanel>();
		this.closeButton = sel_panel.transform.Find("button_back").GetComponent<ButtonObject>();
		this.closeButton.gameObject.SetActive(this.isShowPanelCancelButton);
		this.textObjects[0] = panel_obj.transform.Find("tickermat/ds_msg_01_1").gameObject;
		this.textObjects[1] = panel_obj.transform.Find("tickermat/ds_msg_01_2").gameObject;
		this.textObjects[2] = panel_obj.transform.Find("tickermat/ds_msg_02_1").gameObject;
		this.textObjects[3] = panel_obj.transform.Find("tickermat/ds_msg_02_2").gameObject;
		// The first label pair is shown and the second hidden; bAnimCut makes this apply at once
		// rather than over several calls.
		this.textFade[0] = true;
		this.textFade[1] = false;
		this.textClossFade(this.textFade[0], this.textFade[1], true);
		this.startTouchIcon();
		this.startTouchNg();
		this.b_close_panel = false;
		this.b_cancel = false;

		this.textObjects[0].GetComponent<UILabel>().text = this.GuideText;
		this.textObjects[1].GetComponent<UILabel>().text = this.GuideText;
		// Each pair's two scroll controllers are linked to each other, the second with true, and
		// both get a one-second stop time and the same text.
		if(this.textObjects[0] && this.textObjects[1])
		{
			LabelScrollController obj1 = this.textObjects[0].GetComponent<LabelScrollController>();
			LabelScrollController obj2 = this.textObjects[1].GetComponent<LabelScrollController>();
			obj1.SetAnother(obj2, false);
			obj2.SetAnother(obj1, true);
			obj1.SetStopTime(1f);
			obj2.SetStopTime(1f);
			obj1.SetString(this.GuideText);
			obj2.SetString(this.GuideText);
		}

		if(this.textObjects[2] && this.textObjects[3])
		{
			LabelScrollController obj3 = this.textObjects[2].GetComponent<LabelScrollController>();
			LabelScrollController obj4 = this.textObjects[3].GetComponent<LabelScrollController>();
			obj3.SetAnother(obj4, false);
			obj4.SetAnother(obj3, true);
			obj3.SetStopTime(1f);
			obj4.SetStopTime(1f);
			// The second pair scrolls the text already in its labels instead of GuideText.
			obj3.SetString(this.textObjects[2].GetComponent<UILabel>().text);
			obj4.SetString(this.textObjects[3].GetComponent<UILabel>().text);
		}
	}

	/// <summary>
	/// Alpha is read from the first label of each pair and written to both, so the pair always
	/// matches. With bAnimCut the alpha snaps to 1 or 0. Otherwise it moves 0.25 per call and is
	/// clamped, so going from 0 to full takes four calls (0.25, 0.5, 0.75, 1).
	/// </summary>
	protected void textClossFade(bool bDisp0, bool bDisp1, bool bAnimCut)
	{
		if(this.textObjects[0] && this.textObjects[1])
		{
			UIWidget pattern_lb = this.textObjects[0].GetComponent<UIWidget>();
			UIWidget pattern_rb = this.textObjects[1].GetComponent<UIWidget>();
			Color a = pattern_lb.color;
			if(bDisp0)
			{
				if(bAnimCut==true) a.a = 1f;
				a.a += c_anim_alpha;
				if(a.a > 1f) a.a = 1f;
				pattern_lb.color = a;
			}
			else
			{
				if(bAnimCut==true) a.a = 0f;
				a.a -= c_anim_alpha;
				if(a.a < 0f) a.a = 0f;
				pattern_lb.color = a;
			}
			pattern_rb.color = a;
		}
		if(this.textObjects[2] && this.textObjects[3])
		{
			UIWidget pattern_lb = this.textObjects[2].GetComponent<UIWidget>();
			UIWidget pattern_rb = this.textObjects[3].GetComponent<UIWidget>();
			Color a = pattern_lb.color;
			if(bDisp1 != false)
			{
				if(bAnimCut==true) a.a = 1f;
				a.a += c_anim_alpha;
				if(a.a > 1f) a.a = 1f;
				pattern_lb.color = a;
			}
			else
			{
				if(bAnimCut==true) a.a = 0f;
				a.a -= c_anim_alpha;
				if(a.a < 0f) a.a = 0f;
				pattern_lb.color = a;
			}
			pattern_rb.color = a;
		}
	}
	
	protected bool Ready() { return this.b_skill_ready; }
	
	protected bool updateSelPanel()
	{
		// The text state is reapplied instantly each call. The method returns true while the panel
		// is open. Once closing, the panel alpha drops 0.1 per call, so from 1 it reaches 0 after
		// about ten calls. At that point the panel and touch icon are destroyed and false is
		// returned, and false is also returned at once if the panel is already gone.
		this.textClossFade(this.textFade[0], this.textFade[1], true);
		if(this.b_close_panel != false)
		{
			if(sel_panel != null)
			{
				sel_panel.alpha -= 0.1f;
				if(sel_panel.alpha <= 0)
				{
					sel_panel.alpha = 0;
					this.endSelPanel();
					this.endTouchIcon();
					return false;
				}
			}
			else
			{
				return false;
			}
		}
		return true;
	}
	
	protected void endSelPanel()
	{
		if(sel_panel != null)
		{
			// Clearing the references makes isCloseButtonOn return false and makes textClossFade
			// skip its work until the next startSelPanel.
			GameObject.Destroy(sel_panel.gameObject);
			sel_panel = null;
			closeButton = null;
			this.textObjects[0] = null;
			this.textObjects[1] = null;
			this.textObjects[2] = null;
			this.textObjects[3] = null;
		}
	}
	
	protected void closeSelPanel()
	{
		this.b_close_panel = true;
	}
	
	protected bool isCloseButtonOn()
	{
		if(this.closeButton != null)
		{
			if(this.closeButton.IsOn())
				return true;
		}
		return false;
	}

	/// <summary>
	/// The flag stays set until the next startSelPanel clears it.
	/// </summary>
	protected void cancel()
	{
		this.b_cancel = true;
		this.hideTouchNg();
	}
	
	protected bool isCancel() { return this.b_cancel; }

	// 選択アイコン
	protected void createTouchIcon()
	{
		this.pfData[1] =           Resources.Load("ds_select_icon")      as GameObject;
		this.pfData[3] = Resources.Load("INGame/marker_player_lock") as GameObject;
	}
	
	protected void startTouchIcon()
	{	
		// The icon is created once, needs pfData[1] from createTouchIcon, and stays hidden until
		// setTouchIconBlockPos shows it.
		if(this.touch_icon == null)
		{
			GameObject obj1 = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, this.pfData[1]);
			this.touch_icon = obj1;
			this.touch_icon.SetActive(false);
		}
	}
	
	protected void setTouchIconBlockPos(int x, int y, bool active)
	{
		// Cell coordinates become panel-local positions through param.getLocalPosition, and the
		// "lock" sound plays each time the icon is shown.
		Vector2 v = SingletonMonoBehaviour<GameSystem>.Instance.param.getLocalPosition(x, y);
		if(this.touch_icon != null)
		{
			this.touch_icon.transform.localPosition = v;
			this.touch_icon.SetActive(active);
			if(active) SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("lock", true);
		}
	}
	
	protected void endTouchIcon()
	{
		if(this.touch_icon != null)
		{
			GameObject.Destroy(this.touch_icon.gameObject);
			this.touch_icon = null;
		}
	}
	
	protected bool isActiveTouchIcon()
	{
		if(this.touch_icon != null)
			return this.touch_icon.activeSelf;
		return false;
	}
	
	// NGアイコン
	protected void createTouchNg()
	{
		this.pfData[2] = Resources.Load("INGame/fx_ui_ng_sign") as GameObject;
	}
	
	protected void startTouchNg()
	{
		// The NG icon is only built if createTouchNg has loaded its prefab; otherwise dispTouchNg
		// and hideTouchNg do nothing.
		if(this.touch_ng_icon == null && this.pfData[2] != null)
		{
			this.touch_ng_icon = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, this.pfData[2]);
			this.touch_ng_icon.SetActive(false);
		}
	}
	
	protected void dispTouchNg(int x, int y)
	{
		if(this.touch_ng_icon != null)
		{
			Vector2 v = SingletonMonoBehaviour<GameSystem>.Instance.param.getLocalPosition(x, y);
			this.touch_ng_icon.transform.localPosition = v;
			this.touch_ng_icon.SetActive(true);
		}
	}
	
	protected void hideTouchNg()
	{
		if( this.touch_ng_icon )
		{
			this.touch_ng_icon.SetActive(false);
		}
	}
	
	protected bool isActiveTouchNg()
	{
		if(this.touch_ng_icon != null)
			return touch_ng_icon.activeSelf;
		return false;
	}
	
	// その他
	protected void resetLabelScroll()
	{
		// Calls GetComponent on all four text objects, so the panel must currently exist.
		for(int i=0;i<(int)EFFECT.NUM;++i)
		{
			LabelScrollController obj_lb_scr = this.textObjects[i].GetComponent<LabelScrollController>();
			if(obj_lb_scr) obj_lb_scr.Reset();
		}
	}
	
	protected void setMarker(int x, int y)
	{
		// Uses pfData[3], which createTouchIcon loads. Each marker is recorded so that
		// releaseMarker can destroy it later.
		GameObject obj = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, this.pfData[(int)EFFECT.MARKER]);
		obj.transform.localPosition = SingletonMonoBehaviour<GameSystem>.Instance.param.getLocalPosition(x, y);
		Animator anim = obj.GetComponent<Animator>();
		if(anim != null) anim.SetTrigger("start");
		this.marker_lock.Add(obj);
	}
	
	protected void releaseMarker()
	{
		foreach(GameObject obj in this.marker_lock)
		{
			if(obj != null)
			{
				GameObject.Destroy(obj);
			}
		}
		this.marker_lock.Clear();
	}
	
	protected void playConvertSE(bool is_dust)
	{
		if(is_dust)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("DiverSkill_dustchange", 0);
		}
		else
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("DiverSkill_convert", 0);
		}
	}
	
	// ブロック削除されるとき
	public virtual void BlockDeleting()
	{
		// Markers are removed here, so an override that skips the base call leaves them in place.
		this.releaseMarker();
	}
	
	// スキル再開
	public virtual Skill.INFO Resume() { return null; }
	/// <summary>
	/// The base Resume returns null and the base Suspend ignores its argument; subclasses that
	/// support suspension override both.
	/// </summary>
	public virtual void Suspend(Skill.INFO info){}
	
	// ウエイト
	protected void Wait(int frame)
	{
		// Same field wait as startCutin, but the frame count is used without time scaling.
		SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(null, 0, frame, true, GameFieldObject.GAME_STATUS.NONE);
	}
	
	protected List<ELEMENT> string2ElementList(string str)
	{
		List<ELEMENT> list = new List<ELEMENT>();
		// Only an '&' past position 0 selects this branch. "self" becomes ElementID as a decimal
		// string (ElementID 3 turns "self&x" into "3&x"), each part is parsed on its own, and
		// duplicates are dropped.
		if(str.IndexOf('&') > 0)
		{
			str = str.Replace("self", this.ElementID.ToString().ToLower());
			string[] elements = str.Split('&');
			foreach(string e in elements)
			{
				ELEMENT e2 = ElementUtil.element(e);
				if(!list.Contains(e2))
				{
					list.Add(e2);
				}
			}
		}
		else
		{
			// Otherwise the whole string is parsed by ElementUtil.elements.
			list = ElementUtil.elements(str);
			if(str.IndexOf('S') >= 0)// "S"なら自分の元素属性とスキル付与属性と追加しちゃう
			{
				if(!list.Contains((ELEMENT)ElementID))
				{
					list.Add((ELEMENT)ElementID);
				}
			}
		}
		return list;
	}
}

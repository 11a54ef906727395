/*
 * Drives one party member's face icon during battle: it records taps and presses and sets animator
 * flags, sprites and particle colours. Awake resolves child components by fixed hierarchy paths,
 * so the prefab layout must match those strings. Taps are stored in bTouched by TouchClick and
 * consumed once by TouchTest, while press state from OnPress feeds a frame counter in Update that
 * LongTap reads. TouchTest, Pressed and LongTap all report false unless GameFieldObject is in
 * INPUT status.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class FaceIconObject : MonoBehaviour {

    /// <summary>
    /// This is a count of Update frames, not seconds, so the real hold time depends on the frame
    /// rate.
    /// </summary>
    const int LONG_TAP = 30;
    
    /// <summary>
    /// This is set by TouchClick and cleared on read by TouchTest or by TouchCancel.
    /// </summary>
    bool bTouched = false;
    bool bPressed = false;
    UILabel gem_count = null;
    Animator anim = null;

    // 追加依頼
    public bool GemChargeFlag;
    public int Index;

    UITexture frame_max = null;
	public bool GemChargeFlagSub;
    /// <summary>
    /// This counts consecutive frames in which Pressed() was true, and resets to 0 on any frame it
    /// was not.
    /// </summary>
    int longTapCount = 0;
    UILabel overlap_count;

    [SerializeField]
    UISprite atbIcon = null;
    [SerializeField]
    UISprite bg = null;
    [SerializeField]
    GameObject odSkillEffect = null;

    const string ICON_OBJECT_NAME = "pos_scl/scl_tweenonly/4.icon";

    /// <summary>
    /// Each Find path must exist in the prefab, or Awake throws when it reads a component from the
    /// missing child.
    /// </summary>
    void Awake()
    {
        gem_count = transform.Find("pos_scl/Skill_Gauge/debug_count").GetComponent<UILabel>();
        anim = transform.Find("pos_scl").GetComponent<Animator>();
        frame_max = transform.Find("pos_scl/scl_tweenonly/fx_flame_max").GetComponent<UITexture>();
        GameObject go = transform.Find("pos_scl/overlap_count").gameObject;
        if(go != null)
        {
            overlap_count = go.GetComponent<UILabel>();
        }
    }
    void Start()
    {
    }

    void Update()
    {
        // The shared scroll rectangle is copied in every frame, so the max-charge frame follows
        // MenuUtil's value.
        frame_max.uvRect = MenuUtil.UVScrollU;

        // 長押し
        if (Pressed() == true)
        {
            // Pressed() already reports false outside INPUT status, so leaving input also resets
            // the counter.
            longTapCount++;
        }
        else
        {
            longTapCount = 0;
        }
    }

    public void TouchClick() {

        // 戦場に移動可能なブロック(ハイライト)が存在している場合、プレイヤーアイコンのタッチイベントは発生しない
        if (SingletonMonoBehaviour<GameSystem>.Instance.field.ExistHilightBlock() == true) return;

        // During a select event, only the icon whose Index equals SelectIndex records the touch
        // and returns early. Any other icon skips the forward to EventManager and falls through to
        // the IsEvent check.
        if (SingletonMonoBehaviour<EventManager>.Instance.IsSelectEvent() == true)
        {
            if (SingletonMonoBehaviour<EventManager>.Instance.SelectIndex == Index)
            {
                bTouched = true;

                SingletonMonoBehaviour<EventManager>.Instance.Touch(Index);
                return;
            }                
        }
        else
        {
            SingletonMonoBehaviour<EventManager>.Instance.Touch(Index);
        }

        // Outside a select event the tap is still forwarded, but it is marked as touched only when
        // GameSystem reports no event.
        if (SingletonMonoBehaviour<GameSystem>.Instance.IsEvent() == true) return;

        bTouched = true;
    }

    /// <summary>
    /// This is a read-and-clear check, so each tap is reported once. Outside INPUT status it
    /// returns false and leaves the flag set.
    /// </summary>
    public bool TouchTest() {
        
        if (SingletonMonoBehaviour<GameFieldObject>.Instance.GameStatus != GameFieldObject.GAME_STATUS.INPUT) return false;

        bool b = bTouched;

        bTouched = false;

        return b;
    }

    public void TouchCancel() {

        bTouched = false;
    }

    public bool Pressed()
    {
        if (SingletonMonoBehaviour<GameFieldObject>.Instance.GameStatus != GameFieldObject.GAME_STATUS.INPUT) return false;

        return bPressed;
    }

    public bool LongTap()
    {
        if (SingletonMonoBehaviour<GameFieldObject>.Instance.GameStatus != GameFieldObject.GAME_STATUS.INPUT) return false;

        // With LONG_TAP at 30, this becomes true once the press has lasted 31 Update frames.
        return (longTapCount > LONG_TAP);
    }

    /// <summary>
    /// While highlighted blocks exist, the press is forced off, which also resets longTapCount on
    /// the next Update.
    /// </summary>
    void OnPress(bool pressed) {
        
		if (SingletonMonoBehaviour<GameSystem>.Instance.field.ExistHilightBlock() == true) {
			bPressed = false;
			return;
		}

        bPressed = pressed;
    }

    public void SetFaceIcon(int charaID, int diverID)
    {
        // The ID is zero-padded to four digits, so charaID 12 loads "chF_0012".
        MenuUtil.TextureASync(gameObject, ICON_OBJECT_NAME,
            string.Format("chF_{0:D4}", charaID));
    }

    public void SetSkillChargeCount(int count, int countMax, bool isAutoExecSkill)
    {
        // A non-positive max means the character has no skill gauge, so both skill animations are
        // switched off.
        if (countMax <= 0)
        {
            anim.SetBool("use_skill", false);
            anim.SetBool("D_skill_on", false);
        }
        else {
            anim.SetBool("use_skill", true);
            // The label shows the charges still needed, so count 3 of max 5 shows "2", and
            // auto-executed skills show "--" instead.
            int icon_count = (countMax - count);
            MenuUtil.LabelText(gem_count.gameObject, null,
                isAutoExecSkill ? "--" : icon_count.ToString());
            
			// The ready animation turns on only when count equals countMax exactly.
			anim.SetBool("D_skill_on", ((count == countMax) ? true : false));
		}
    }

    public void TouchIcon(int type) {

        anim.SetInteger("active", type);
    }

    public void GemCharge(bool bCharge) {

        anim.SetBool("Gem_Charge", bCharge);
    }

    public void LeaderSkillCharge(bool bCharge) {

        anim.SetBool("L_skill_on", bCharge);
    }

    public void Attack(bool bAtk) {
        anim.SetBool("attack", bAtk);
    }

    public void Rarity(int rarity) {
        string suffix = MenuFaceIcon.GetFaceIconRareSuffix(rarity);
		MenuUtil.SpriteName(gameObject, "pos_scl/scl_tweenonly/frame", "party_faceicon_frame_" + suffix);
	}

    // 追加依頼
    public void GemChargeSub(bool bCharge) {

        anim.SetBool("Gem_Charge_Sub", bCharge);
    }

    public void OverlapCount(bool bShow)
    {
        overlap_count.gameObject.SetActive(bShow);
    }

    // 補正値設定
    public void SetOverlapCount(int count, int countMax)
    {
        if (overlap_count != null)
        {
            // The label hides when either value is zero or below; otherwise it shows the count
            // with a plus sign, for example 2 as "+2".
            if (countMax <= 0 || count <= 0)
            {
                overlap_count.gameObject.SetActive(false);
            }
            else {
                overlap_count.gameObject.SetActive(true);
                int reinforce_count = count;
                MenuUtil.LabelText(overlap_count.gameObject, null, "+" + reinforce_count.ToString());
            }
        }
    }

    public void SetElements(ELEMENT elemain, ELEMENT elesub = ELEMENT.NONE)
    {
        MenuUtil.SpriteName(gameObject, "pos_scl/scl_tweenonly/atb_icon", "b_marker_" + ElementUtil.Suffix(elemain));
        MenuUtil.SpriteName(gameObject, "pos_scl/scl_tweenonly/99.flame_n", "atb_frame_" + ElementUtil.Suffix(elemain));
        // Elements without a suffix map to "x", so names such as "b_marker_x" are requested for
        // them.
        bg.spriteName = "party_faceicon_frame_" + ElementUtil.Suffix(elemain);

        ParticleSystem ps = gameObject.transform.Find("pos_scl/scl_tweenonly/GemCharge_FX_01").GetComponent<ParticleSystem>();
        ps.startColor = ElementUtil.GetElementColor(elemain);

        ps = gameObject.transform.Find("pos_scl/scl_tweenonly/8.Fx_Attack_Pow").GetComponent<ParticleSystem>();
        ps.startColor = ElementUtil.GetElementColor(elemain);

        MenuUtil.WidgetColor(gameObject, "pos_scl/scl_tweenonly/fx_flame_max", ElementUtil.GetElementColor(elemain));

        // The index i runs 1 to 4, giving the charge particles "01ptcl" through "04ptcl".
        for (int i = 1; i < 5; ++i)
        {
            string s = string.Format("pos_scl/scl_tweenonly/fx_flame_max/ptcl_charge_root/{0:D2}ptcl", i);
            ps = gameObject.transform.Find(s).GetComponent<ParticleSystem>();
            ps.startColor = ElementUtil.GetElementColor(elemain);
        }

        // With no sub element, the sub-element children are destroyed, so later calls on this icon
        // can no longer show a sub element.
        if (elesub == ELEMENT.NONE)
        {
            Destroy(gameObject.transform.Find("pos_scl/scl_tweenonly/atb_icon_sub").gameObject);
            Destroy(gameObject.transform.Find("pos_scl/scl_tweenonly/GemCharge_FX_02").gameObject);
            Destroy(gameObject.transform.Find("pos_scl/scl_tweenonly/fx_alb_icon_sub").gameObject);
        }
        else
        {
            MenuUtil.SpriteName(gameObject, "pos_scl/scl_tweenonly/atb_icon_sub", "b_marker_" + ElementUtil.Suffix(elesub));
            ps = gameObject.transform.Find("pos_scl/scl_tweenonly/GemCharge_FX_02").GetComponent<ParticleSystem>();
            ps.startColor = ElementUtil.GetElementColor(elesub);
            // This halves the fill of the main marker when a sub element is shown.
            atbIcon.fillAmount = 0.5f;
        }
    }

    public void setMaster(int frame)
    {
        int index;
        // Frames above 6 map to 3, frames 3 to 6 map to 2, and the rest map to 1. For example,
        // frame 4 selects "ranking_frame_02".
        if (frame > 6)
        {
            index = 3;
        }
        else if (frame > 2)
        {
            index = 2;
        }
        else
        {
            index = 1;
        }
        MenuUtil.SpriteName(gameObject, "pos_scl/scl_tweenonly/frame_master", string.Format("ranking_frame_{0:D2}", index));
        MenuUtil.Active(gameObject, "pos_scl/scl_tweenonly/frame_master", true);
    }

    public void OnODSkill()
    {
        StartCoroutine(startODSkill());
    }

    /// <summary>
    /// The effect lasts about 0.35 seconds, with the gem-charge animation on for that whole time.
    /// The second wait outlasts the 0.2-second scale tween, so the tween has finished before the
    /// effect is reset.
    /// </summary>
    IEnumerator startODSkill()
    {
        GemCharge(true);
        odSkillEffect.SetActive(true);

        yield return new WaitForSeconds(0.05f);

        TweenScale.Begin(odSkillEffect, 0.2f, new Vector2(3.0f, 3.0f));

        yield return new WaitForSeconds(0.3f);

        // Scale is set back to zero before hiding, so the next run's tween grows from zero again.
        odSkillEffect.transform.localScale = Vector2.zero;
        odSkillEffect.SetActive(false);

        GemCharge(false);
        yield return null;
    }
}

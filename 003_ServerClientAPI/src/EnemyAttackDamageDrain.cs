/*
 * Gives enemies per-element drain shields on top of the shared turn-buff base. The "drain" and
 * "turn" keys each hold a comma list read by element index. SetEnemyAttackStart sets one buff for
 * each element with both values positive, unless that enemy already has one for that element.
 * SetNumericBuffData fills the numeric shield entry with amount, element color and the
 * invalid-shield widgets. update keeps the shared icon's color, turn count and invalid-shield
 * display matched to whichever numeric buff is currently animated.
 */
using System;
using System.Linq;
using UnityEngine;

public class EnemyAttackDamageDrain : EnemyAttackTurnStrength
{
	/// <summary>
	/// Drain amount per element index, parsed from the "drain" list.
	/// </summary>
	private int[] elems;

	/// <summary>
	/// Duration per element index, parsed from the "turn" list.
	/// </summary>
	private int[] turns;

    private LazyLoadedGameObject buffIcon = new LazyLoadedGameObject("chara/st_drain_icon");
    
    private LazyLoadedGameObject numericBuffIcon = new LazyLoadedGameObject("INGame/FX_drain_shield");

    protected override UnityEngine.GameObject BuffIconObject
    {
        get
        {
            return this.buffIcon;
        }
    }

    protected override UnityEngine.GameObject NumericBuffIconObject
    {
        get
        {
            return this.numericBuffIcon;
        }
    }

    protected override int Turn
    {
        get
        {
            return this.turn;
        }
    }

    #region オーバーライド

    protected override void SetNumericBuffData(ref EnemyManager.NumericBuffInfo dest)
    {
        dest.drain = true;
        dest.damage = this.damage;
        dest.elem = this.elem;
        // Shows the drain amount as the shield value text.
        dest.shieldValueLabel = MenuUtil.LabelText(dest.effect, "shield_value", this.damage.ToString());

        var iconTransform = dest.effect.transform.Find("icon/invalid_icon");
        if (iconTransform != null)
        {
            var icon = iconTransform.gameObject;
            if (icon != null)
            {
                // Once the invalid icon exists, this expects a "shield_value_remain_turn" child
                // and tints its label with the element's color.
                var invalidLabelObj = dest.effect.transform.Find("shield_value_remain_turn").gameObject;
                dest.invalidIcon = icon;
                dest.invalidLabel = invalidLabelObj.GetComponent<UILabel>();
                dest.invalidLabel.color = SingletonMonoBehaviour<GlobalParamObject>.Instance.ElementColors[(int)this.elem];
            }
        }
    }

    public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
    {
        base.SetEnemyAttackParam(param, param_str, elem, enmy_guid);
        // A list such as "0,100,0,0,0" becomes five integers, one for each element index.
        this.elems = StringParser.Parse(param_str, "drain").Split(',').Select(StringParser.String2Int).ToArray();
        this.turns = StringParser.Parse(param_str, "turn").Split(',').Select(StringParser.String2Int).ToArray();
    }

	public override void SetEnemyAttackStart()
	{
		// Reads indexes 0 to 4, so each list needs at least five entries.
		for (int i = 0; i <= 4; i++)
		{
			if (this.elems[i] > 0 && this.turns[i] > 0)
			{
                // elem, damage and turn are overwritten for each element set up, and afterwards
                // hold the values of the last one.
                this.elem = ElementUtil.element(i);
                // Skips an element this enemy already has an active drain buff for, so its turns
                // are not stacked or reset.
                if (this.EnableBuffList.Any(buff => buff.elem == this.elem && buff.enemyGUID == this.enemyGUID))
                    continue;

                this.damage = this.elems[i];
				this.turn = this.turns[i];
				this.SetBuff(this.enemyGUID, this.turns[i]);

                // The GUID is added once for each element set up, so it can appear more than once.
                this.enemyGUIDsOnCurrentTurn.Add(this.enemyGUID);
			}
		}
	}

    protected override void RemoveBuffIcon(int enemyGUID)
    {
        // The shared drain icon stays while any buff on this enemy still has turns left. Only the
        // numeric entry whose element has no active buff left is removed.
        var BuffPane = SingletonMonoBehaviour<EnemyManager>.Instance.GetEnemy(enemyGUID).GetBuffPane();
        int enemyIndex = SingletonMonoBehaviour<EnemyManager>.Instance.GetEnemyIndex(enemyGUID);

        bool haveBuffOfSameIndex = this.EnableBuffList.Exists(i => i.turnCount > 0 && i.enemyGUID == enemyGUID);
        if (this.BuffIconObject != null && !haveBuffOfSameIndex)
        {
            BuffPane.RemoveBuffIcon(this.BuffIconObject.name);
        }

        if (this.NumericBuffIconObject != null)
        {
            // 個数表示タイプ
            int index = SingletonMonoBehaviour<EnemyManager>.Instance.GetEnemyIndex(enemyGUID);

            // Unity adds "(Clone)" to the names of instantiated objects, so this matches numeric
            // entries made from the drain shield prefab.
            var buffInfo = SingletonMonoBehaviour<EnemyManager>.Instance.NumericBuff[index].numericBuffList.FirstOrDefault(i => i.index == index && i.effect.name == this.NumericBuffIconObject.name + "(Clone)" && !this.EnableBuffList.Exists(b => b.turnCount > 0 && b.enemyGUID == enemyGUID && b.elem == i.elem));
            if (buffInfo != null)
            {
                BuffPane.RemoveNumericBuffObject(buffInfo.effect, buffInfo);
            }
        }
    }

    public override void update()
    {
        // Each value from the alive list is used as an enemy index, both for the icon and for the
        // NumericBuff table.
        var enemies = SingletonMonoBehaviour<EnemyManager>.Instance.GetEnemyAliveList();
        foreach (var index in enemies)
        {
            var obj = this.GetBuffIcon(index);
            if (obj)
            {
                var ebt = SingletonMonoBehaviour<EnemyManager>.Instance.NumericBuff[index];
                if (ebt != null)
                {
                    var currentAnimatedBuff = ebt.numericBuffList.ElementAtOrDefault(ebt.current);
                    // The shared icon is updated only while the animated numeric entry is a drain
                    // buff.
                    if (currentAnimatedBuff == null || currentAnimatedBuff.type != typeof(EnemyAttackDamageDrain))
                        continue;
                    
                    // 属性カラー
                    var color = currentAnimatedBuff.effect.GetComponentInChildren<UISprite>().color;
                    MenuUtil.WidgetColor(obj, "Sprite/base", color);

                    // turnカウント
                    var info = this.EnableBuffList.FirstOrDefault(i => i.elem == currentAnimatedBuff.elem && SingletonMonoBehaviour<EnemyManager>.Instance.GetEnemyIndex(i.enemyGUID) == index);
                    if (info != null)
                    {
                        var t = info.turnCount.ToString();
                        MenuUtil.LabelText(obj, "Count", t);
                        Color textColor = Color.white;
                        // The count text follows the alpha of the shield sprite, so it fades
                        // together with it.
                        textColor.a = color.a;
                        MenuUtil.WidgetColor(obj, "Count", textColor);
                        
                        {
                            // While a shield-invalidation turn count is active for this element,
                            // the shield value is hidden and the remaining turns are shown
                            // instead; a count of 2 reads "2TURN".
                            bool isInvalidTurn = SingletonMonoBehaviour<EnemyManager>.Instance.InvalidShieldInstance.GetInvalidTurn(currentAnimatedBuff.elem) > 0;

                            var shieldValueLabelObj = currentAnimatedBuff.shieldValueLabel.gameObject;
                            if (shieldValueLabelObj != null)
                            {
                                shieldValueLabelObj.SetActive(!isInvalidTurn);
                            }
                            
                            var invalidIcon = currentAnimatedBuff.invalidIcon;
                            invalidIcon.SetActive(isInvalidTurn);
                            var invalidLabel = currentAnimatedBuff.invalidLabel;
                            invalidLabel.gameObject.SetActive(isInvalidTurn);
                            invalidLabel.text = string.Format("{0}TURN", SingletonMonoBehaviour<EnemyManager>.Instance.InvalidShieldInstance.GetInvalidTurn(currentAnimatedBuff.elem));

                            var table = currentAnimatedBuff.effect.GetComponent<UITable>();
                            // Reposition lays the table out again after its children were shown or
                            // hidden.
                            table.Reposition();
                        }
                    }
                }
            }
        }
    }

    public override void Restore()
    {
        // Sets the shared fields from each saved buff, then rebuilds its icon and runs the
        // set-buff callback again.
        this.restored = true;
        foreach (var buff in this.EnableBuffList)
        {
            this.elem = buff.elem;
            this.damage = buff.damage;
            this.turn = buff.turnCount;
            this.enemyGUID = buff.enemyGUID;
            this.SetBuffIcon(buff.enemyGUID);

            this.OnCallSetBuff(buff.enemyGUID);
        }
    }

    #endregion
}

/*
 * Adds combo bonuses when the blocks below row 8, taken from the field and from the current
 * selection, meet colour or special conditions. CallOnLoad gathers the colours from every generic
 * parameter. Combo collects the candidate blocks and requires every gathered colour to appear
 * among them. It then checks each parameter's lock, witch or poison condition. Every satisfied
 * condition calls SetComboInfo separately, so one turn can add several ComboInfo entries for the
 * same slot.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class AtkUpFieldState : ComboRate
{
	List<ELEMENT> colors = new List<ELEMENT>();

	/// <summary>
	/// 初期化処理
	/// </summary>
	/// <param name="index">Index.</param>
	protected override void CallOnLoad(int index)
	{
		base.CallOnLoad(index);

		// 色を溜める
		foreach (var p in skillData.genericParam) {
			colors.AddRange( p.Colors);
		}

		// NONE entries are dropped so an unset colour is never required.
		colors.RemoveAll( (e) => e == ELEMENT.NONE);
	}

	/// <summary>
	/// コンボ処理
	/// </summary>
	public override void Combo()
	{
		// 対象のブロックオブジェクト
		List<BlockObject> blocks = new List<BlockObject>();

		// フィールドに設置されているブロック
		BlockObject block;
		BlockObject[,] fieldBlocks = SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks;
		int width = fieldBlocks.GetLength(0);
		int height = fieldBlocks.GetLength(1);
		// y runs over dimension 0 and x over dimension 1, the same order used to index
		// fieldBlocks[y, x].
		for (int y = 0; y < width; y++) {
			for (int x = 0; x < height; x++) {
				block = fieldBlocks[y, x];
				if (block.IsBlock() 
					&& (block.GetY() < 8)) {	// 今選択中のブロック列まで
					blocks.Add(block);
				}
			}
		}

		// 今選択しているもの
		foreach (var block2 in SingletonMonoBehaviour<GameFieldObject>.Instance.selectedBlocks) {
			if (block2.IsBlock() 
				&& block2.GetY() < 8) { // 攻撃ブロック群の判定
				blocks.Add(block2);
			}
		}

		// 条件を満たしているか
		bool condition = colors.Count > 0 ? true : false;
		// With no colours the flag starts false and the colour bonus cannot fire; any colour
		// missing from all blocks clears it.
		foreach (var c in colors) {
			if (blocks.TrueForAll( (b) => !(b.element == c))) {
				condition = false;
			}
		}
		if (condition) {
			SetComboInfo();
		}

		// 特殊条件(例: ポジャか何々属性がフィールドにある場合)を満たしているか？
		foreach(var d in skillData.genericParam){
			switch (d.specific) {
				case "lock":	// ロックブロックの判定
					if (blocks.Any( (b) => b.Test(BlockObject.BLOCK_STATUS.BLOCK_LOCK))) {
						SetComboInfo();
					}
					break;
				case "witch":	// ウィッチブレス属性があるかの判定
					if (blocks.Any( (b) => ElementUtil.IsWitchBreathe(b.element))) {
						SetComboInfo();
					}
					break;
				case "poison":	// ポイズンショット判定
					EnemyAttack poisonAttack = SingletonMonoBehaviour<GameFieldObject>.Instance.enemy_atk_manager.TryGetEnemyAttack((int)ENEMY_ATTACK_TYPE.POISON);
					// Without an active poison attack this case adds nothing.
					if (poisonAttack == null) {
						break;
					}
					var poison = poisonAttack as EnemyAttackPoison;
					// Blocks count as poisoned when their uid appears in the poison attack's list.
					if (blocks.Any( (b) => poison.poisonList.Any( (p) => p.uid == b.uid))) {
						SetComboInfo();
					}
					break;
				default: break;
			}
		}
	}

	/// <summary>
	/// コンボ情報をセットする
	/// </summary>
	void SetComboInfo(){

		// ダイバーの
		var diverElem = new List<ELEMENT>();
		// The entry is added only if a just-selected block shares a main or sub element with some
		// diver; its power is the skill rate.
		var divers = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.GetDivers();
		foreach (var d in divers) {
			diverElem.Add(d.Element);
			diverElem.Add(d.ElementSub);
		}
		diverElem.Distinct<ELEMENT>();

		// 今消したブロック群と同じ属性が場にいたら
		if(SingletonMonoBehaviour<GameFieldObject>.Instance.selectedBlocks.Any( (b) => diverElem.Contains(b.element))){	
			var comboInfo = new ComboInfo();
			comboInfo.slotID = skillData.slotID;
			comboInfo.skillPow = skillData.rate;
			SingletonMonoBehaviour<GameSystem>.Instance.field.ComboCtx.ComboInfoList.Add(comboInfo);
		}
	}

	/// <summary>
	/// コンボ情報チェック
	/// </summary>
	public override void ComboCheck()
	{
	}
}

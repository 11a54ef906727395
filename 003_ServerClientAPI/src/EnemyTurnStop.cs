/*
 * Goddess skill that may skip the enemies' attack for a turn and shows a time-stop effect on each
 * living enemy. Activate rolls the chance. On success it requests the skip, then either creates
 * new effects or replays the existing ones and removes those on dead enemies. On failure,
 * endTimeStop shows a break effect and destroys the effects. stopObjectList pairs each effect with
 * its enemy index; Write saves it and Restore rebuilds it.
 */
using System.Collections.Generic;

/// <summary>
/// 敵ターン停止
/// </summary>
public class EnemyTurnStop : GoddessSkill {

	UnityEngine.GameObject	effectTimeStop;
	UnityEngine.GameObject	effectTimeStopBr;

	List<StopObject>		stopObjectList = new List<StopObject>();

	private class StopObject {
		public int target_index = 0;
		public UnityEngine.GameObject effect_obj = null;
	}

	public EnemyTurnStop() {
		type = SKILL.ENEMY_TURN_STOP;
		skillActivateOrder = ACTIVATE_ORDER.DIVER_AFTER;
	}

	protected override void Start() {
		base.Start();
		effectTimeStop		= UnityEngine.Resources.Load("chara/st_time_stop") as UnityEngine.GameObject; 
		effectTimeStopBr	= UnityEngine.Resources.Load("chara/st_time_stop_br") as UnityEngine.GameObject; 
	}

	protected override void Activate() {

		if( isSkipEnemyAttack() == true ) {
			SingletonMonoBehaviour<GameFieldGoddessManager>.Instance.SkipEnemyAttackReq();

			// Destroyed effects compare equal to null in Unity, so entries removed earlier drop
			// out here, and a list emptied this way starts a fresh stop.
			stopObjectList.RemoveAll( x => (x.effect_obj == null) );
			if( stopObjectList.Count <= 0 ) {
				//	敵全員の座標から自エフェクト作成
				int index = 0;
				var ene = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;
				foreach( var e in ene.enemy_list ) {
					if( !e.isNoHp() ) {
						var p_obj = e.enemy_disp.enemy_object;
						StopObject data = new StopObject();
						data.effect_obj = NGUITools.AddChild( p_obj, effectTimeStop );
						data.target_index = index;
						stopObjectList.Add( data );
					}
					// index also advances for dead enemies, so target_index stays the position in
					// enemy_list.
					index++;
				}
			}
			else {
				//	既存のエフェクトを再生、倒れた敵のエフェクトは削除
				foreach( var o in stopObjectList ) {
					if( o.effect_obj != null ) {
						var e = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyObjectByIndex(o.target_index);
						if( !e.isNoHp() ) {
							MenuUtil.SetTrigger(o.effect_obj, null, "reload");
						}
						else {
							// The entry for a dead enemy stays in the list until the next
							// Activate's RemoveAll.
							UnityEngine.Object.Destroy(o.effect_obj);
						}
					}
				}
			}

			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "goddess_stoptime",true);
		}
		else {
			endTimeStop();
		}
	}

	//	ダイバースキルを使る状況フラグ
	public override bool IsSkillDiverStatus() {
		return false;
	}

	//	このターン以外の発動前チェック
	public override void InActivate() {
		// Turns on each effect's AnimationOneShot and forgets the effect without destroying it, so
		// the next Activate starts with an empty list.
		foreach( var o in stopObjectList ) {
			if( o.effect_obj != null ) {
				o.effect_obj.GetComponent<AnimationOneShot>().enabled = true;
			}
		}
		stopObjectList.Clear();
	}

	protected override bool InvokeWhenEnemyAnnihilate() {
		return false;
	}

	public override void Restore( PlayData._GODDESS_INFO info ) {
		base.Restore(info);
		setStopTargetIndex( info.targetIndex );
	}

	public override void Write( PlayData._GODDESS_INFO info ) {
		base.Write(info);
		info.targetIndex = getStopTargetIndex();
	}

	/// <summary>
	/// 敵の攻撃をスキップするかどうか
	/// </summary>
	private bool isSkipEnemyAttack() {
		if( skillData == null ) {
			return false;
		}

		int rate = (int)(skillData.rate * 100.0f);
		// rate 0.3 becomes 30; the integer roll runs 0 to 98, so 30 of the 99 outcomes skip the
		// attack.
		return ( UnityEngine.Random.Range( 0, 99 ) < rate );
	}

	private void endTimeStop() {
		// The break effect appears only when a stop was active.
		if( 0 < stopObjectList.Count ) {
			var ene = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;
			foreach( var e in ene.enemy_list ) {
				if( !e.isNoHp() ) {
					var p_obj = e.enemy_disp.enemy_object;
					NGUITools.AddChild( p_obj, effectTimeStopBr );
				}
			}
		}

		foreach( var o in stopObjectList ) {
			UnityEngine.Object.Destroy(o.effect_obj);
		}
		stopObjectList.Clear();
	}

	private List<int> getStopTargetIndex() {
		List<int> res = new List<int>();
		foreach( var o in stopObjectList ) {
			res.Add( o.target_index );
		}

		return res;
	}

	private void setStopTargetIndex( List<int> targetIndex ) {
		var ene = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;
		foreach( var i in targetIndex ) {
			var e = ene.GetEnemyObjectByIndex(i);
			// Enemies that are missing or have no display object are skipped, so a restored list
			// can be shorter than the saved one.
			if( e != null && e.enemy_disp != null && e.enemy_disp.enemy_object != null ) {
				var p_obj = e.enemy_disp.enemy_object;
				StopObject data = new StopObject();
				data.effect_obj = NGUITools.AddChild( p_obj, effectTimeStop );
				data.target_index = i;
				stopObjectList.Add( data );
			}
		}
	}
}

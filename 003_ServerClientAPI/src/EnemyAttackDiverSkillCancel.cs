/*
 * When the attack starts, cancels every diver skill that implements ISkillCancel and plays a timed
 * effect sequence: a flash over the enemy, then glass-break and buff-reset effects on each diver's
 * face icon, each stage with its own sound. SetEnemyAttackParam must run first, because the
 * sequence reads the enemy it resolves.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class EnemyAttackDiverSkillCancel : EnemyAttack
{
	private LazyLoadedGameObject      flash      = new LazyLoadedGameObject("INGame/Effect_flash");
	private LazyLoadedGameObject      glassBreak = new LazyLoadedGameObject("INGame/Effect_glass");
	private LazyLoadedGameObject      buffReset  = new LazyLoadedGameObject("INGame/Effect_buff_reset");
	private EnemyObject				  enemy;

	public EnemyAttackDiverSkillCancel()
	{
	}

	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		base.SetEnemyAttackParam(param, param_str, elem, enmy_guid);
		this.enemy = SingletonMonoBehaviour<EnemyManager>.Instance.GetEnemy(enmy_guid);
	}

	public override void SetEnemyAttackStart()
	{
		base.SetEnemyAttackStart();
		// StartCoroutine runs CancelEffect up to its first wait at once, so the flash and first
		// sound begin before the skills are cancelled below; the later stages follow at 1 s and
		// 1.5 s on the field object.
		SingletonMonoBehaviour<GameFieldObject>.Instance.StartCoroutine(this.CancelEffect());

		System.Linq.Enumerable
		.Select(System.Linq.Enumerable.Where(SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.GetDivers(), delegate(DiverObject d)
	  	{
			return d.skill is ISkillCancel;
		}), (DiverObject d) => d.skill as ISkillCancel)
		.ToList()
		.ForEach(delegate(ISkillCancel skillCancel){
			skillCancel.Cancel();
		});
	}

	private IEnumerator CancelEffect() {
		NGUITools.AddChild(this.enemy.enemy_disp.GetPanelRoot(), (GameObject)this.flash);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("hypnosis", true);

		yield return new WaitForSeconds(1f);

		// Fetched after the first second and reused for the last stage, so both loops touch the
		// same divers.
		var divers = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.GetDivers();
		foreach(var d in divers) {
			NGUITools.AddChild(d.GetFaceIconObject(), (GameObject)this.glassBreak);
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("ene_osawari_break", true);

		yield return new WaitForSeconds(0.5f);

		foreach(var d in divers) {
			NGUITools.AddChild(d.GetFaceIconObject(), (GameObject)this.buffReset);
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("ene_heavy_appear", true);
	}
}

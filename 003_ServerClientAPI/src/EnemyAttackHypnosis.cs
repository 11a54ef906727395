/*
 * Hypnosis status attack on divers: the constructor sets the effect prefabs and sound name and
 * links diver damage to Cancel, while setEffect puts the status effect on a diver's face icon,
 * locks the diver and adds the generation effect.
 */
using UnityEngine;

public class EnemyAttackHypnosis : EnemyAttackDiverStatusChange
{
	public EnemyAttackHypnosis ()
	{
		pfEffectGen = new LazyLoadedGameObject ("INGame/FX_DM_Sleep");
		pfEffect = new LazyLoadedGameObject ("INGame/FX_Status_Sleep_01");
		applySEName = "hypnosis";
		// Each instance subscribes its own handler here, so any diver damage the field reports
		// calls Cancel.
		SingletonMonoBehaviour<GameSystem>.Instance.field.OnDiverDamaged += () => { Cancel ();};
	}

	protected override EnemyAttackManager.ATTACK_TYPE attackType
	{
		get {
			return EnemyAttackManager.ATTACK_TYPE.HYPNOSIS;
		}
	}

	public override GameObject DescriptionObjectPrefab {
		get { return Resources.Load<GameObject> ("tooltip/description_hypnosis"); }
	}

	public override bool UpdateField ()
	{
		// Always returns false for this attack.
		return false;
	}

	protected override void setEffect (DiverObject diver, BadStatusInfo info)
	{
		GameObject diverFace = diver.GetFaceIconObject ();
		
		GameObject effect = NGUITools.AddChild (diverFace, (GameObject)pfEffect);

		// Copies each prefab child's layer onto the same-named child of the new instance, for
		// 01_Smork here and 02_Zzz below.
		GameObject smork = pfEffect.GameObject.transform.Find ("01_Smork").gameObject;
		GameObject smork_new = effect.transform.Find ("01_Smork").gameObject;
		if (smork_new) {
			MenuUtil.SetLayer (smork_new, smork.layer);
		}

		GameObject zzz = pfEffect.GameObject.transform.Find ("02_Zzz").gameObject;
		GameObject zzz_new = effect.transform.Find ("02_Zzz").gameObject;
		if (zzz_new) {
			MenuUtil.SetLayer (zzz_new, zzz.layer);
		}

		diver.StatusEffect = effect;
		diver.Status = DiverObject.STATUS.LOCK;

		// The generation effect is added as a separate child of the face icon and is not stored on
		// the diver.
		NGUITools.AddChild (diverFace, (GameObject)pfEffectGen);
	}
}

/*
 * A charm status attack that supplies its prefabs, start sound name and tooltip prefab to the
 * shared diver-status logic. On each countdown it writes the remaining count into a label of the
 * affected diver's status effect object.
 */
using UnityEngine;

/// <summary>
/// 補正：螺旋(魅惑攻撃)
/// ダイバーに補正：螺旋（魅惑）を付与する
/// </summary>
public class EnemyAttackCharm : EnemyAttackDiverStatusChange
{
	protected override EnemyAttackManager.ATTACK_TYPE attackType { get { return( EnemyAttackManager.ATTACK_TYPE.CHARM ); } }

	public override GameObject DescriptionObjectPrefab
	{
        get {
			// Calls Resources.Load on every access of the property.
			return Resources.Load<GameObject>("tooltip/description_charm");
		}
	}
	
	public EnemyAttackCharm() : base()
	{
		this.pfEffectGen = new LazyLoadedGameObject( "INGame/FX_DM_Charm" ); 
		this.pfEffect = new LazyLoadedGameObject( "INGame/FX_Status_Charm_01" );
	    this.applySEName = "charm_start";
	}

	protected override void CountdownStatus(BadStatusInfo info)
	{
		DiverManager diverManager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
		DiverObject diverObj = diverManager.Diver( info.diver_index );
		// The label is updated only when the diver has a status effect object.
		if( null != diverObj.StatusEffect )
		{
			MenuUtil.LabelText( diverObj.StatusEffect, "03_chain/count_label", info.count.ToString(), false );
		}
	}
}

/*
 * Tracks buffs that last a set number of turns, with at most one buff per enemy GUID, and shows
 * them as icons on that enemy's buff pane. SetEnemyAttackStart either runs the hook for an
 * existing buff or creates a new one lasting Turn turns. EndField counts each buff down once per
 * non-skill turn and removes expired buffs with their icons. Restore redraws the icons from
 * EnableBuffList and sets restored, so the next EndField does nothing. Subclasses supply the icons
 * and Turn, and react through the virtual On… hooks.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public abstract class EnemyAttackTurnStrength : EnemyAttack {

	protected abstract GameObject BuffIconObject { get; }
	protected virtual GameObject NumericBuffIconObject
	{
		get
		{
			return null;
		}
	}

	protected abstract int Turn { get; }
	/// <summary>
	/// Restore copies each restored buff's turnCount here, but new buffs take their length from
	/// Turn, not from this field.
	/// </summary>
	protected int turn = 3;
	
	protected bool restored = false;
	protected int enemyGUID;
	protected ELEMENT elem;
	protected int damage;
	protected int param;
	protected string paramStr;

	protected Vector3 bossNumericIconOffset = new Vector3( 0, -60, 0 );
	
	/// <summary>
	/// GUIDs that gained a buff this turn. EndField skips their countdown and then clears the list,
	/// so a buff with Turn 3 still has 3 after the turn it was created.
	/// </summary>
	protected List<int> enemyGUIDsOnCurrentTurn = new List<int>();

	protected List<BuffInfo> enableBuffList = new List<BuffInfo>();
	public System.Collections.Generic.List<EnemyAttackTurnStrength.BuffInfo> EnableBuffList {
		get {
			return enableBuffList;
		}
		set {
			enableBuffList = value;
		}
	}

	public class BuffInfo {
		public int turnCount;
		public int enemyGUID;
		public ELEMENT elem;
		public int damage;

		public BuffInfo() {}
		public BuffInfo( int turn, int enemyID, ELEMENT elm, int dmg ) {
			turnCount = turn;
			enemyGUID = enemyID;
			elem = elm;
			damage = dmg;
		}
	}

	/// <summary>
	/// There is a possibility that buffInfo was remained when enemy is dead by other methods.
	/// this method clears buffInfo and icon.
	/// </summary>
	/// <param name="enemyGUID"></param>
	public virtual void Dispose( int enemyGUID ) {
		// Runs backwards because RemoveBuff deletes from this list, and a forward loop would skip
		// the entry after each removal.
		for ( int i = EnableBuffList.Count - 1; i >= 0; i-- ) {
			if ( EnableBuffList[i].enemyGUID == enemyGUID ) {
				RemoveBuff( enemyGUID, EnableBuffList[i] );
			}
		}
	}

	protected GameObject GetBuffIcon(int enemyIndex) {
		var enemyObject = SingletonMonoBehaviour<EnemyManager>.Instance.GetEnemyObjectByIndex(enemyIndex);
		var buffPane = enemyObject.GetBuffPane();
		return buffPane.GetBuffIcon(BuffIconObject);
	}

	protected virtual void SetBuffIcon(int enemyGUID) {
		var enemyObject = SingletonMonoBehaviour<EnemyManager>.Instance.GetEnemy(enemyGUID);
		var buffPane = enemyObject.GetBuffPane();
		if (BuffIconObject != null) {
			buffPane.SetBuffIcon(BuffIconObject);
		}
		if( NumericBuffIconObject != null ) {
			EnemyManager.NumericBuffInfo dest = new EnemyManager.NumericBuffInfo();
			// The numeric entry is keyed by enemy index, not GUID. RemoveBuffIcon finds it again
			// by this index and by the clone's name.
			dest.index = SingletonMonoBehaviour<EnemyManager>.Instance.GetEnemyIndex( enemyGUID );
			dest.elem = elem;
			dest.type = this.GetType();
			
			buffPane.SetNumericBuffObject( NumericBuffIconObject, ref dest );
			SetNumericBuffData( ref dest );

			// Bosses place the numeric icon at a fixed local offset, 60 units down by default.
			if( enemyObject.isBoss() ) {
				dest.effect.transform.localPosition = bossNumericIconOffset;
			}
		}
	}

	protected virtual void RemoveBuffIcon(int enemyGUID) {
		var buffPane = SingletonMonoBehaviour<EnemyManager>.Instance.GetEnemy(enemyGUID).GetBuffPane();
		if (BuffIconObject != null) {
            buffPane.RemoveBuffIcon(BuffIconObject.name);
		}
		if( NumericBuffIconObject != null ) {
			var index = SingletonMonoBehaviour<EnemyManager>.Instance.GetEnemyIndex( enemyGUID );
			var dest = SingletonMonoBehaviour<EnemyManager>.Instance.NumericBuff[ index ].numericBuffList
				.FirstOrDefault( i => i.index == index && i.effect.name == NumericBuffIconObject.name + "(Clone)" );
			if( dest != null ) {
				buffPane.RemoveNumericBuffObject( dest.effect, dest );
			}
		}
	}

	protected void SetBuff( int enemyGUID, int turn ) {
		// The icon is drawn before the BuffInfo is stored, and both read the current elem field.
		// The BuffInfo also snapshots damage.
		SetBuffIcon( enemyGUID );
		EnableBuffList.Add( new BuffInfo( turn, enemyGUID, elem, damage ) );
	}

	protected void RemoveBuff( int enemyGUID, BuffInfo info ) {
		RemoveBuffIcon( enemyGUID );
		EnableBuffList.Remove( info );
	}
	
	public override void SetEnemyAttackParam( int param, string param_str, ELEMENT elem, int enmy_guid ) {
		this.enemyGUID = enmy_guid;
		this.param = param;
		this.elem = elem;
		this.paramStr = param_str;
	}

	public override void SetEnemyAttackStart() {

		if( EnableBuffList.Any( i => i.enemyGUID == enemyGUID ) ) {
			OnEnemyAttackStartWithBuff( enemyGUID );
		}

		// Checked again after the hook runs, so if OnEnemyAttackStartWithBuff removed the buff, a
		// new one is created in the same call.
		if ( !EnableBuffList.Any(b => b.enemyGUID == enemyGUID) ) {
			SetBuff(enemyGUID, Turn);

			OnCallSetBuff(enemyGUID);
			
			//効果切れタイミングはこのターンスキップ
			enemyGUIDsOnCurrentTurn.Add(enemyGUID);
		}

	}
	
	public override void EndField () {
		// Skill turns do not advance buff counters.
		if( SingletonMonoBehaviour<GameFieldObject>.Instance.isSkillTurn() ) {
			return;
		}
		// The first EndField after Restore is consumed without counting down.
		if( restored ) {
			restored = false;
			return;
		}
		
		OnTurnPassing();
		
		// ターン経過
		foreach (var item in EnableBuffList) {
			if (enemyGUIDsOnCurrentTurn.Contains(item.enemyGUID)) {
				continue;
			}
			// With Turn 3, the buff is removed on the third counted turn after the one it was
			// created in.
			item.turnCount--;

			//何かターンカウントで起こしたい（発動条件見た目）のを継承する
			OnTurnCount(item.enemyGUID, item.turnCount);
		}
		
		// 端に来たら消滅
		var removeList = EnableBuffList.Where(b => b.turnCount <= 0).ToList();
		foreach (var item in removeList) {
			RemoveBuff(item.enemyGUID, item);
			OnCallRemoveBuff(item.enemyGUID);
		}
		enemyGUIDsOnCurrentTurn.Clear();
	}

	public override void Restore() {
		restored = true;
		foreach( var item in EnableBuffList ) {
			turn = item.turnCount;
			damage = item.damage;
			// elem is set before SetBuffIcon because the numeric icon reads that field, not the
			// BuffInfo.
			elem = item.elem;
			enemyGUID = item.enemyGUID;
			SetBuffIcon( item.enemyGUID );
			OnCallSetBuff( item.enemyGUID );
		}
	}

	/// <summary>
	/// Called right after the numeric icon object is created, so subclasses can fill in dest.
	/// </summary>
	protected virtual void SetNumericBuffData( ref EnemyManager.NumericBuffInfo dest ) { }

	protected virtual void OnTurnPassing() { }
	protected virtual void OnTurnCount( int enemyGUID, int turn ) { }

	/// <summary>
	/// 継承専用　攻撃時（Buffある状態）の動作
	/// </summary>
	/// <param name="enemyGUID"></param>
	protected virtual void OnEnemyAttackStartWithBuff( int enemyGUID ) { }
	protected virtual void OnCallSetBuff( int enemyGUID ) { }
	protected virtual void OnCallRemoveBuff( int enemyGUID ) { }
}

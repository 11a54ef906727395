using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 敵の攻撃の管理
/// Holds one EnemyAttack for each attack id and passes the field's calls on to them. The stage's
/// action names reach it as program names (AttacksData prog_id), which AttackID turns into ids;
/// the stage's fixed cells (MapData InitSets) and the gimmicks give ids directly.
/// </summary>
public class EnemyAttackManager : MonoBehaviour
{
	/// <summary>
	/// Attack ids, as the guard skills name them. The value is the key in eatkLists.
	/// </summary>
	public enum ATTACK_TYPE
	{
		NONE = 0,
		LOCK = 1,
		BOMB = 2,
		BIGBOMB = 3,
		WITCHBREATHE = 4,
		POISON = 5,
		HEAVY = 6,
		GUARD = 7,
		POWER_UP = 8,
		CHARM = 9,
		MOVING_BOMB = 10,
		HYPNOSIS = 11,
		WEAK = 12,
		CHARGE_DOWN = 14,
		COUNTER_ATTACK = 15,
		FIELD = 21,
		METEO = 29,
	}

	/// <summary>
	/// Attack ids of the attacks whose state the play data saves.
	/// </summary>
	public enum EAID
	{
		EA_BLOCK_LOCK = 1,
		EA_BOMB = 2,
		EA_BIGBOMB = 3,
		EA_FIREBOMB = 4,
		EA_POISON = 5,
		EA_HEAVY = 6,
		EA_BLOCK_GUARD = 7,
		EA_BLOCK_POWER_UP = 8,
		EA_CHARM = 9,
		EA_MOVING_BOMB = 10,
		EA_HYPNOSIS = 11,
		EA_WEAK = 12,
		EA_VOID = 13,
		EA_COUNTER_ATTACK = 15,
		EA_SEAL_GODDESS = 16,
		EA_RANDOM_BOX = 20,
		EA_METEO = 29,
	}

	public static class EnemyAttackTypes
	{
		public const int EATK_WITCH_BREATHE = (int)EAID.EA_FIREBOMB;
	}

	private const int DIRECT_ATTACK_ID = 18;

	/// <summary>
	/// Every attack: its id, its program name and how it is made.
	/// </summary>
	private static readonly List<KeyValuePair<string, Func<EnemyAttack>>> attackTable = new List<KeyValuePair<string, Func<EnemyAttack>>>
	{
		new KeyValuePair<string, Func<EnemyAttack>>("none", null),										// 0
		new KeyValuePair<string, Func<EnemyAttack>>("chain_lock", () => new EnemyAttackBlockLock()),			// 1
		new KeyValuePair<string, Func<EnemyAttack>>("bomb", () => new EnemyAttackBlockBomb()),				// 2
		new KeyValuePair<string, Func<EnemyAttack>>("big_bomb", () => new EnemyAttackBlockBigBomb()),			// 3
		new KeyValuePair<string, Func<EnemyAttack>>("fire_bomb", () => new EnemyAttackWitchBreathe()),		// 4
		new KeyValuePair<string, Func<EnemyAttack>>("poison", () => new EnemyAttackPoison()),				// 5
		new KeyValuePair<string, Func<EnemyAttack>>("heavy", () => new EnemyAttackHeavy()),					// 6
		new KeyValuePair<string, Func<EnemyAttack>>("guard", () => new EnemyAttackBlockGuard()),				// 7
		new KeyValuePair<string, Func<EnemyAttack>>("power_up", () => new EnemyAttackBlockPowerUp()),		// 8
		new KeyValuePair<string, Func<EnemyAttack>>("charm", () => new EnemyAttackCharm()),					// 9
		new KeyValuePair<string, Func<EnemyAttack>>("moving_bomb", () => new EnemyAttackMovingBomb()),		// 10
		new KeyValuePair<string, Func<EnemyAttack>>("hypnosis", () => new EnemyAttackHypnosis()),			// 11
		new KeyValuePair<string, Func<EnemyAttack>>("weak", () => new EnemyAttackWeak()),					// 12
		new KeyValuePair<string, Func<EnemyAttack>>("void", () => new EnemyAttackVoid()),					// 13
		new KeyValuePair<string, Func<EnemyAttack>>("charge_down", () => new EnemyAttackChargeDown()),		// 14
		new KeyValuePair<string, Func<EnemyAttack>>("counter_attack", () => new EnemyAttackCounterAttack()),	// 15
		new KeyValuePair<string, Func<EnemyAttack>>("seal_goddess", () => new EnemyAttackSealGoddess()),		// 16
		new KeyValuePair<string, Func<EnemyAttack>>("break", () => new EnemyAttackBreak()),					// 17
		new KeyValuePair<string, Func<EnemyAttack>>("direct_atk", () => new EnemyAttackDirectAttack()),		// 18
		new KeyValuePair<string, Func<EnemyAttack>>("inverse_color", () => new EnemyAttackInverseColor()),	// 19
		new KeyValuePair<string, Func<EnemyAttack>>("randomBox", () => new EnemyAttackRandomBox()),			// 20
		new KeyValuePair<string, Func<EnemyAttack>>("pitfall", () => new EnemyAttackPitFall()),				// 21
		new KeyValuePair<string, Func<EnemyAttack>>("heal", () => new EnemyAttackHeal()),					// 22
		new KeyValuePair<string, Func<EnemyAttack>>("gem_attack", () => new EnemyAttackGemAttack()),			// 23
		new KeyValuePair<string, Func<EnemyAttack>>("dust_attack", () => new EnemyAttackDustAttack()),		// 24
		new KeyValuePair<string, Func<EnemyAttack>>("dust_change", () => new EnemyAttackDustChange()),		// 25
		new KeyValuePair<string, Func<EnemyAttack>>("dust_heal", () => new EnemyAttackDustHeal()),			// 26
		new KeyValuePair<string, Func<EnemyAttack>>("gem_break", () => new EnemyAttackGemBreak()),			// 27
		new KeyValuePair<string, Func<EnemyAttack>>("gem_lock", () => new EnemyAttackGemLock()),				// 28
		new KeyValuePair<string, Func<EnemyAttack>>("meteo", () => new EnemyAttackMeteo()),					// 29
		new KeyValuePair<string, Func<EnemyAttack>>("gem_shuffle", () => new EnemyAttackGemShuffle()),		// 30
		new KeyValuePair<string, Func<EnemyAttack>>("element_change", () => new EnemyAttackElementChange()),	// 31
		new KeyValuePair<string, Func<EnemyAttack>>("hide_element", () => new EnemyAttackHideElement()),		// 32
		new KeyValuePair<string, Func<EnemyAttack>>("hide_hp", () => new EnemyAttackHideHP()),				// 33
		new KeyValuePair<string, Func<EnemyAttack>>("shield", () => new EnemyAttackShield()),				// 34
		new KeyValuePair<string, Func<EnemyAttack>>("myturn", () => new EnemyAttackMyTurn()),				// 35
		new KeyValuePair<string, Func<EnemyAttack>>("diver_exclude", () => new EnemyAttackDiverExclude()),	// 36
		new KeyValuePair<string, Func<EnemyAttack>>("diver_skill_cancel", () => new EnemyAttackDiverSkillCancel()),	// 37
		new KeyValuePair<string, Func<EnemyAttack>>("damage_rate_change", () => new EnemyAttackDamageRateChange()),	// 38
		new KeyValuePair<string, Func<EnemyAttack>>("heal_rate_change", () => new EnemyAttackHealRateChange()),		// 39
		new KeyValuePair<string, Func<EnemyAttack>>("color_drop_rate_change", () => new EnemyAttackColorDropRateChange()),	// 40
		new KeyValuePair<string, Func<EnemyAttack>>("multi_rate_down", () => new EnemyAttackMultiRateDown()),	// 41
		new KeyValuePair<string, Func<EnemyAttack>>("ratio_attack_current_hp", () => new EnemyAttackRatioAttackCurrentHp()),	// 42
		new KeyValuePair<string, Func<EnemyAttack>>("ratio_attack_max_hp", () => new EnemyAttackRatioAttackMaxHp()),	// 43
		new KeyValuePair<string, Func<EnemyAttack>>("damage_drain", () => new EnemyAttackDamageDrain()),		// 44
		new KeyValuePair<string, Func<EnemyAttack>>("defence_up", () => new EnemyAttackDefenceUp()),			// 45
	};

	private Dictionary<int, EnemyAttack> attacks = null;

	/// <summary>
	/// The attacks by id, made on first use, once the field is set up (some attacks hook into it).
	/// </summary>
	public Dictionary<int, EnemyAttack> eatkLists
	{
		get
		{
			if(attacks == null)
			{
				attacks = new Dictionary<int, EnemyAttack>();
				for(int id = 0; id < attackTable.Count; id++)
				{
					if(attackTable[id].Value == null)
					{
						continue;
					}
					EnemyAttack attack = attackTable[id].Value();
					attack.Init();
					attacks.Add(id, attack);
				}
			}
			return attacks;
		}
	}

	/// <summary>
	/// Enemy phases still owed to ExtraTurnEnemyGUID's enemy before the player's turn.
	/// </summary>
	public int ExtraTurn = 0;
	public int ExtraTurnEnemyGUID = 0;
	public bool ExtraTurnActive = false;

	/// <summary>
	/// True from an attack's start until its end.
	/// </summary>
	private bool changeField = false;

	void Update()
	{
		if(attacks == null)
		{
			return;
		}
		foreach(EnemyAttack attack in attacks.Values)
		{
			attack.update();
		}
	}

	/// <summary>
	/// The id of a program name; 0 for "none", -1 for null or a name no attack has.
	/// </summary>
	public int AttackID(string name)
	{
		if(name == null)
		{
			return -1;
		}
		return attackTable.FindIndex(a => a.Key == name);
	}

	/// <summary>
	/// The attack standing for a block status in the field actions.
	/// </summary>
	private int AttackID(BlockObject.BLOCK_STATUS status)
	{
		switch(status)
		{
		case BlockObject.BLOCK_STATUS.BLOCK_LOCK:
			return (int)EAID.EA_BLOCK_LOCK;
		case BlockObject.BLOCK_STATUS.BLOCK_BOMB:
			return (int)EAID.EA_BOMB;
		case BlockObject.BLOCK_STATUS.BLOCK_MULTI2:
			return AttackID("gem_attack");
		case BlockObject.BLOCK_STATUS.BLOCK_RATIO_ATTACK_CURRENT_HP:
			return AttackID("ratio_attack_current_hp");
		case BlockObject.BLOCK_STATUS.BLOCK_RATIO_ATTACK_MAXHP:
			return AttackID("ratio_attack_max_hp");
		}
		return -1;
	}

	public EnemyAttack GetEnemyAttack(string name)
	{
		return TryGetEnemyAttack(AttackID(name));
	}

	public EnemyAttack GetEnemyAttack(int id)
	{
		return TryGetEnemyAttack(id);
	}

	/// <summary>
	/// Null when no attack has the id.
	/// </summary>
	public EnemyAttack TryGetEnemyAttack(int id)
	{
		EnemyAttack attack;
		eatkLists.TryGetValue(id, out attack);
		return attack;
	}

	/// <summary>
	/// A direct attack hits the party from the enemy without touching the board.
	/// </summary>
	public bool IsDirectAttack(int id)
	{
		return id == DIRECT_ATTACK_ID;
	}

	//---------------------
	// 攻撃
	//---------------------
	public void SetEnemyAttackStart(int id, int param, string param_str, ELEMENT elem, int enemy_guid)
	{
		EnemyAttack attack = TryGetEnemyAttack(id);
		if(attack == null)
		{
			return;
		}
		changeField = true;
		attack.SetEnemyAttackParam(param, param_str ?? string.Empty, elem, enemy_guid);
		attack.SetEnemyAttackStart();
	}

	public void SetEnemyAttackStart(BlockObject.BLOCK_STATUS status, int param, string param_str, ELEMENT elem, int enemy_guid)
	{
		SetEnemyAttackStart(AttackID(status), param, param_str, elem, enemy_guid);
	}

	public void SetEnemyAttack(int x, int y, int id, int enemy_guid)
	{
		EnemyAttack attack = TryGetEnemyAttack(id);
		if(attack == null)
		{
			return;
		}
		attack.SetEnemyAttack(x, y, enemy_guid);
	}

	public void SetEnemyAttack(int x, int y, BlockObject.BLOCK_STATUS status, int enemy_guid)
	{
		SetEnemyAttack(x, y, AttackID(status), enemy_guid);
	}

	public void SetEnemyAttackEnd(int id)
	{
		EnemyAttack attack = TryGetEnemyAttack(id);
		if(attack == null)
		{
			return;
		}
		attack.SetEnemyAttackEnd();
		changeField = false;
	}

	public void SetEnemyAttackEnd(BlockObject.BLOCK_STATUS status)
	{
		SetEnemyAttackEnd(AttackID(status));
	}

	/// <summary>
	/// True while an attack is being laid on the board.
	/// </summary>
	public bool IsChangeField()
	{
		return changeField;
	}

	public float GetPowerUpRate(int enemy_index)
	{
		return (eatkLists[(int)EAID.EA_BLOCK_POWER_UP] as EnemyAttackBlockPowerUp).getPowerUpRate(enemy_index);
	}

	public bool IsVoidField(int x, int y)
	{
		return (eatkLists[(int)EAID.EA_VOID] as EnemyAttackVoid).IsVoid(x, y);
	}

	//---------------------
	// 攻撃ブロックの解除
	//---------------------
	/// <summary>
	/// Releases the attack on the cell: of the attack with that program name, or of every attack
	/// with null.
	/// </summary>
	public void ClearEnemyAttackBlock(int x, int y, string name = null)
	{
		if(name == null)
		{
			foreach(EnemyAttack attack in eatkLists.Values)
			{
				attack.ReleaseAttackBlock(x, y);
			}
			return;
		}
		EnemyAttack named = GetEnemyAttack(name);
		if(named != null)
		{
			named.ReleaseAttackBlock(x, y);
		}
	}

	/// <summary>
	/// Releases the guard and power-up blocks that the enemy at enemy_index holds on the board.
	/// </summary>
	public void ClearEnemyAttackBlock(int enemy_index)
	{
		EnemyObject enemy = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyObjectByIndex(enemy_index);
		if(enemy == null)
		{
			return;
		}
		BlockObject[,] blocks = SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks;
		for(int y = 0; y < blocks.GetLength(1); y++)
		{
			for(int x = 0; x < blocks.GetLength(0); x++)
			{
				BlockObject block = blocks[x, y];
				if(block.enemy_guid != enemy.GUID)
				{
					continue;
				}
				if(block.Test(BlockObject.BLOCK_STATUS.BLOCK_GUARD))
				{
					eatkLists[(int)EAID.EA_BLOCK_GUARD].ReleaseAttackBlock(x, y);
				}
				if(block.Test(BlockObject.BLOCK_STATUS.BLOCK_POWER_UP))
				{
					eatkLists[(int)EAID.EA_BLOCK_POWER_UP].ReleaseAttackBlock(x, y);
				}
			}
		}
	}

	public void CheckBlockDelete(int x, int y)
	{
		foreach(EnemyAttack attack in eatkLists.Values)
		{
			attack.CheckBlockDelete(x, y);
		}
	}

	public void CheckFieldBottom(int x, int y)
	{
		foreach(EnemyAttack attack in eatkLists.Values)
		{
			attack.CheckFieldBottom(x, y);
		}
	}

	//---------------------
	// 敵フェーズ
	//---------------------
	public void BeginField()
	{
		changeField = false;
	}

	/// <summary>
	/// True when an attack queued something to show; the field asks again after showing it.
	/// </summary>
	public bool UpdateField()
	{
		foreach(EnemyAttack attack in eatkLists.Values)
		{
			if(attack.UpdateField())
			{
				return true;
			}
		}
		return false;
	}

	public bool UpdateFieldAfter()
	{
		foreach(EnemyAttack attack in eatkLists.Values)
		{
			if(attack.UpdateFieldAfter())
			{
				return true;
			}
		}
		return false;
	}

	public void EndField()
	{
		changeField = false;
		foreach(EnemyAttack attack in eatkLists.Values)
		{
			attack.EndField();
		}
	}

	public void BindObject()
	{
		foreach(EnemyAttack attack in eatkLists.Values)
		{
			attack.BindObject();
		}
	}

	public void UnbindObject()
	{
		foreach(EnemyAttack attack in eatkLists.Values)
		{
			attack.UnbindObject();
		}
	}

	/// <summary>
	/// Rebuilds every attack's board state after the play data has set their lists.
	/// </summary>
	public void Restore()
	{
		foreach(EnemyAttack attack in eatkLists.Values)
		{
			attack.Restore();
		}
	}
}

using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 敵の管理
/// Sets out each wave's enemies from the stage (MapData.WaveSets) and the enemy master data,
/// takes the party's hits on them, runs their turns and moves the waves on.
/// </summary>
public class EnemyManager : SingletonMonoBehaviour<EnemyManager>
{
	/// <summary>
	/// Enemies a wave can hold; the buff and power-up tables are indexed by this.
	/// </summary>
	private const int ENEMY_MAX = 5;

	/// <summary>
	/// One hit queued by SetHitDamageStart, taken up when its effect lands (SetHitDamage).
	/// </summary>
	public class DamageInfo
	{
		public enum EFFECT_KIND
		{
			NONE,
			NORMAL,
			ALL,
			POISON,
		}

		public ELEMENT dmg_element = ELEMENT.NONE;
		public ATTACK_TYPE attack_type = ATTACK_TYPE.NORMAL;
	}

	/// <summary>
	/// A buff shown with a number in an enemy's buff pane.
	/// </summary>
	public class NumericBuffInfo
	{
		public int index;
		public ELEMENT elem = ELEMENT.NONE;
		public System.Type type;
		public GameObject effect;
		/// <summary>
		/// Hits of elem heal the enemy by damage percent instead of hurting it.
		/// </summary>
		public bool drain;
		public int damage;
		public UILabel shieldValueLabel;
		public GameObject invalidIcon;
		public UILabel invalidLabel;
	}

	/// <summary>
	/// The numeric buffs of one enemy; current is the one the pane shows.
	/// </summary>
	public class NumericBuffData
	{
		public List<NumericBuffInfo> numericBuffList = new List<NumericBuffInfo>();
		public int current;
	}

	/// <summary>
	/// Turns for which each element's hits go through shields and drains.
	/// </summary>
	public class InvalidShield
	{
		public int[] turns = new int[(int)ELEMENT.PURPLE + 1];

		public int GetInvalidTurn(ELEMENT elem)
		{
			int i = (int)elem;
			return (0 <= i && i < turns.Length) ? turns[i] : 0;
		}
	}

	/// <summary>
	/// The warning and balloon that enemies show for their coming action.
	/// </summary>
	public class AttackInfo
	{
		public Dictionary<int, string> warnings = new Dictionary<int, string>();
		public Dictionary<int, KeyValuePair<string, MapData.BalloonType>> balloons = new Dictionary<int, KeyValuePair<string, MapData.BalloonType>>();

		public void SetWarning(string warning, int enemyID, int guid)
		{
			if(warning == null)
			{
				warnings.Remove(guid);
				return;
			}
			warnings[guid] = warning;
		}

		public void SetBalloon(string balloon, MapData.BalloonType type, int enemyID)
		{
			if(balloon == null)
			{
				balloons.Remove(enemyID);
				return;
			}
			balloons[enemyID] = new KeyValuePair<string, MapData.BalloonType>(balloon, type);
		}
	}

	public List<EnemyObject> enemy_list = new List<EnemyObject>();
	public BlockMarker blockMarker = new BlockMarker();
	public AttackInfo attackInfo = new AttackInfo();
	public NumericBuffData[] NumericBuff = Enumerable.Range(0, ENEMY_MAX).Select(i => new NumericBuffData()).ToArray();
	public InvalidShield InvalidShieldInstance = new InvalidShield();

	//---------------------
	// ウェーブ
	//---------------------
	public int EnemyWaveCount;
	public int EnemyWaveCountMax;
	/// <summary>
	/// Waves counted for the display; extra waves are not.
	/// </summary>
	public int EnemyWaveCountDisp;
	public int EnemyWaveCountMaxDisp;
	/// <summary>
	/// Enemy phases in the current wave; the field keeps it.
	/// </summary>
	public int EnemyWaveCountLocal;
	public int EnemyTotalTurn;

	/// <summary>
	/// Treasure box kinds still to drop, in order; EnemyDropIndex is the next one.
	/// </summary>
	public List<int> EnemyDropFlag = new List<int>();
	public int EnemyDropIndex;
	public int EnemyDropIndexWaveStart;

	private int enemyGUID = 0;
	private int updateIndex = 0;
	private int damageCount = 0;
	private bool prevAttackZoom = false;
	private bool poisonChecked = false;
	private Dictionary<int, Queue<DamageInfo>> damageQueue = new Dictionary<int, Queue<DamageInfo>>();
	private int[][] shields = new int[ENEMY_MAX][];

	public int getGUID()
	{
		return enemyGUID;
	}

	public void setGUID(int guid)
	{
		enemyGUID = guid;
	}

	//---------------------
	// 敵の出現
	//---------------------
	/// <summary>
	/// Sets out the enemies of wave EnemyWaveCount.
	/// </summary>
	public void SetEnemy()
	{
		MapData mapData = SingletonMonoBehaviour<GameSystem>.Instance.mapData;
		EnemyWaveCountMax = mapData.WaveSets.Count;
		EnemyWaveCountMaxDisp = mapData.WaveSets.Count(w => !w.extra);
		MapData.WaveSet ws = mapData.WaveSets[EnemyWaveCount];

		GameObject connecters = GameObject.Find("Enemy_Connecters");
		for(int i = 0; i < ws.enemies.Count && i < ENEMY_MAX; i++)
		{
			MapData.Enemy e = ws.enemies[i];
			EnemiesData.EnemyData ed = null;
			SingletonMonoBehaviour<GameSystem>.Instance.enemyData.EnemySets.TryGetValue(e.enemyID, out ed);

			Transform parent = null;
			if(ed != null && ed.category == EnemiesData.CATEGORY.BOSS)
			{
				GameObject boss = GameObject.Find("Boss_Connecters");
				parent = (boss != null) ? boss.transform : null;
			}
			else if(connecters != null)
			{
				parent = connecters.transform.Find(string.Format("ip4_offset/Enemy_Connect_{0:D2}", i + 1));
			}

			GameObject obj = new GameObject(string.Format("enemy_{0:D2}", i + 1));
			if(parent != null)
			{
				obj.transform.parent = parent;
			}
			EnemyDisp disp = obj.AddComponent<EnemyDisp>();
			disp.enemy_object = obj;
			EnemyObject eo = obj.AddComponent<EnemyObject>();
			eo.enemy_disp = disp;

			eo.GUID = ++enemyGUID;
			eo.EnemyID = e.enemyID;
			eo.ImageID = (ed != null) ? ed.image_id : e.enemyID;
			eo.Category = (ed != null) ? ed.category : EnemiesData.CATEGORY.ZAKO;
			eo.ActionTID = e.actionTID;
			eo.MaxHitpoint = eo.Hitpoint = Mathf.Max(1, e.hp);
			eo.BaseAttack = e.attack;
			eo.DustAttack = e.attack;
			eo.PoisonAttack = e.attack;
			eo.DustHeal = e.attack;
			eo.ScorePoint = eo.MaxHitpoint;
			eo.DropID = 0;
			eo.Element = e.element;
			disp.Load(eo.ImageID);
			enemy_list.Add(eo);
			eo.Init();
		}

		// One box drops a wave, from the wave's last enemy, while boxes remain.
		EnemyDropIndexWaveStart = EnemyDropIndex;
		if(0 < enemy_list.Count && EnemyDropIndex < EnemyDropFlag.Count)
		{
			enemy_list[enemy_list.Count - 1].DropID = EnemyDropFlag[EnemyDropIndex++];
		}

		SingletonMonoBehaviour<GameSystem>.Instance.playScore.WaveStart(EnemyWaveCount, ws.extra);
	}

	/// <summary>
	/// Takes the wave's enemies off.
	/// </summary>
	public void ReleaseEnemy()
	{
		foreach(EnemyObject eo in enemy_list)
		{
			eo.Release();
			Object.Destroy(eo.gameObject);
		}
		enemy_list.Clear();
		damageQueue.Clear();
		damageCount = 0;
		shields = new int[ENEMY_MAX][];
		foreach(NumericBuffData data in NumericBuff)
		{
			data.numericBuffList.Clear();
			data.current = 0;
		}
		ClearAttackInfo();
	}

	/// <summary>
	/// Keeps the treasure boxes the stage drops (their kinds) for the waves to hand out.
	/// </summary>
	public void DropEnemyCheck(List<int> dropBoxsImage)
	{
		EnemyDropFlag = new List<int>(dropBoxsImage);
		EnemyDropIndex = 0;
		EnemyDropIndexWaveStart = 0;
	}

	/// <summary>
	/// Moves to the next wave after the current one is beaten; true when it was the last.
	/// </summary>
	public bool UpdateWaveCount()
	{
		if(EnemyWaveCountMax <= EnemyWaveCount + 1)
		{
			return true;
		}
		EnemyWaveCount++;
		if(!SingletonMonoBehaviour<GameSystem>.Instance.mapData.WaveSets[EnemyWaveCount].extra)
		{
			EnemyWaveCountDisp++;
		}
		return false;
	}

	/// <summary>
	/// The party won: the enemies say their last word.
	/// </summary>
	public void Win()
	{
		foreach(EnemyObject eo in enemy_list)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(eo.EnemyID, "voiceLose");
		}
	}

	//---------------------
	// 参照
	//---------------------
	public int GetEnemyIndex(int guid)
	{
		return enemy_list.FindIndex(e => e.GUID == guid);
	}

	public EnemyObject GetEnemy(int guid)
	{
		return enemy_list.Find(e => e.GUID == guid);
	}

	public EnemyObject GetEnemyObjectByIndex(int index)
	{
		return (0 <= index && index < enemy_list.Count) ? enemy_list[index] : null;
	}

	/// <summary>
	/// Indexes of the enemies with hit points left.
	/// </summary>
	public List<int> GetEnemyAliveList()
	{
		List<int> list = new List<int>();
		for(int i = 0; i < enemy_list.Count; i++)
		{
			if(!enemy_list[i].isNoHp())
			{
				list.Add(i);
			}
		}
		return list;
	}

	public List<EnemyObject> GetAlivedEnemys()
	{
		return enemy_list.Where(e => !e.isNoHp()).ToList();
	}

	public bool CheckEnemyAlive()
	{
		return enemy_list.Exists(e => !e.isNoHp());
	}

	public bool IsBoss(int guid)
	{
		EnemyObject eo = GetEnemy(guid);
		return eo != null && eo.isBoss();
	}

	public ELEMENT GetEnemyElement(int guid)
	{
		EnemyObject eo = GetEnemy(guid);
		return (eo != null) ? eo.Element : ELEMENT.NONE;
	}

	/// <summary>
	/// The enemy's attack, raised by its power-up blocks.
	/// </summary>
	public int GetEnemyPower(int guid)
	{
		EnemyObject eo = GetEnemy(guid);
		if(eo == null)
		{
			return 0;
		}
		return (int)(eo.BaseAttack * SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.GetPowerUpRate(GetEnemyIndex(guid)));
	}

	public int GetEnemyHeal(int guid)
	{
		EnemyObject eo = GetEnemy(guid);
		return (eo != null) ? eo.DustHeal : 0;
	}

	public Vector3 GetEnemyDispPos(int index)
	{
		EnemyObject eo = GetEnemyObjectByIndex(index);
		return (eo != null) ? eo.transform.position : Vector3.zero;
	}

	/// <summary>
	/// Where hits on the enemy land.
	/// </summary>
	public Vector3 GetEnemyTargetPos(int index)
	{
		EnemyObject eo = GetEnemyObjectByIndex(index);
		if(eo == null)
		{
			return Vector3.zero;
		}
		if(eo.AttackTarget != null)
		{
			return eo.AttackTarget.transform.position;
		}
		return eo.enemy_disp.enemy_object.transform.position;
	}

	public void SelectTargetAll(bool sw)
	{
		foreach(EnemyObject eo in enemy_list)
		{
			if(eo.AttackTarget != null)
			{
				eo.AttackTarget.SetActive(sw && !eo.isNoHp());
			}
		}
	}

	//---------------------
	// 攻撃対象
	//---------------------
	/// <summary>
	/// Starts a round of target picks from the enemies' present hit points.
	/// </summary>
	public void GetTargetEnemyEstimateBegin()
	{
		foreach(EnemyObject eo in enemy_list)
		{
			eo.HitpointEstimate = eo.Hitpoint;
		}
	}

	/// <summary>
	/// The enemy a hit of elem for damage goes to: one not yet beaten by the hits picked before,
	/// a marked target first, then one weak to elem, else the first in line.
	/// </summary>
	public int GetTargetEnemyEstimate(ELEMENT elem, CheckedLong damage)
	{
		List<int> alive = GetEnemyAliveList();
		if(alive.Count <= 0)
		{
			return 0;
		}
		List<int> open = alive.Where(i => 0f < enemy_list[i].HitpointEstimate).ToList();
		if(open.Count <= 0)
		{
			open = alive;
		}
		List<int> marked = open.Where(i => enemy_list[i].SpecialTargetFlag != 0).ToList();
		List<int> weak = open.Where(i => ElementUtil.IsWeak(elem, enemy_list[i].Element)).ToList();
		int target = (0 < marked.Count) ? marked[0] : (0 < weak.Count) ? weak[0] : open[0];
		enemy_list[target].HitpointEstimate -= (long)damage;
		return target;
	}

	//---------------------
	// ダメージ
	//---------------------
	/// <summary>
	/// Queues a hit on the enemy at target; SetHitDamage deals it when its effect lands.
	/// </summary>
	public void SetHitDamageStart(int target, CheckedLong damage, DamageInfo.EFFECT_KIND kind, ELEMENT elem, ATTACK_TYPE type = ATTACK_TYPE.NORMAL)
	{
		DamageInfo info = new DamageInfo();
		info.dmg_element = elem;
		info.attack_type = type;
		Queue<DamageInfo> queue;
		if(!damageQueue.TryGetValue(target, out queue))
		{
			queue = new Queue<DamageInfo>();
			damageQueue[target] = queue;
		}
		queue.Enqueue(info);
		damageCount++;
	}

	/// <summary>
	/// Deals a landed hit of Point on the enemy at EnemyIndex; a negative Point heals it.
	/// </summary>
	public void SetHitDamage(int EnemyIndex, Vector3 TargetPos, CheckedLong Point, int enemyIndex, int diverIndex)
	{
		DamageInfo info = null;
		Queue<DamageInfo> queue;
		if(damageQueue.TryGetValue(EnemyIndex, out queue) && 0 < queue.Count)
		{
			info = queue.Dequeue();
			damageCount = Mathf.Max(0, damageCount - 1);
		}
		if(info == null)
		{
			info = new DamageInfo();
		}

		EnemyObject eo = GetEnemyObjectByIndex(EnemyIndex);
		if(eo == null || eo.isDeath())
		{
			return;
		}
		if(Point < 0L || info.attack_type == ATTACK_TYPE.HEAL)
		{
			eo.addHitpoint((int)-(long)Point);
			return;
		}

		CheckedLong point = Point;
		int elemIndex = (int)info.dmg_element;
		if(0 <= elemIndex && elemIndex < eo.DefElement.Length && eo.DefElement[elemIndex] != 0)
		{
			point = point * (1.0f - eo.DefElement[elemIndex] / 100.0f);
		}
		foreach(EnemyAttackDefenceUp defence in SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.eatkLists.Values.OfType<EnemyAttackDefenceUp>())
		{
			point = defence.ApplyDefence(point, EnemyIndex);
		}
		DamageRateChange rate = FieldBuff.GetInstance<DamageRateChange>();
		if(rate != null && rate.IsBuffActivate)
		{
			point = rate.CalcDmgUp(point, info.dmg_element, eo);
		}

		bool invalid = 0 < InvalidShieldInstance.GetInvalidTurn(info.dmg_element);
		if(!invalid && EnemyIndex < ENEMY_MAX)
		{
			NumericBuffInfo drain = NumericBuff[EnemyIndex].numericBuffList.FirstOrDefault(b => b.drain && b.elem == info.dmg_element);
			if(drain != null)
			{
				eo.addHitpoint((int)((long)point * drain.damage / 100));
				return;
			}
			int[] shield = shields[EnemyIndex];
			if(shield != null)
			{
				for(int i = 0; i < shield.Length && 0L < point; i++)
				{
					long absorb = System.Math.Min((long)point, (long)shield[i]);
					shield[i] -= (int)absorb;
					point = point - absorb;
				}
				if(shield.All(s => s <= 0))
				{
					shields[EnemyIndex] = null;
				}
			}
		}

		int hp_prev = eo.Hitpoint;
		eo.subHitpoint(point.ToInt());
		int lost = hp_prev - eo.Hitpoint;

		PlayScore playScore = SingletonMonoBehaviour<GameSystem>.Instance.playScore;
		playScore.DamageScoreBonus(lost, point, eo.MaxHitpoint, info.dmg_element, info.attack_type);
		playScore.AddDamageLog(lost, point, eo.MaxHitpoint, info.dmg_element, info.attack_type);
		GameFieldPuzzleScoreManager puzzleScore = SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance;
		if(puzzleScore != null)
		{
			puzzleScore.CalcScore(point, lost, info, eo);
		}

		if(eo.isNoHp())
		{
			defeat(eo, EnemyIndex);
		}
	}

	/// <summary>
	/// True once every queued hit has landed.
	/// </summary>
	public bool IsDamageCountEnd()
	{
		return damageCount <= 0;
	}

	private void defeat(EnemyObject eo, int index)
	{
		if(0 < eo.DropID)
		{
			SingletonMonoBehaviour<GameFieldTreasureManager>.Instance.DropBox(index, eo.DropID);
		}
		SingletonMonoBehaviour<GameSystem>.Instance.playScore.EnemyBreakBonus(eo.Category, eo.MaxHitpoint);
		eo.Death();
		SingletonMonoBehaviour<GameSystem>.Instance.field.NotifyDeadGoddess(index);
	}

	public void DebugEnemyLife(int life)
	{
		foreach(EnemyObject eo in enemy_list)
		{
			if(!eo.isNoHp())
			{
				eo.Hitpoint = life;
			}
		}
	}

	//---------------------
	// 毒
	//---------------------
	public void SetPoisonToEnemy(DiverObject diver, EnemyObject enemy)
	{
		enemy.poisonTurnLeft = diver.poisonTurnLeft;
		enemy.poisonDmg = diver.poisonDmg;
		enemy.poisonRate = diver.poisonRate;
		enemy.enemy_disp.StartPoisonEffect();
	}

	/// <summary>
	/// Once an enemy phase, poisoned enemies take their poison. True when it beat the last of them.
	/// </summary>
	public bool CheckPoisoned()
	{
		if(poisonChecked)
		{
			return false;
		}
		poisonChecked = true;

		bool hit = false;
		for(int i = 0; i < enemy_list.Count; i++)
		{
			EnemyObject eo = enemy_list[i];
			if(eo.isNoHp() || eo.poisonTurnLeft <= 0)
			{
				continue;
			}
			int dmg = (0 < eo.poisonDmg) ? eo.poisonDmg : eo.MaxHitpoint * eo.poisonRate / 100;
			int score = eo.subHitpoint(dmg);
			SingletonMonoBehaviour<GameSystem>.Instance.playScore.EnemyPoisonBonus(score, dmg);
			eo.poisonTurnLeft--;
			hit = true;
			if(eo.isNoHp())
			{
				defeat(eo, i);
			}
		}
		return hit && !CheckEnemyAlive();
	}

	//---------------------
	// シールド
	//---------------------
	public void SetShield(int index, int[] shieldValue)
	{
		shields[index] = (int[])shieldValue.Clone();
	}

	public void RemoveShield(int index)
	{
		shields[index] = null;
	}

	/// <summary>
	/// Takes off the counter attack the enemy at index holds; bEffect shows the break.
	/// </summary>
	public void RemoveCounter(int index, bool bEffect)
	{
		EnemyObject eo = GetEnemyObjectByIndex(index);
		EnemyAttackCounterAttack counter = SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.eatkLists[(int)EnemyAttackManager.EAID.EA_COUNTER_ATTACK] as EnemyAttackCounterAttack;
		if(eo == null || !counter.counterList.Exists(c => c.EnemyGUID == eo.GUID))
		{
			return;
		}
		counter.DeleteIcon(eo.GUID);
		if(bEffect)
		{
			SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect(GameFieldEffectManager.EFFECT_ID.ENEMY_GUARD_BREAK, GetEnemyDispPos(index), ELEMENT.WHITE);
		}
	}

	public void AddInvalidShieldTurn(ELEMENT elem, int turn)
	{
		int i = (int)elem;
		if(0 <= i && i < InvalidShieldInstance.turns.Length)
		{
			InvalidShieldInstance.turns[i] += turn;
		}
	}

	/// <summary>
	/// Shows the break on the enemy at index when it holds a shield or drain the skill opens.
	/// </summary>
	public void InvalidShieldEffect(Dictionary<ELEMENT, int> skillParam, int index)
	{
		EnemyObject eo = GetEnemyObjectByIndex(index);
		if(eo == null || eo.isNoHp() || ENEMY_MAX <= index)
		{
			return;
		}
		bool hasDrain = NumericBuff[index].numericBuffList.Exists(b => b.drain && skillParam.ContainsKey(b.elem));
		if(shields[index] != null || hasDrain)
		{
			SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect(GameFieldEffectManager.EFFECT_ID.ENEMY_GUARD_BREAK, GetEnemyDispPos(index), ELEMENT.WHITE);
		}
	}

	public List<int> WriteInvalidShieldData()
	{
		return new List<int>(InvalidShieldInstance.turns);
	}

	public void RestoreInvalidShieldData(List<int> data)
	{
		if(data == null)
		{
			return;
		}
		for(int i = 0; i < data.Count && i < InvalidShieldInstance.turns.Length; i++)
		{
			InvalidShieldInstance.turns[i] = data[i];
		}
	}

	//---------------------
	// 属性防御
	//---------------------
	/// <summary>
	/// Each enemy's cut, in percent, of hits of each element.
	/// </summary>
	public List<int[]> WriteDefTargetData()
	{
		return enemy_list.Select(e => (int[])e.DefElement.Clone()).ToList();
	}

	public void RestoreDefTarget(List<int[]> data)
	{
		if(data == null)
		{
			return;
		}
		for(int i = 0; i < data.Count && i < enemy_list.Count; i++)
		{
			enemy_list[i].DefElement = (int[])data[i].Clone();
		}
	}

	public void ClearDefInfo()
	{
		foreach(EnemyObject eo in enemy_list)
		{
			eo.DefElement = new int[eo.DefElement.Length];
		}
	}

	public void ClearAttackInfo()
	{
		attackInfo.warnings.Clear();
		attackInfo.balloons.Clear();
	}

	//---------------------
	// 敵の行動
	//---------------------
	public void FirstAttack()
	{
		foreach(EnemyObject eo in enemy_list)
		{
			if(!eo.isNoHp())
			{
				eo.FirstAttack();
			}
		}
	}

	public void BeginUpdate()
	{
		updateIndex = 0;
	}

	/// <summary>
	/// Lets the next enemy in line act; false once all have.
	/// </summary>
	public bool UpdateEnemy()
	{
		while(updateIndex < enemy_list.Count)
		{
			EnemyObject eo = enemy_list[updateIndex++];
			if(eo.isNoHp() || eo.isDeath())
			{
				continue;
			}
			eo.SetActionInfo(true, false);
			return true;
		}
		return false;
	}

	/// <summary>
	/// A turn went by.
	/// </summary>
	public void AddTurn()
	{
		EnemyTotalTurn++;
		poisonChecked = false;
		for(int i = 0; i < InvalidShieldInstance.turns.Length; i++)
		{
			if(0 < InvalidShieldInstance.turns[i])
			{
				InvalidShieldInstance.turns[i]--;
			}
		}
	}

	public void SetPrevAttackZoom(bool zoom)
	{
		prevAttackZoom = zoom;
	}

	public bool IsPrevAttackZoom()
	{
		return prevAttackZoom;
	}

	public void SetActionBlockAtkID_Last(int id)
	{
	}
}

/*
 * Turns gems into meteors that count down once per enemy phase. A placed meteor hides its gem,
 * takes the E_METEO element and the BLOCK_ITEM status, and the attacks already on the cell are
 * cleared first. When the count runs out, UpdateField flags the cell as an attack block and queues
 * cbCreateWitchBreathe with its cell and hit on the field's CWBCBList and CWBPList. The callback
 * clears those flags and gives the cell to the fire bomb attack through setItem. Deleting the gem
 * or reaching the field bottom drops the meteor with no hit.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// メテオ
/// Drops meteors in place of gems. Each counts down once an enemy phase; at zero it crashes on the
/// party and burns on in its cell as a fire bomb (EnemyAttackWitchBreathe).
/// </summary>
public class EnemyAttackMeteo : EnemyAttack
{
	/// <summary>
	/// One meteor: its gem's uid, the phases left and the hit it carries.
	/// </summary>
	public class MeteoItemObject
	{
		public int uid = -1;
		public int count = 1;
		public int power;
		/// <summary>
		/// The PURPLE default is replaced by the enemy's element when the meteor is set.
		/// </summary>
		public ELEMENT Element = ELEMENT.PURPLE;
		public int enemy_guid;

		public MeteoItemObject()
		{
		}

		public MeteoItemObject(EnemyAttackMeteo.MeteoItemObject info)
		{
			uid = info.uid;
			count = info.count;
			power = info.power;
			Element = info.Element;
			enemy_guid = info.enemy_guid;
		}
	}

	/// <summary>
	/// What a crashed meteor leaves to the fire bomb, handed over when its hit is dealt.
	/// </summary>
	public class CreateWitchBreatheParam
	{
		/// <summary>
		/// Holds the cell, not a uid, for the callback to find the block again.
		/// </summary>
		public int x;
		public int y;
		public int power;
		public ELEMENT Element = ELEMENT.PURPLE;
		public int enemy_guid;
	}

	public List<MeteoItemObject> meteoList = new List<MeteoItemObject>();

	private LazyLoadedGameObject pfEffect;
	private int meteoCount = 1;
	private bool se_set = false;
	private int px;
	private int py;

	public EnemyAttackMeteo()
	{
		pfEffect = new LazyLoadedGameObject("INGame/Gem_Meteo");
	}

	/// <summary>
	/// elem is ignored, so a meteor always takes its enemy's element.
	/// </summary>
	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		meteoCount = param > 0 ? param : 1;
	}

	public override void SetEnemyAttackStart()
	{
		se_set = false;
	}

	public override void SetEnemyAttack(int x, int y, int enemy_guid)
	{
		BlockObject block = getBlock(x, y);
		// Because a meteor marks its cell BLOCK_ITEM, this test also keeps a second meteor off the
		// cell; enemy special cells are skipped too.
		if(block.Test(BlockObject.BLOCK_STATUS.BLOCK_NONE | BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK | BlockObject.BLOCK_STATUS.BLOCK_ITEM)
			|| block.IsEnemySp())
		{
			return;
		}
		// Every other attack on the cell is released first, so no bomb or poison stays hidden
		// under the meteor.
		SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock(x, y);
		block.ReleaseBindObject();

		MeteoItemObject info = new MeteoItemObject();
		info.uid = block.uid;
		info.count = meteoCount;
		info.enemy_guid = enemy_guid;
		info.power = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyPower(enemy_guid);
		info.Element = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyElement(enemy_guid);
		meteoList.Add(info);

		setEffect(block, info);
		block.Show(false);
		block.setElement(ELEMENT.E_METEO);
		// The BLOCK_ITEM status also makes the bomb and poison attacks skip this cell while the
		// meteor is on it.
		block.setStatus(BlockObject.BLOCK_STATUS.BLOCK_IDLE | BlockObject.BLOCK_STATUS.BLOCK_ITEM);
		if(!se_set)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("ene_meteo_set", true);
			se_set = true;
		}
	}

	public override bool UpdateField()
	{
		if(b_done)
		{
			return false;
		}
		b_done = true;

		bool ret = false;
		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		for(int i = meteoList.Count - 1; i >= 0; i--)
		{
			MeteoItemObject info = meteoList[i];
			if(!field.GemManager.FindBlock(ref px, ref py, info.uid))
			{
				meteoList.RemoveAt(i);
				continue;
			}
			// A count of 2 shows 1 after the first phase and falls in the second; a count of 1
			// falls in the first phase.
			if(--info.count > 0)
			{
				updateLabel(info);
				continue;
			}
			// 落下: the cell hits the party and stays to catch fire.
			meteoList.RemoveAt(i);
			BlockObject block = getBlock(px, py);
			block.RemoveEffect(this, true);
			// These two flags are the ones cbCreateWitchBreathe clears again when it hands the
			// cell on.
			block.Set(BlockObject.BLOCK_STATUS.BLOCK_ENEMY_ATTACK);
			block.Set(BlockObject.BLOCK_STATUS.BLOCK_CANT_BREAK);
			block.enemy_guid = info.enemy_guid;
			block.enemy_power = info.power;
			block.enemy_element = info.Element;
			field.enemyAttackBlockselList.Add(block);

			CreateWitchBreatheParam param = new CreateWitchBreatheParam();
			param.x = px;
			param.y = py;
			param.power = info.power;
			param.Element = info.Element;
			param.enemy_guid = info.enemy_guid;
			// The two lists are filled together, so a callback and its parameters sit at the same
			// position.
			field.CWBCBList.Add(cbCreateWitchBreathe);
			field.CWBPList.Add(param);
			ret = true;
		}
		if(ret)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("ene_meteo_fall", true);
		}
		return ret;
	}

	void cbCreateWitchBreathe(CreateWitchBreatheParam param)
	{
		BlockObject block = getBlock(param.x, param.y);
		// The three flags are cleared before the fire bomb is laid, so the cell leaves the attack
		// block and item states.
		block.Clear(BlockObject.BLOCK_STATUS.BLOCK_ENEMY_ATTACK);
		block.Clear(BlockObject.BLOCK_STATUS.BLOCK_CANT_BREAK);
		block.Clear(BlockObject.BLOCK_STATUS.BLOCK_ITEM);

		EnemyAttackWitchBreathe.WitchBreatheItemObject info = new EnemyAttackWitchBreathe.WitchBreatheItemObject();
		info.DamagePower = param.power;
		info.Element = param.Element;
		info.enemy_guid = param.enemy_guid;
		// Looked up by the fire bomb id in the manager's table of attacks.
		EnemyAttackWitchBreathe witchBreathe = SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.eatkLists[(int)EnemyAttackManager.EAID.EA_FIREBOMB] as EnemyAttackWitchBreathe;
		witchBreathe.setItem(block, info);
	}

	public override void EndField()
	{
		b_done = false;
	}

	/// <summary>
	/// Takes the meteor off the cell and leaves a gem of elem there.
	/// </summary>
	public void Reset(int x, int y, ELEMENT elem)
	{
		// With no meteor on the cell releaseBlock reports false and the cell is left untouched.
		if(!releaseBlock(meteoList, m => m.uid, x, y))
		{
			return;
		}
		getBlock(x, y).Clear(BlockObject.BLOCK_STATUS.BLOCK_ITEM);
		SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ChangeBlock(x, y, elem, true);
	}

	public override void CheckBlockDelete(int x, int y)
	{
		ReleaseAttackBlock(x, y);
	}

	/// <summary>
	/// Unlike the bomb, a meteor also ends when its gem reaches the field bottom.
	/// </summary>
	public override void CheckFieldBottom(int x, int y)
	{
		ReleaseAttackBlock(x, y);
	}

	public override void ReleaseAttackBlock(int x, int y)
	{
		releaseBlock(meteoList, m => m.uid, x, y);
	}

	public override void Restore()
	{
		foreach(MeteoItemObject info in meteoList)
		{
			if(SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, info.uid))
			{
				BlockObject block = getBlock(px, py);
				block.RemoveEffect(this, true);
				setEffect(block, info);
				// Restore hides the gem again, as SetEnemyAttack did.
				block.Show(false);
			}
		}
	}

	private void setEffect(BlockObject block, MeteoItemObject info)
	{
		GameObject obj = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfEffect);
		obj.transform.localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(block.GetX(), block.GetY());
		block.SetEffect(this, obj, false);
		updateLabel(info);
	}

	private void updateLabel(MeteoItemObject info)
	{
		if(!SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, info.uid))
		{
			return;
		}
		GameObject obj = getBlock(px, py).GetEffect(this);
		if(obj == null)
		{
			return;
		}
		Transform label = obj.transform.Find("Label");
		if(label != null && label.GetComponent<UILabel>() != null)
		{
			label.GetComponent<UILabel>().text = info.count.ToString();
		}
	}
}

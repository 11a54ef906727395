/*
 * Recolours blocks around one board block to the leader diver's element. Invoke(int) treats param
 * as a block uid, rebuilds targetPositionList through Load, queues a TurnAdd effect with sort 1,
 * and returns param. The coroutine rolls skill_rate when it runs, finds the offset blocks, waits
 * 0.2 seconds and converts each non-MULTI block with a CHANGE particle.
 */
using UnityEngine;
using System.Collections;

public class GenerateGem_LeaderElement_Base : OverDiveSkillData
{
	public System.Collections.Generic.List<Vector2> targetPositionList = new System.Collections.Generic.List<Vector2>();

	public GenerateGem_LeaderElement_Base()
	{
	}

	protected virtual void Load()
	{
		this.targetPositionList.Clear();
	}

	public override void Overlap(OverDiveSkillData overlap)
	{
		this.skill_rate += overlap.skill_rate;
	}
	
	public override int hashCode
	{
		get { return (prog_id.GetHashCode().GetHashCode()); }
	}

	public override int Invoke(int param)
	{
		// Subclass Load overrides append without clearing, so this clear keeps offsets from piling
		// up across calls.
		this.targetPositionList.Clear();

		this.Load();
		
		OverDiveSkillEffectData skillEffect = new OverDiveSkillEffectData(OverDiveSkillTiming.TurnAdd, this.ConvertGemByRate(param), -1);
		skillEffect.sort = 1;
		SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.RegisterOverDiveSkillEffect(skillEffect);

		return param;
	}

	private IEnumerator ConvertGemByRate(int uid)
	{
		int activeRate = UnityEngine.Random.Range(0,100);
		Debug.LogError("Random = " + activeRate + " / rate = " + skill_rate);
		if (activeRate < skill_rate)
		{
			BlockObject baseBlock = SingletonMonoBehaviour<GameFieldGemManager>.Instance.GetBlockObjectWithUID(uid);
			if (baseBlock != null)
			{
				ELEMENT leaderElem = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.DiverLeader().Element;
				System.Collections.Generic.List<BlockObject> blockList = SingletonMonoBehaviour<GameFieldGemManager>.Instance.GetBlockObjectFromBlockByPosition(baseBlock, this.targetPositionList);

				// If the base block or every offset neighbour is missing, nothing changes and no
				// wait happens.
				if (!blockList.IsNullOrEmpty())
				{
					yield return new WaitForSeconds(0.2f);
				
					foreach(BlockObject block in blockList)
					{
						if(block.element != ELEMENT.MULTI)
						{
							block.setElement(leaderElem);
							SingletonMonoBehaviour<GameFieldEffectManager>.Instance.BlockParticle(block.GetX(), block.GetY(), GameFieldEffectManager.EFFECT_ID.CHANGE);
						}
					}
				}
			}
		}

		yield return null;
	}
}

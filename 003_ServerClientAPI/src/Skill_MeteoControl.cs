/*
 * Acts on meteor blocks, once for each parameter entry. After StartSkill, Update plays the cut-in
 * and then scans the whole field for block-item cells with a meteor element. It trims that set at
 * random down to num unless flag is set. Then it either breaks those gems, when gemColor is NONE,
 * or resets each one through the meteor attack controller to gemColor. It returns MOVE_BLOCK if
 * any entry took the break path, otherwise DIRECT.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Skill_MeteoControl : Skill
{
	private List<GenericParam> genericParams = new List<GenericParam>();

	public Skill_MeteoControl(int skillID, int imageID, int elementID, List<Dictionary<string, string>> genericParam){
		Id			     = skillID;
		ElementID		 = elementID;
		createCutin(skillID, imageID, elementID);

		//パラメータ化
		foreach (var params1 in genericParam)
		{
			genericParams.Add(new GenericParam(params1));
		}
	}
	
	public override void StartSkill()
	{
		b_Active = true;
		b_Ready = false;
	}
	
	public override RESULT Update()
	{
		if( !b_Active )
		{
			return RESULT.IDLE;
		}

		if( !IsLoadTexture )
		{
			return RESULT.IDLE;
		}

		if( !b_Ready )
		{
			b_Ready = true;
			startCutin();
		}
		else
		{
			b_Active = false;
			RESULT result = RESULT.DIRECT;
			foreach (var parameter in genericParams)
			{
				List<BlockObject> gems = new List<BlockObject>();

				//メテオブロック以外を対象から外す
				BlockObject block;
				// The field is fetched and scanned again for every entry, x over GetLength(0) and
				// y over GetLength(1).
				BlockObject[,] blockField = SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks;
				int fieldWidth = blockField.GetLength(0);
				int fieldHeight = blockField.GetLength(1);

				//メテオブロック探索
				for (int x = 0; x < fieldWidth; x++)
				{
					for (int y = 0; y < fieldHeight; y++)
					{
						block = blockField[x, y];
						if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM) && ElementUtil.IsMeteo(block.getElement()))
						{
							gems.Add(block);
						}
					}
				}

				//指定数を超える分はランダムに対象から外す
				if (!parameter.flag && parameter.num < gems.Count)
				{
					// For example, 5 meteors with num 2 lose 3 at random. Random.Range(int, int)
					// excludes the upper bound, so each index stays valid as the list shrinks.
					int rmnum = gems.Count - parameter.num;
					for (int i = 0; i < rmnum; i++)
					{
						var rndIdx = UnityEngine.Random.Range(0, gems.Count);
						gems.RemoveAt(rndIdx);
					}
				}

				EnemyAttackManager enemyAtkManager = SingletonMonoBehaviour<GameFieldObject>.Instance.enemy_atk_manager;
				EnemyAttackMeteo meteoController = enemyAtkManager.GetEnemyAttack(29) as EnemyAttackMeteo;
				//色指定が無い場合は対象のジェムを破壊する
				if (parameter.gemColor == ELEMENT.NONE)
				{
					foreach (BlockObject gem in gems)
					{
						int xx = gem.GetX();
						int yy = gem.GetY();
						// Each gem's coordinates are read first, then the gem is broken and its
						// cell released, in that order.
						SingletonMonoBehaviour<GameFieldGemManager>.Instance.BreakGem(xx, yy, true);
						SingletonMonoBehaviour<GameFieldGemManager>.Instance.ReleaseBlockObject(xx, yy);
					}
					// MOVE_BLOCK is set even when no meteor was found.
					result = RESULT.MOVE_BLOCK;
				}
				else
				{
					foreach (BlockObject gem in gems)
					{
						int xx = gem.GetX();
						int yy = gem.GetY();
						// Each chosen meteor is reset at its own cell with the entry's color.
						meteoController.Reset(xx, yy, parameter.gemColor);
					}
				}

			}

			//イベントビルダーでセットさせるよりも、こちらの方がメテオスキル使用時のマナーに添える気がする。
			return result;
		}
		
		return RESULT.IDLE;
	}
}

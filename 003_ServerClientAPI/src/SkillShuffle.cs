/*
 * Shuffles blocks of chosen colours in two frames. The first active Update starts the cutin and
 * returns IDLE. The next frame builds an element list and passes it to field.Shuffle, then returns
 * END_DO_NOTHING.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ブロックシャッフルのスキル
/// </summary>
public class SkillShuffle : Skill
{
	/// <summary>
	/// ターゲットの種類
	/// </summary>
	private string		dst_color;

	private string		type;

	public SkillShuffle(
		int skillID,
		int imageID,
		int elementID,
		string type,
		string dst_color)
	{
        Id				= skillID;
        ElementID		= elementID;
        this.type		= type;
		this.dst_color	= dst_color;

		createCutin(skillID, imageID, elementID);
	}
	~SkillShuffle()
	{
	}

	public override void StartSkill()
	{
		b_Active		= true;
		b_Ready			= false;
	}
	
	public override Skill.RESULT Update()
	{
		if(!b_Active)
		{
			return Skill.RESULT.IDLE;
		}
		if(!this.IsLoadTexture)
		{
			return Skill.RESULT.IDLE;
		}

		if(b_Ready == false)
		{
			b_Ready = true;

			startCutin();
			return Skill.RESULT.IDLE;
		}
		else
		{
			List<ELEMENT> elements = new List<ELEMENT>();

			// スキルタイプによる振り分け
			switch(type)
			{
				case "self":	// スキル発動者の色を配置換え
				{
					elements.Add((ELEMENT)ElementID);
					break;
				}
				case "target":	// ターゲットの色を配置換え
				{
					elements = string2ElementList(dst_color);
					break;
				}
			}
			SingletonMonoBehaviour<GameSystem>.Instance.field.Shuffle(elements);
			b_Active = false;
			return Skill.RESULT.END_DO_NOTHING;
		}
	}
}

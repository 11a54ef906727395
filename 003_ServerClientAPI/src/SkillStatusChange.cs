/*
 * Raises other divers' skill gauges in two frames. The first active Update starts the cutin. The
 * next frame clears b_Active and, for type "charge", adds num to every diver except the one at
 * Index. A charge effect is attached to each such diver's face icon, and one sound plays if any
 * effect was attached. The second frame returns DIRECT for any type.
 */
using System;
using UnityEngine;

/// <summary>
/// ステータス変化のスキル(ゲージ増減など)
/// </summary>
public class SkillStatusChange : Skill
{
	private GameObject		eftChargeUp;

	private string			type;

	/// <summary>
	/// 変化度数
	/// </summary>
	private int				num;

	public SkillStatusChange(
		int skillID,
		int imageID,
		int elementID,
		string type,
		int num)
	{
        Id				= skillID;
        ElementID		= elementID;
		createCutin(skillID, imageID, elementID);
		this.type		= type;
		this.num		= num;

		// If the prefab fails to load, the gauges still rise but no effect or sound plays.
		eftChargeUp		= Resources.Load("INGame/fx_charge_up") as GameObject;
	}
	~SkillStatusChange()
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
		}
		else
		{
			b_Active = false;

			// スキルタイプによる振り分け
			if(type == "charge")
			{
				bool f_eftPlayOnce = false;

				DiverManager diverMgr = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
				for(int ii = 0; ii < diverMgr.GetDiverNum(); ++ii)
				{
					// 攻撃したやつ以外にスキルを付与
					if(ii != Index)
					{
						diverMgr.Diver(ii).AddSkillGauge(num);

						if(eftChargeUp)
						{
							GameObject faceObject = diverMgr.Diver(ii).GetFaceIconObject();
							NGUITools.AddChild(faceObject, eftChargeUp);
							f_eftPlayOnce = true;
						}
					}
				}

				if(f_eftPlayOnce)
				{
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("goddess_charge", true);
				}
			}
			return Skill.RESULT.DIRECT;
		}
		return Skill.RESULT.IDLE;
	}
}

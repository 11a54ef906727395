/*
 * Turns on enemy shields per gem color. The constructor fills skillParam from the generic
 * parameters with color → turn count. After StartSkill, Update plays the cut-in and then passes
 * each pair to EnemyManager.AddInvalidShieldTurn. It then asks the manager to draw the shield
 * effect for every enemy index, and returns DIRECT.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 指定ジェム以外無効化する盾
/// </summary>
public class Skill_InvalidShield : Skill
{
	private class Param
	{
		public ELEMENT targetElement;				// 何色ジェム
		/// <summary>
		/// An entry without a "num" key keeps the default of 3 turns.
		/// </summary>
		public int turn = 3;						// 何ターン以上つなげない
		public Param(){}
	}
	
	//!< コントローラ間移譲用引数
	private Dictionary<ELEMENT, int> skillParam = new Dictionary<ELEMENT, int>();			// 発動条件や効果対象を格納
	
	public Skill_InvalidShield(int skillID, int imageID, int elementID, List<Dictionary<string, string>> genericParam) {
		Id			     = skillID;
		SetParamList(genericParam);
		createCutin(skillID, imageID, elementID);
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
			// With no parameters the skill finishes with DIRECT and never touches the enemies.
			if( skillParam.Count < 1 )
			{
				return RESULT.DIRECT;
			}

			EnemyManager enemy_manager = SingletonMonoBehaviour<EnemyManager>.Instance;
			
			List<EnemyObject> enemies = enemy_manager.enemy_list;
			
			// 盾の有効化（有効化するものが複数あることも想定して）
			foreach( KeyValuePair<ELEMENT, int> item in skillParam )
			{
				enemy_manager.AddInvalidShieldTurn(item.Key, item.Value);
			}

			// 有効化している盾のエフェクト生成
			for( int i = 0; i < enemies.Count; i++ )
			{
				// Each enemy index is passed together with the whole color/turn map.
				enemy_manager.InvalidShieldEffect(skillParam, i);
			}
		
			return RESULT.DIRECT;
		}
		
		return RESULT.IDLE;
	}

	/// <summary>
	/// スキルパラメータをディクショナリに格納
	/// </summary>
	/// <param name="genericParamDic">パラメータ格納用ディクショナリ</param>
	private void SetParamList(List<Dictionary<string, string>> genericParamDic)
	{
		List<Param> paramList = new List<Param>();
		
		for (int i = 0; i < genericParamDic.Count; i++) {
			Param val = new Param();
			
			// Keys other than "gemColor" and "num" are ignored.
			foreach (KeyValuePair<string, string> item in genericParamDic[i]) {
				switch (item.Key) {
					case "gemColor":
						// ジェム色
						val.targetElement = StringParser.String2Element(item.Value, ELEMENT.NONE);
						break;
					case "num":
						// ターン数
						val.turn = StringParser.String2Int(item.Value);
						break;
				}
			}
			
			paramList.Add(val);
		}

		//リストをディクショナリに変換
		foreach (var p in paramList)
		{
			// Dictionary.Add throws ArgumentException if two entries give the same color.
			skillParam.Add(p.targetElement,p.turn);
		}
	}
}

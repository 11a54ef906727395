/*
 * Goddess skill that wraps the skills listed in its option and draws one at random, weighted by
 * rates. Start builds skillList and draws the first skill. SelectSkill copies the drawn skill's
 * values and name into this skill's skillData and sets the activation order and callback. Each
 * turn, Activate or NotCutinTurnActivate counts down reminingTurn; at zero a next skill is drawn,
 * which takes over at the start of the following Activate. Write and Restore keep both choices by
 * option position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ランダムで指定スキル発生
/// </summary>
public class RandomSkill : GoddessSkill {
	public class GoddessSkillSet {
		public int				index;
		public GoddessSkill		skill;
		public GoddessesData.GoddessSkillData data;
		public Action			OnActivate;
		public int				reminingTurn;
	}

	List<GoddessSkillSet>	skillList = new List<GoddessSkillSet>();

	GoddessSkillSet currentSkill = null;
	GoddessSkillSet nextSkill	 = null;
	/// <summary>
	/// Weights from the option's "rate" list, indexed by option position rather than by skillList
	/// position.
	/// </summary>
	int[]			rates;
	int				currentSkillIndex = 0;
	int				nextSkillIndex = 0;

	int				rateIndex = 1;	//	テスト用

	protected override void Start() {

		base.Start();

		Dictionary<string, string> data = StringParser.Parse( skillData.option );
		var ids		= data["id"].Split(',');
		var rates	= data["rate"].Split(',');
		this.rates	= System.Array.ConvertAll(rates, int.Parse);

		foreach( var item in ids.Select( (v, i) => new { v, i } ) ) {
			string id = item.v;
			int skillIndex = item.i;

			int skillId = int.Parse(id);
			Dictionary<int, GoddessesData.GoddessSkillData> dic = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessSkillSets;
			// Unknown ids are skipped, but index keeps the option position, so rates[index] still
			// lines up.
			if( dic.ContainsKey( skillId ) ) {
				GoddessesData.GoddessSkillData _skillData = dic[skillId];
				GoddessSkill skill = GoddessSkill.Create( _skillData.id, false );
				skillList.Add( new GoddessSkillSet(){ index=skillIndex, skill=skill, data=_skillData } );
			}
		}

		currentSkill = SelectSkill();
	}

	private GoddessSkillSet SelectSkill() {

		//	スキル決定
		int rand = UnityEngine.Random.Range(0,skillList.Sum( s => rates[s.index] ));
		int index = 0;
		int total = 0;
		for( int i=0; i<skillList.Count; i++ ) {
			total += rates[skillList[i].index];
			if( total > rand ) {
				index = i;
				break;
			}
		}

		var currentSkill = skillList[index];
		SetSkillData(currentSkill);

		//	発動タイミング取得
		SetActivate(currentSkill);

		// The drawn skill lasts for the field's goddess turn count before another draw.
		currentSkill.reminingTurn = SingletonMonoBehaviour<GameSystem>.Instance.field.GetGoddessTurn();
		
		// A new draw may fire again even if the previous skill was one-shot.
		skillOneShot = false;
		
		return currentSkill;
	}
	
	private void SetSkillData( GoddessSkillSet skillset ) {
		this.skillData.rate		= skillset.data.rate;
		this.skillData.num		= skillset.data.num;
		this.skillData.element	= skillset.data.element;
		this.skillName			= skillset.data.skill_name;
	}

	//	ダイバースキルを使る状況フラグ
	public override bool IsSkillDiverStatus() {
		return currentSkill.skill.IsSkillDiverStatus();
	}

	protected override void Activate() {

		// A skill drawn last turn replaces the current one only here, after the old one's
		// InActivate.
		if( nextSkill != null ) {
			currentSkill.skill.InActivate();
			currentSkill	= nextSkill;
			nextSkill		= null;
		}

		this.skillName	= currentSkill.data.skill_name;
		// A one-shot skill fires once per draw; skillOneShot resets on a new draw or in
		// InActivate.
		if( !IsSkillOneShot() ) {
			currentSkill.OnActivate.Exec();
			skillOneShot	= currentSkill.skill.IsSkillOneShot();
		}
		
		currentSkill.reminingTurn--;
		// No redraw happens before the goddess turn count reaches 1.
		if( 1 <= SingletonMonoBehaviour<GameSystem>.Instance.field.GetGoddessTurnCount() && currentSkill.reminingTurn <= 0 ) {
			nextSkill = SelectSkill();
		}
	}

	public override void NotCutinTurnActivate() {
		
		currentSkill.reminingTurn--;
		if( 1 <= SingletonMonoBehaviour<GameSystem>.Instance.field.GetGoddessTurnCount() && currentSkill.reminingTurn <= 0 ) {
			nextSkill = SelectSkill();
		}
	}

	//	このターン以外の発動前チェック
	public override void InActivate() {
		currentSkill.skill.InActivate();
		skillOneShot	= false;
	}

	protected override void SetupData() {
		
		base.SetupData();

		if( currentSkill != null ) {
			this.skillName	= currentSkill.data.skill_name;
		}
	}

	public override void Write( PlayData._GODDESS_INFO info ) {
		base.Write(info);

		currentSkill.skill.Write(info);
		info.skillIndex[0] = currentSkill.index;
		// -1 marks that no next skill is pending; Restore checks for it.
		info.skillIndex[1] = (nextSkill != null) ? nextSkill.index : -1;
	}

	public override void Restore( PlayData._GODDESS_INFO info ) {
		// The saved index is the option id position; skillList is rebuilt in Start before this runs.
		currentSkill = skillList.Find( s => s.index == info.skillIndex[0] );

		SetSkillData( currentSkill );
		SetActivate( currentSkill );
		currentSkill.skill.Restore(info);

		if( info.skillIndex[1] != -1 ) {
			nextSkill = skillList.Find( s => s.index == info.skillIndex[1] );
			SetActivate( nextSkill );
		}
	}

	private void SetActivate( GoddessSkillSet skillset ) {
		if( skillset.skill.IsSkillDiverAfter() ) {
			skillActivateOrder = ACTIVATE_ORDER.DIVER_AFTER;
			skillset.OnActivate = skillset.skill.ActivateDiverAfter;
		}
		else {
			skillActivateOrder = ACTIVATE_ORDER.ENEMY_AFTER;
			skillset.OnActivate = skillset.skill.ActivateEnemyAfter;
		}
	}
}

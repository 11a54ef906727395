/*
 * Goddess skill that turns up to skillData.num random blocks of the source elements into power
 * gems of the destination element. Start parses skillData.option into srcElement and descElement,
 * so it must run before Activate.
 */
using System.Collections.Generic;

/// <summary>
/// 空いたマスにパワーストーンを生成
/// 
///  指定属性のマスをランダムで指定属性のパワーストーンに変更
/// </summary>
public class GeneratePowerGem : GoddessSkill {

	private List<ELEMENT>	srcElement	= new List<ELEMENT>();
	private ELEMENT			descElement	= ELEMENT.NONE;

	public GeneratePowerGem() {
		type = SKILL.GENERATE_GEM;
		skillActivateOrder = ACTIVATE_ORDER.DIVER_AFTER;
	}

	protected override void Start() {
		base.Start();
		getElementData();
	}

	private void getElementData() {
		Dictionary<string, string> data = StringParser.Parse( skillData.option );
		// The option must hold "src", a comma-separated element list, and "dest"; if a key is
		// missing, the dictionary lookup throws.
		string[] srcs = data["src"].Split(',');
		string dest	= data["dest"];

		foreach( string s in srcs ) {
			srcElement.Add( ElementUtil.Element(s) );
		}
		descElement = ElementUtil.Element( dest );
	}

	//	ダイバースキルを使る状況フラグ
	public override bool IsSkillDiverStatus() {
		return false;
	}

	protected override void Activate() {
		Generate();
	}

	private void Generate() {
		GameFieldObject inst = SingletonMonoBehaviour<GameSystem>.Instance.field;
		inst.GemManager.RandomPosStatusStart();

		List<BlockObject> list = SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.GetRandomElemFromList( srcElement, skillData.num );
		SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ChangeBlockToPowerGem( list, descElement );
	}
}

/// <summary>
/// 空いたマスに生成
/// 
///  空いたマスにリーダーの属性を一定数生成する
/// </summary>
public class GenerateGem : GoddessSkill {

	public GenerateGem() {
		type = SKILL.GENERATE_GEM;
		skillActivateOrder = ACTIVATE_ORDER.DIVER_AFTER;
	}

	//	ダイバースキルを使る状況フラグ
	public override bool IsSkillDiverStatus() {
		return false;
	}

	protected override void Activate() {
		Generate();
	}

	private void Generate() {
		// Gems are converted to the element of the diver leader.
		ELEMENT	element	= SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.DiverLeader().Element;

		GameFieldObject inst = SingletonMonoBehaviour<GameSystem>.Instance.field;
		inst.GemManager.RandomPosStatusStart();

		int		w		= 0;
		int		h		= 0;
		int		count	= 0;

		int BlockMax	= 7;
		int BlockMin	= 8;
		// That gives 7 × 8 = 56 tries at most; a try that finds no block adds nothing, so fewer
		// than skillData.num gems may change.
		int	sou_Num		= BlockMax * BlockMin;
		
		for(int count1st = 0; count1st < sou_Num; ++count1st) {

			if (inst.GemManager.RandomPosStatusElemNoOverlap(ref w, ref h, BlockObject.BLOCK_STATUS.BLOCK_IDLE, element)) {
				inst.LookBlock(w,h);
				inst.GemManager.ChangeBlockElementOnly(w,h,element);
				count++;
			}

			// This is checked after every try, so the sound plays only once num gems have changed;
			// with num 0 or less the loop stops after the first try.
			if( skillData.num <= count ) {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "dvrskl_convert", true );
				break;
			}
		}	//	for end	
	}
}

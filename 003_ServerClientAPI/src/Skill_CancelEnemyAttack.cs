/// <summary>
/// Plays a cut-in and then cancels the pending enemy attack of one configured type. This class
/// keeps its own active and ready flags in place of the base ones, but follows the same polled
/// steps: it starts the cut-in, then cancels on the next call.
/// </summary>
public class Skill_CancelEnemyAttack : Skill
{
	private bool active;

	private bool ready;

	private readonly EnemyAttackManager.ATTACK_TYPE enemyAttackType;

	public Skill_CancelEnemyAttack(int skillID, int imageID, int elementID, string type)
	{
		this.Id = skillID;
		this.createCutin(skillID, imageID, elementID);
		if (!StringParser.String2Enum(type, out this.enemyAttackType, true))
		{
			// A type string that cannot be parsed falls back to NONE.
			this.enemyAttackType = EnemyAttackManager.ATTACK_TYPE.NONE;
		}
	}

	public override void StartSkill()
	{
		this.active = true;
		this.ready = false;
	}

	public override Skill.RESULT Update()
	{
		if (!this.active || !this.IsLoadTexture)
		{
			return Skill.RESULT.IDLE;
		}
		if (!this.ready)
		{
			this.ready = true;
			this.startCutin();
		}
		else
		{
			this.active = false;
			EnemyAttackManager enemy_atk_manager = SingletonMonoBehaviour<GameFieldObject>.Instance.enemy_atk_manager;
			EnemyAttack enemyAttack = enemy_atk_manager.TryGetEnemyAttack((int)this.enemyAttackType);
			// If no attack of that type exists, nothing is cancelled, but DIRECT is still
			// returned.
			if (enemyAttack != null)
			{
				enemyAttack.Cancel(0);
			}
			return Skill.RESULT.DIRECT;
		}
		return Skill.RESULT.IDLE;
	}
}

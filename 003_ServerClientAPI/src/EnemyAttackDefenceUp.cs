/*
 * Gives an enemy a defence buff built on the shared turn-buff base. The "power" key is a
 * percentage stored in damage, and param is the number of turns. ApplyDefence reduces damage dealt
 * to the enemy at a given index once for each active buff on that enemy. The buff icon shows the
 * remaining turns and picks a small, medium or large sprite by power. OnTurnCount and Restore keep
 * the count text up to date.
 */
using System.Linq;

public class EnemyAttackDefenceUp : EnemyAttackTurnStrength
{
    #region フィールド

	private const string DEFENCE_SMALL = "defence_small";

	private const string DEFENCE_MEDIUM = "defence_medium";

	private const string DEFENCE_LARGE = "defence_large";

    private LazyLoadedGameObject icon = new LazyLoadedGameObject("chara/st_defence_icon");

    #endregion

    #region プロパティ

    protected override UnityEngine.GameObject BuffIconObject
    {
        get
        {
            return this.icon;
        }
    }

    protected override int Turn
    {
        get
        {
            return this.turn;
        }
    }

    #endregion

    #region エフェクト効果反映

    /// <summary>
    /// The reductions multiply. For 1000 damage and buffs of 30 and 50, the result is 1000 × 0.7 ×
    /// 0.5 = 350. A power of 100 gives 0.
    /// </summary>
    public CheckedLong ApplyDefence(CheckedLong damage, int index)
    {
        foreach (BuffInfo buff in this.EnableBuffList)
        {
            if (SingletonMonoBehaviour<EnemyManager>.Instance.GetEnemyIndex(buff.enemyGUID) == index)
            {
                damage *= (1.0f - (float)buff.damage / 100.0f);
            }
        }
        return damage;
    }

    #endregion

    #region バフ設定

    public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
    {
        base.SetEnemyAttackParam(param, param_str, elem, enmy_guid);
        damage = StringParser.String2Int(StringParser.Parse(param_str, "power"));
        turn = param;
    }

    protected override void SetBuffIcon(int enemyGUID)
    {
        base.SetBuffIcon(enemyGUID);

        int index = SingletonMonoBehaviour<EnemyManager>.Instance.GetEnemyIndex(enemyGUID);
        var buffIcon = GetBuffIcon(index);
        if (buffIcon != null)
        {
            // ターン数を表示する
            MenuUtil.LabelText(buffIcon, "Count", turn.ToString());

            var sprite = buffIcon.GetComponentInChildren<UISprite>();
            // The sprite follows power: below 40 is small, 40 to 79 is medium, and 80 or more is
            // large.
            if (damage < 40)
            {
                sprite.spriteName = DEFENCE_SMALL;
            }
            else if (damage < 80)
            {
                sprite.spriteName = DEFENCE_MEDIUM;
            }
            else
            {
                sprite.spriteName = DEFENCE_LARGE;
            }
        }
    }

    protected override void OnTurnCount(int enemyGUID, int turn)
    {
        int index = SingletonMonoBehaviour<EnemyManager>.Instance.GetEnemyIndex(enemyGUID);
        var buffIcon = GetBuffIcon(index);
        MenuUtil.LabelText(buffIcon, "Count", turn.ToString());
    }

    public override void Restore()
    {
        base.Restore();

        // After the base restore, the count text shows the turns left on the first active buff.
        var info = this.EnableBuffList.FirstOrDefault();
        if (info != null)
        {
            int index = SingletonMonoBehaviour<EnemyManager>.Instance.GetEnemyIndex(enemyGUID);
            var buffIcon = GetBuffIcon(index);
            MenuUtil.LabelText(buffIcon, "Count", info.turnCount.ToString());
        }
    }
    #endregion
}

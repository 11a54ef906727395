/*
 * Lowers the special power of the strongest idle MULTI or MULTI2 blocks on the field once the
 * attack ends. The count, a fixed value and a reduction amount are read in SetEnemyAttackParam.
 * SetEnemyAttackEnd then applies them with an effect per block and one sound.
 */
using UnityEngine;
using System.Linq;

public class EnemyAttackMultiRateDown : EnemyAttack {
    int changeNum;
    int @fixed;
    int down;

    public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid) {
        base.SetEnemyAttackParam(param, param_str, elem, enmy_guid);

        changeNum = param;
        @fixed = StringParser.String2Int(StringParser.Parse(param_str, "fixed"));
        down = StringParser.String2Int(StringParser.Parse(param_str, "down"));
    }

    public override void SetEnemyAttackEnd() {
        base.SetEnemyAttackEnd();
        // Picks up to changeNum idle multi blocks, highest specialPow first; with zero or no
        // matches none change but the sound still plays.
        var targets = SingletonMonoBehaviour<GameFieldObject>.Instance
            .GemManager.fieldBlocks.WithIndex()
            .Where(b => b.Element.stat == BlockObject.BLOCK_STATUS.BLOCK_IDLE)
            .Where(b => b.Element.element == ELEMENT.MULTI || b.Element.element == ELEMENT.MULTI2)
            .OrderByDescending(b => b.Element.specialPow)
            .Take(changeNum);

        foreach (var target in targets) {
            // A positive fixed value overrides the reduction; otherwise down is subtracted and
            // clamped at 0, so 3 with down 5 becomes 0.
            if(@fixed > 0) {
                target.Element.specialPow = @fixed;
            } else {
                target.Element.specialPow = Mathf.Max(0, target.Element.specialPow - down);
            }
            var vec = SingletonMonoBehaviour<GameFieldParam>.Instance.getGridScreenToWorldPoint(target.X, target.Y);
            SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect(GameFieldEffectManager.EFFECT_ID.CHANGE, vec, ELEMENT.WHITE);
            // ダウン後に乗り越え系が残ったままになってるのを回避
            SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(null, 0, 15, true);
        }
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dvrskl_convert");
    }
}

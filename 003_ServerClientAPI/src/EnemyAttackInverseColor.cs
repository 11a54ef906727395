/*
 * Flips the colour of a targeted normal block after a delay. SetEnemyAttack hands the block to
 * setAttackBlock, which schedules cbChangeInverse with the block's packed position and a delay of
 * 16. The callback unpacks x and y, replaces the element with its ElementUtil.Inverse and plays a
 * sound.
 */
using UnityEngine;

/**
 * 指定色反転 
 */
public class EnemyAttackInverseColor : EnemyAttack {
	
	public EnemyAttackInverseColor() {
	}

    void cbChangeInverse(int param)
    {
        int x = BlockObject.UnPackedX(param);
        int y = BlockObject.UnPackedY(param);
        SingletonMonoBehaviour<GameSystem>.Instance.field.LookBlock(x, y);
        ELEMENT elem = SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks[x, y].getElement();
        elem = ElementUtil.Inverse(elem);
        SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ChangeBlock(x, y, elem, false);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneSkill_changedust", 0);

    }

    void setAttackBlock(BlockObject block)
    {
        // Blocks that are not normal are left unchanged and no event is scheduled.
        if (!block.IsNormal()) return;

        SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(cbChangeInverse, block.PackedXY(), 16, true);
    }

    public override void SetEnemyAttack(int x, int y, int enemy_guid) {
        setAttackBlock(getBlock(x, y));
    }
}

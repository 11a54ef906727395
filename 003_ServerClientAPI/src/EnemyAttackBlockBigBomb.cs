using UnityEngine;

/// <summary>
/// ブロック大爆弾
/// A bomb like EnemyAttackBlockBomb whose blast also takes the four gems beside it.
/// </summary>
public class EnemyAttackBlockBigBomb : EnemyAttackBlockBomb
{
	public EnemyAttackBlockBigBomb()
	{
		pfEffect = new LazyLoadedGameObject("INGame/Gem_BigBomb");
		seExplosion = "ene_big_bomb";
	}

	protected override void explode(int x, int y, bombInfo info)
	{
		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		setAttackBlock(getBlock(x, y), info);
		int[] dx = { -1, 1, 0, 0 };
		int[] dy = { 0, 0, -1, 1 };
		for(int i = 0; i < 4; i++)
		{
			if(field.IsRange(x + dx[i], y + dy[i]))
			{
				setAttackBlock(getBlock(x + dx[i], y + dy[i]), info);
			}
		}
	}
}

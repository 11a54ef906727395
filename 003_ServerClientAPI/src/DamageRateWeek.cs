/*
 * On load, raises both DamageRateWeak and DamageRatePurpleWhite on GameSystem to this skill's rate
 * when higher, so each keeps the largest rate among loaded skills.
 */
using UnityEngine;

/// <summary>
/// ダメージ増加
/// </summary>
public class DamageRateWeek : LeaderSkill {

	public DamageRateWeek() {

	}

    protected override void CallOnLoad(int index)
    {
        SingletonMonoBehaviour<GameSystem>.Instance.DamageRateWeak = Mathf.Max( skillData.rate, SingletonMonoBehaviour<GameSystem>.Instance.DamageRateWeak );
        SingletonMonoBehaviour<GameSystem>.Instance.DamageRatePurpleWhite = Mathf.Max( skillData.rate, SingletonMonoBehaviour<GameSystem>.Instance.DamageRatePurpleWhite );
    }
}

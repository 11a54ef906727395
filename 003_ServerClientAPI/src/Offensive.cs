/// <summary>
/// At load, sets GameSystem.NoHeal and zeroes every diver's Healpoint. Attack is then multiplied by
/// skillData.rate for any element.
/// </summary>
public class Offensive : RateUpSkill
{
    protected override void CallOnLoad(int index)
    {
        SingletonMonoBehaviour<GameSystem>.Instance.NoHeal = true;
        for (int i = 0; i < SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.GetDiverNum(); i++)
        {
            DiverObject diverObject = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Diver(i);
            diverObject.Healpoint = 0f;
        }
    }

    protected override float AtkRate(ELEMENT elem, DiverObject diver)
    {
        return skillData.rate;
    }
}

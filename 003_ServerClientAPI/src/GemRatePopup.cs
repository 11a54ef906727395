/*
 * Shows gem appearance rates during play. Like the field buff popup, it opens only in INPUT
 * status, holds the game in WAIT2 while open and restores INPUT on close. On open it copies the
 * guaranteed gem and the rate list from the gem manager.
 */
using UnityEngine;

public class GemRatePopup : Popup
{
    [SerializeField]
    private GemRate gemRate;

    public override void Open()
    {
        //ゲーム中以外は開けないようにする
        if (SingletonMonoBehaviour<GameFieldObject>.Instance.GameStatus != GameFieldObject.GAME_STATUS.INPUT)
        {
            return;
        }

        base.Open();
        SingletonMonoBehaviour<GameFieldObject>.Instance.GameStatus =
            GameFieldObject.GAME_STATUS.WAIT2; //アニメーション開始のフラグを送らないようにする
        gemRate.SetDefinitelyShowGem(SingletonMonoBehaviour<GameFieldGemManager>.Instance.gemRate.GetDefinitelyShowGem());
        gemRate.SetGemRate(SingletonMonoBehaviour<GameFieldGemManager>.Instance.GetGemRateList());
    }

    public override void Close()
    {
        base.Close();
        SingletonMonoBehaviour<GameFieldObject>.Instance.GameStatus = GameFieldObject.GAME_STATUS.INPUT; //戻しておく
    }
}

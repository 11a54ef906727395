/*
 * Lists the field buffs active in the current game. It opens only while the game status is INPUT,
 * switches the status to WAIT2 while shown and restores INPUT on close. Each active buff gets a
 * content row holding a copy of its pane and its popup message.
 */
using UnityEngine;

public class FieldBuffPopup : Popup
{
    [SerializeField]
    private UIGrid grid;

    [SerializeField]
    private GameObject contentObject;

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
        foreach (FieldBuff fieldBuff in SingletonMonoBehaviour<GameFieldFieldBuffManager>.Instance.GetActiveBuff())
        {
            GameObject popupContent = NGUITools.AddChild(grid.gameObject, contentObject);
            GameObject buffPane = NGUITools.AddChild(popupContent, fieldBuff.GetBuffPane().gameObject);
            //TweenAlpha削除
            TweenAlpha tweenAlpha = buffPane.GetComponent<TweenAlpha>();
            if (tweenAlpha != null)
            {
                Destroy(tweenAlpha);
            }

            buffPane.GetComponent<UIWidget>().alpha = 1;
            popupContent.GetComponentInChildren<UILabel>().text = fieldBuff.GetPopupMessage();
            popupContent.SetActive(true);
            // Repositioning after each row keeps the grid laid out as rows are added.
            grid.Reposition();
        }
    }

    public override void Close()
    {
        base.Close();
        SingletonMonoBehaviour<GameFieldObject>.Instance.GameStatus = GameFieldObject.GAME_STATUS.INPUT; //戻しておく
    }
}

/*
 * Drives the player's icon on the map. It loads the diver texture, moves the icon with a position
 * tween from where it currently is, and starts or stops a separate ping-pong tween. Clicks are
 * forwarded to OnClickCallback.
 */
using System;
using System.Linq;
using UnityEngine;

public class RailmapPlayerSymbol : MonoBehaviour
{
    public System.Action OnClickCallback { get; set; }
    /// <summary>
    /// プレイヤーのアイコンの表示テクスチャ
    /// </summary>
    [SerializeField]
    private UITexture diverTexture;

    /// <summary>
    /// ステージ選択中に表示するもの
    /// </summary>
    [SerializeField]
    private GameObject stageSelectSign;

    /// <summary>
    /// プレイヤーの移動
    /// </summary>
    [SerializeField]
    private TweenPosition tweenPosition;
    
    /// <summary>
    /// プレイヤーアイコンの移動項目
    /// </summary>
    [SerializeField]
    private TweenPosition playerIconTweenPosition;

    /// <summary>
    /// アイコン画像を判定して表示処理を行う
    /// </summary>
    /// <param name="diverData"></param>
    public void Initialize(DiversData.DiverData diverData)
    {
        // Uses the same four-digit padded "chF_" texture name as the friend icons; the texture is
        // assigned when loading finishes.
        Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.LoadTexture(
                string.Format("chF_{0:D4}", diverData.image_id),
                () => {
                    this.diverTexture.mainTexture = Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.Texture(string.Format("chF_{0:D4}", diverData.image_id));
                }
            );
    }

    /// <summary>
    /// プレイヤーのアイコン移動。
    /// </summary>
    public void PlayTweenPosition(Vector3 position)
    {
        this.tweenPosition.enabled = true;
        // The tween starts from the current local position, so repeated calls continue from
        // wherever the icon is.
        this.tweenPosition.from = this.transform.localPosition;
        this.tweenPosition.to = position;
        this.tweenPosition.Play();

        // The stage-selection sign is hidden as soon as a move starts.
        this.stageSelectSign.SetActive(false);
    }
    

    public void ResetTweenPosition()
    {
        // Returns the move tween to its starting point without playing it.
        this.tweenPosition.ResetToBeginning();
    }

    /// <summary>
    /// リザルトのプレイヤーアイコン移動を止める
    /// </summary>
    public void StopPlayerIconPingPong()
    {
        // Disabling the tween component pauses the ping-pong, and PlayPlayerIconPingPong resumes
        // it by enabling it again.
        this.playerIconTweenPosition.enabled = false;
    }

    /// <summary>
    /// リザルトのプレイヤーを移動し始める
    /// </summary>
    public void PlayPlayerIconPingPong()
    {
        this.playerIconTweenPosition.enabled = true;
    }

    public void OnClick()
    {
        // Clicking without a registered callback does nothing.
        if(this.OnClickCallback != null)
        {
            this.OnClickCallback();
        }
    }

    public void OnFinishedTweenPosition()
    {
    }
}

/*
 * Popup that offers a rewarded video. On open it loads a banner for the first dream box entry and
 * wires up the close button. Pressing Yes after the entry's next play time has passed starts a
 * coroutine that waits for the ad to load, shows it and closes the popup. The playVideo flag stops
 * the video from starting twice and suppresses the cancel sound when closing after the video.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(AdstirVideoRewardHelper))]
public class DreamBoxPopup : Popup
{
    [SerializeField]
    private UITexture banner;

    [SerializeField]
    private UILabel btnYes;

    [SerializeField]
    private ButtonObject closeButton;

    /// <summary>
    /// Set once the video path starts and never reset, so after that Yes does nothing and Close
    /// plays no cancel sound.
    /// </summary>
    private bool playVideo ;

    public void SetYesButtonMessage(string message)
    {
        btnYes.text = message;
    }

    public override void Open()
    {
        base.Open();

        // Assumes the entrance data holds at least one box, because First throws on an empty list.
        string bannerUrl = SCAPI_DreamBoxEntrance.Data.DREAM_BOX_LIST.First().box_banner_url;
        SingletonMonoBehaviour<WebFileManager>.Instance.Texture(banner.gameObject, null, bannerUrl, WebFileManager.TYPE.BANNER);

        closeButton.callBack = (_1, _2) => { Close(); };
        closeButton.enableBack();
    }

    public override void Close()
    {
        if (!playVideo)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
        }
        base.Close();
    }

    public void OnClickYesButton()
    {
        var data = SCAPI_DreamBoxEntrance.Data?.DREAM_BOX_LIST.FirstOrDefault();

        if (!playVideo && data != null)
        {
            var nextPlayTimeSpan = SingletonMonoBehaviour<ServerClient>.Instance.GetRemainTime(data.next_play_at);
            // A negative remaining time, such as -5000 ms, means next_play_at is already past, so
            // playing is allowed. Any non-negative value means the click is ignored.
            if (nextPlayTimeSpan.TotalMilliseconds < 0)
            {
                playVideo = true;
                StartCoroutine(PlayVideo());
            }
        }
    }

    private IEnumerator PlayVideo() 
    {
        var adstir = GetComponent<AdstirVideoRewardHelper>();

        // The connecting popup is shown only when the ad is not loaded yet; after loading it is
        // hidden in either case.
        if (!adstir.Loaded)
        {
            SingletonMonoBehaviour<ServerClient>.Instance.ConnectShow = true;
            SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow(true);
            SingletonMonoBehaviour<ServerClient>.Instance.ConnectShow = false;
        }

        yield return new WaitUntil(() => adstir.Loaded);
        SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectHide();
        SingletonMonoBehaviour<ServerClient>.Instance.ConnectShow = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
        adstir.Show();

        // Close runs right after Show is called, and because playVideo is now true it skips the
        // cancel sound.
        Close();
    }
}

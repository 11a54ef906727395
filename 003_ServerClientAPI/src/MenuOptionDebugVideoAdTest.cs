/*
 * Debug screen that drives AdstirVideoReward rewarded video. The initialize button reads the media
 * ID and spot number from labels, registers the five callbacks and starts a load. The loaded flag
 * is set by OnLoad and cleared by a failure, completion or cancel; it gates Load, Show and the
 * play button's visibility, and a close triggers another load. Android pause and resume are
 * forwarded only after initialization, with the resume deferred to the next Update.
 */
using UnityEngine;

public class MenuOptionDebugVideoAdTest : MonoBehaviour
{
    [SerializeField]
    private UILabel mediaIdLabel;

    [SerializeField]
    private UILabel spotNoLabel;

    [SerializeField]
    private GameObject playButton;

    private string media;
    private int spot; 
    private AdstirVideoReward videoReward;
    private bool loaded;
    private bool paused;

    private bool initialized;

    public void OnClickInitializeButton()
    {
        media = mediaIdLabel.text;
        // int.Parse throws on non-numeric text, so nothing after it runs and initialized stays
        // false.
        spot = int.Parse(spotNoLabel.text);

        AdstirVideoReward.SetMediaUserID("Please Set Unique User Identifier");
        AdstirVideoReward.Init(media, new int[] { spot });

        AdstirVideoReward.OnLoad = new AdstirVideoReward.AdstirVideoRewardDelegate(OnLoad);
        AdstirVideoReward.OnFailToLoad = new AdstirVideoReward.AdstirVideoRewardDelegate(OnFailToLoad);
        AdstirVideoReward.OnComplete = new AdstirVideoReward.AdstirVideoRewardDelegate(OnComplete);
        AdstirVideoReward.OnCancel = new AdstirVideoReward.AdstirVideoRewardDelegate(OnCancel);
        AdstirVideoReward.OnClose = new AdstirVideoReward.AdstirVideoRewardDelegate(OnClose);

        initialized = true;
		Load();
    }

    public void OnClickPlayButton()
    {
    }


    public void Load()
    {
        // Skips the load while an ad is already held; a failure, completion or cancel clears the
        // flag and allows the next one.
        if (loaded)
        {
            return;
        }

        AdstirVideoReward.Load(spot);
        // The play button stays hidden until OnLoad reports success.
        playButton.SetActive(false);
    }

    public void Show()
    {
        if (loaded)
        {
            AdstirVideoReward.Show(spot);
        }
    }

    public void OnLoad(int spot)
    {
        loaded = true;
        playButton.SetActive(true);
    }

    public void OnFailToLoad(int spot)
    {
        loaded = false;
    }

    public void OnComplete(int spot)
    {
        loaded = false;
    }

    public void OnCancel(int spot)
    {
        loaded = false;
    }

    public void OnClose(int spot)
    {
        //端末のパフォーマンス向上のためClose時にロードを実行
        Load();
    }

    public void OnApplicationPause()
    {
        paused = true;

        if (initialized)
        {
            AdstirVideoReward.AndroidPause();
        }
    }

    public void Update()
    {
        // OnApplicationPause is called before OnApplicationFocus and OnApplicationResume.
        // It is need to call after Android's onPause is called.
        if (paused)
        {
            // Cleared first so AndroidResume runs once per pause.
            paused = false;
            if (initialized)
            {
                AdstirVideoReward.AndroidResume();
            }
        }
    }
}

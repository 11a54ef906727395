/*
 * Drives the field's background textures: a fixed back image, a pit-fall image, and a per-wave top
 * background that can cross-fade from the previous wave's texture. Each texture is named by the
 * current map data on GameSystem, loaded through GameResourceManager, and assigned inside the load
 * callback. SetWaveBg records the name it chose, so the next animated call can show that texture
 * on the overlay while the new one is assigned beneath it. The overlay turns itself off when its
 * tween finishes, through the callback that Awake registers.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// フィールド背景マネージャー
/// </summary>
public class GameFieldBackgroundManager : GameFieldManager<GameFieldBackgroundManager>
{
    [SerializeField]
    private UITexture textureBackImage;
    [SerializeField]
    private UITexture textureBg;
    [SerializeField]
    private UITexture textureBgAnim;
    [SerializeField]
    private BgImage texturePitFall;
	
	/// <summary>
	/// Name chosen by the previous SetWaveBg call; the animated branch puts it on the overlay as
	/// the outgoing image.
	/// </summary>
	private string currentTextureName = string.Empty;

	private void Awake()
	{
		if(RootViewController.aspect5x8)
		{
			// 5:8の端末の場合
			var panel = textureBg.GetComponentInParent<UIPanel>();	// 親panelを上に広げる
			var clipRegion = panel.baseClipRegion;
			// baseClipRegion is a Vector4 struct, so it is copied, its z is set to fw plus 15, and
			// the copy is assigned back; changing the copy alone would leave the panel unchanged.
			clipRegion.z = RootViewController.fw + 15;

			panel.baseClipRegion = clipRegion;
		}

		// Only the first UITweener found gets this callback, although SetWaveBg replays all of
		// them; when it finishes, the overlay is hidden and only textureBg stays visible.
		textureBgAnim.GetComponent<UITweener>().SetOnFinished(() => {
			textureBgAnim.gameObject.SetActive(false);
		});
	}

	/// <summary>
	/// 背景画像を設定する
	/// </summary>
	public void SetBackImage()
	{
		GameResourceManager grm = GameResourceManager.Instance;
		MapData.FieldInfo info = SingletonMonoBehaviour<GameSystem>.Instance.mapData.Info;
		grm.LoadTexture(info.BackImageName, () => {
			textureBackImage.mainTexture = grm.Texture(info.BackImageName);
		});
	}

	public void SetPitFallImage()
	{
		GameResourceManager grm = GameResourceManager.Instance;
		MapData.FieldInfo info = SingletonMonoBehaviour<GameSystem>.Instance.mapData.Info;
		grm.LoadTexture(info.PitFallImageName, () => {
			texturePitFall.SetImage(grm.Texture(info.PitFallImageName));
		});
	}

    /// <summary>
    /// ウェーブ背景を設定する
    /// </summary>
    public void SetWaveBg(int wave, bool animationSkip = false)
    {
        GameResourceManager grm = GameResourceManager.Instance;
        MapData.FieldInfo info = SingletonMonoBehaviour<GameSystem>.Instance.mapData.Info;
        // The default alternates by parity: waves 0 and 2 use bgFileTopA, waves 1 and 3 use
        // bgFileTopB. A WaveSet entry then overrides it, with its own bgFileTop first and
        // bgFileTopC for type "boss"; waves past the list or with null entries keep the default.
        string textureName = (wave % 2 == 0) ? info.bgFileTopA : info.bgFileTopB;
		
		List<MapData.WaveSet> waveSets = SingletonMonoBehaviour<GameSystem>.Instance.mapData.WaveSets;
		
		// waveSetで背景指定があれば
		if(wave < waveSets.Count && waveSets[wave] != null)
		{
			MapData.WaveSet waveSet = waveSets[wave];
			if(!string.IsNullOrEmpty(waveSet.bgFileTop))
			{
				textureName = waveSet.bgFileTop;
			}
			else if(waveSet.type == "boss")
			{
				textureName = info.bgFileTopC;
			}
		}

        // Without animation, only the new texture is applied and any running overlay is hidden at
        // once.
        if (animationSkip) {
			// アニメーション不要な場合は表示のみ切り替える
            grm.LoadTexture(textureName, () => {
                textureBg.mainTexture = grm.Texture(textureName);
            });
            textureBgAnim.gameObject.SetActive(false);
        }
        else {
			// AとBを上書きする
            grm.LoadTexture(textureName, () => {
                textureBg.mainTexture = grm.Texture(textureName);
            });
            // The name is copied into a local before the callback is created, because the callback
            // may run after currentTextureName has been overwritten below.
            string previousTextureName = currentTextureName;
            grm.LoadTexture(previousTextureName, () => {
                textureBgAnim.mainTexture = grm.Texture(previousTextureName);
            });

            // Every tweener is rewound before it plays, so each wave change replays the fade from
            // its start.
            UITweener[] tweeners = textureBgAnim.GetComponents<UITweener>();
            foreach (var tw in tweeners) {
                tw.ResetToBeginning();
                tw.PlayForward();
            }

            // アニメーションを表示
            textureBgAnim.gameObject.SetActive(true);
        }

		// This is updated in both branches, so an animated call that follows a skipped one still
		// fades from the texture actually on screen.
		currentTextureName = textureName;
    }
}

/*
 * Creates three battle banners (wave, boss and treasure chance) as children of a panel and plays
 * them by setting the "start" trigger on their Animators. For each banner, Initialize uses the
 * serialized default prefab when the map field's name is empty; otherwise it loads the named
 * prefab through GameResourceManager and instantiates it in the load callback. Because loading can
 * finish later, any animator may still be null after Initialize returns. The start methods and the
 * label setter check for null and do nothing until their banners exist.
 */
using UnityEngine;

public class GameFieldBattleTextManager : GameFieldManager<GameFieldBattleTextManager>
{
    [SerializeField]
    private GameObject defaultWavePrefab;
    [SerializeField]
    private GameObject defaultBossPrefab;
    [SerializeField]
    private GameObject defaultTreasureChancePrefab;
	[SerializeField]
    private GameObject panel;
    /// <summary>
    /// These three are set by Initialize, either at once or inside a load callback, and stay null
    /// until then.
    /// </summary>
    private Animator waveAnimator;
    private Animator bossAnimator;
    private Animator teasureChanceAnimator;

	/// <summary>
	/// 初期化処理
	/// </summary>
	/// <param name="fieldInfo"></param>
    public void Initialize(MapData.FieldInfo fieldInfo)
    {
		if (string.IsNullOrEmpty(fieldInfo.battleText_Wave))
        {
			waveAnimator = NGUITools.AddChild(panel, defaultWavePrefab).GetComponent<Animator>();
		}
        else
        {
		    // The banner is created only when the load callback runs, so waveAnimator is null
		    // until then. The boss and treasure-chance branches below work the same way.
		    GameResourceManager.Instance.LoadPrefab(fieldInfo.battleText_Wave, () => {
				waveAnimator = NGUITools.AddChild(panel, GameResourceManager.Instance.Prefab(fieldInfo.battleText_Wave)).GetComponent<Animator>();
		    });
        }
		
        if (string.IsNullOrEmpty(fieldInfo.battleText_Boss))
        {
			bossAnimator = NGUITools.AddChild(panel, defaultBossPrefab).GetComponent<Animator>();
		}
        else
        {
		    GameResourceManager.Instance.LoadPrefab(fieldInfo.battleText_Boss, () => {
				bossAnimator = NGUITools.AddChild(panel, GameResourceManager.Instance.Prefab(fieldInfo.battleText_Boss)).GetComponent<Animator>();
		    });
		}
		
        if (string.IsNullOrEmpty(fieldInfo.battleText_TreasureChance))
        {
			teasureChanceAnimator = NGUITools.AddChild(panel, defaultTreasureChancePrefab).GetComponent<Animator>();
		}
        else
        {
		    GameResourceManager.Instance.LoadPrefab(fieldInfo.battleText_TreasureChance, () => {
				teasureChanceAnimator = NGUITools.AddChild(panel, GameResourceManager.Instance.Prefab(fieldInfo.battleText_TreasureChance)).GetComponent<Animator>();
		    });
		}
    }

    /// <summary>
    /// Waveアニメーションを開始する
    /// </summary>
    public void StartWaveAnimation()
    {
		// If the banner has not been created yet, the call is skipped silently rather than queued.
		if (waveAnimator == null) {
			return;
		}

        waveAnimator.SetTrigger("start");
    }

    /// <summary>
    /// Bossアニメーションを開始する
    /// </summary>
    public void StartBossAnimation()
    {
		if (bossAnimator == null) {
			return;
		}
		
        bossAnimator.SetTrigger("start");
    }
	
    /// <summary>
    /// TreasureChanceアニメーションを開始する
    /// </summary>
    public void StartTeasureChanceAnimation()
    {
		if (teasureChanceAnimator == null) {
			return;
		}
		
        teasureChanceAnimator.SetTrigger("start");
    }

	/// <summary>
	/// Waveカウントラベルの設定を行う
	/// </summary>
	/// <param name="count"></param>
	/// <param name="countMax"></param>
    public void SetWaveCountLabel(int count, int countMax)
    {
		// The label is written only when all three banners exist; if any one is still loading,
		// none of them is updated.
		if (waveAnimator == null || bossAnimator == null || teasureChanceAnimator == null) {
			return;
		}
		
        // For example, count 3 and countMax 5 pass "3/5" with the name WaveCountLabel to
        // MenuUtil.LabelText for each banner.
        MenuUtil.LabelText(waveAnimator.gameObject, "WaveCountLabel", string.Format("{0}/{1}", count, countMax));
        MenuUtil.LabelText(bossAnimator.gameObject, "WaveCountLabel", string.Format("{0}/{1}", count, countMax));
		MenuUtil.LabelText(teasureChanceAnimator.gameObject, "WaveCountLabel", string.Format("{0}/{1}", count, countMax));
    }
}

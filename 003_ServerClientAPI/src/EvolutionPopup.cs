/*
 * Shows an evolution confirmation popup for one owned diver: it looks up the diver's master data
 * and its evolve target, then works out how many times in a row the diver can be evolved with the
 * owned, unlocked material divers and the coins on hand. Plus and minus buttons pick a count up to
 * that maximum. Initialize must run first: InitDiverInfo fills the shared diver fields that
 * CheckEvolveCount, the labels and InitMaterialIcon read. CheckEvolveCount also records the
 * inventory IDs that StartEvolve sends in one multi-evolve request. After that request, the diver
 * list is reloaded and the OK callback fires.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 進化ポップアップ.
/// </summary>
public class EvolutionPopup : MonoBehaviour
{
    /// <summary>ダイバー名.</summary>
    [SerializeField]
    private UILabel diverNameUILabel;
    /// <summary>現在進化中（前進化）.</summary>
    [SerializeField]
    private UITexture currentDiverUITexture;
    /// <summary>変化先（次進化）.</summary>
    [SerializeField]
    private UITexture resultDiverUITexture;
    /// <summary>現在の進化数.</summary>
    [SerializeField]
    private UILabel evolutionAmountUILabel;
    /// <summary>進化数表示.</summary>
    [SerializeField]
    private UILabel evolutionCountInfoLabel;
    /// <summary>足りないコメント.</summary>
    [SerializeField]
    private UILabel notEnoughLabel;
    /// <summary>足りないボタン.</summary>
    [SerializeField]
    private GameObject notEnoughButton;
    /// <summary>素材アイコンの配置先リスト.</summary>
    [SerializeField]
    private List<GameObject> materialDiverList;
    /// <summary>必要額.</summary>
    [SerializeField]
    private UILabel requiredCoinAmountUILabel;
    /// <summary>所持額.</summary>
    [SerializeField]
    private UILabel possessionCoinAmountUILabel;
    /// <summary>アイコン.</summary>
    [SerializeField]
    private GameObject faceiconPrefab;

    /// <summary>マイナスボタン用.</summary>
    [SerializeField]
    public Action evolutionAmountMinusCallback;
    /// <summary>プラスボタン用.</summary>
    [SerializeField]
    public Action evolutionAmountPlusCallback;
    /// <summary>OKボタン用.</summary>
    [SerializeField]
    public Action OnYesButtonClick;
    /// <summary>キャンセルボタン用.</summary>
    [SerializeField]
    public Action OnNoButtonClick;

    /// <summary>選択しているダイバーのInventoryId.</summary>
    private long baseInventoryID;
    /// <summary>
    /// Base inventory IDs picked by CheckEvolveCount, one per simulated round in round order. A
    /// round that stops on a missing material or on coins still leaves its entries at the end, and
    /// StartEvolve drops them with Take(evolveCount).
    /// </summary>
    private List<long> baseInventoryIdList = new List<long>();
    /// <summary>
    /// Material inventory IDs in the same round order, with materialCount entries per completed
    /// round, so the first evolveCount * materialCount belong to the counted rounds.
    /// </summary>
    private List<long> materialInventoryIdList = new List<long>();
    /// <summary>
    /// Set when param_promote_evolve_flag is 1, which makes param_promote_evolve_cost the
    /// per-evolution price instead of evolve_cost.
    /// </summary>
    private bool isParameterItem;
    /// <summary>現在選択しているダイバー.</summary>
    private SaveData.DiverInfo currentDiver;
    /// <summary>基準ダイバー.</summary>
    private DiversData.DiverData baseDiver;
    /// <summary>進化後のダイバー.</summary>
    private DiversData.DiverData resultDiver;
    /// <summary>
    /// Count shown and sent to the server; it is assigned only in SetEvolveAmount and by the
    /// increment in OnNoButtonPlus.
    /// </summary>
    private int evolveCount;
    /// <summary>
    /// Upper bound computed once by CheckEvolveCount; the info message in SetEvolveAmount reads it,
    /// so it must be set before the first call.
    /// </summary>
    private int MaxEvolveCount;

    /// <summary>
    /// 初期化.
    /// </summary>
    /// <param name="inventoryId">インベントリーID.</param>
    public void Initialize(long inventoryId)
    {
        baseInventoryID = inventoryId;
        // An ID of 0 returns before any field is filled, so the labels and icons keep their
        // previous contents.
        if (baseInventoryID == 0) { Debug.LogError("Inventory IDがありません"); return; }

        // InitDiverInfo must run first because InitMaterialIcon reads the baseDiver and
        // currentDiver it sets.
        InitDiverInfo();
        InitMaterialIcon();
    }

    /// <summary>
    ///  ダイバー情報初期化.
    /// </summary>
    private void InitDiverInfo()
    {
        currentDiver = SaveData.Data.diverList.FirstOrDefault(x => x.InventoryDID == baseInventoryID);
        baseDiver = RootController.Instance.diverData.DiverSets[currentDiver.DiverID];
        isParameterItem = 1 == baseDiver.param_promote_evolve_flag;

        resultDiver = RootController.Instance.diverData.DiverSets[baseDiver.evolve_id];

        SetDiverName(baseDiver.name);
        InitCurrentDiverIcon(baseDiver.image_id);
        InitResultDiverIcon(resultDiver.image_id);

        // Stored before SetEvolveAmount because the info label formats both the chosen and the
        // maximum count; the count starts at the maximum.
        MaxEvolveCount = CheckEvolveCount();

        SetEvolveAmount(MaxEvolveCount);
        SetRequiredCoinAmount(MaxEvolveCount);
        SetPossessionCoinAmountUILabel((int)SaveData.Data.Money);
    }

    /// <summary>
    /// ダイバー名.
    /// </summary>
    /// <param name="name">名前.</param>
    private void SetDiverName(string name)
    {
        diverNameUILabel.text = name;
    }

    /// <summary>
    /// ダイバー顔画像を設定.
    /// </summary>
    /// <param name="imageID">イメージID.</param>
    private void InitCurrentDiverIcon(int imageID)
    {
        // The image ID is padded to four digits, e.g. 12 becomes chB_0012, and the texture is
        // assigned only when the load callback runs.
        string currentDiverImageName = string.Format("chB_{0:D4}", imageID);
        GameResourceManager.Instance.LoadTexture(currentDiverImageName, () =>
        {
            currentDiverUITexture.mainTexture = GameResourceManager.Instance.Texture(currentDiverImageName);
        });
    }

    /// <summary>
    /// 進化後のダイバー顔画像を設定.
    /// </summary>
    /// <param name="imageID">イメージID.</param>
    private void InitResultDiverIcon(int imageID)
    {
        string resultDiverImageName = string.Format("chB_{0:D4}", imageID);
        GameResourceManager.Instance.LoadTexture(resultDiverImageName, () =>
        {
            resultDiverUITexture.mainTexture = GameResourceManager.Instance.Texture(resultDiverImageName);
        });
    }

    /// <summary>
    /// Simulates evolutions one after another on a copy of the owned divers with DiverID above 0,
    /// and returns how many full rounds both the divers and the coins allow. Each round takes one
    /// base diver and one unlocked diver per required material. It removes them from the copy so no
    /// diver is used twice. The loop ends because every round either removes a base or returns.
    /// </summary>
    private int CheckEvolveCount()
    {
        int result = 0;
        int needCoin = 0;

        List<SaveData.DiverInfo> diverList = SaveData.Data.diverList.Where(x => 0 < x.DiverID).ToList();
        while (true)
        {
            //自信を共通素材として結果から除外（進化元に素材としても放り込めてしまうので、除外）
            var baseInventoryDiver = diverList.Where(x => x.InventoryDID == currentDiver.InventoryDID).FirstOrDefault();
            if (baseInventoryDiver == null)
            {
                // After the first round the selected instance is gone from the copy, so later
                // rounds take any remaining copy with the same DiverID.
                baseInventoryDiver = diverList.Where(x => x.DiverID == baseDiver.id).FirstOrDefault();
            }
            if (baseInventoryDiver == null) { return result; }
            baseInventoryIdList.Add(baseInventoryDiver.InventoryDID);
            diverList.Remove(baseInventoryDiver);
            //                                      int[]を1つのListにして利便性を上げる
            var materialIDs = baseDiver.evolve_card.Where(x => 0 < x).ToList();
            foreach (var materialID in materialIDs)       // 共通素材
            {
                //素材一致 & 凍結されていない素材を探す
                var material = diverList.Where(x => x.DiverID == materialID && !x.bLock).FirstOrDefault();
                if (material == null) { return result; }
                materialInventoryIdList.Add(material.InventoryDID);
                diverList.Remove(material);
            }
            //進化
            needCoin += isParameterItem ? baseDiver.param_promote_evolve_cost : baseDiver.evolve_cost;
            if (SaveData.Data.Money < needCoin) { return result; }
            result++;
        }
    }

    /// <summary>
    /// 右上の進化数を設定
    /// </summary>
    /// <param name="cnt">カウント.</param>
    private void SetEvolveAmount(int cnt)
    {
        evolveCount = cnt;
        evolutionAmountUILabel.text = string.Format("{0}{1}", evolveCount, SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ko_unit"));
        if (SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "evolve_info_msg") != null)
        {
            evolutionCountInfoLabel.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "evolve_info_msg"), evolveCount, MaxEvolveCount);
        }
        // A count of 0 shows the not-enough button and message.
        if (cnt == 0) { ShowNotEnoughPanel(); }
    }

    private void ShowNotEnoughPanel()
    {
        notEnoughButton.SetActive(true);
        notEnoughLabel.gameObject.SetActive(true);
        notEnoughLabel.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "evolve_not_enough_material");
    }

    /// <summary>
    /// 必要額設定.
    /// </summary>
    /// <param name="cnt">進化数（カウント）.</param>
    private void SetRequiredCoinAmount(int cnt)
    {
        // Price per evolution times the count, shown with group separators, e.g. 1500 × 3 shows
        // 4,500.
        int evolveCost = isParameterItem ? baseDiver.param_promote_evolve_cost : baseDiver.evolve_cost;
        requiredCoinAmountUILabel.text = (evolveCost * cnt).ToString("#,0");
    }

    /// <summary>
    /// 所持額設定.
    /// </summary>
    /// <param name="coin">所持額.</param>
    private void SetPossessionCoinAmountUILabel(int coin)
    {
        possessionCoinAmountUILabel.text = coin.ToString("#,0");
    }

    /// <summary>
    /// 進化に必要なアイコンの配置.
    /// </summary>
    private void InitMaterialIcon()
    {
        // Only positive evolve_card entries are materials, and slot i of materialDiverList holds
        // material i, so there must be at least as many slots as materials.
        var materials = baseDiver.evolve_card.Where(x => 0 < x).ToList();
        for (int i = 0; i < materials.Count; i++)
        {
            int materialDiverID = materials[i];
            var materialDiver = RootController.Instance.diverData.DiverSets[materialDiverID];
            var icon = SetMaterialIcon(i, materialDiver);
            CheckMaterialHave(i, icon);
        }
    }

    /// <summary>
    /// アイコンの設置（重複しないように1つだけ所持）.
    /// </summary>
    /// <returns>The material icon.</returns>
    /// <param name="index">Index.</param>
    /// <param name="minfo">Minfo.</param>
    private MenuFaceIcon SetMaterialIcon(int index, DiversData.DiverData minfo)
    {
        GameObject go;
        // An icon already in the slot is reused instead of adding another, so calling this again
        // keeps one icon per slot.
        if (materialDiverList[index].transform.childCount > 0)
        {
            go = materialDiverList[index].transform.GetChild(0).gameObject;
        }
        else
        {
            go = NGUITools.AddChild(materialDiverList[index], faceiconPrefab);
        }
        MenuFaceIcon mfi = go.GetComponent<MenuFaceIcon>();
        // Without a MenuFaceIcon component the method returns null, which CheckMaterialHave checks
        // for.
        if (mfi)    // アイコンの設定
        {
            mfi.SetFaceIconDiverID(minfo.id);
            mfi.DisableSubject();
        }
        return mfi;
    }

    /// <summary>
    /// 素材を持っているかをチェック.
    /// </summary>
    /// <param name="index">Index.</param>
    /// <param name="icon">Icon.</param>
    private void CheckMaterialHave(int index, MenuFaceIcon icon)
    {
        // Repeats the first round of CheckEvolveCount on a fresh copy: the base is removed, then
        // each material slot in order claims the first unlocked matching diver.
        List<SaveData.DiverInfo> diverList = SaveData.Data.diverList.Where(x => 0 < x.DiverID).ToList();   // 全ダイバーの取得

        //自信を共通素材として結果から除外（進化元に素材としても放り込めてしまうので、除外）
        var baseInventoryDiver = diverList.Where(x => x.InventoryDID == currentDiver.InventoryDID).FirstOrDefault();
        if (baseInventoryDiver == null)
        {
            baseInventoryDiver = diverList.Where(x => x.DiverID == baseDiver.id).FirstOrDefault();
        }
        if (baseInventoryDiver != null)
        {
            diverList.Remove(baseInventoryDiver);
        }

        var materialIDs = baseDiver.evolve_card.Where(x => 0 < x).ToList();         // 共通素材取得
        for (int i = 0; i < materialIDs.Count; i++)
        {
            int materialID = materialIDs[i];
            //素材一致 & 凍結されていない素材を探す
            var material = diverList.Where(x => x.DiverID == materialID && !x.bLock).FirstOrDefault();
            // Only the slot given by index is marked. With materials 5 and 5 and one owned diver
            // 5, slot 0 claims it and slot 1 is marked as not usable.
            if (index == i && material == null && null != icon)
            {
                icon.SetActiveNotUse(true);
            }
            // When nothing matched, removing null leaves the list unchanged.
            diverList.Remove(material);
        }
    }


    /// <summary>
    /// 進化開始.
    /// </summary>
    private void StartEvolve()
    {
        // Does nothing while the server client reports it is busy.
        if (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) { return; }
        SCAPI_Base api = null;
        // Sends only the first evolveCount rounds: with evolveCount 2 and three materials per
        // evolution, that is 2 base IDs and 6 material IDs.
        var baseDivers = baseInventoryIdList.Take(evolveCount).ToList();
        //Resultの進化に必要な進化素材idの数。
        int materialCount = baseDiver.evolve_card.Where(x => 0 < x).Count();
        //↑Resultの進化に必要な進化素材数 X 進化回数 進化素材InventoryIDList
        var materialDivers = materialInventoryIdList.Take(evolveCount * materialCount).ToList();
        //Listなら複数回送ればサーバー側は分割して処理してくれるのでLoop文はいらない。１個でも渡すときはとりあえず要素数１のListで。
        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_EVOLVE_MULTI, baseDivers, materialDivers);
        api = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.DIVER_EVOLVE_MULTI];
        // On success the diver list is requested again, and OnYesButtonClick is invoked only once
        // that second request succeeds.
        api.OnSuccess = () =>
        {
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_LIST);
            SCAPI_Base api2 = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.DIVER_LIST];
            api2.OnSuccess = () => { OnYesButtonClick.Call(); };
        };
    }

    /// <summary>
    /// OKボタン用.
    /// </summary>
    public void OnYesButtonCkickCallback()
    {
        StartEvolve();
    }

    /// <summary>
    /// No用.
    /// </summary>
    public void OnNoButtonCkickCallback()
    {
        OnNoButtonClick.Call();
    }

    /// <summary>
    /// マイナス用.
    /// </summary>
    public void OnButtonMinus()
    {
        // The count is kept at 1 or more, but never above MaxEvolveCount.
        int count = Mathf.Min(Mathf.Max(1, evolveCount - 1), MaxEvolveCount);
        // E.g. evolveCount 3 with a maximum of 5 gives 2; if MaxEvolveCount is 0 the result is 0
        // and the not-enough panel shows again.
        SetEvolveAmount(count);
        SetRequiredCoinAmount(count);
    }

    /// <summary>
    /// プラスボタン用.
    /// </summary>
    public void OnNoButtonPlus()
    {
        // The increment writes evolveCount before clamping, but SetEvolveAmount then stores the
        // clamped value: at 5 of 5 the field briefly becomes 6 and is set back to 5.
        int count = Mathf.Min(evolveCount += 1, MaxEvolveCount);
        SetEvolveAmount(count);
        SetRequiredCoinAmount(count);
    }
}

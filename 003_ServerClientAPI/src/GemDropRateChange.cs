/*
 * Field buff that changes how often gems of one element appear. SetBuff resets the rates on
 * GameFieldGemManager to their defaults, then computes new rates with CalcAddRates or
 * CalcSetRates, depending on CalcMethod. It stores the resulting rates, element ordering, target
 * list and an up-or-down flag on that manager. RemoveBuff restores the defaults. Suspend and
 * Resume keep only the target element in genericData, on top of the base data. The popup text and
 * the drop-rate pane both read the manager's ColorDropRateIsUp flag.
 */
using System.Collections.Generic;


/// <summary>
/// 宝石出現率変更バフ
/// </summary>
public class GemDropRateChange : FieldBuff
{
	public enum RateCalcMethod
	{
		/// <summary>
		/// 加算
		/// </summary>
		Add,
		/// <summary>
		/// 設定
		/// </summary>
		Set,
	}
	
	public RateCalcMethod CalcMethod { get; set; }
	
	/// <summary>
	/// 対象元素
	/// </summary>
	public ELEMENT TargetElement { get; set; }

	/// <summary>
	/// 変更値
	/// </summary>
	public int Rate { get; set; }


    public override void Resume(SuspendData data)
    {
        base.Resume(data);

        // genericData holds only the element as an integer, matching what Suspend writes. The pane
        // is redrawn only while turns remain.
        TargetElement = (ELEMENT)int.Parse(data.genericData);

        if (data.remainTurn > 0) {
            this.SetBuffPane();
        }
    }

    public override SuspendData Suspend()
    {
        SuspendData data = base.Suspend();
        data.genericData = ((int)TargetElement).ToString();
        return data;
    }


    protected override void RemoveBuff()
	{
        GameFieldGemManager gm = GameFieldGemManager.Instance;
        // The pane is put back to the up state before the default rates are restored; true here is
        // the same flag SetBuffPane passes from ColorDropRateIsUp.
        SingletonMonoBehaviour<FieldBuffPane>.Instance.GetBuffPane<DropRatePane>().SetDropRateUI(true, false);
        gm.SetDefaultRates();

        GameFieldOverDiveSkillManager omanager = GameFieldOverDiveSkillManager.Instance;
        omanager.Invoke<GemProbabilityUp_Base>(0);
    }

    protected override void SetBuff()
	{
        ColorDropChange(TargetElement, Rate, remainTurn);
    }

    public override void TurnCount()
    {
        base.TurnCount();

        FieldBuffPanePartsBase fbpp = GetBuffPane();
        fbpp.SetTurn(remainTurn, setTurn);
    }

    //再設置時のため、既存データを消さず新規作成
    void ColorDropChange(ELEMENT targetElement,int addRate,int turn)
	{
        GameFieldGemManager gm = GameFieldGemManager.Instance;
        //ColorDropChange用にセットされたデフォルトのデータ
        //setDiverStatus()で値が設定されている
        //上昇用に再設定
        gm.SetDefaultRates(); // 確率配列とウェイト情報を再設定する

        //当てはめる倍率
        GameSystemData.GemElementRate data = new GameSystemData.GemElementRate();
        List<ELEMENT> colorTarget = new List<ELEMENT>();
        colorTarget.Add(targetElement);
        List<ELEMENT> elist = gm.Gems;
        // fRate is read after the reset and before either calculation, and serves as the baseline
        // for the up check below.
        float[] fRate = gm.GemAppearRates;

        //元素ドロップ率計算
        //当該宝石を最初のreturnリストにずらす
        //(リストは宝石生成時以外はずらしたままになるので再計算時は重要)

        switch (CalcMethod)
        {
            case RateCalcMethod.Add:
                {
                    // Rate arrives as addRate. elist is passed by ref so the calculation can
                    // replace the element ordering that is later stored on the manager.
                    data.rate = GameFieldGemManager.CalcAddRates(targetElement, addRate, gm.GemAppearRates, ref elist);
                }
                break;
            case RateCalcMethod.Set:
                {
                    data.rate = GameFieldGemManager.CalcSetRates(targetElement, addRate, gm.GemAppearRates, ref elist);
                }
                break;
        }

        // For example, a default rate of 20 for the target and a new rate of 35 gives true. Equal
        // rates also count as up, because the test is <=.
        gm.ColorDropRateIsUp = fRate[(int)targetElement] <= data.rate[(int)targetElement];	// 上昇判定
        gm.ColorDropUpRateData = data;
        gm.ColorDropUpResultElementList = elist;
        gm.ColorDropUpTargetElementList = colorTarget;
		SetBuffPane();
		
        // The sound plays on every SetBuff, including a reapplication.
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dvrskl_counter", true);

    }
	
	/// <summary>
	/// ドロップ率パーツのUI表示を更新する
	/// </summary>
	void SetBuffPane()
	{
		GameFieldGemManager gm = GameFieldGemManager.Instance;

		(GetBuffPane() as DropRatePane).SetDropRateUI(gm.ColorDropRateIsUp, false);
	}
	
	/// <summary>
	/// 自分が操作するバフパネルを取得する
	/// </summary>
	/// <returns></returns>
	public override FieldBuffPanePartsBase GetBuffPane()
	{
		return SingletonMonoBehaviour<FieldBuffPane>.Instance.GetBuffPane<DropRatePane>();
	}

    public override string GetPopupMessage()
    {
		string element = SingletonMonoBehaviour<MessageData>.Instance.Get("game", "gem_" + ElementUtil.Suffix(TargetElement));
		// The message key follows the up flag. The format receives remaining turns as {0} and the
		// localized gem name as {1}.
		string buff = SingletonMonoBehaviour<GameFieldGemManager>.Instance.ColorDropRateIsUp ? SingletonMonoBehaviour<MessageData>.Instance.Get("game", "popup_color_drop_rate_up") : SingletonMonoBehaviour<MessageData>.Instance.Get("game", "popup_color_drop_rate_down");
		return string.Format(buff, RemainTurn, element);
	}
	
}

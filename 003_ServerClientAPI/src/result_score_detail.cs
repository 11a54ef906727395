/*
 * Backs the result screen's score detail button. The first tap, when score display is on and the
 * stage uses the new coefficient, opens a popup filled from GlobalParamObject's puzzle scores and
 * bonuses. Every other tap, and the popup's own close, goes through OnClosePopup, which closes the
 * popup and then calls callBack with index 0. MPopup is created in Start and stepped every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class result_score_detail : MonoBehaviour {
	public delegate void	callbackButton(int idx,int param);

	MenuPopup		MPopup;

	/// <summary>
	/// Set on the first opening and never cleared here, so later taps go straight to closing.
	/// </summary>
	bool			once;

	[System.NonSerialized]public callbackButton					callBack;
	[System.NonSerialized]public int								callBackParam;

	// Use this for initialization
	void Start () {
		MPopup = new MenuPopup();

		once = false;
	}
	
	// Update is called once per frame
	void Update () {
		MPopup.Update();
	}

	public void OnClickDetail()
	{
		if ( !SingletonMonoBehaviour<GlobalParamObject>.Instance.isScoreOn )
		{
			OnClosePopup();
			return;
		}

		if (!SingletonMonoBehaviour<GlobalParamObject>.Instance.isStageNewCoefficient)
		{
			OnClosePopup();
			return;
		}

		if ( once )
		{
			OnClosePopup();
			return;
		}
		once = true;

		MPopup.CreatePopup( this.gameObject, 20, true, null);

		PuzzleScoreDetailPopup sp = MPopup.Object.GetComponent<PuzzleScoreDetailPopup>();
		Dictionary<GameFieldPuzzleScoreManager.SCORE_TYPE, long> score 		   = SingletonMonoBehaviour<GlobalParamObject>.Instance.PuzzleScore;
		Dictionary<GameFieldPuzzleScoreManager.SCORE_BONUS_TYPE, long> scoreBonus = SingletonMonoBehaviour<GlobalParamObject>.Instance.PuzzleScoreBonus;

		sp.SetScore(score,scoreBonus);
		sp.RegisterButtonCallback( OnClosePopup );
	}

	
	public void OnClosePopup()
	{
		MPopup.ClosePopup();
		// callBack must be assigned before any tap, since it is called here without a check.
		callBack(0, callBackParam);
	}
}

/*
 * Displays the player's currency, card count and custom-skill count on a bar that slides open and
 * shut by scaling its Y axis. Every frame, Update re-reads SaveData and the custom-skill inventory
 * and rewrites whichever labels are assigned, so callers never push values in. Show picks which
 * child views are active and then tweens the bar open. Hide tweens it closed.
 */
using UnityEngine;

public class ItemResources : MonoBehaviour {
	/// <summary>
	/// Duration in seconds of the open and close scale tweens used by Show and Hide.
	/// </summary>
	private const float _animationSpeed = 0.2f;
	
	// 所持ダイバー表示用
	[SerializeField] private GameObject	defaultView = null;
	[SerializeField] private GameObject	exchangeView = null;
	[SerializeField] private UILabel	lblHaveMoney = null;		// 所持セリカ金額
	[SerializeField] private UILabel	lblExchangePoint = null;	// 交換ポイント
	[SerializeField] private GameObject	diverView = null;
	[SerializeField] private UILabel	lblHaveDiver = null;		// 所持カード枚数
	[SerializeField] private UILabel	lblMaxDiver = null;			// 所持カード上限
	
	//カスタムスキル用
	[SerializeField] private GameObject	customSkillView = null;
	[SerializeField] private UILabel	lblHaveCustomSkill = null;	// 所持カスタムスキル数
	[SerializeField] private UILabel	lblMaxCustomSkill = null;	// カスタムスキルの最大値
	
	// 交換画面用
	[SerializeField] private UILabel	lblExchangePointExchangeView = null;	// 交換ポイント
	[SerializeField] private UILabel	lblDCPointExchangeView = null;			// DCポイント
	[SerializeField] private UILabel	lblEventPointExchangeView = null;		// イベントポイント
	
	public enum ViewType{
		Default,
		Exchange,
		CustomSkill,
	}
	
	private void	Start()
	{
		// A zero-length tween to Y scale 0 collapses the bar at once, so it stays invisible until
		// Show is called.
		TweenScale.Begin(gameObject, 0.0f, new Vector3(1.0f, 0.0f, 1.0f));
	}
	
	private void	Update()
	{
		// Labels are refreshed every frame, so changes to SaveData appear without any explicit
		// notification.
		SetMoney();
		SetExchangePoint();
		SetHaveDiver();
		
		SetHaveCustomSkill();
		
		SetDCPoint();
		SetEventPoint();
	}
	
	public void	SetPosition(float height)
	{
		gameObject.transform.localPosition = new Vector3(0.0f, height, 0.0f);
	}
	
	// カレンシー表示
	public void Show(ViewType viewType = ViewType.Default)
	{
		// In the Exchange case, diverView and customSkillView keep whatever active state they had
		// before.
		switch(viewType)
		{
		case ViewType.Default:
			defaultView.SetActive(true);
			exchangeView.SetActive(false);
			
			diverView.SetActive(true);
			customSkillView.SetActive(false);
			break;
		case ViewType.Exchange:
			defaultView.SetActive(false);
			exchangeView.SetActive(true);
			
			break;
		case ViewType.CustomSkill:
			defaultView.SetActive(true);
			exchangeView.SetActive(false);
			
			diverView.SetActive(false);
			customSkillView.SetActive(true);
			break;
		}
		// Tweens back to full scale over 0.2 seconds, opening the bar that Start or Hide
		// collapsed.
		TweenScale.Begin(gameObject, _animationSpeed, new Vector3(1.0f, 1.0f, 1.0f));
	}
	
	// カレンシー非表示
	public void	Hide()
	{
		TweenScale.Begin(gameObject, _animationSpeed, new Vector3(1.0f, 0.0f, 1.0f));
	}
	
	// 所持セリカ金額
	private void	SetMoney()
	{
		if(null != lblHaveMoney)
		{
			// The "#,0" format groups thousands and drops decimals, e.g. 1234567 becomes
			// "1,234,567" under an English culture.
			lblHaveMoney.text = SaveData.Data.Money.ToString("#,0");
		}
	}
	
	// 交換ポイント
	private void	SetExchangePoint()
	{
		if(null != lblExchangePoint)
		{
			lblExchangePoint.text = SaveData.Data.ExChangePoint.ToString("#,0");
		}
		
		// 交換画面
		if(null != lblExchangePointExchangeView)
		{
			lblExchangePointExchangeView.text = SaveData.Data.ExChangePoint.ToString("#,0");
		}
	}
	
	// 所持ダイバー
	private void	SetHaveDiver()
	{
		if(null != lblHaveDiver)
		{
			// Shows one less than the list's count, e.g. a list of 31 entries displays "30".
			lblHaveDiver.text = (SaveData.Data.diverList.Count - 1).ToString();
		}
		if(null != lblMaxDiver)
		{
			lblMaxDiver.text = string.Format("/{0}", SaveData.Data.CardMax);
		}
		// The colour test compares CardMax with the full list count, not the displayed value.
		if(SaveData.Data.CardMax < SaveData.Data.diverList.Count)
		{
			lblMaxDiver.color = lblHaveDiver.color = Color.red;
		}
		else{
			lblMaxDiver.color = lblHaveDiver.color = Color.white;
		}
	}
	
	// 所持カスタムスキル
	private void	SetHaveCustomSkill()
	{
		int setCount = SCAPI_CustomSkillList.Data.CUSTOM_SKILL_INVENTORY.Count;
		
		// 所持数
		if(null != lblHaveCustomSkill)
		{
			lblHaveCustomSkill.text = setCount.ToString();
		}
		// 上限
		if(null != lblMaxCustomSkill)
		{
			lblMaxCustomSkill.text = string.Format("/{0}", SaveData.Data.CustomSkillMax);
		}
		
		// Turns both labels red only when the inventory count is strictly above CustomSkillMax.
		if(SaveData.Data.CustomSkillMax < setCount)
		{
			lblMaxCustomSkill.color = lblHaveCustomSkill.color = Color.red;
		}
		else{
			lblMaxCustomSkill.color = lblHaveCustomSkill.color = Color.white;
		}
	}
	
	// DCポイント
	private void	SetDCPoint()
	{
		if(lblDCPointExchangeView != null)
		{
			lblDCPointExchangeView.text = SaveData.Data.DCPoint.ToString("#,0");
		}
	}
	
	// イベントポイント
	private void	SetEventPoint()
	{
		if(lblEventPointExchangeView != null)
		{
			lblEventPointExchangeView.text = "0";
		}
	}
}

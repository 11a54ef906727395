/*
 * Fills a special stage difficulty banner: AP text, new badge, title, grade icon, reward item
 * icons, markers for gems a stage does not use, and a level description. Each setter works on its
 * own serialized widgets. The icon and gem setters only switch objects on, so they expect a
 * freshly created banner.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ServerClientAPI.ResponseData;


public class SpecialListDifficulty : SpecialListBase
{
	[SerializeField] private UILabel m_apText;

	[SerializeField]
	[Tooltip("クエスト解放条件進捗用スプライト")]
	public UISprite conditionProgress;

	
	[Header("[New Banner 1]")]
	[SerializeField] private GameObject _prefabSimpleItem;
	[SerializeField] private GameObject _newBanner;
	[SerializeField] private UILabel _lblTitle;
	[SerializeField] private UILabel _lblDesc;
	[SerializeField] private List<GameObject> _difficultyList = new List<GameObject>();
	[SerializeField] private List<GameObject> _rewardItemList = new List<GameObject>();
	[SerializeField] private List<GameObject> _unusegemList = new List<GameObject>();
	
	
	public void SetAPText(string text)
	{
		m_apText.text = text;
	}

	/// <summary>
	/// 新着告知
	/// </summary>
	public void ShowNewBanner(bool flag) 
	{
		_newBanner.SetActive(flag);
	}
	
	/// <summary>
	/// タイトル
	/// </summary>
	public void SetTitleText(string txt) 
	{
		_lblTitle.text = txt;
	}

	/// <summary>
	/// 表示タグ用難易度アイコン
	/// </summary>
	public void SetGradeIcon(int idx) 
	{
		// Grade idx is shifted to zero-based and clamped to 0..4. So 1 shows entry 0, 0 also shows
		// entry 0, and 7 shows entry 4, which means the list needs at least five entries.
		int i = Mathf.Min( Mathf.Max(0, idx - 1), 4 );
		_difficultyList[i].SetActive(true);
	}
	
	/// <summary>
	/// 獲得可能アイテムリスト
	/// </summary>
	public void SetItemList(List<SCAPI_EventStageLevelList_Base._BANNER_TEMPLATE> btlist) 
	{
		for (int i=0; i<btlist.Count ; i++)
		{
			SCAPI_EventStageLevelList_Base._BANNER_TEMPLATE cell = btlist[i];
			PresentBoxList pbList = new PresentBoxList();
			pbList.item_category = cell.item_category;
			pbList.item_id = cell.item_id;
			// Item i is placed under reward slot i, so btlist must not be longer than
			// _rewardItemList.
			GameObject obj = NGUITools.AddChild( _rewardItemList[i], _prefabSimpleItem);
			SimpleItemForMenu item = obj.GetComponent<SimpleItemForMenu>();
			item.initItemWithPresentInfo(pbList);
		}
	}
	
	/// <summary>
	/// 取得不可能ジェムアイコン
	/// </summary>
	public void SetGemList(string sid) 
	{
		// Loads the stage_ map named by sid, then marks each gem slot whose ELEMENT value, the
		// slot index, is absent from that map's gem list.
		SingletonMonoBehaviour<RootController>.Instance.mapData.LoadFromNameSp("stage_" + sid);
		List<ELEMENT> gems = SingletonMonoBehaviour<RootController>.Instance.mapData.Gems;
		for (int i = 0; i < _unusegemList.Count; i++)
		{
			if (gems.Contains( (ELEMENT)i ) == false)
			{
				_unusegemList[i].SetActive(true);
			}
		}
	}
	
	public void SetDescText(int idx) 
	{
		// Clamps idx to 0..5 to pick one of the six strings, which is then inserted into the
		// ss_banner_desc message.
		int i = Mathf.Min( Mathf.Max(0, idx), 5 );
		string[] v = { "Lv.50", "Lv.15", "Lv.40", "Lv.50", "Lv.70", "[ff0000]Lv.90[-]" };
		_lblDesc.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_banner_desc"), v[i]);
	}
}

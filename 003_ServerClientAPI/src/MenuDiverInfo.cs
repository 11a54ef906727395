/*
 * Builds one diver card from a top header, a side header, a body and a states panel. The card is
 * filled either from saved diver info, whose DiverID is looked up in the RootController diver
 * table, or directly from diver data. Both paths restore the click and press handlers and then
 * fill the header, body and states in that order. A DiverID of 0 shows an empty card and, unless
 * buttons are kept enabled, removes the click handlers. The other public methods change single
 * parts of the card.
 */
using UnityEngine;

public class MenuDiverInfo : MonoBehaviour
{
	/// <summary>
	/// These values are passed to DiverInfo_Header.setMatType as child indices, so the order of the
	/// enum must match the order of the mat's children.
	/// </summary>
	public enum Type
	{
		None = 0,
		Invisible,
		Leader,
		Cooperator
	}

	[SerializeField] GameObject _rootObject;
	[SerializeField] ButtonObject _buttonObject;
	[SerializeField] UIEventTrigger _eventTrigger;
	[SerializeField] DiverInfo_Header _topHeader;
	[SerializeField] DiverInfo_Header _leftHeader;
	[SerializeField] DiverInfo_Body _body;
	[SerializeField] DiverInfo_States _states;
	[SerializeField] UILabel lblProbability;

	private SaveData.DiverInfo diverInfo;
	private DiversData.DiverData diverData;
	
	private void Awake()
	{
		// Awake creates empty objects so that the null guards in setTop, setBody and setStates
		// pass before any init call.
		diverInfo = new SaveData.DiverInfo();
		diverData = new DiversData.DiverData();
	}
	
	public void initWithDiverInfo(SaveData.DiverInfo info)
	{
		initWithDiverInfo(info, 0, false);
	}
	
	public void initWithDiverInfo(SaveData.DiverInfo info, int type, bool enablebutton = false)
	{
		// A DiverID of 0 marks an empty slot. The diver info and data from the previous init are
		// kept and not cleared.
		if (info.DiverID == 0)
		{
			_topHeader.setMatType((int)Type.None);
			_body.SetDefault();
			if (!enablebutton) setDiverOff();
			return;
		}
		
		diverInfo = info;
		diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.DiverID];
		
		resetEventTrigger();
		setTop(type);
		setBody();
		setStates();
	}
	
	public void initWithDiverData(DiversData.DiverData data)
	{
		// A fresh info object is used, so the level and stats come from a new DiverInfo rather
		// than from the diver last shown.
		diverInfo = new SaveData.DiverInfo();
		diverData = data;

		resetEventTrigger();
		setTop(0);
		setBody();
		setStates();
	}
	
	private void setTop(int type)
	{
		if (diverInfo == null || diverData == null) return;
		
		_topHeader.setMatType(type);
		// Rarity is zero-based for display, so a rarity of 4 shows 5 stars.
		_topHeader.setStars(diverData.rarity+1);
	}
	
	private void setBody(int main = -1)
	{
		if (diverInfo == null || diverData == null) return;
		
		_body.SetFaceIcon(diverInfo, diverData);
		// A main value of -1 means the diver's own attribution is used. Both callers pass no
		// argument, so this path is always taken.
		_body.SetAttributeMat(-1 < main ? main : diverData.attribution);
		_body.SetLevel(diverInfo.Level);
	}
	
	private void setStates()
	{
		if (diverInfo == null || diverData == null || null == _states) return;
		
		_states.setHP(diverInfo.hp);
		_states.setAtk(diverInfo.atk);
		_states.setHeal(diverInfo.heal);
	}
	
	public void setFrameMaster(int frame = 0)
	{
		_body.SetMaster(frame);
	}
	
	private void setDiverOff()
	{
		_topHeader.setStars(0);
		_body.SetDefault();
		_states.setActive(false);

		// elementframeのクリックを無効化
		_eventTrigger.onClick.Clear();
		_eventTrigger.onPress.Clear();
	}
	
	/// <summary>
	/// Handlers are added only when a list is empty. This stops repeated init calls from stacking
	/// duplicates and restores the handlers after setDiverOff has cleared them.
	/// </summary>
	private void resetEventTrigger()
	{
		if (_eventTrigger.onClick.Count == 0)
		{
			EventDelegate evDl = new EventDelegate(_buttonObject, "onButton");
			_eventTrigger.onClick.Add(evDl);
		}
		
		if (_eventTrigger.onPress.Count == 0)
		{
			EventDelegate evDl = new EventDelegate(_buttonObject, "onTap");
			_eventTrigger.onPress.Add(evDl);
		}
	}

	public void showStars(bool flag = false)
	{
		_topHeader.setActive(flag);
	}

	public void setLeader()
	{
		_topHeader.setMatType((int)Type.Leader);
	}
	
	public void setInvisible()
	{
		_topHeader.setMatType((int)Type.Invisible);
	}
	
	public void setCooperator()
	{
		_topHeader.setMatType((int)Type.Cooperator);
	}

	public void setLevel(int level)
	{
		_body.SetLevel(level);
	}

	public void showStates(bool flag = false)
	{
		_states.setActive(flag);
	}

	public void initWithDiverElementDefaultInfo(ELEMENT element)
	{
		_topHeader.setDefault();
		_body.SetDefault((int)element);
		_states.setDefault();
	}
	
	/// <summary>
	/// Mini mode hides the top header, the mat, the level and the states panel.
	/// </summary>
	public void setMiniMode()
	{
		_topHeader.setActive(false);
		_body.HideLevel();
		showStates(false);
	}

	/// <summary>
	/// This uses the diverData from the last init call and shows rarity plus one.
	/// </summary>
	public void showStarLeft(bool flag = false){
		_leftHeader.setActive (true);
		_leftHeader.setStars (diverData.rarity + 1);
	}

	// ポイントアイテム獲得アップ確率[grandom_point_up]
	public void SetProbability(string probability)
	{
		if (null != lblProbability)
		{
			lblProbability.text = string.Format ("{0}%", probability);
		}
	}

}

/*
 * Builds the diver submenu and routes its button presses. On the first Update, with Seq at 0,
 * InitPartySelect instantiates a button prefab into the UITable for each of ButtonENUM values 0 to
 * 7. It styles and wires each button, then advances Seq so the build runs only once.
 * SelectCallback receives each press and switches menus through Menu.MenuSubRoot.
 */
using UnityEngine;

public class MenuDiverRoot : MonoBehaviour {
	[SerializeField]
	private UITable table = null;
	
	private int	Seq;
	
	private readonly float	TABLE_PADDING_X   = -10.0f;
	private readonly float	TABLE_PADDING_Y_6 = -43.0f;
	
	/// <summary>
	/// Values 0 to 7 index the table buttons and their alias sprite names; back, fixed at 8, is the
	/// separate back button and never a table entry.
	/// </summary>
	private enum ButtonENUM
	{
		[AliasAttribute("menu_diver_btntxt_team")]
		menu_party_formation = 0,

		[AliasAttribute("menu_diver_btntxt_leader")]
		menu_element_leader,

		[AliasAttribute("menu_diver_btntxt_powerup")]
		menu_party_powerup,

		[AliasAttribute("menu_diver_btntxt_parameter")]
		menu_party_param_powerup,

		[AliasAttribute("menu_diver_btntxt_evolve")]
		menu_party_evolve,
		
		[AliasAttribute("menu_diver_btntxt_diverlist")]
		menu_new_diverslist,
		
		[AliasAttribute("menu_diver_btntxt_goddess")]
		menu_party_megami,
		
		[AliasAttribute("menu_diver_btntxt_cskill")]
		menu_custom_skill,
		
		back = 8,
	}

	void Awake()
	{
	}
	
	// Use this for initialization
	private void Start () {
		Seq = 0;
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(1, 30);
		// Asks for the resource bar at height -420 in the Default view.
		Menu.MenuSubRoot.showItemResources(-420f, ItemResources.ViewType.Default);
	}
	
	private void OnDestroy()
	{
	}
	
	// Update is called once per frame
	private void Update () {
		switch(Seq){
		case 0:
			InitPartySelect();
			break;
		case 1:
			break;
		}
	}
	
	private void	InitPartySelect()
	{
		GameObject root = table.gameObject;
		
		int cnt = 0;
		
		// Indexed by button value; a value above 0 gives the pink background and 0 gives purple,
		// e.g. index 1 (leader) is pink.
		int[] typeRank = {0, 1, 1, 0, 0, 1, 1, 0, 0};
		
		for(int i = 0 ; i < 8 ; i++)
		{
			// The goddess button is left out while the player owns no goddess.
			if(i == 6 && SaveData.Data.goddessList.Count < 1){
				continue;
			}
			
			string resname = "menu_diver_item";
	
			var tr = NGUITools.AddChild(root, Resources.Load(resname) as GameObject);
			
			if(tr != null)
			{
				// Names the instance after its enum value, e.g. "menu_party_megami(Clone)".
				tr.name = string.Format("{0}(Clone)", (ButtonENUM)i);
				
				ButtonObject btnObj = tr.transform.Find("pos").GetComponent<ButtonObject>();
				if(btnObj != null)
				{
					// The loop index is stored as the callback parameter, and SelectCallback's
					// switch maps it back to a menu.
					btnObj.callBackParam = i;
					btnObj.callBack = SelectCallback;
				}
				
				UISprite t_sprite = tr.transform.Find ("pos/bg").GetComponent<UISprite>();
				if(null != t_sprite)
				{
					t_sprite.spriteName = typeRank[i] > 0 ? "menu_diver_btnbox_pink" : "menu_diver_btnbox_purple";
					t_sprite.MakePixelPerfect();
				}
				
				t_sprite = tr.transform.Find ("pos/title").GetComponent<UISprite>();
				if(null != t_sprite)
				{
					// The enum value's alias is used as the title sprite name, e.g.
					// "menu_diver_btntxt_team" for value 0.
					t_sprite.spriteName = ((ButtonENUM)i).GetAlias( );
					t_sprite.MakePixelPerfect();
					t_sprite.transform.localPosition = new Vector3(15.0f, 0.0f, 0.0f);
				}
				
				if(i == (int)ButtonENUM.menu_new_diverslist && SaveData.CheckNewDiver())
				{
					// SendMessage calls setNew on any component of the item that defines it, even
					// a private one.
					tr.SendMessage("setNew", true);
				}
				
				cnt++;
			}
		}
		
		GameObject btnBackObj = gameObject.transform.Find ("btn_back").gameObject;
		if(btnBackObj != null)
		{
			ButtonObject btnObj = btnBackObj.GetComponent<ButtonObject>();
			if(btnObj != null)
			{
				// Gives the back button parameter 8, which SelectCallback treats as the return to
				// the top menu.
				btnObj.callBackParam = (int)ButtonENUM.back;
				btnObj.callBack = SelectCallback;
				btnObj.enableBack();
			}
		}

		// Reposition lays out the freshly added children; it runs after every button is created.
		table.Reposition();

		// Moves Seq to 1, where Update does nothing, so the buttons are created only once.
		Seq++;
	}
	
	public void SelectCallback(int idx,int param){
		//シーン遷移中は動かない
		if(Menu.MenuSubRoot.IsMoveMenu())
		{
			return ;
		}

		SingletonMonoBehaviour<EventManager>.Instance.Touch(idx);
		
		if((int)ButtonENUM.back != param)
		{
			// Forward choices play sound-effect variant 0, and back plays variant 1.
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
		}
		else{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
		}
		
		switch(param){
            case (int)ButtonENUM.menu_party_formation:
			Menu.MenuSubRoot.ChangeMenu(MenuList.party_formation);
			break;
            case (int)ButtonENUM.menu_element_leader:
			Menu.MenuSubRoot.ChangeMenu(MenuList.menu_element_leader);
			// prevTab is set after the menu change is requested.
			Menu.MenuSubRoot.prevTab = 1;
			break;
            case (int)ButtonENUM.menu_party_powerup:
			// Both power-up buttons open the same menu, and only this flag tells it which tab to
			// show.
			SaveData.Data.bSwitchPramTab = false;
			Menu.MenuSubRoot.ChangeMenu(MenuList.diver_powerup);
			break;
            case (int)ButtonENUM.menu_party_param_powerup:
			SaveData.Data.bSwitchPramTab = true;
			Menu.MenuSubRoot.ChangeMenu(MenuList.diver_powerup);
			break;
			
            case (int)ButtonENUM.menu_party_evolve:
			Menu.MenuSubRoot.ChangeMenu(MenuList.diver_evolve);
			break;
            case (int)ButtonENUM.menu_party_megami:
			Menu.MenuSubRoot.ChangeMenu(MenuList.menu_party_megami);
			break;
			
            case (int)ButtonENUM.menu_new_diverslist:
			Menu.MenuSubRoot.ChangeMenu(MenuList.diverlist);
			break;
			
            case (int)ButtonENUM.menu_custom_skill:
			Menu.MenuSubRoot.ChangeMenu(MenuList.customskill);
			break;
			
            case (int)ButtonENUM.back:
			// Returns to the top menu with the extra true argument, which only the back path
			// passes.
			Menu.MenuSubRoot.ChangeMenu(MenuList.menu_top, true);
			break;
		}
	}
	
}

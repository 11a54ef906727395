/*
 * Fills in the rail map's stage info window. Callers wire each button through its setter, then set
 * the stage text, gems, crowns, treasure slots, substory and grade mode. Gem data comes from
 * loading the stage's map into RootController's shared mapData, so that load replaces whatever map
 * was held before. The treasure area has five slots. Slots 0 to 3 show StageRewardSet items and
 * slot 4 shows the StageInfoSet completion bonus. A slot shows its reward when
 * SaveData.TestDropBox is true for it.
 */
using UnityEngine;

namespace RailMap
{
	public class StageInfo_v2 : MonoBehaviour
	{
		[SerializeField]
		private ButtonObject 	m_closeButton;
		[SerializeField]
		private ButtonObject 	m_okButton;
		[SerializeField]
		private ButtonObject 	m_crownButton;
		[SerializeField]
		private ButtonObject	m_nationalButton;
		[SerializeField]
		private ButtonObject	m_recollectionButton;
		[SerializeField]
		private GameObject		m_friendRanking;
		[SerializeField]
		private GameObject		m_bonusText;
		[SerializeField]
		private UILabel 		m_areaTitle;
		[SerializeField]
		private UILabel 		m_stageTitle;
		[SerializeField]
		private UILabel 		m_stageValue;
		[SerializeField]
		private UILabel 		m_apValue;
		[SerializeField]
		private UISprite		m_attributeIcon;
		[SerializeField]
		private UIPanel			m_panel;
		[SerializeField]
		private UICompositeToggle	m_gemToggle;
		[SerializeField]
		private UICompositeToggle	m_crownToggle;
		[SerializeField]
		private GameObject		m_faceIcon;
		
		[SerializeField]
		private UISprite		m_bonusItem;
		[SerializeField]
		private PrefabInstantiateHelper[]	m_itemHelpers = new PrefabInstantiateHelper[5];
		[SerializeField]
		private GameObject[]	m_getItems = new GameObject[5];

		[SerializeField]
		private StageInfoSubstory m_substory;
		[SerializeField]
		private StageInfoFriendRanking m_ranking;

		[SerializeField]
		private UILabel m_windowLogoLabel;
		[SerializeField]
		private UITexture m_windowTexture;
		[SerializeField]
		private UITexture m_rankMatTexture;

		public void SetCloseButton( ButtonObject.callbackButton callback, int param)
		{
			m_closeButton.callBackParam = param;
			m_closeButton.callBack = callback;

			m_closeButton.enableBack();
		}

		public void SetOkButton( ButtonObject.callbackButton callback, int param)
		{
			m_okButton.callBackParam = param;
			m_okButton.callBack = callback;
		}

		public void SetCrownButton( ButtonObject.callbackButton callback, int param)
		{
			m_crownButton.callBackParam = param;
			m_crownButton.callBack = callback;
		}

		public void SetNationalButton( ButtonObject.callbackButton callback, int param)
		{
			// Of the button setters, only this one also activates its button.
			m_nationalButton.gameObject.SetActive (true);
			m_nationalButton.callBackParam = param;
			m_nationalButton.callBack = callback;
		}

		public void SetRecollectionButton( ButtonObject.callbackButton callback, int param)
		{
			m_recollectionButton.callBackParam = param;
			m_recollectionButton.callBack = callback;
		}

		public void RecollectionButtonOff()
		{
			m_recollectionButton.gameObject.SetActive(false);
		}

		public void FriendRankingOff()
		{
			m_friendRanking.SetActive (false);
		}

		public void SetStageData(MapData.StageInfo info)
		{
			m_areaTitle.text = info.chapter_title;
			m_stageTitle.text = info.stage_name;
			m_stageValue.text = info.stage_map_id.ToString();
			m_apValue.text = info.use_ap.ToString();

			ELEMENT stageAttribute = info.stage_attribution;

			string suffix;
			// Attribute values up to 4 take their suffix from ElementUtil; any higher value uses
			// "a". For example, a value of 7 gives "atb_icon_128_a".
			if ((int)stageAttribute <= 4)
				suffix = ElementUtil.Suffix(stageAttribute);
			else
				suffix = "a";
			
			m_attributeIcon.spriteName = "atb_icon_128_"+suffix;
		}

		public void SetGems(int stageNo)
		{				
			RootController rootController = SingletonMonoBehaviour<RootController>.Instance;
			GlobalParamObject globalParam = SingletonMonoBehaviour<GlobalParamObject>.Instance;

			// This overload also stores the stage's info set in GlobalParamObject.stageInfo and
			// loads the map by that set's name. The StageData overload below loads from
			// stageDataXML and leaves stageInfo alone.
			globalParam.stageInfo = rootController.mapData.AreaStageInfoSets[stageNo];
			rootController.mapData.LoadFromName(globalParam.stageInfo.set);

			int gemBitMaskValue = 0;

			// Each gem's enum value sets one bit: gems 0 and 3 give 1|8 = 9. Repeated gems set the
			// same bit again.
			rootController.mapData.Gems.ForEach(e => gemBitMaskValue |= 1 << (int)e );

			m_gemToggle.bitMaskValue = gemBitMaskValue;
		}

		public void SetGems(AreaData.StageData stageData)
		{				
			RootController rootController = SingletonMonoBehaviour<RootController>.Instance;
			GlobalParamObject globalParam = SingletonMonoBehaviour<GlobalParamObject>.Instance;

			rootController.mapData.LoadFromName(stageData.stageDataXML);

			int gemBitMaskValue = 0;

			rootController.mapData.Gems.ForEach(e => gemBitMaskValue |= 1 << (int)e );

			m_gemToggle.bitMaskValue = gemBitMaskValue;
		}

		public void SetCrown(int count)
		{
			m_crownToggle.countValue = count;
		}


		#region treasure box

		public void SetDropItems(int stageNo)
		{			
			MapData.StageReward data = SingletonMonoBehaviour<RootController>.Instance.mapData.StageRewardSet [stageNo];

			// Only slots 0 to 3 are treasure drops; slot 4 is handled by SetBonusItem.
			for(int i = 0; i < 4; ++i)
			{
				if(SaveData.TestDropBox(stageNo, i))
				{
					SetItem(i, data.treasureCategory(i), data.treasureItemID(i));
				}else{					
					// A slot without a TestDropBox hit gets the placeholder icon number 0.
					SetItemIcon(m_itemHelpers[i], 0);
				}
			}
		}

		public void SetBonusItem(int stageNo)
		{
			MapData.StageInfo info = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet[stageNo];

			// Index 4 is the bonus slot; both slot arrays hold five entries.
			int i = 4;
			if(SaveData.TestDropBox(stageNo, i))
			{
				SetItem (i, info.treasure_box_comp_item_category, info.treasure_box_comp_item_id);

				// Once the bonus is obtained its hint text is hidden; otherwise the box sprite
				// shows which box is still pending.
				m_bonusText.SetActive(false);
			}else{
				// The box number is clamped to 0..4 and shown one-based in two digits: 2 gives
				// "map_box_icon_03", and 9 clamps to 4, giving "map_box_icon_05".
				int box = Mathf.Clamp(info.treasure_box_comp_box_icon, 0, 4);
				
				m_bonusItem.spriteName = string.Format("map_box_icon_{0:D2}", box + 1);
			}
		}

		public void SetItemIcon(PrefabInstantiateHelper itemHelper, int iconNo)
		{			
			// The helper's prefab is created first so that the ItemIcon component exists. Its
			// sprite, frame, background and colour all come from SaveData for the same icon
			// number.
			itemHelper.Instantiate();

			ItemIcon itemIcon = itemHelper.PrefabInstance.GetComponent<ItemIcon>();
							
			itemIcon.SetIcon(
				SaveData.GetIconSpriteName(iconNo),
				SaveData.GetIconFrameSpriteName(iconNo),
				SaveData.GetIconBGSpriteName(iconNo),
				SaveData.GetIconSpriteColor(iconNo)); 

			// Layers are stacked just under the panel: a panel depth of 10 gives 10, 9, 8 and 7.
			itemIcon.SetDepth(m_panel.depth, m_panel.depth - 1, m_panel.depth - 2, m_panel.depth - 3);
			itemIcon.SetDimensions(64, 64);
		}

		private void SetItem(int index, int category, int diverId)
		{
			// Categories 1 to 3 use the category itself as the icon number. Category 4 is a diver
			// looked up by id in DiverSets. Any other category leaves the slot unchanged.
			switch(category)
			{
			case 1:
			case 2:
			case 3:
					SetItemIcon(m_itemHelpers[index], category);
				break;
			case 4:
				// The item icon helper is hidden so that the diver face, added under the matching
				// m_getItems entry, takes its place.
				m_itemHelpers[index].gameObject.SetActive(false);
				SetItemDiver(index, SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverId]);
				break;
			}
		}

		private void SetItemDiver(int index, DiversData.DiverData diver)
		{
			GameObject obj = NGUITools.AddChild(m_getItems[index], m_faceIcon);
			StageInfoFaceIcon faceIcon = obj.GetComponent<StageInfoFaceIcon>();

			faceIcon.SetDiverImage(diver.image_id);
			faceIcon.SetAttribute((ELEMENT)diver.attribution);
			faceIcon.SetRarity(diver.rarity);
			faceIcon.SetAttributeSub((ELEMENT)diver.attribution_sub);
		}

		#endregion treasure box

		public void SubstoryOff()
		{
			m_substory.SubstoryOff();
		}

		public void SetSubstory(int stageNo)
		{
			m_substory.SetStory(stageNo);
			// The substory shares this window's close button, so its tap and go actions close this
			// window too.
			m_substory.SetCloseButton(m_closeButton);
		}

		public StageInfoFriendRanking GetFriendRanking()
		{
			return m_ranking;
		}

		public void SetGradeMode(GradeMode gradeMode, Color windowColor, Color rankingMatColor)
		{
			m_windowTexture.color = windowColor;
			m_rankMatTexture.color = rankingMatColor;

			// NORMAL shows the crown toggle. HARD hides it and moves the OK button to y -120. Any
			// other mode only changes the colours.
			if (gradeMode == GradeMode.NORMAL) {
				m_windowLogoLabel.text = SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "rail_map_normal_mode_title" );
				m_crownToggle.gameObject.SetActive(true);
			}
			else if (gradeMode == GradeMode.HARD) {
				m_windowLogoLabel.text = SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "rail_map_hard_mode_title" );
				m_crownToggle.gameObject.SetActive(false);
				m_okButton.transform.localPosition = new Vector3(0, -120, 0);
			}
		}
	}
}

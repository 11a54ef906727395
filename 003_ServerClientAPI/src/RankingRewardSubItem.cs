/*
 * Fills one prize line of a ranking tier with an icon and a description, choosing how to build the
 * icon from reward_category.
 */
using UnityEngine;

public class RankingRewardSubItem : MonoBehaviour {
	
	public UILabel Desc;
	public GameObject Icon;

	public GameObject _prefabFaceIconSimple;

	public void makeSubItem(GameObject obj ,ServerClientAPI.ResponseData.SpecialRankingRewardData list) {

		var rd = SaveData.GetIconSpriteName(list.reward_item_icon);
		// Category 4 looks up the diver by reward_item_id in DiverSets and builds a face icon with
		// portrait, attribute and rarity frames; category 6 builds a custom skill icon; any other
		// category draws an item icon on the child named pos at size 64.
		if (list.reward_category == 4) {//ダイバー
			DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[list.reward_item_id];
			GameObject FaceIconTemplateObj2 = NGUITools.AddChild(Icon, _prefabFaceIconSimple);
			if(FaceIconTemplateObj2 != null){		
				// Portrait names pad the image id to four digits, so image_id 12 loads chF_0012.
				MenuUtil.TextureASync(FaceIconTemplateObj2, "faceicon", "chF_" + string.Format("{0:D4}", diverData.image_id), null, ".png");
				MenuUtil.SpriteName(FaceIconTemplateObj2, "atb_icon", "atb_icon_48_" + ElementUtil.Suffix((ELEMENT)diverData.attribution));
				MenuUtil.SpriteName(FaceIconTemplateObj2, "atb_frame", "atb_frame_" + ElementUtil.Suffix((ELEMENT)diverData.attribution));
				MenuUtil.SpriteName(FaceIconTemplateObj2, "rare_frame", "party_faceicon_frame_" + MenuFaceIcon.GetFaceIconRareSuffix(diverData.rarity));
			}
			Desc.text = list.subject;
			
		}
		// ロビーギフト
		else if (list.reward_category == 6) {
			GameObject CustomSkillObj = NGUITools.AddChild(Icon, _prefabFaceIconSimple);
    		if(CustomSkillObj != null){
    			FaceIconSimpleObject sfiso = CustomSkillObj.GetComponent<FaceIconSimpleObject>();
    			sfiso.MakeCustomSkillItem(list.reward_item_id);
    		}
			Desc.text = list.subject;
		}
		else {
			MenuUtil.SetItemIcon(obj, "pos", 
				SaveData.GetIconSpriteName(list.reward_item_icon), 
				SaveData.GetIconFrameSpriteName(list.reward_item_icon),
				SaveData.GetIconBGSpriteName(list.reward_item_icon),
				SaveData.GetIconSpriteColor(list.reward_item_icon),
				-1, 
				64);
			
			// For plain items the description is set only when item_info is present; otherwise the
			// label keeps its prefab text.
			if( list.item_info != null)
				Desc.text = list.subject;
		}
	}
}

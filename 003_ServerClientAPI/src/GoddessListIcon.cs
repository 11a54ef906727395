/*
 * Shows one goddess icon in the list. Setup stores the save entry, fills color, name and skill
 * text from the root controller's goddess data, and starts async loads of the name and portrait
 * textures. Update(long) later moves the selection mark by inventory ID, and GetEpisode lets the
 * controller filter by episode.
 */
using UnityEngine;

[System.Serializable]
public class GoddessListIcon : MonoBehaviour
{
    [SerializeField]
    private UITexture nameUITexture;
    [SerializeField]
    private UITexture goddessImageUITexture;
    [SerializeField]
    private UIWidget goddessColorUIWidget;
    [SerializeField]
    private UILabel englishNameUILabel;
    [SerializeField]
    private UILabel skillNameUILabel;
    [SerializeField]
    private GameObject selectGameObject;
    
    private SaveData.GoddessInfo _goddessInfo;
    
	void Start()
	{
	}
	
	void Update ()
	{
	}
	
    public void Setup(SaveData.GoddessInfo goddessInfo, bool isSelected)
    {
		_goddessInfo = goddessInfo;
		GoddessesData.GoddessData goddessData = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets[ goddessInfo.GoddessID ];			// ゴッデス情報取得
        GoddessesData.GoddessSkillData goddessSkill = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessSkillSets[goddessData.skill_id];			// ゴッデススキル情報文章
		goddessColorUIWidget.color = goddessData.bg_color;
		// Texture names pad image_id to four digits, so 7 gives chN_0007_w and chF_0007.
		MenuUtil.TextureASync( gameObject,  "unlock/megami_name_tex" , string.Format("chN_{0:D4}_w",goddessData.image_id), "megami", ".png" );
		MenuUtil.TextureASync( gameObject,  "unlock/megami_img" , string.Format("chF_{0:D4}",goddessData.image_id), "megami", ".png" );
		englishNameUILabel.text = goddessData.god_en_name;
		skillNameUILabel.text = goddessSkill.skill_name;
		
        selectGameObject.SetActive(isSelected);
    }
    
    public void Update(long iid)
    {
		// ▼女神図鑑表示問題対処▼
		if (_goddessInfo.InventoryGID == iid)
			SaveData.Data.setGoddess = _goddessInfo.GoddessID;
        // Every icon receives the same iid, so the mark stays only on icons whose InventoryGID
        // equals it.
        selectGameObject.SetActive(_goddessInfo.InventoryGID == iid);
    }
    
    public int GetEpisode()
    {
    	return _goddessInfo.EpisodeID;
    }
    
}

/*
 * Shows one goddess's detail panel. SetID must run first: it looks up the goddess record by ID in
 * the root controller's data, and its skill by the record's skill_id. SetDetail then fills the
 * name, area map, portrait and texts from those, and returns early if no record was set. SetResize
 * and the two button setters configure layout and callbacks independently of the data.
 */
using UnityEngine;

public class GoddessDetail : MonoBehaviour 
{
	[SerializeField]
	private UIWidget m_widget;

	[SerializeField]
	private Transform m_frame;

	[SerializeField]
	private GameObject m_goddessName;
	
	[SerializeField]
	private GameObject m_area;
	
	[SerializeField]
	private Transform m_characterImage;
	
	[SerializeField]
	private UILabel m_profile;

	[SerializeField]
	private UILabel m_skillText;
	
	[SerializeField]
	private UILabel m_skillInfo;
	
	[SerializeField]
	private UILabel m_skillLevel;

	[SerializeField]
	private ButtonObject m_cancelButton;

	[SerializeField]
	private ButtonObject m_selectButton;

	private int m_id;
	private GoddessesData.GoddessData m_goddessData;
	private GoddessesData.GoddessSkillData m_goddessSkill;

	public void SetID( int id )
	{
		m_id				= id;
		GoddessesData data	= SingletonMonoBehaviour<RootController>.Instance.goddessData;
		m_goddessData		= data.GoddessDataSets[ id ];		// ゴッデス情報取得
		m_goddessSkill		= data.GoddessSkillSets[ m_goddessData.skill_id ];
	}

	public void SetResize( int y, float scale )
	{
		m_widget.SetDimensions( RootViewController.fw, y );
		// Only x is scaled, and y stays at 1.
		m_frame.localScale	= new Vector2( scale, 1f );
	}

	public void SetCancelButton( ButtonObject.callbackButton callback, int param )
	{
		m_cancelButton.callBackParam	= param;
		m_cancelButton.callBack			= callback;
		m_cancelButton.enableBack();
	}

	public void SetSelectButton( ButtonObject.callbackButton callback, int param )
	{
		m_selectButton.callBackParam	= param;
		m_selectButton.callBack			= callback;
	}

	public void SetDetail()
	{
		if( m_goddessData == null ) {
			return;
		}

		SetName();		// 女神名
		SetArea();		// エリアマップ
		SetCharacter();	// 立ち絵
		SetText();		// テキスト
	}

	private void SetName()
	{
		// The image_id is padded to four digits, so 12 loads chN_0012.
		MenuUtil.TextureASync( m_goddessName, string.Empty, string.Format( "chN_{0:D4}", m_goddessData.image_id ), "megami", ".png" );
	}

	private void SetArea()
	{
		string	file	= string.Format( "bg_area_{0:D4}", m_id );
		// ID 13 loads a "_b" variant, bg_area_0013_b, while ID 5 loads bg_area_0005.
		if( m_id == 13 ) {
			file		= string.Format( "bg_area_{0:D4}_b", m_id );
		}
		MenuUtil.TextureASync( m_area, string.Empty, file, "areamap", ".png" );
	}

	private void SetCharacter()
	{
		// The portrait offset from the goddess record is applied before its texture is requested.
		m_characterImage.localPosition	= new Vector2( m_goddessData.menu_offsetX, m_goddessData.menu_offsetY );
		MenuUtil.TextureASync( m_characterImage.gameObject, string.Empty, string.Format( "evB_{0:D4}", m_goddessData.image_id ), "megami", ".png" );
	}

	private void SetText()
	{
		m_profile.text		= m_goddessData.god_info;
		m_skillText.text	= m_goddessSkill.skill_name;
		m_skillInfo.text	= m_goddessSkill.skill_info_text;
		// The level comes from save data looked up by the same ID, not from the static record.
		m_skillLevel.text	= SaveData.GetGoddessInfo(m_id).Level.ToString();
	}
}

/*
 * One row of a condition list: a label for the condition text, an optional progress count label,
 * and a toggle that shows whether the condition is met. ConditionPopup creates these rows and
 * fills them through the setters.
 */
using UnityEngine;

namespace RailMap
{
	/// <summary>
	/// ステージ出現条件部品
	/// </summary>
	public class ConditionParts : MonoBehaviour
	{
		//-------------------------------------
		// 変数
		//-------------------------------------

		//	参照
		[SerializeField] private UICompositeToggle	m_toggle;
		[SerializeField] private UILabel			m_label;
		[SerializeField] private UILabel			m_count_label;


		//-------------------------------------
		// メソッド
		//-------------------------------------

		/// <summary>
		/// ラベルのテキストを設定する
		/// </summary>
		public void SetConditionText( string text )
		{
			m_label.text = text;
		}

		/// <summary>
		/// 現在値を表示するかどうか
		/// </summary>
		public void SetConutActive(bool active)
		{
			// Disabling the label component hides the count while the object stays active, and any
			// count text already set stays in place.
			m_count_label.enabled = active;
		}

		/// <summary>
		/// 現在値テキストを設定する
		/// </summary>
		public void SetCountText( string text )
		{
			m_count_label.text = text;
		}

		/// <summary>
		/// 条件を満たしているかのトグルを操作する
		/// </summary>
		public void SetConditionSatisfy( bool isSatisfyCondition )
		{
			m_toggle.booleanValue = isSatisfyCondition;
		}

		/// <summary>
		/// フラグ表示を消す
		/// </summary>
		public void DisableToggle()
		{
			m_toggle.gameObject.SetActive( false );
			// Clearing the left anchor and refreshing the anchors frees the label from the hidden
			// toggle, so the centred pivot and zero local position put the text in the middle of
			// the row.
			m_label.leftAnchor.target = null;
			m_label.ResetAndUpdateAnchors();
			m_label.pivot = UIWidget.Pivot.Center;
			m_label.transform.localPosition = Vector3.zero;
		}
	}
}

/*
 * Shows a modal list of a stage's conditions, with one ConditionParts row per condition. Each
 * Set...Condition method marks the popup running, looks up stage data by id, then fills the title
 * and rows. The OK button plays a sound, switches the open animation off, waits, runs the
 * registered after-close action and clears the running flag. IsRunning reports when that close has
 * finished. Destroy removes the popup and releases the menu lock taken in Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RailMap
{
	public class ConditionPopup : MonoBehaviour
	{
		//-------------------------------------
		// 変数
		//-------------------------------------
		[SerializeField] private Transform					m_transform;
		[SerializeField] private UISprite                   m_window;
		[SerializeField] private UILabel                    m_windowTitle;
        [SerializeField] private UILabel                    m_title;
		[SerializeField] private GameObject					m_parent;
		[SerializeField] private GameObject					m_conditions;
		[SerializeField] private UIGrid						m_grid;
		[SerializeField] private ButtonObject				m_okButton;

		/// <summary>
		/// True from any Set...Condition call until the close wait ends; it is set even when no
		/// matching stage data is found.
		/// </summary>
		private bool										m_isRunning;
		private Action										callbackAfterCloseAnimation;


		//-------------------------------------
		// メソッド
		//-------------------------------------
		void Start()
		{
            // The menu stays locked while the popup exists; in this class only Destroy unlocks it.
            Menu.Instance.IsLock = true;
            m_okButton.callBack = ( dummy1, dummy2 ) => StartCoroutine(CloseWaiting());
			m_okButton.enableBack();
		}

		/// <summary>
		/// ウィンドウタイトルを設定する
		/// </summary>
		public void SetWindowTitle( string text )
		{
			m_windowTitle.text = text;
		}

		/// <summary>
		/// メインステージ条件を設定する
		/// </summary>
		public void SetMasterCondition( int stageNo )
		{
			m_isRunning = true;

			// Uses the first sub-story stage whose unlock requirement is main stage stageNo; if
			// there is none, the popup keeps its default title and gets no rows.
			var _substory = SCAPI_StageInfo.Data.SUBSTORY_STAGE_LIST.FirstOrDefault(s => s.cond_main_stage_id == stageNo);
			if (_substory == null) return;
			m_title.text = _substory.stage_name;
			SetConditions(_substory.stageUnlockConditionStatus);
		}

		/// <summary>
        /// 昇級条件を設定する
        /// </summary>
		public void SetLevelConditionTerm( int stageID )
		{
			m_isRunning = true;

			SCAPI_EventStageLevelList_Base._EVENT_STAGE_GRADE_DATA data = SCAPI_EventStageLevelList_Base.Data.TERM_EVENT_STAGE_GRADE_DATA.FirstOrDefault( s => s.stage_id == stageID );
			if (data == null) return;
			m_windowTitle.text = data.chapter_title;
			m_title.text = data.stage_name;

			// Term stages may have no condition list; in that case only the two titles are filled.
			if (data.stageUnlockConditionStatus != null)
            {
				SetConditions(data.stageUnlockConditionStatus);
			}
        }

		/// <summary>
        /// 昇級条件を設定する
        /// </summary>
		public void SetLevelCondition( int stageID )
		{
			m_isRunning = true;
			
			SCAPI_SubstoryStageGradeList._SUBSTORY_STAGE_GRADE_DATA data = SCAPI_SubstoryStageGradeList.Data.SUBSTORY_STAGE_GRADE_LIST_DATA.FirstOrDefault( _substory => _substory.stage_id == stageID );
			if (data == null) return;
			m_title.text = data.stage_name_sub;
			SetConditions(data.stageUnlockConditionStatus);
		}

		/// <summary>
        /// 昇級条件を設定する
        /// </summary>
		public void SetLevelCondition(string title, List<SCAPI_StageInfo._stageUnlockConditionStatus> conditionList)
        {
			m_isRunning = true;

			if (conditionList == null) return;
			m_title.text = title;
			SetConditions(conditionList);
		}

        /// <summary>
        /// 出現条件を設置
        /// </summary>
		private void SetConditions(List<SCAPI_StageInfo._stageUnlockConditionStatus> conditionList)
        {
			// 条件無しの場合
			if( conditionList.Count < 1 )
			{
			    // An empty list gets a single "none" row with its toggle hidden and its text
			    // centred; the window is not enlarged for this row.
			    GameObject obj = NGUITools.AddChild(m_parent, m_conditions);
				ConditionParts cls = obj.GetComponent<ConditionParts>();
                cls.SetConditionText(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "none"));
                cls.DisableToggle();
                m_grid.Reposition();
            }

            foreach( var cond in conditionList )
			{
				GameObject obj = NGUITools.AddChild( m_parent, m_conditions );

				ConditionParts cls = obj.GetComponent<ConditionParts>();
				// With comma grouping, 1234 of 5000 shows as "1,234 / 5,000"; the count label is
				// hidden when the target count is zero or less.
				cls.SetCountText( cond.current_count.ToString("#,0") + " / " + cond.complete_count.ToString("#,0") );
				cls.SetConutActive( cond.complete_count > 0 ? true : false );
				cls.SetConditionSatisfy( cond.cond_clear );
				cls.SetConditionText( cond.cond_text );

				// Each condition row adds 60 to the window height, so three conditions make the
				// window 180 taller than its prefab size.
				m_window.SetDimensions( m_window.width, m_window.height + 60 );
			}

			m_grid.Reposition();
		}

		/// <summary>
		/// クローズ後のアクションを受け取る
		/// </summary>
		public void SetActionAfterCloseWaiting( Action act )
		{
			callbackAfterCloseAnimation = act;
		}

		/// <summary>
		/// ポップアップ状態を取得する
		/// </summary>
		public bool IsRunning()
		{
			return m_isRunning;
		}

		/// <summary>
		/// ポップアップを閉じる際の待機処理
		/// </summary>
		private IEnumerator CloseWaiting()
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			MenuUtil.SetBool(gameObject, null, "switch", false);

			// Waits about 0.333 seconds so the close animation can play before the callback runs.
			yield return new WaitForSeconds( 0.3f + 0.03333334f );

            if (callbackAfterCloseAnimation != null)
            {
                callbackAfterCloseAnimation();
            }

            // Cleared last, so IsRunning returns false only after the after-close action has run.
            m_isRunning = false;
		}

		/// <summary>
		/// ポップアップ破棄
		/// </summary>
		public void Destroy()
		{
			// Detaching from the parent takes the popup out of the hierarchy at once, because
			// Object.Destroy only takes effect at the end of the frame.
			m_transform.parent = null;
			Destroy( gameObject );
            Menu.Instance.IsLock = false;
		}
	}
}

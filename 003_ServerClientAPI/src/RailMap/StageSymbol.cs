/*
 * Marks one stage on the rail map. SetID must run before Enable or Disable, because both look up
 * data by m_id. Enable shows the attribute object, removes the shadow, whitens the number and adds
 * a laurel when the friend ranking is 1 to 3. Disable greys the number and, after the tutorial,
 * shows an exclamation mark for stages with a substory quest.
 */
using UnityEngine;
using System.Linq;

namespace RailMap
{
	public class StageSymbol : MonoBehaviour 
	{
		[SerializeField]
		private GameObject m_staySignObject;
		[SerializeField]
		private GameObject m_shadowObject;
		[SerializeField]
		private GameObject[] m_attributionObjects;
		[SerializeField]
		private ButtonObject m_button;
		[SerializeField]
		private UILabel m_stageNo;
		[SerializeField]
		private UIWidget m_stageNoWidget;
		[SerializeField]
		private UISprite m_laurelSprite;
		[SerializeField]
		private GameObject m_exclamationPoint;

		private int m_id;

		public void SetID(int stageNo)
		{
			m_id = stageNo;
		}

		public void SetButton( ButtonObject.callbackButton callback, int param)
		{
			m_button.callBack = callback;
			m_button.callBackParam = param;
		}

		public void ToDisableColor()
		{
			m_stageNoWidget.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
		}

		public void Enable(int attributonNo)
		{
			// An out-of-range attribute number only skips the attribute object; the rest of Enable
			// still runs.
			if(attributonNo < m_attributionObjects.Length)
				m_attributionObjects[attributonNo].SetActive(true);

			m_shadowObject.SetActive(false);

			m_stageNoWidget.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

			SetLaurel();
		}

		private void SetLaurel()
		{
			// No laurel is set when stage info data is missing or its RESULT is -1.
			if(SCAPI_StageInfo.Data == null || SCAPI_StageInfo.Data.RESULT == -1)
				return;

			var rankingData = SCAPI_StageInfo.FriendHighScoreRankingData;
			if (0 < rankingData.Count) {
				var stageData = rankingData.FirstOrDefault(_stage => _stage.stage_id == m_id);
				// Only ranks 1 to 3 get a sprite, so rank 2 gives "Laurel_2". Other ranks leave
				// the sprite as it was.
				if (stageData != null && 0 < stageData.ranking && stageData.ranking <= 3) {
					m_laurelSprite.spriteName = string.Format("Laurel_{0}", stageData.ranking);
					m_laurelSprite.gameObject.SetActive(true);
				}
			}
		}

		public void Disable()
		{
			if(SaveData.Data.bTutorialEnd == true)
			{
				if(SCAPI_StageInfo.HasSubstoryQuest(m_id)) {
					m_exclamationPoint.SetActive(true);
				}
			}

			ToDisableColor();
		}

		public void SetStageText(string stageNo)
		{
			m_stageNo.text = stageNo;
		}

		public void SetTextColor( Color color )
		{
			m_stageNo.color = color;
		}

		public GameObject GetObject()
		{
			return m_staySignObject;
		}
	}
}

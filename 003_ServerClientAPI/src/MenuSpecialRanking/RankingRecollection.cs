/*
 * Builds the ranking recollection menu, a scrolling list of story buttons for two episodes, where
 * each unlocked button flags a recollection and starts a ranking event. Start loads the three
 * button prefabs, wires the back button, shows the player's episode 2 point totals and builds the
 * list for the episode stored in save data. Episode 1 buttons unlock by the highest grade reached,
 * and episode 2 buttons by that grade plus the server's unlocked scenario number. Tapping the
 * episode button switches the animation off, flips the stored episode, destroys the old buttons,
 * builds the other list and switches the animation back on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ServerClientAPI.ResponseData;
using UnityEngine;

namespace MenuSpecialRanking
{
	// メニュー回想ランキング（ランキング報告）
	public class RankingRecollection : MenuSpecialRankingBase
	{

		[SerializeField]
		private GameObject m_scrollObject;

		[SerializeField]
		private UIScrollView m_scrollView;

		[SerializeField]
		private UIWidget m_buttonWidget;

		[SerializeField]
		private UIButton m_episodeButton;

        [SerializeField]
        private UILabel m_currentPoint;
        [SerializeField]
        private UILabel m_nextPointLabel;

        [SerializeField]
		private UIPanel rankingListPanel;
		/// <summary>
		/// Clip region used for the list when the footer is hidden below the top grade.
		/// </summary>
		private readonly Vector4 PANEL_CLIP_REGION = new Vector4(0f, -75f, 640f, 790f);
		[SerializeField]
		private GameObject footer;

		GameObject m_openingButton;
		GameObject m_sroryButton;
		GameObject m_sroryButtonEP2;

		// メニュー開始地点
		public const Int32 GRADE_START_NO = 1;
		/// <summary>
		/// Loop bound used exclusively, so episode 1 builds grades GRADE_START_NO through 18.
		/// </summary>
		public const Int32 GRADE_END_NUM = 19;

		// メニュー開始地点
		public const Int32 GRADE_START_NO_EP2 = 1;

		void Start()
		{
			m_openingButton = Resources.Load("menu/menu_special_ranking/list_recollection_opening") as GameObject;
			m_sroryButton = Resources.Load("menu/menu_special_ranking/list_recollection_story") as GameObject;
			m_sroryButtonEP2 = Resources.Load("menu/menu_special_ranking/list_recollection_story_ep2") as GameObject;

			// The back button returns to the special ranking root menu, plays the NG sound and
			// re-enables back handling.
			buttonBack.callBack =
					(Int32 _dummy1, Int32 _dummy2) =>
					{
						this.ChangeScreen(Constant.SUB_MENU.MENU_SPECIAL_RANKING_ROOT, null, false);
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
						this.buttonBack.enableBack();
					};

			var season = SCAPI_GameResult.Data.CURRENT_SEASON_GRADE_CHANGE_DATA;
			var org = season != null ? season.gradeLevelAfter : 0;
			// The player's grade is the higher of the best grade across all seasons and this
			// season's grade after its last change, which counts as 0 when there is none.
			var gradeLevel = Mathf.Max(SCAPI_UserProfile.GetHighestGradeLevelAllOfSeason(), org);

			// Below the top grade the footer is hidden, the list gets a fixed clip region and the
			// episode is forced back to 0, so episode 1 is built.
			if (gradeLevel < Constant.Common.MAX_GRADE)
			{
				footer.SetActive(false);
				rankingListPanel.baseClipRegion = PANEL_CLIP_REGION;
				SaveData.Data.ranking_reccollection_episode = 0;
			}

			var current = SCAPI_SpecialRankingStageList.Data.USER_GRADE_POINT_EP2.current_grade_point_ep2;
			// Points still needed for the next episode 2 unlock. For example, 1,500 current and
			// 2,000 next give 500, and a result of 0 or less shows the hyphen text instead.
			var next = SCAPI_SpecialRankingStageList.Data.USER_GRADE_POINT_EP2.next_unlock_grade_point_ep2 - current;

			var mstr = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "possession_point");
			m_currentPoint.text = string.Format(mstr, current.ToString());
			m_nextPointLabel.text = string.Format(mstr, next <= 0 ? SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "hyphen") : next.ToString());

			SetRecollection();
		}

		private void SetRecollection()
		{
			var episode = SaveData.Data.ranking_reccollection_episode;
			switch (episode)
			{
				case 0:
				// Any stored value other than 1 builds episode 1.
				default:
					this.SetStoryPlayButton_EP1();
					m_episodeButton.normalSprite = "EP_button01";
					break;
				case 1:
					this.SetStoryPlayButton_EP2();
					m_episodeButton.normalSprite = "EP_button02";
					break;
			}
			this.SetBackgroundAspect();
			// Resets the scroll view after the buttons are added so it starts at the top of the
			// new list.
			m_scrollView.ResetPosition();
		}

		private void SetStoryPlayButton_EP1()
		{
			GameObject obj = NGUITools.AddChild(m_scrollObject, m_openingButton);
			// The opening button sits at the origin above the grade buttons; when clicked it
			// starts the ranking event with 1.
			obj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			var parts = obj.GetComponent<RankingRecollectionParts>();
			if (null != parts.m_button)
			{
				parts.m_button.callBack =
						  ((int _dummy1, int _dummy2) =>
						   {
							   // 回想シナリオ中であることの記録
							   SingletonMonoBehaviour<GlobalParamObject>.Instance.isEventRecollectionFlag = true;

							   SingletonMonoBehaviour<EventManager>.Instance.Start("ranking", 1);
							   SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
						   });
			}
			MessageData msg = SingletonMonoBehaviour<MessageData>.Instance;
			SCAPI_GameResult._CURRENT_SEASON_GRADE_CHANGE_DATA season = SCAPI_GameResult.Data.CURRENT_SEASON_GRADE_CHANGE_DATA;
			int org = season != null ? season.gradeLevelAfter : 0;
			int userGrade = Mathf.Max(SCAPI_UserProfile.GetHighestGradeLevelAllOfSeason(), org);
			Int32 i;
			for (i = RankingRecollection.GRADE_START_NO; i < RankingRecollection.GRADE_END_NUM; i++)
			{
				obj = NGUITools.AddChild(m_scrollObject, m_sroryButton);
				// Each row steps down by the button widget height plus 20; for example, height 100
				// puts grade 3 at y -370.
				obj.transform.localPosition = new Vector3(50.0f, i * (-m_buttonWidget.localSize.y - 20f) - 10f, 0.0f);
				var p = obj.GetComponent<RankingRecollectionParts>();
				p.m_symbol.spriteName = string.Format("grade_{0:D2}", i);
				bool canPlay = true;
				if (null != p.m_button)
				{
					// Grades up to the player's grade are playable; later ones get an NG-sound
					// callback, dimmed sprites and a visible frame.
					if (i <= userGrade)
					{
						// Copies i, which is declared outside the loop; a lambda capturing i
						// itself would see its final value when clicked.
						int level = i;
						p.m_button.callBack =
								  ((int _dummy1, int _dummy2) =>
								   {
									   // 回想シナリオ中であることの記録
									   SingletonMonoBehaviour<GlobalParamObject>.Instance.isEventRecollectionFlag = true;

									   SingletonMonoBehaviour<EventManager>.Instance.Start("ranking_grade_up", level);
									   SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
								   });
						canPlay = true;
					}
					else
					{
						p.m_button.callBack =
								  ((int _dummy1, int _dummy2) =>
								   {
									   SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
								   });

						for (int j = 0; j < p.m_sprites.Length; j++)
						{
							// Sprite index 2 is tinted with a separate colour from the other
							// sprites.
							if (2 == j)
							{
								p.m_sprites[j].color = new Color(0.09019608f, 0.06666667f, 0.1764706f);
							}
							else
							{
								p.m_sprites[j].color = new Color(0.3f, 0.3f, 0.3f);
							}
						}
						p.m_frame.SetActive(true);
						canPlay = false;
					}
				}
				if (null != p.m_title)
				{
					if (canPlay)
					{
						// Locked grades show the unknown title, yet their description is still
						// filled from the grade's key.
						p.m_title.text = msg.Get("menu", string.Format("ranking_recollection_title_{0}", i));
					}
					else
					{
						p.m_title.text = msg.Get("menu", "ranking_recollection_title_unknown");
					}
				}
				if (null != p.m_description)
				{
					p.m_description.text = msg.Get("menu", string.Format("ranking_recollection_description_{0}", i));
				}
			}
		}

        private void SetStoryPlayButton_EP2()
        {
            MessageData msg = SingletonMonoBehaviour<MessageData>.Instance;
            int point = SCAPI_SpecialRankingStageList.Data.USER_GRADE_POINT_EP2.current_grade_point_ep2;
            List<SCENARIO_DATA_EP2> data = SCAPI_SpecialRankingStageList.Data.SCENARIO_DATA_EP2.ToList();
            int index = Mathf.Max(1, data.FindIndex(p => p.unlock_point > point));

            SCAPI_GameResult._CURRENT_SEASON_GRADE_CHANGE_DATA season = SCAPI_GameResult.Data.CURRENT_SEASON_GRADE_CHANGE_DATA;
            int org = season != null ? season.gradeLevelAfter : 0;
            int userGrade = Mathf.Max(SCAPI_UserProfile.GetHighestGradeLevelAllOfSeason(), org);

            int unlockScenario = SCAPI_SpecialRankingStageList.Data.USER_GRADE_POINT_EP2.unlocked_scenario_no;

            if (data.Count > 0)
            {
                if (data.Max(p => p.unlock_point) < point)
                {
                    index = data.Count;
                }
            }

            // One button per server scenario entry, in server order; i is the 1-based scenario
            // number and index is its list position.
            for (int i = 1; i <= data.Count; i++)
            {
                index = i - 1;

                GameObject obj = NGUITools.AddChild(m_scrollObject, m_sroryButtonEP2);
                obj.transform.localPosition = new Vector3(0.0f, i * (-m_buttonWidget.localSize.y - 20f) - 10f, 0.0f);
                RankingRecollectionParts p = obj.GetComponent<RankingRecollectionParts>();
                p.m_description.text = data[index].description;
                // The unlock point is formatted with group separators; for example, 12000 becomes
                // 12,000.
                p.m_point.text = data[index].unlock_point.ToString("#,0");
                // A scenario stays locked until the player's grade is at least 18 and its number
                // does not exceed unlocked_scenario_no.
                if (userGrade < 18 || i > unlockScenario)
                {
                    p.m_title.text = msg.Get("menu", "ranking_recollection_title_unknown");
                    p.m_button.callBack = (int _dummy1, int _dummy2) => { SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG(); };
                    for (int j = 0; j < p.m_sprites.Length; j++)
                    {
                        p.m_sprites[j].color = j == 2 ? new Color(0.09019608f, 0.06666667f, 0.1764706f) : new Color(0.3f, 0.3f, 0.3f);
                    }
                    p.m_frame.SetActive(true);
                }
                else
                {
                    p.m_title.text = data[index].title;
                    // A per-iteration copy passed as the scenario number to the episode 2 event.
                    int level = i;
                    p.m_button.callBack =
                              ((int _dummy1, int _dummy2) =>
                               {
                                   // 回想シナリオ中であることの記録
                                   SingletonMonoBehaviour<GlobalParamObject>.Instance.isEventRecollectionFlag = true;
                                   SingletonMonoBehaviour<EventManager>.Instance.Start("ranking_grade_up_ep2", level);
                                   SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                               });
                }
            }

        }

        public void OnEpisodeButtonTap()
        {
            StartCoroutine(this.EpisodeChange());
        }

        private IEnumerator EpisodeChange()
        {
            Animator anim = GetComponent<Animator>();
            // Turns the Animator's "switch" off and waits 0.3 seconds before rebuilding, then
            // turns it back on once the new list exists.
            anim.SetBool("switch", false);
            yield return new WaitForSeconds(0.3f);
            // Toggles the stored episode between 0 and 1.
            SaveData.Data.ranking_reccollection_episode = (SaveData.Data.ranking_reccollection_episode + 1) % 2;
            // Removes every button, including the opening one, before the other episode's list is
            // built.
            foreach (Transform t in m_scrollObject.transform)
            {
                Destroy(t.gameObject);
            }
            this.SetRecollection();
            anim.SetBool("switch", true);
        }
	}
}

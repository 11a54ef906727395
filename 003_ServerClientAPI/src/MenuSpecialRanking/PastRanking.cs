/*
 * Shows the list of past special ranking stages and lets the player open one in the detail screen.
 * Start reads the incoming parameters first: if the top of the cached data stack already holds a
 * past list, the rows are built from it directly; otherwise the list is requested from the server
 * for rankingMasterID, pushed onto the stack on success, and then built. Each row and the back
 * button change screen and pass the same stack along, so the stack records the path taken between
 * screens. The back button pops the top entry and returns to whichever screen the new top belongs
 * to.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace MenuSpecialRanking
{
    public class PastRanking : MenuSpecialRankingBase
    {
        [SerializeField] UIScrollView scrollview;
		[SerializeField] UIWidget widget;
        [SerializeField] GameObject prefabListItem;
        SCAPI_Base RankingDetailAPI = null;
		SCAPI_Base ItemUseAPI = null;
        /// <summary>
        /// Filled either from the stack top in ParseParameters or from the server response;
        /// CreateList reads it without a null check, so it runs only after one of those has set it.
        /// </summary>
        SCAPI_SpecialPastRankingStageList.RankingList myData = null;
        SCAPI_SpecialRankingStageDetail.RankingList detailData = null;
        /// <summary>
        /// Stays 0 when the incoming stack is non-empty but its top is neither detail data nor a
        /// past list.
        /// </summary>
        int rankingMasterID = 0;
        MenuPopup menuPopup = new MenuPopup();

        private void Start()
        {
            ParseParameters();
            SetEvents();

            if (myData == null)
            {
                CallSpecialPastRnakingAPI();
            }
            else
            {
                CreateList();
            }
            
            SetBackgroundAspect();
        }

        /// <summary>
        /// Forwards the frame tick to menuPopup, through which the empty-result popup is created.
        /// </summary>
        private void Update()
        {
            menuPopup.Update();
        }

        void CallSpecialPastRnakingAPI()
        {
            // The API object for this SEQ is fetched once and kept, so repeat calls reuse the same
            // OnSuccess slot.
            if (RankingDetailAPI == null)
            {
                RankingDetailAPI = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.SPECIAL_PAST_RANKING_LIST];
            }
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SPECIAL_PAST_RANKING_LIST, rankingMasterID);
            RankingDetailAPI.OnSuccess = () =>
            {
                PastRankingAPIOnSuccess();
            };
        }

        void PastRankingAPIOnSuccess()
        {
            myData = SCAPI_SpecialPastRankingStageList.Data;

            // An empty list pushes nothing onto the stack, so the OK button returns based on the
            // stack exactly as it arrived.
            if (myData.RANKING_STAGE_PAST_MASTERS_LIST_DATA.Count <= 0)
            {
                var popup = menuPopup.CreatePopup(gameObject, 10);
                if (popup)
                {
                    // The popup is located by its instantiated clone name under this object; its
                    // title is blanked and its body gets the not-found message.
                    var popupObj = gameObject.transform.Find("common_popup_1btn_small(Clone)").gameObject;
                    MenuUtil.LabelText(popupObj, "pos/title_txt", string.Empty);
                    MenuUtil.LabelText(popupObj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "past_ranking_not_found"));

                    var btnObj = popupObj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
                    btnObj.callBack = (_, __) =>
                    {
                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                        ReturnProcess();
                    };
                }

                return;
            }

            // Making the list the stack top lets a later visit that receives this stack skip the
            // request and reuse it in ParseParameters.
            PushChache(myData);

            CreateList();
        }

        void CreateList()
        {
            if (scrollview == null)
            {
                return;
            }

            var controller = scrollview.GetComponent<ScrollViewController>();
            // The factory is called once per index and returns the created row object.
            controller.CreateListStart(scrollview.gameObject, myData.RANKING_STAGE_PAST_MASTERS_LIST_DATA.Count,
            (present, index) =>
            {
                var obj = NGUITools.AddChild(widget.gameObject, prefabListItem);
                obj.transform.localPosition = new Vector3(0f, 72f * index, 0f);

                var listItemBase = obj.GetComponent<PastRankingListItem>();

                var listItem = myData.RANKING_STAGE_PAST_MASTERS_LIST_DATA[index];

                listItemBase.SetCategory(listItem.ranking_type, listItem.ranking_type_attribution);
                listItemBase.SetStageName(listItem.stage_name_short);
				listItemBase.SetClearCount(listItem.clearCount);

                var massObj = obj.transform.Find("pos/mat").GetComponent<ButtonObject>();
                // A tap opens the detail screen in past mode with this row's master ID, ranking
                // number and group flag under RANKING_TYPE, plus the same cache stack.
                massObj.callBack = (_, __) =>
                {
                    Dictionary<string, object> parameters = new Dictionary<string, object>()
                    {
                        {"IsPast", true},
                        {"RankingMasterID", listItem.ranking_master_id},
                        {"RankingNumber", listItem.ranking_number},
                        {"CahcedDataStack", cachedData},
                        { RANKING_TYPE, listItem.group_flag}
                    };

                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                    ChangeScreen(Constant.SUB_MENU.MENU_SPECIAL_RANKING_DETAIL, parameters);
                };

                // Rows are placed 72 units apart, and the widget grows with each one: index 3
                // gives y = 216, so the widget becomes 600 by 216 + 45 = 261.
                int height = Mathf.Abs((int)obj.transform.localPosition.y);
				widget.SetDimensions(600, height + 45);
                widget.GetComponent<UIGrid>().Reposition();
                scrollview.ResetPosition();
				scrollview.UpdateScrollbars(true);

                return obj;
            });

            // Once every row exists, CreateList is detached from the sub-menu move-end event so
            // that event does not run it again.
            controller.OnCreateFinished = () =>
            {
                Menu.MenuSubRoot.OnMoveEnd -= CreateList;
            };
        }

        void SetEvents()
        {
            //ボタンをセット
            SetBackButtonEvent();
        }

        protected virtual void SetBackButtonEvent()
        {
            buttonBack.callBack = (_, __) =>
            {
                // Taps are ignored while the sub-menu is moving.
                if (Menu.MenuSubRoot.IsMoveMenu())
                {
                    return;
                }

				// Popping exposes the entry below. With a past list on top of detail data, the
				// detail data becomes the top and ReturnProcess goes to the detail screen.
				if (cachedData != null && cachedData.Count > 0)
				{
					PopChache();
				}

                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("CahcedDataStack", cachedData);
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
                
                ReturnProcess();
            };

            buttonBack.enableBack();
        }

        void ReturnProcess()
        {
            Constant.SUB_MENU returnSubMenu = Constant.SUB_MENU.NONE;

            // A missing or empty stack leads to the ranking root, and detail data on top leads to
            // the detail screen. Any other top leaves NONE.
            if (cachedData == null || cachedData.Count <= 0)
            {
                //詳細取得前なので一覧画面に戻る
                returnSubMenu = Constant.SUB_MENU.MENU_SPECIAL_RANKING_ROOT;
            }
            else if (cachedData.Count > 0 && cachedData.Peek() is SCAPI_SpecialRankingStageDetail.RankingList)
            {
                returnSubMenu = Constant.SUB_MENU.MENU_SPECIAL_RANKING_DETAIL;
            }

            ChangeScreen(returnSubMenu, parameters);
        }

        void ParseParameters()
        {
            cachedData = GetParameter<Stack<object>>("CahcedDataStack");
            // The stack top decides the source: detail data supplies the master ID for a fresh
            // request, and a past list is reused as is. With no stack, the ID comes from its own
            // parameter.
            if (cachedData != null && cachedData.Count > 0)
            {
				//通常挑戦
				if (cachedData.Peek() is SCAPI_SpecialRankingStageDetail.RankingList)
                {
					detailData = (SCAPI_SpecialRankingStageDetail.RankingList)cachedData.Peek();
					if (detailData != null)
						rankingMasterID = detailData.RANKING_STAGE_DATA.ranking_master_id;
				}
                else if (cachedData.Peek() is SCAPI_SpecialPastRankingStageList.RankingList)
                {
                    myData = (SCAPI_SpecialPastRankingStageList.RankingList)cachedData.Peek();
                }
            }
            else
            {
                //クエストトップから過去ランキングのパラメータをもらう
                rankingMasterID = GetParameter<int>("RankingMasterID");
            }
        }
    }
}

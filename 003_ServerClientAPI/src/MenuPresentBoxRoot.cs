/*
 * Drives the present-box menu screen, where the player claims gifts one at a time or in bulk.
 * Start registers a handler and requests the present list, and Initialize then rebuilds the scroll
 * list from the shared response data. Each row reports claims back through OnClickAcquireButton,
 * which routes mail, diver and other gifts to different confirmation and capacity checks before it
 * requests the acquire API. The bulk-claim buttons use two flags so that a single click can open
 * up to two confirmation popups in turn and then re-enter itself. Every follow-up popup runs in a
 * coroutine that first waits for the current popup to close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Screen controller for the present box. API success handlers are set on the shared ServerClient
/// API objects just before each request, so whichever handler was set last runs on the next
/// response for that sequence.
/// </summary>
public class MenuPresentBoxRoot : MonoBehaviour
{
    [SerializeField]
    private UIScrollView scrollView;
    [SerializeField]
    private UIGrid grid;
    [SerializeField]
    private ScrollViewController scrollViewController;
    [SerializeField]
    private GameObject presentListPrefab;
    [SerializeField]
    private GameObject presentListMailPrefab;
    [SerializeField]
    private UILabel presentCountLabel;
    [SerializeField]
    private UILabel noticeLabel;
    [SerializeField]
    private GameObject withoutDiverFilter;
    [SerializeField]
    private GameObject receiveAllFilter;
    /// <summary>
    /// Holds the row components that are alive in the grid. Initialize fills it, a successful
    /// single claim removes an entry, and resetInvoke walks it after a drag ends or the last row is
    /// built.
    /// </summary>
    [SerializeField]
    private List<present_list> presentList = new List<present_list>();

    /// <summary>
    /// True once the player has confirmed the bulk-claim limit popup. The next pass through a
    /// bulk-claim method then skips that popup and goes on to the request or to the next check.
    /// Cancelling, or the list being reloaded after a claim, sets it back to false.
    /// </summary>
    private bool isOpenedOverPresentLimitPopup = false;
    /// <summary>
    /// True once the player has accepted the warning that claiming everything will push the diver
    /// count past its cap. It stops that warning from showing a second time when
    /// OnClickAcquireMultipleAllButton re-enters itself.
    /// </summary>
    private bool isOpenedDiverOverAfterAcquirePopup = false;

    private void Awake()
    {
        // The limit notice comes from a message template, with the value 200 filled into its
        // placeholder.
        this.noticeLabel.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_limit_over_info_txt"), 200);
    }

    private void Start()
    {
        // The list handler is registered before the request is sent so the response triggers
        // Initialize. Bulk claims call Start again to reload, which registers this handler once
        // more.
        SCAPI_Base presentBoxListAPI = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.PRESENTBOX_LIST];
        presentBoxListAPI.OnSuccess = () =>
        {
            this.Initialize();
        };
        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PRESENTBOX_LIST);

        // After each scroll drag, every row's ResetInvoke runs.
        this.scrollView.onDragFinished = () => { this.resetInvoke(); };
    }

    private void resetInvoke()
    {
        foreach (var present in this.presentList)
        {
            present.ResetInvoke();
        }
    }

    /// <summary>
    /// Rebuilds the whole list from SCAPI_PresentBoxList.Data. It runs on each PRESENTBOX_LIST
    /// success, so it can run many times in the life of the screen.
    /// </summary>
    private void Initialize()
    {
        // Both the tracked rows and the grid's child objects are cleared first, so a reload
        // through Start does not stack new rows on top of old ones.
        this.presentList.Clear();
        this.DeletePresentList();

        // The badge count and the saved count both come from the list response's total, not from
        // the number of entries in the list.
        this.presentCountLabel.text = SCAPI_PresentBoxList.Data.PRESENT_COUNT.total.ToString();
        SaveData.Data.PresentListCount = SCAPI_PresentBoxList.Data.PRESENT_COUNT.total;

        if (!SCAPI_PresentBoxList.Data.PRESENT_BOX_LIST.Any())
        {
            // プレゼントが無いのでマイページへ戻すポップアップを表示する
            OpenPopup1Button(
                SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_pop_title"),
                SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_pop_no_present_txt"),
                () => { Menu.MenuSubRoot.ChangeMenu(Menu.Display.MY_MYPAGE); }
                );
            // An empty list stops here. No rows are built and the filters below are left as they
            // were, and the popup's only button sends the player to my page.
            return;
        }

        this.scrollViewController.ResetScroll();
        // CreateListStart is given the item count and a factory that is called once per index.
        // Each call must return the row's GameObject.
        this.scrollViewController.CreateListStart(this.scrollViewController.gameObject, SCAPI_PresentBoxList.Data.PRESENT_BOX_LIST.Count, (_, index) =>
        {
            var v = SCAPI_PresentBoxList.Data.PRESENT_BOX_LIST[index];

            var prefab = presentListPrefab;
            // Mail entries use the mail prefab, and every other category uses the normal present
            // prefab.
            if (v.GetPresentCategory() == Constant.PresentBox.PresentCategory.MAIL)
            {
                prefab = presentListMailPrefab;
            }

            // Each row is parented under the grid and wired to OnClickAcquireButton, so a claim
            // click passes back both the response entry and this row's GameObject.
            var prefabObj = this.grid.gameObject.AddChild(prefab);
            var present_list = prefabObj.GetComponent<present_list>();
            present_list.Initialize(v, this.OnClickAcquireButton);
            this.presentList.Add(present_list);
            // The grid is repositioned after every added row, so the layout stays correct however
            // many rows the controller has built so far.
            this.grid.Reposition();
            // The checks are exclusive. With a single entry, index 0 is also the last index, so
            // only ResetPosition runs and resetInvoke is not called here.
            if (index == 0)
            {
                // 一番上にぐるっと回転して一番下の要素が樽のリストの上に表示されるバグへの対応
                this.scrollView.ResetPosition();
            }
            else if (index == SCAPI_PresentBoxList.Data.PRESENT_BOX_LIST.Count - 1)
            {
                this.resetInvoke();
            }

            return present_list.gameObject;
        });


        // The filters below look only at non-mail entries. For example, the entries {mail, diver,
        // diver} give the non-mail set {diver, diver}, which contains nothing other than divers,
        // so only withoutDiverFilter is turned on.
        var categories = SCAPI_PresentBoxList.Data.PRESENT_BOX_LIST.Where(x => x.GetPresentCategory() != Constant.PresentBox.PresentCategory.MAIL);

        // The same condition is used by OnClickAcquireMultipleItemButton to return early, so this
        // filter is shown exactly when that button would do nothing.
        if (!categories.Any(x => x.GetPresentCategory() != Constant.PresentBox.PresentCategory.DIVER))
        {
            this.withoutDiverFilter.SetActive(true);
        }

        // If there are no non-mail entries at all, OnClickAcquireMultipleAllButton returns early.
        // This filter marks that state.
        if (!categories.Any())
        {
            this.receiveAllFilter.SetActive(true);
        }
    }

    private void DeletePresentList()
    {
        // Grid children are destroyed through NGUITools and the grid is then repositioned, so it
        // lays out its remaining children.
        foreach (Transform children in this.grid.GetChildList())
        {
            NGUITools.Destroy(children);
        }
        this.grid.Reposition();
    }

    public void OnClickBackButton()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
        Menu.MenuSubRoot.ChangeMenu(Menu.Display.MY_MYPAGE);
    }

    /// <summary>
    /// Handles a claim from a single row. The acquire success handler is set first so that any path
    /// that later sends PRESENTBOX_ACQUIRE, even after the diver capacity is extended, shows the
    /// right follow-up.
    /// </summary>
    private void OnClickAcquireButton(ServerClientAPI.ResponseData.PresentBoxList present, GameObject presentGameObject)
    {
        SCAPI_Base presentBoxAcquireAPI = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.PRESENTBOX_ACQUIRE];

        // プレゼント受け取り成功時の画面処理
        presentBoxAcquireAPI.OnSuccess = () =>
        {
            // The row is removed from both the tracking list and the scene only if its object
            // still exists. The popup and count update below run either way.
            if (presentGameObject != null)
            {
                // 受け取ったプレゼントの要素を画面から消す
                this.presentList.Remove(presentGameObject.GetComponent<present_list>());
                Destroy(presentGameObject);
            }

            // Mail has its own success popup and returns early, so it never reaches the diver save
            // step or the general popup.
            if (present.GetPresentCategory() == Constant.PresentBox.PresentCategory.MAIL)
            {
                this.OpenMailAcquireSuccessPopup(() =>
                {
                    // The saved count is first set from the list data. updateItem then overwrites
                    // it and the list counts with the values from the acquire response.
                    SaveData.Data.PresentListCount = SCAPI_PresentBoxList.Data.PRESENT_COUNT.total;
                    this.updateItem();
                });
                return;
            }
            else if (present.GetPresentCategory() == Constant.PresentBox.PresentCategory.DIVER)
            {
                // ローカルにダイバーのデータを追加
                SaveData.AddDiver(present.item_id);
            }

            this.OpenPresentAcquireSuccessPopup(() =>
            {
                SaveData.Data.PresentListCount = SCAPI_PresentBoxList.Data.PRESENT_COUNT.total;
                this.updateItem();
            });
        };

        // Divers go through a capacity check and mail is claimed from its viewer popup. Only the
        // remaining categories request the acquire API straight away, passing the present id as a
        // string.
        switch (present.GetPresentCategory())
        {
            case Constant.PresentBox.PresentCategory.DIVER:
                this.OnClickAcquireButton_Diver(present, presentGameObject);
                return;

            case Constant.PresentBox.PresentCategory.MAIL:
                this.OnClickAcquireButton_Mail(present);
                return;
            default:
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PRESENTBOX_ACQUIRE, present.id.ToString());
                break;
        };
    }

    /// <summary>
    /// Checks diver capacity before claiming. If the player is already at the cap, a three-way
    /// popup offers to extend the frame, open the diver list, or open the sell screen in sell mode.
    /// </summary>
    private void OnClickAcquireButton_Diver(ServerClientAPI.ResponseData.PresentBoxList present, GameObject presentGameObject)
    {
        if (SaveData.IsCardMax(isPresent: true, num: 0))
        {
            // The extend choice re-runs OnClickAcquireButton after a successful extension. That
            // re-registers the success handler and checks capacity again instead of requesting the
            // acquire directly.
            this.OpenDiverOverPopup(
                () => this.DiverFrameExtend(
                    () => OnClickAcquireButton(present, presentGameObject)
                    ),
                () => Menu.MenuSubRoot.ChangeMenu(Menu.Display.DIVER_LIST),
                () => { Menu.Instance.bDiversViewSellMode = true; Menu.MenuSubRoot.ChangeMenu(Menu.Display.DIVERSELL, false); }
            );
            return;
        }

        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PRESENTBOX_ACQUIRE, present.id.ToString());
    }

    /// <summary>
    /// Mail is shown first. Only the first button of the viewer sends the acquire request, and the
    /// second button just closes the popup.
    /// </summary>
    private void OnClickAcquireButton_Mail(ServerClientAPI.ResponseData.PresentBoxList present)
    {
        this.OpenViewMailPopup(
            present,
            () => SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PRESENTBOX_ACQUIRE, present.id.ToString()),
            () => { }
            );
    }

    /// <summary>
    /// 一括受け取り
    /// </summary>
    public void OnClickAcquireMultipleItemButton()
    {
        var categories = SCAPI_PresentBoxList.Data.PRESENT_BOX_LIST.Where(x => x.GetPresentCategory() != Constant.PresentBox.PresentCategory.MAIL);
        // Returns when every non-mail entry is a diver, or when there are none, because there is
        // then nothing for this claim to collect.
        if (!categories.Any(x => x.GetPresentCategory() != Constant.PresentBox.PresentCategory.DIVER))
        {
            return;
        }

        var presentBoxAcquireMultipleItemAPI = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.PRESENTBOX_ACQUIRE_ITEMALL];

        // プレゼント受け取り成功時の画面処理
        presentBoxAcquireMultipleItemAPI.OnSuccess = () =>
        {
            // ユーザを再取得する
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PLAYER_INFO);
            // 金庫情報を再取得する
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GALLEREX_BANK_INFO);
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_SUMMARY_INFOMATION);
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_LIST);
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.CUSTOM_SKILL_LIST);
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_ITEM_LIST);

            SCAPI_Base presentBoxListAPI = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.PRESENTBOX_LIST];
            presentBoxListAPI.OnSuccess = () =>
            {
                // This handler unregisters itself before doing anything, so a later list response
                // only runs whatever handler was set after it. Start, for example, sets its own.
                presentBoxListAPI.OnSuccess = null;
                SaveData.Data.PresentListCount = SCAPI_PresentBoxList.Data.PRESENT_COUNT.total;
                // Once the player closes the result popup, the screen goes to my page if the box
                // is now empty. Otherwise the flag is reset and Start reloads and rebuilds the
                // list.
                this.OpenPresentAcquireItemSuccessPopup(() =>
                {
                    if (!SCAPI_PresentBoxList.Data.PRESENT_BOX_LIST.Any())
                    {
                        Menu.MenuSubRoot.ChangeMenu(Menu.Display.MY_MYPAGE);
                    }
                    else
                    {
                        // 限界になるまで受け取り可能な状態へ戻す
                        this.isOpenedOverPresentLimitPopup = false;
                        this.Start();
                    }
                });
            };
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PRESENTBOX_LIST);
        };

        if (!this.isOpenedOverPresentLimitPopup)
        {
            // The confirmation shows not_card, the number of non-card presents, which is the part
            // this button claims.
            this.OpenPresentAcquireMultiPopup(SCAPI_PresentBoxList.Data.PRESENT_COUNT.not_card,
                () =>
                {
                    this.isOpenedOverPresentLimitPopup = true;
                    this.OnClickAcquireMultipleItemButton();
                },
                () =>
                {
                    this.isOpenedOverPresentLimitPopup = false;
                }
                );
            return;
        }

        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PRESENTBOX_ACQUIRE_ITEMALL);
    }

    /// <summary>
    /// 一括すべて受け取り
    /// </summary>
    public void OnClickAcquireMultipleAllButton()
    {
        var categories = SCAPI_PresentBoxList.Data.PRESENT_BOX_LIST.Where(x => x.GetPresentCategory() != Constant.PresentBox.PresentCategory.MAIL);
        // Returns when the box holds only mail, or nothing at all.
        if (!categories.Any())
        {
            return;
        }

        var presentBoxAcquireMultipleAllAPI = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.PRESENTBOX_ACQUIRE_ALL];

        // プレゼント受け取り成功時の画面処理
        presentBoxAcquireMultipleAllAPI.OnSuccess = () =>
        {
            // ユーザを再取得する
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PLAYER_INFO);
            // 金庫情報を再取得する
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GALLEREX_BANK_INFO);
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_SUMMARY_INFOMATION);
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_LIST);
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.CUSTOM_SKILL_LIST);
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_HISTORY);
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_ITEM_LIST);

            SCAPI_Base presentBoxListAPI = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.PRESENTBOX_LIST];
            // This list handler stays registered after it runs, unlike the one in the item-only
            // path.
            presentBoxListAPI.OnSuccess = () =>
            {
                SaveData.Data.PresentListCount = SCAPI_PresentBoxList.Data.PRESENT_COUNT.total;
                // Closing the result popup leads back to my page when the box is empty. Otherwise
                // both confirmation flags are reset and Start reloads the list, so the next bulk
                // claim asks again.
                this.OpenPresentAcquireAllSuccessPopup(() =>
                {
                    if (!SCAPI_PresentBoxList.Data.PRESENT_BOX_LIST.Any())
                    {
                        Menu.MenuSubRoot.ChangeMenu(Menu.Display.MY_MYPAGE);
                    }
                    else
                    {
                        // 限界になるまで受け取り可能な状態へ戻す
                        this.isOpenedOverPresentLimitPopup = false;
                        this.isOpenedDiverOverAfterAcquirePopup = false;
                        this.Start();
                    }
                });
            };
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PRESENTBOX_LIST);
        };

        // すべて受け取りの場合はプレゼントカウントで判定する
        if (!this.isOpenedOverPresentLimitPopup)
        {
            // This popup shows the total count rather than not_card, because this path claims card
            // and non-card presents alike.
            this.OpenPresentAcquireMultiPopup(SCAPI_PresentBoxList.Data.PRESENT_COUNT.total,
                () =>
                {
                    this.isOpenedOverPresentLimitPopup = true;
                    this.OnClickAcquireMultipleAllButton();
                },
                () =>
                {
                    this.isOpenedOverPresentLimitPopup = false;
                    this.isOpenedDiverOverAfterAcquirePopup = false;
                }
                );
            return;
        }
        else if (SCAPI_PresentBoxList.Data.PRESENT_COUNT.card > 0 && SaveData.IsCardMax(isPresent: true, num: 0))
        {
            // ダイバー枠上限
            this.OpenDiverOverPopup(
                () => this.DiverFrameExtend(
                    () => OnClickAcquireMultipleAllButton()
                    ),
                () => Menu.MenuSubRoot.ChangeMenu(Menu.Display.DIVER_LIST),
                () => { Menu.Instance.bDiversViewSellMode = true; Menu.MenuSubRoot.ChangeMenu(Menu.Display.DIVERSELL, false); }
            );
            return;
        }
        else if (SaveData.IsCardMax(isPresent: true, num: SCAPI_PresentBoxList.Data.PRESENT_COUNT.card) && !this.isOpenedDiverOverAfterAcquirePopup)
        {
            // すべて受け取り実行後にダイバー枠上限超過する
            this.OpenDiverOverAfterAcquirePopup(
                () =>
                {
                    this.isOpenedDiverOverAfterAcquirePopup = true;
                    this.OnClickAcquireMultipleAllButton();
                },
                () =>
                {
                    // Cancelling the warning resets both flags, so the next press starts over from
                    // the count popup.
                    this.isOpenedOverPresentLimitPopup = false;
                    this.isOpenedDiverOverAfterAcquirePopup = false;
                }
                );
            return;
        }

        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PRESENTBOX_ACQUIRE_ALL);
    }

    /// <summary>
    /// Extends the diver frame by one of three routes. If the frame is already at its maximum, only
    /// an info popup is shown. If the player holds DC, the drop-consuming purchase is offered.
    /// Otherwise the player is sent to the DC shop.
    /// </summary>
    private void DiverFrameExtend(Action callback)
    {
        if (SaveData.IsCardFrameMax(SaveData.DIVER_FRAME_BUY_NUM))
        {
            this.OpenDiverFrameMaxPopupPopup(
                () => { }
                );
            return;
        }

        // Only the drop-consuming route passes the callback on. The shop route leaves this screen
        // without resuming the claim that started the flow.
        if (SaveData.GetDCNum() > 0)
        {
            // DIVER枠拡張 ドロップ消費式
            this.OpenDiverFrameBuy_UseDropPopup(
                () => this.DiverFrameExtendUseDrop(
                    () => callback.Call()
                    ),
                () => { }
                );
            return;
        }

        // DIVER枠拡張 ドロップ購入・購入ページへの誘導
        this.OpenDiverFrameBuy_BuyDropPopup(
            () =>
            {
                Menu.Instance.bShopDCMode = true;
                Menu.MenuSubRoot.ChangeMenu(Menu.Display.SHOP_DC, false);
            },
            () => { }
            );
    }

    /// <summary>
    /// Sends SHOP_DIVER_WAKU after setting its success handler. The callback that resumes the claim
    /// runs only when the player closes the success popup.
    /// </summary>
    private void DiverFrameExtendUseDrop(Action callback)
    {
        SCAPI_Base shopDiverWaku = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.SHOP_DIVER_WAKU];

        // 枠拡張成功時の画面処理
        shopDiverWaku.OnSuccess = () =>
        {
            this.OpenDiverFrameBuySuccessPopup(
                () =>
                {
                    callback.Call();
                }
                );
            return;
        };
        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SHOP_DIVER_WAKU);
    }

    /// <summary>
    /// Shows a mail's subject and message, with tags in the message turned into line breaks, in the
    /// popup layout that wraps long text. The delete button uses callback1 and the close button
    /// uses callback2.
    /// </summary>
    private IEnumerator ViewMailPopup(ServerClientAPI.ResponseData.PresentBoxList present, Action callback1, Action callback2)
    {
        // Every popup coroutine waits for PopupCloseWait first. The button handlers below run
        // their action before calling ClosePopup, and this wait lets that close finish before the
        // next popup opens.
        yield return StartCoroutine(Menu.MenuSubRoot.PopupCloseWait());
        this.OpenPopup2ButtonVariable(
            present.present_subject,
            present.present_message.ReplaceTagToBR(),
            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_direct_message_delete"), callback1,
            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_direct_message_close"), callback2
            );
        yield return null;
    }

    private void OpenViewMailPopup(ServerClientAPI.ResponseData.PresentBoxList present, Action callback1, Action callback2)
    {
        // Each Open...Popup wrapper just starts its coroutine and returns straight away, so the
        // code after the call runs before the popup appears.
        StartCoroutine(this.ViewMailPopup(present, callback1, callback2));
    }

    private IEnumerator PresentAcquireSuccess(Action callback)
    {
        yield return StartCoroutine(Menu.MenuSubRoot.PopupCloseWait());
        string title = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_pop_title");
        string desc = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_pop_recieve_present_txt");
        this.OpenPopup1Button(title, desc, callback);

        // The grid is repositioned here, after the claimed row was destroyed in the acquire
        // success handler, so the remaining rows close the gap.
        this.grid.Reposition();

        yield return null;
    }

    private void OpenPresentAcquireSuccessPopup(Action callback)
    {
        StartCoroutine(this.PresentAcquireSuccess(callback));
    }

    private IEnumerator MailAcquireSuccess(Action callback)
    {
        yield return StartCoroutine(Menu.MenuSubRoot.PopupCloseWait());
        // The mail success path waits an extra half second after the previous popup has closed,
        // before its own popup appears.
        yield return new WaitForSeconds(0.5f);
        string title = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_pop_title");
        string desc = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_pop_recieve_direct_message_txt");
        this.OpenPopup1Button(title, desc, callback);

        this.grid.Reposition();

        yield return null;
    }

    private void OpenMailAcquireSuccessPopup(Action callback)
    {
        StartCoroutine(this.MailAcquireSuccess(callback));
    }

    private IEnumerator PresentAcquireItemSuccess(Action callback)
    {
        yield return StartCoroutine(Menu.MenuSubRoot.PopupCloseWait());
        string title = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_pop_title");
        // The item bulk-claim result uses its own message key, separate from the single-claim and
        // claim-all results.
        string desc = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_pop_recieve_present_10_txt");
        this.OpenPopup1Button(title, desc, callback);
        yield return null;
    }

    private void OpenPresentAcquireItemSuccessPopup(Action callback)
    {
        StartCoroutine(this.PresentAcquireItemSuccess(callback));
    }

    private IEnumerator PresentAcquireAllSuccess(Action callback)
    {
        yield return StartCoroutine(Menu.MenuSubRoot.PopupCloseWait());
        string title = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_pop_title");
        string desc = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_pop_recieve_present_all_txt");
        this.OpenPopup1Button(title, desc, callback);
        yield return null;
    }

    private void OpenPresentAcquireAllSuccessPopup(Action callback)
    {
        StartCoroutine(this.PresentAcquireAllSuccess(callback));
    }

    private IEnumerator DiverFrameBuySuccess(Action callback)
    {
        yield return StartCoroutine(Menu.MenuSubRoot.PopupCloseWait());
        string title = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_extend_diver_title");
        // The extension message shows SaveData.Data.CardMax, read when this coroutine runs, after
        // the extend request has succeeded.
        string desc = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_extend_diver_txt"), SaveData.Data.CardMax);
        this.OpenPopup1ButtonSmall(title, desc, callback);
        yield return null;
    }

    private void OpenDiverFrameBuySuccessPopup(Action callback)
    {
        StartCoroutine(this.DiverFrameBuySuccess(callback));
    }

    private IEnumerator DiverFrameBuy_UseDrop(Action callback1, Action callback2)
    {
        yield return StartCoroutine(Menu.MenuSubRoot.PopupCloseWait());
        string title = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_diver_frame_buy_title");
        string desc = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_diver_frame_use_drop_txt");
        // An empty second label leaves that button with whatever default text the popup already
        // has, because OpenPopup2Button only sets non-empty labels.
        this.OpenPopup2Button(
            title, desc,
            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_use_drop_btn"), callback1,
            string.Empty, callback2
            );
        yield return null;
    }

    private void OpenDiverFrameBuy_UseDropPopup(Action callback1, Action callback2)
    {
        StartCoroutine(this.DiverFrameBuy_UseDrop(callback1, callback2));
    }

    private IEnumerator DiverFrameBuy_BuyDrop(Action callback1, Action callback2)
    {
        yield return StartCoroutine(Menu.MenuSubRoot.PopupCloseWait());
        string title = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_diver_frame_buy_title");
        string desc = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_diver_frame_buy_drop_txt");
        this.OpenPopup2Button(
            title, desc,
            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_go_to_shop_btn"), callback1,
            string.Empty, callback2
            );
        yield return null;
    }

    private void OpenDiverFrameBuy_BuyDropPopup(Action callback1, Action callback2)
    {
        StartCoroutine(this.DiverFrameBuy_BuyDrop(callback1, callback2));
    }

    private IEnumerator DiverFrameMaxPopup(Action callback)
    {
        yield return StartCoroutine(Menu.MenuSubRoot.PopupCloseWait());
        string title = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_error_diver_count_over_title");
        string desc = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_error_diver_count_over_txt");
        this.OpenPopup1ButtonSmall(title, desc, callback);
        yield return null;
    }

    private void OpenDiverFrameMaxPopupPopup(Action callback)
    {
        StartCoroutine(this.DiverFrameMaxPopup(callback));
    }

    private IEnumerator DiverOverPopup(Action callback1, Action callback2, Action callback3)
    {
        yield return StartCoroutine(Menu.MenuSubRoot.PopupCloseWait());
        string title = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_error_diver_count_over_title");
        // The over-cap message shows the excess count taken from GetCardOverNum.
        string desc = string.Format(
            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_error_diver_count_over_txt"),
            SaveData.GetCardOverNum()
            );
        this.OpenPopup3Button(title, desc,
            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_pop_extend_btn"), callback1,
            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_pop_intension_btn"), callback2,
            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_pop_sell_btn"), callback3
            );
        yield return null;
    }

    private void OpenDiverOverPopup(Action callback1, Action callback2, Action callback3)
    {
        StartCoroutine(this.DiverOverPopup(callback1, callback2, callback3));
    }

    private IEnumerator PresentAcquireMulti(int acquireCount, Action callback1, Action callback2)
    {
        yield return StartCoroutine(Menu.MenuSubRoot.PopupCloseWait());
        // acquireCount is filled into the limit message. It is not_card for the item claim and
        // total for the claim-all.
        string desc = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_receive_over_limit_txt"), acquireCount);
        // Passing empty strings keeps the popup's default title and button labels. callback1 is
        // the confirming button and callback2 the cancelling one.
        this.OpenPopup2Button(string.Empty, desc, string.Empty, callback1, string.Empty, callback2);
        yield return null;
    }

    private void OpenPresentAcquireMultiPopup(int acquireCount, Action callback1, Action callback2)
    {
        StartCoroutine(this.PresentAcquireMulti(acquireCount, callback1, callback2));
    }

    private IEnumerator DiverOverAfterAcquire(Action callback1, Action callback2)
    {
        yield return StartCoroutine(Menu.MenuSubRoot.PopupCloseWait());
        string desc = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_receive_over_limit_diver_txt");
        this.OpenPopup2Button(string.Empty, desc, string.Empty, callback1, string.Empty, callback2);
        yield return null;
    }

    private void OpenDiverOverAfterAcquirePopup(Action callback1, Action callback2)
    {
        StartCoroutine(this.DiverOverAfterAcquire(callback1, callback2));
    }

    /// <summary>
    /// The single-button popup builders share one pattern: play the OK sound, open a popup layout
    /// by index, set the texts, wire a button that plays the sound, runs its action and then
    /// closes, and finally enable the back behaviour on the first button.
    /// </summary>
    private void OpenPopup1Button(string title, string description, Action onClickButton)
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
        var pop = Menu.MenuSubRoot.OpenPopup(4);

        pop.m_title.text = title;
        pop.m_description.text = description;

        pop.SetButtonCallback(0, () =>
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            // The action runs before ClosePopup. Any popup it opens must therefore wait for the
            // close, which is why every follow-up goes through a coroutine.
            onClickButton.Call();
            Menu.MenuSubRoot.ClosePopup();
        });

        pop.m_button1.enableBack();
    }

    private void OpenPopup1ButtonSmall(string title, string description, Action onClickButton)
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
        // Uses a different layout index from OpenPopup1Button but wires the button the same way.
        var pop = Menu.MenuSubRoot.OpenPopup(10);

        pop.m_title.text = title;
        pop.m_description.text = description;

        pop.SetButtonCallback(0, () =>
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            onClickButton.Call();
            Menu.MenuSubRoot.ClosePopup();
        });

        pop.m_button1.enableBack();
    }

    private void OpenPopup2Button(string title, string description, string button1Text, Action onClickButton1, string button2Text, Action onClickButton2)
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
        var pop = Menu.MenuSubRoot.OpenPopup(5);
        pop.m_title.text = title;
        pop.m_description.text = description;
        // An empty or null label keeps the layout's existing button text instead of clearing it.
        if (!string.IsNullOrEmpty(button1Text)) pop.SetButtonText(0, button1Text);
        if (!string.IsNullOrEmpty(button2Text)) pop.SetButtonText(1, button2Text);
        pop.SetButtonCallback(0, () =>
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            onClickButton1.Call();
            Menu.MenuSubRoot.ClosePopup();
        });
        pop.SetButtonCallback(1, () =>
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            onClickButton2.Call();
            Menu.MenuSubRoot.ClosePopup();
        });

        pop.m_button1.enableBack();
    }

    private void OpenPopup2ButtonVariable(string title, string description, string button1Text, Action onClickButton1, string button2Text, Action onClickButton2)
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
        var pop = Menu.MenuSubRoot.OpenPopup(13);
        pop.m_title.text = title;
        // The raw description is stored on the popup, and the visible label gets the text after it
        // passes through the label's Japanese hyphenation.
        pop.text = description;

        pop.m_description.text = pop.m_description.JapaneseHyphenationLabel(description);

        if (!string.IsNullOrEmpty(button1Text)) pop.SetButtonText(0, button1Text);
        if (!string.IsNullOrEmpty(button2Text)) pop.SetButtonText(1, button2Text);
        pop.SetButtonCallback(0, () =>
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            onClickButton1.Call();
            Menu.MenuSubRoot.ClosePopup();
        });
        pop.SetButtonCallback(1, () =>
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            onClickButton2.Call();
            Menu.MenuSubRoot.ClosePopup();
        });

        pop.m_button1.enableBack();
    }

    private void OpenPopup3Button(string title, string description, string button1Text, Action onClickButton1, string button2Text, Action onClickButton2, string button3Text, Action onClickButton3)
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
        var pop = Menu.MenuSubRoot.OpenPopup(6);
        pop.m_title.text = title;
        pop.m_description.text = description;
        // All three labels are set with no empty check, so callers must always pass real text.
        pop.SetButtonText(0, button1Text);
        pop.SetButtonText(1, button2Text);
        pop.SetButtonText(2, button3Text);
        pop.SetButtonCallback(0, () =>
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            onClickButton1.Call();
            Menu.MenuSubRoot.ClosePopup();
        });
        pop.SetButtonCallback(1, () =>
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            onClickButton2.Call();
            Menu.MenuSubRoot.ClosePopup();
        });
        pop.SetButtonCallback(2, () =>
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            onClickButton3.Call();
            Menu.MenuSubRoot.ClosePopup();
        });

        pop.m_button1.enableBack();
        // The close button only closes the popup and runs none of the three actions.
        pop.SetCloseButtonCallback(() =>
        {
            Menu.MenuSubRoot.ClosePopup();
        });
    }

    /// <summary>
    /// プレゼントボックスの所持数を更新して反映させる
    /// </summary>
    private void updateItem()
    {
        // Counts come from the acquire response. total, card and not_card are copied into the list
        // data because the bulk claim popups read those fields.
        SaveData.Data.PresentListCount = SCAPI_PresentBoxAcquire.Data.PRESENT_COUNT.total;
        this.presentCountLabel.text = SCAPI_PresentBoxAcquire.Data.PRESENT_COUNT.total.ToString();

        // All three counters are copied, so a later bulk claim shows correct totals and card
        // counts without reloading the list.
        SCAPI_PresentBoxList.Data.PRESENT_COUNT.total = SCAPI_PresentBoxAcquire.Data.PRESENT_COUNT.total;
        SCAPI_PresentBoxList.Data.PRESENT_COUNT.not_card = SCAPI_PresentBoxAcquire.Data.PRESENT_COUNT.not_card;
        SCAPI_PresentBoxList.Data.PRESENT_COUNT.card = SCAPI_PresentBoxAcquire.Data.PRESENT_COUNT.card;
        // プレゼント0ならマイページに戻る
        if (SCAPI_PresentBoxAcquire.Data.PRESENT_COUNT.total == 0)
        {
            // A total of zero leaves the screen. Any other total keeps the rows already shown,
            // without fetching the list again.
            Menu.MenuSubRoot.ChangeMenu(Menu.Display.MY_MYPAGE);
        }
    }
}

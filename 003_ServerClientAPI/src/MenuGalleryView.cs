/*
 * Builds the diver gallery screen as a grid of face icons, one per diver whose master data places
 * it in the gallery, with unobtained divers passed on as ID -1. Update drives a small sequencer.
 * SELECT first runs InitGallerySelect, which fills gallery_lists and the parallel get_diver_list,
 * starts the scroll list, and then parks the screen in WAITE for a fixed count before it returns
 * to SELECT with SubSeq 1. Each icon's button reports 10 plus its list index, so selectCallback
 * can map a tap back to get_diver_list and open that diver's profile. The back button reports 0
 * and returns to the home menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuGalleryView : MonoBehaviour
{
    /// <summary>
    /// Values are stored in the int fields Seq and BackSeq; Update handles only WAITE, ERROR and
    /// SELECT, so END leaves the screen idle. DIVER_ST matches the offset of 10 added to icon
    /// button parameters.
    /// </summary>
    public enum G_SEQ
    {
        ERROR = -2,
        WAITE = -1,
        SELECT = 0,
        DIVER_ST = 10,
        END = 99999
    }
    
    /// <summary>
    /// One gallery slot: orderNO is the master gallery order number shown on the icon, and diverID
    /// is -1 when the diver has not been obtained.
    /// </summary>
    public class GalleryInfo
    {
        public int diverID = -1;
        public int orderNO = -1;
    }

    /// <summary>
    /// Current G_SEQ value; BackSeq is where WAITE returns once WaitCount drops below zero.
    /// </summary>
    int Seq;
    int BackSeq;
    /// <summary>
    /// SubSeq within SELECT: 0 runs InitGallerySelect, 1 accepts taps and refreshes scrollbars, and
    /// 2 (set by a parameter of -2) stops both.
    /// </summary>
    int SubSeq;
    int WaitCount;

    GameObject faceIcon;

	[SerializeField] UIScrollView scrollView;
	[SerializeField] GameObject container;
	[SerializeField] UIWidget widget;

	/// <summary>
	/// Grid layout used by listPos: five columns, 120 apart horizontally and 150 down per row,
	/// starting at (-256, -80).
	/// </summary>
	int grid_x = 5;
	float grid_dx = 120.0f;
	float grid_dy = -150.0f;
	float grid_sx = -256.0f;
	float grid_sy = -80.0f;

	/// <summary>
	/// Running index of the next entry to create; callbackCreateGalleryList uses it instead of its
	/// own index argument, so it must be reset to 0 before each list build.
	/// </summary>
	int galleryCount = 0;
    List<GameObject> divers = new List<GameObject>();
    /// <summary>
    /// Same order and length as gallery_lists, one diver ID per slot (-1 when unobtained);
    /// selectCallback indexes it with the button parameter minus 10.
    /// </summary>
    List<int> get_diver_list = new List<int>();
    private List<GalleryInfo> gallery_lists = new List<GalleryInfo>();

    private void Awake()
    {
        Seq = 0;
        SubSeq = 0;
        WaitCount = 0;
        galleryCount = 0;
    }

    void Start()
    {
        // Face icon prefab, instantiated once per gallery entry in setDiver.
        faceIcon = (UnityEngine.GameObject)Resources.Load("menu/menu_common/faceicon_for_list_v2");

        Seq = (int)G_SEQ.SELECT;
    }

    // Update is called once per frame
    void Update()
    {
        switch (Seq)
        {
        case (int)G_SEQ.WAITE:
        {
            // Counts down before testing, so SetWait with 30 stays in WAITE for 31 Update calls
            // before Seq returns to BackSeq.
            if ((--WaitCount) < 0)
            {
                Seq = BackSeq;
                WaitCount = 0;
            }
        }
        break;
        case (int)G_SEQ.ERROR:
            break;
        case (int)G_SEQ.SELECT:
        {
            UpdateGallerySelect(); 
        }
        break;
        }
    }

    private void InitGallerySelect()
    {
        ButtonObject buttonObj;
        GameObject rootobj = this.gameObject;
        GameObject obj = rootobj.transform.Find("scroll_offset/scroll").gameObject;

        buttonObj = rootobj.transform.Find("btn_back").GetComponent<ButtonObject>();
        if (buttonObj != null)
        {
            // Parameter 0 is the back action handled in selectCallback.
            buttonObj.callBackParam = 0;
            buttonObj.callBack = new ButtonObject.callbackButton(selectCallback);
            buttonObj.callBackTap = new ButtonObject.callbackButton(selectCallbackTap);
            buttonObj.enableBack();
        }

		//-----
		MenuUtil.LabelText(this.gameObject, "title/title_bg/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ms_title_gallery")) ;

		//--- ロード済みのダイバーID_LIST生成用
		get_diver_list.Clear();

		//--- 表示
		ScrollViewController cScrollViewController = obj.GetComponent<ScrollViewController>();
		cScrollViewController.firstSetNum = 20;
		// setGalleryList appends to get_diver_list without clearing it, so the Clear above keeps
		// it aligned with gallery_lists; galleryCount is reset so creation restarts at entry 0.
		galleryCount = 0;
        setGalleryList();
        int total = gallery_lists.Count;

        if (total > 0)
        {
			// Hands the list controller the entry count, the per-entry creation callback and
			// listPos for layout; with no entries nothing is created.
			cScrollViewController.CreateListStart(container, total,
                callbackCreateGalleryList,
				listPos);
        }

        //--- ダイバー登録
        GameObject sideScrollRoot = GameObject.Find("menu_sub_root/scroll_side");
        // The side profile scroller is optional; when it is missing only the gallery grid is
        // built, and when present it gets the same IDs, including -1 entries.
        if (sideScrollRoot != null)
        {
	        DiverProfileScroller sideScrollCtl = sideScrollRoot.GetComponent<DiverProfileScroller>();
	        sideScrollCtl.CreateList(get_diver_list);
	    }
		
        // SubSeq becomes 1 here, but selectCallback ignores taps while Seq is WAITE, so input
        // opens only after the wait.
        SetWait(this.Seq, 30);
        SubSeq++;
    }

    // set gallery list
    private void setGalleryList()
    {
        gallery_lists.Clear();

        // Refreshes the saved list of obtained divers before it is checked below.
        SaveData.UpdateGetDiverList();

        foreach (var item in SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets)
        {
            int diverID = item.Key;
            int gallery_sort_id = -1;   // ギャラリーにのせる順番
            DiversData.DiverData data = item.Value;
            if (data != null)
            {
                // ギャラリーリストから除外
                if (data.gallary_type == 0 && data.gallary_order_no > 0)
                {
                    // Only divers with gallary_type 0 and a positive gallary_order_no reach here;
                    // entries are added in DiverSets enumeration order and are not sorted by order
                    // number.
                    gallery_sort_id = data.gallary_order_no;

                    // 表示IDが入手リストにあるか確認 なければ発見情報を非表示にするようにする
                    if (SaveData.Data.get_diver_list.Find(x => x == diverID) == 0)
                    {
                        // Find returns the match, or 0 when absent, so a 0 result marks the diver
                        // as unobtained and the slot keeps only its order number.
                        diverID = -1;
                    }

                    // 表示リストデータを作成
                    if (gallery_sort_id > 0)
                    {
                        GalleryInfo gallery_info = new GalleryInfo();
                        gallery_info.orderNO = gallery_sort_id;
                        gallery_info.diverID = diverID;
                        gallery_lists.Add(gallery_info);

                        //--- 全ダイバーの中から、表示予定のダイバーリストを作成(old community と共通で使るようになっているため、)
                        get_diver_list.Add(diverID);
                    }
                }
            }
        }
    }

    // リストの位置を指定
    private Vector3 listPos(int num)
    {
        // Example: num 7 gives column 2 and row 1, so the position is (-16, -230, 0).
        int x = num % grid_x;
        int y = num / grid_x;
 
        return new Vector3(x * grid_dx + grid_sx, y * grid_dy + grid_sy, 0.0f);
    }

    // テーブル生成
	private GameObject callbackCreateGalleryList(GameObject parent, int index)
    {
        GameObject obj = null;

        {
            // Offset 10 is DIVER_ST; button parameters become 10, 11, 12 and so on, so they never
            // collide with 0 used by the back button.
            int offset = 10;

			obj = setDiver( parent, listPos(galleryCount), gallery_lists[galleryCount].diverID, galleryCount, gallery_lists[galleryCount].orderNO, offset);
            //--- リストの終了番号の記録
            divers.Add(obj);
        }
        galleryCount++;

        return obj;
    }

    // ギャラリーリストの解放
    private void releaseDiverList()
    {
        // Destroys every icon recorded by callbackCreateGalleryList and clears the ID list so a
        // rebuild starts empty.
        for (int i = 0; i < divers.Count; i++)
        {
            Destroy(divers[i]);
        }
        divers.Clear();
        get_diver_list.Clear();
    }

    // ギャラリーリストの添付
    private GameObject setDiver(GameObject listView, Vector3 pos, int diverID, int index, int orderNo, int offsetIndex)
    {
        // ギャラリーを１人アイコンのみで表示するようにする

        GameObject obj = NGUITools.AddChild(listView, faceIcon);

        MenuFaceIcon obj_face = obj.GetComponent<MenuFaceIcon>();

        // ボタン設定
        ButtonObject btn = obj.GetComponent<ButtonObject>();
        if (btn != null)
        {
            // The button parameter encodes the entry index; selectCallback subtracts 10 to recover
            // it.
            btn.callBackParam = offsetIndex + index;
            btn.callBack = new ButtonObject.callbackButton(selectCallback);
            btn.callBackTap = new ButtonObject.callbackButton(selectCallbackTap);
        }

        obj_face.Position(pos);

        // ダイバーの状態を設定
        obj_face.SetFaceIconDiverID(diverID);
        obj_face.SetActiveUse(false);
        obj_face.SetActiveNotUse(false);
        obj_face.SetGalleryNumber(orderNo);

        // スクロールバーのサイズを調整
        int dx = Mathf.Abs((int)pos.y);
        int half = Mathf.Abs((int)grid_dy) / 2;
        // Content height grows with each icon: for the row at y = -230 it becomes 230 + 75 = 305,
        // so the last row created sets the final scroll extent.
        widget.SetDimensions(600, dx + half);
        scrollView.UpdateScrollbars(true);

        return obj;
    }

    // ギャラリー選択
    private void UpdateGallerySelect()
    {
        switch (SubSeq)
        {
        case 0:
            InitGallerySelect();
            break;
        case 1:
            {
                // Refreshed every frame while SubSeq stays 1; SubSeq 2 has no case, which stops
                // this.
                scrollView.UpdateScrollbars(true);
            }
            break;
        }
    }

    // 選択時にコール
    private void selectCallback(int idx, int param)
    {
        // 遷移中の連続クリックなどを回避
        if (Seq == (int)G_SEQ.WAITE)
        {
            return;
        }

        // A parameter of -2 moves SubSeq from 1 to 2, which ends the per-frame scrollbar refresh
        // and blocks the selections below.
        if (param == -2)
        {
            // ドラッグスクロール終了時に自動スクロールをさせるための
            // エフェクト終了待機用
            if (SubSeq == 1)
            {
                SubSeq++;
            }
        }

        if (param >= 0 && param < 99999)
        {
            // 処理通過待ちられなくする
            if (SubSeq == 1)
            {
                // Parameter 0 is back and 10 or above maps to a gallery entry; 1 through 9 do
                // nothing.
                if (param == 0)
                {
                    ChangeScreen("back_to_menu");
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
                }
                else
                    if (param >= 10 && param < 99999)
                    {
                        int idx_sub = param - 10;

                        // Unobtained slots (-1) open no profile, but the sound below still plays.
                        if ( get_diver_list[idx_sub] != -1 )
                        {
                            //--- 指定されたダイバーIDのPROFILE画面へ
                            Menu.MenuSubRoot.OpenProfileDiverID(
                                get_diver_list[idx_sub],
                                true);
                        }

                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
                    }
            }
        }
    }

    // タップで確定として呼び出し処理
    private void selectCallbackTap(int idx, int param)
    {
        //--- 移動許可が出るまで、移動不可
        if (Menu.MenuSubRoot.IsMoveMenu() ||
	        Menu.MenuSubRoot.IsPopupActive())
	    {
            return;
        }

        // 遷移中の連続クリックなどを回避
        if (Seq == (int)G_SEQ.WAITE)
        {
            return;
        }
    }

    // シーケンサの処理待ち設定
    private void SetWait(int nextSeq, int Count)
    {
        // Callers pass the sequence to resume; InitGallerySelect passes SELECT, so the sequencer
        // continues with SubSeq 1 after the wait.
        WaitCount = Count;
        BackSeq = nextSeq;
        Seq = (int)G_SEQ.WAITE;
    }

    // メニュー遷移処理
    private void ChangeScreen(string tag)
    {
        // 遷移中の連続クリックなどを回避
        if (Seq == (int)G_SEQ.WAITE)
        {
            return;
        }

        if (tag == "back_to_menu")
        {
            //--- メニュー「ホーム」へ
            Menu.MenuSubRoot.ChangeMenu(
                (int)Menu.MENU_SUB_ID.MENU_HOME, false);
            
            // END has no case in Update, so the sequencer does nothing further after leaving.
            Seq = (int)G_SEQ.END;
            SubSeq = 0;
        }
    }

}

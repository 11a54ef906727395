/*
 * Lists the cross-promotion campaigns. Start requests the app list, then builds one CroProAppItem
 * per entry through ScrollViewController, with its visibility check turned off for this build. The
 * label saying no campaign is open stays until the first row is created. Back returns to the
 * CROPRO menu.
 */
using UnityEngine;
using System.Collections;

public class MenuCroProList : MonoBehaviour
{
    #region Inspector

    [SerializeField]
    private UIScrollView scrollView;

    [SerializeField]
    private UITable table;

    [SerializeField]
    private ScrollViewController scrollViewController;

    [SerializeField]
    private GameObject itemPrefab;

    [SerializeField]
    private UILabel openCampaignNothingLabel;

    #endregion

    // Use this for initialization
    private void Start()
    {
        StartCoroutine(CreateView());
    }

    private IEnumerator CreateView()
    {
        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.CROPRO_APP_LIST);
        yield return new WaitWhile(SingletonMonoBehaviour<ServerClient>.Instance.IsBusy);

        table.Reposition();
        scrollView.ResetPosition();

        // Set before CreateListStart so the build that follows uses it.
        scrollViewController.CheckVisibleOnListCreate = false;
        scrollViewController.CreateListStart(this.scrollView.gameObject,
                                              SCAPI_CroProAppList.Data.CROPRO_APP_INFO.Count,
                                              (parent, index) =>
        {
            // An index past the end of the current list returns null, so no row is made for it.
            if (SCAPI_CroProAppList.Data.CROPRO_APP_INFO.Count > index)
            {
                var info = SCAPI_CroProAppList.Data.CROPRO_APP_INFO[index];
                var go = NGUITools.AddChild(parent, itemPrefab);
                var itemComp = go.GetComponent<CroProAppItem>();
                itemComp.SetItemData(info);

                // The table and scroll position are refreshed after each row, not once at the end.
                table.Reposition();
                scrollView.ResetPosition();
                openCampaignNothingLabel.gameObject.SetActive(false);
                return go;
            }
            return null;
        });
    }

    public void OnClickBackButton()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
        Menu.MenuSubRoot.ChangeMenu(Menu_New.MENU_ID.CROPRO);
    }
}

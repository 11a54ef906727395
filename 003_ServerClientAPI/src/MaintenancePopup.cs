/*
 * Maintenance notice driven by the maintenance API data. OpenPopup loads the optional image and
 * shows the popup through a switch animator flag, and the official site button opens its URL
 * externally. The support button hides the popup and opens an in-app web view; that view's close
 * button destroys the view and reopens this popup.
 */
using UnityEngine;

public class MaintenancePopup : MonoBehaviour
{
    [SerializeField]
    private UITexture texture;

    /// <summary>
    /// ポップアップを非表示にする
    /// </summary>
    private void ClosePopup()
    {
        // The popup is shown and hidden only through the switch bool set by MenuUtil; the object
        // itself stays in the scene.
        MenuUtil.SetBool(gameObject, null, "switch", false);
    }

    /// <summary>
    /// ポップアップを表示する
    /// </summary>
    public void OpenPopup()
    {
        //メンテナンス画像があればセット
        if (!string.IsNullOrEmpty(SCAPI_Maintenance.Data.MAINTENANCE_DATA.maintenance_image))
        {
            SingletonMonoBehaviour<WebFileManager>.Instance.Texture(texture.gameObject,
                null,
                SCAPI_Maintenance.Data.MAINTENANCE_DATA.maintenance_image,
                WebFileManager.TYPE.BANNER);
        }

        MenuUtil.SetBool(gameObject, null, "switch", true);
    }

    /// <summary>
    /// 公式サイトボタンを押した時の処理
    /// </summary>
    public void OnClickOfficialSiteButton()
    {
        Application.OpenURL(SCAPI_Maintenance.Data.MAINTENANCE_DATA.webview_url_official_site);
    }

    /// <summary>
    /// サポートボタンを押した時の処理
    /// </summary>
    public void OnClickCSButton()
    {
        ClosePopup();
        OpenWebView(SCAPI_Maintenance.Data.MAINTENANCE_DATA.webview_url_cs, true);
    }

    private void OpenWebView(string url, bool addDetailData = false)
    {
        // The web view prefab is loaded from Resources and added under this popup's parent, so it
        // sits beside the popup, which ClosePopup has just hidden, rather than inside it.
        var TEMP_OBJECT = Resources.Load("menu/menu_common/webview") as GameObject;
        GameObject webviewObject = NGUITools.AddChild(transform.parent.gameObject, TEMP_OBJECT);
        // The clone is given the prefab's layer, the same way PopupManager.Open handles layers.
        MenuUtil.SetLayer(webviewObject, TEMP_OBJECT.layer);

        WebViewController webview = webviewObject.GetComponentInChildren<WebViewController>();

        //閉じるボタン
        ButtonObject buttonObj = webviewObject.transform.Find("pos/btn_close").GetComponent<ButtonObject>();
        if (buttonObj != null)
        {
            buttonObj.LockEnable = false;
            buttonObj.callBackParam = 0;

            // Closing destroys the whole web view object and shows the maintenance popup again,
            // restoring the state from before the support button was pressed.
            buttonObj.callBack = (_1,_2) =>
            {
                Destroy(webviewObject);
                OpenPopup();
            };

            //戻るボタンを押した時に閉じれるようにする
            buttonObj.enableBack();
        }

        // Headers are cleared first so that each load carries only these four: app version, invite
        // code, OS string and a detail id fixed at -1.
        webview.ClearHeader();
        webview.AddHeader("X-APP-VERSION",                      ServerClient.AppVersion.ToString());
        webview.AddHeader("X-USER-ID",                          SaveData.Data.INVITE_CODE);
        webview.AddHeader("X-OS-VERSION",                       SystemInfo.operatingSystem);
        webview.AddHeader("X-DETAIL-ID",                        "-1");

        webview.useUniWebview = true;
        webview.LoadUrl(url);
        MenuUtil.SetBool(webviewObject, null, "switch", true);
    }
}

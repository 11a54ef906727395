/*
 * Backs a developer menu whose button handlers flip persisted skip flags, shift the client's app
 * version, switch or clear asset bundle storage, and start an automatic stage-clearing run.
 * Handlers that change shown values set isDrawUpdate, and Update then rewrites the labels once and
 * clears the flag. Update also drives the clearing run as a state machine over SEQ_CLEAR, stepping
 * only on frames when ServerClient is not busy. START sends GAME_START, CLEAR sends GAME_RESULT
 * and DIVER_LIST, and REMOVE_DIVER sells new divers and tops up AP, with WAIT between steps.
 * OnClick_OK saves the diver list and leaves for the MpLogo scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.IO;

public class DebugOption : MonoBehaviour
{
  /// <summary>
  /// Awake overwrites both flags from PlayerPrefs, where a stored value above zero means true.
  /// </summary>
  public static bool TutorialSkip = false;
  public static bool MessageSkip;

  /// <summary>
  /// seq is the current step; WAIT switches to seqNext once seqCount reaches zero.
  /// </summary>
  private SEQ_CLEAR seq = SEQ_CLEAR.IDLE;
  private SEQ_CLEAR seqNext = SEQ_CLEAR.IDLE;
  private int seqCount;

  /// <summary>
  /// The run plays stages from clearStage upward and stops after incrementing to clearStageMax, so
  /// starting at 1 it covers stages 1 to 90.
  /// </summary>
  private int clearStageMax = 91;
  private int clearStage = 1;

  /// <summary>
  /// Inventory IDs owned when ClearStage was called; REMOVE_DIVER never sells these.
  /// </summary>
  private List<int> baseInventoryList = new List<int>();

  /// <summary>
  /// Starts true so the first non-busy Update fills the labels.
  /// </summary>
  private bool isDrawUpdate = true;

  private void Awake()
  {
    DebugOption.TutorialSkip = 0 < PlayerPrefs.GetInt("DevelopTutorialSkip", 0);
    DebugOption.MessageSkip = 0 < PlayerPrefs.GetInt("DevelopMessageSkip", 0);
  }

  void Start ()
  {
  }
  
  public void AddAppVersion()
  {
    AddAppVersionValue(1);
  }

  public void AddSubVersion()
  {
    AddAppVersionValue(-1);
  }

  /// <summary>
  /// Writes ServerClient's private static _appVersion by reflection as AppVersion plus add, so
  /// AppVersion 5 with add -1 stores 4. No redraw is flagged here, so the label changes only after
  /// another handler sets isDrawUpdate.
  /// </summary>
  public void AddAppVersionValue(int add)
  {
    BindingFlags bindFlags = BindingFlags.Static | BindingFlags.NonPublic;
    FieldInfo allFieldInfo = typeof(ServerClient).GetField("_appVersion", bindFlags);
    allFieldInfo.SetValue(null, (ServerClient.AppVersion + add));
  }

  public void SkipTutorial()
  {
    DebugOption.TutorialSkip = !DebugOption.TutorialSkip;
    // Stored as 1 or 0 so Awake restores it on the next launch.
    PlayerPrefs.SetInt("DevelopTutorialSkip", DebugOption.TutorialSkip ? 1 : 0);
    this.isDrawUpdate = true;
  }

  public void SkipMessage()
  {
    DebugOption.MessageSkip = !DebugOption.MessageSkip;
    PlayerPrefs.SetInt("DevelopMessageSkip", DebugOption.MessageSkip ? 1 : 0);
    this.isDrawUpdate = true;
  }

  public void AssetBundleUseInternal()
  {
    AssetFileManager.Instance.UseInternal();
    this.isDrawUpdate = true;
  }

  public void AssetBundleUseExternal()
  {
    AssetFileManager.Instance.UseExternal();
    this.isDrawUpdate = true;
  }

  public void AssetBundleDeleteData()
  {
    AssetFileManager.Instance.DeleteData();
    this.isDrawUpdate = true;
  }

  public void AssetBundleFirstDownload()
  {
    // Toggles the flag rather than setting it, and saves at once.
    SaveData.Data.isFirstDownloadComplete = !SaveData.Data.isFirstDownloadComplete;
    SaveData.Save();
    this.isDrawUpdate = true;
  }

  public void ClearStage()
  {
    // The divers held when the run starts are kept; those gained on the way are sold.
    this.baseInventoryList = Enumerable.Range(0, SaveData.Data.diverList.Count).Select(SaveData.DiverIndexToInventoryID).ToList();
    // Update picks this up on its next frame where the server is not busy.
    this.seq = SEQ_CLEAR.START;
  }

  void Update ()
  {
    // While busy only TopInfo is touched; isDrawUpdate stays set, so the full redraw happens on
    // the first idle frame.
    if (ServerClient.Instance.IsBusy())
    {
      MenuUtil.LabelText( GameObject.Find( "TopInfo" ), null, "Busy..", false );
    }
    else
    {
      if( this.isDrawUpdate )
      {
        // パフォーマンス の為、ラベルの変更は表示内容に変化があった時のみに変更する
        MenuUtil.LabelText (GameObject.Find ("TopInfo"), null, "", false);
        MenuUtil.LabelText (GameObject.Find ("TopLabel"), null, ServerClient.serverEnvironment + " : " + ServerClient.BundleVersion + " (App: " + ServerClient.AppVersion + ")"
                            + "\nTutorialSkip : " + DebugOption.TutorialSkip + " MessageSkip : " + DebugOption.MessageSkip
                            + "\n" + ServerClient.Instance.SESSION_ID
                            + "\n" + ServerClient.Instance.base_url, false);
        MenuUtil.LabelText( GameObject.Find( "Label_AppVersion" ), null, ServerClient.AppVersion.ToString(), false );
        MenuUtil.LabelText( GameObject.Find( "Label_TutorialSkip" ), null, "チュートリアルスキップ : " + DebugOption.TutorialSkip, false );
        MenuUtil.LabelText( GameObject.Find( "Label_MessageSkip" ), null, "タッチ : " + Input.multiTouchEnabled, false );

        System.Text.StringBuilder addText = new System.Text.StringBuilder();

        // Falls back to persistentDataPath when filesDir is empty; a missing bundle folder counts
        // as zero files.
        string storagePath = ApplicationPath.filesDir;
        if (string.IsNullOrEmpty( storagePath )){
          storagePath = ApplicationPath.persistentDataPath;
        }
        bool isStorageEnabled = Directory.Exists(storagePath + AssetFileManager.assetBundlePath);
        int intenalFileNumber = isStorageEnabled ? Directory.GetFiles(storagePath + AssetFileManager.assetBundlePath).Length : 0;
        addText.AppendFormat("ファイル数: 内部={0}({1}), ", isStorageEnabled, intenalFileNumber);

        storagePath = ApplicationPath.externalFilesDir;
        if (string.IsNullOrEmpty(storagePath))
        {
          storagePath = ApplicationPath.persistentDataPath;
        }
        isStorageEnabled = Directory.Exists(storagePath + AssetFileManager.assetBundlePath);
        int externalFileNumber = isStorageEnabled ? Directory.GetFiles(storagePath + AssetFileManager.assetBundlePath).Length : 0;
        addText.AppendFormat("外部={0}({1})", isStorageEnabled, externalFileNumber);

        MenuUtil.LabelText(GameObject.Find("Label_Ab"), null, "アセットバンドルストレージ\n" + AssetFileManager.GetStoragePath() + "\n" + addText.ToString(), false);
        MenuUtil.LabelText(GameObject.Find("Label_IsCompleteFirstDL"), null, "初回ダウンロード完了：" + SaveData.Data.isFirstDownloadComplete, false);

        this.isDrawUpdate = false;
      }
    }

    if (!ServerClient.Instance.IsBusy())
    {
      // A seqCount of 1 means WAIT moves on at the first later frame where the server is not busy,
      // since this switch is skipped while it is busy.
      switch (this.seq)
      {
      case SEQ_CLEAR.WAIT:
        if (--this.seqCount <= 0)
        {
          this.seq = this.seqNext;
        }
        break;

      case SEQ_CLEAR.START:
        SCAPI_GameStart.MakeScoreString(0, 0, 0, null);
        ServerClient.Instance.Request(ServerClient.SEQ.GAME_START, this.clearStage);
        this.seq = SEQ_CLEAR.WAIT;
        this.seqNext = SEQ_CLEAR.CLEAR;
        this.seqCount = 1;
        break;

      case SEQ_CLEAR.CLEAR:
        // Builds the server score from the current playScore and reports the play under the log ID
        // from GAME_START; REMOVE_DIVER then reads the refreshed diver list.
        GameSystem.Instance.playScore.MakeSrvScore();
        SCAPI_GameResult.MakeScoreString(GameSystem.Instance.playScore.SRV_SCORE);
        ServerClient.Instance.Request(ServerClient.SEQ.GAME_RESULT, SCAPI_GameStart.Data.PLAY_LOG_ID, 1, 0);
        ServerClient.Instance.Request(ServerClient.SEQ.DIVER_LIST);
        this.seq = SEQ_CLEAR.WAIT;
        this.seqNext = SEQ_CLEAR.REMOVE_DIVER;
        this.seqCount = 1;
        break;

      case SEQ_CLEAR.REMOVE_DIVER:
        List<int> idList = new List<int>();
        // e and ed are passed by ref to CheckPartyInDiverIndex and keep their values between
        // iterations. A diver is sold only when it is outside the party, unlocked, has sell_flag
        // above 0 and was not in baseInventoryList.
        for (int i = 0, e = 0, ed = 0; i < SaveData.Data.diverList.Count; i++)
        {
          if ( ! SaveData.CheckPartyInDiverIndex(i, ref e, ref ed) )
          {
            SaveData.DiverInfo info = SaveData.GetDiverInfoIndex(i);
            DiversData.DiverData data = RootController.Instance.diverData.DiverSets[info.DiverID];
            if (!info.bLock && 0 < data.sell_flag)
            {
              int id = SaveData.DiverIndexToInventoryID(i);
              if (!baseInventoryList.Contains(id))
              {
                idList.Add(id);
              }
            }
          }
        }
        // When nothing qualifies, no sell request is sent, and the extra DIVER_LIST is skipped
        // too.
        if (0 < idList.Count)
        {
          ServerClient.Instance.Request(ServerClient.SEQ.DIVER_SELL, idList);
          ServerClient.Instance.Request(ServerClient.SEQ.DIVER_LIST);
        }
        // SHOP_AP is requested whenever ap is below apMax.
        if (SaveData.Data.ap < SaveData.Data.apMax)
        {
          ServerClient.Instance.Request(ServerClient.SEQ.SHOP_AP);
        }
        this.clearStage++;
        if (this.clearStage < this.clearStageMax)
        {
          this.seq = SEQ_CLEAR.WAIT;
          this.seqNext = SEQ_CLEAR.START;
          this.seqCount = 1;
        }
        else
        {
          // After the last stage the profile is refreshed and the machine returns to IDLE, which
          // has no case here.
          ServerClient.Instance.Request(ServerClient.SEQ.USER_PROFILE);
          this.seq = SEQ_CLEAR.IDLE;
        }
        break;
      }
    }
  }

  public void OnClick_OK()
  {
    // Saves the updated diver list before switching to the MpLogo scene.
    SaveData.UpdateGetDiverList();
    SaveData.Save();
    RootViewController.Instance.ChangeScene("MpLogo", false);
  }

  /// <summary>
  /// IDLE is never handled in Update, so the run stays stopped until ClearStage sets START.
  /// </summary>
  public enum SEQ_CLEAR
  {
    IDLE,
    START,
    CLEAR,
    REMOVE_DIVER,
    WAIT
  }
}

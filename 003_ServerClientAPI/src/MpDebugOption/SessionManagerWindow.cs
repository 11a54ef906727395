/*
 * Window that swaps the persistent save and session files between the live slot and a backup
 * folder per server environment. Each open rereads the live record and the backups with
 * LoadUserData, then rebuilds the current row and a backup list sorted by user id. Row buttons
 * delete, back up or restore by copying and deleting files, reread the files, refresh the rows,
 * and in three of four cases call SaveData.Load. Awake must run before Start, since it sets
 * persistentPath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;

namespace MpDebugOption
{
    public class SessionManagerWindow : MonoBehaviour
    {
        //使用しているコンポーネント
        [SerializeField]
        private SessionManagerSessionData currentSessionData;

        [SerializeField]
        private SessionManagerSessionData backupSessionData;

        [SerializeField]
        private UIGrid backupSessionListGrid;

        [SerializeField]
        private UIScrollView backupSessionListScrollView;

        //使用しているEvent
        //パラメータ
        private Vector2 guiScreenSize = new Vector2(1080f, 1920f);

        public Action onClose;

        private GUIStyle style;
        private GUIStyleState styleState;

        /// <summary>
        /// Keyed by the first line of each backup session file; replaced as a whole on every
        /// LoadUserData.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, UserData> backupUserData = new System.Collections.Generic.Dictionary<string, UserData>();

        private SessionManagerWindow.UserData currentUserData;

        private string persistentPath;

        private Vector2 leftScrollPos;

        //作成した関数グループ
        private string SaveDataPath
        {
            get
            {
                return ApplicationPath.PersistentPathPreferInternal("/SaveData.dat");
            }
        }

        private string SessionDataPath
        {
            get
            {
                return ApplicationPath.PersistentPathPreferInternal("/SessionData.dat");
            }
        }

        #region UI Event

        private void Awake()
        {
            persistentPath = ApplicationPath.PersistentPathPreferInternal("/");

            styleState = new GUIStyleState();
            styleState.textColor = Color.white;

            style = new GUIStyle();
            style.fontSize = 48;
            style.normal = styleState;
        }

        private void Start()
        {
            // LoadUserData comes first because SetBackupUserData compares each backup's session id
            // with currentUserData.
            LoadUserData();

            SetCurrentUserData(currentUserData);
            SetBackupUserData();
        }
        public void Open()
        {
            // Reruns Start so the files are reread every time the window is opened.
            Start();
            gameObject.SetActive(true);
        }
        public void Close()
        {
            onClose.Call();
            gameObject.SetActive(false);
        }
        #endregion


        // backup共通処理
        //バックアップデータのリストを取得
        private System.Collections.Generic.Dictionary<string, UserData> GetBackupUserData()
        {
            Dictionary<string, UserData> result = new Dictionary<string, UserData>();

            // The folder is persistentPath plus "." and the environment name, created on first use
            // so the GetFiles calls below have a directory to read.
            var backupPath = persistentPath + "." + ServerClient.serverEnvironment.ToString();
            if (!Directory.Exists(backupPath))
            {
                Directory.CreateDirectory(backupPath);
            }

            //セーブデータのリストを取得
            var savedataList = Directory.GetFiles(backupPath, "SaveData.*");

            //セッションデータのリストを取得
            var sessionDataList = Directory.GetFiles(backupPath, "SessionData.*");

            // Each session file gives one entry keyed by its first line; its save file is the
            // first path containing that id as a substring, or null if none does. Two session
            // files with the same first line make Add throw.
            foreach (var sessionPath in sessionDataList)
            {
                using (StreamReader reader = new StreamReader(sessionPath))
                {
                    // UIDを読み取る
                    string sessionId = reader.ReadLine();
                    // UIDから保存データパスを指定する
                    var savedataPath = savedataList.Where(s => s.IndexOf(sessionId) != -1).FirstOrDefault();

                    result.Add(sessionId, new SessionManagerWindow.UserData(sessionId, savedataPath, sessionPath));
                }
            }

            return result;
        }

        // 現在入っている、セーブデータの読み込み
        private SessionManagerWindow.UserData GetCurrentUserData()
        {
            // With no live session file, the current row gets empty strings, so its user id stays
            // 0 and its name null.
            if (!File.Exists(SessionDataPath))
            {
                return new SessionManagerWindow.UserData(string.Empty, string.Empty, string.Empty);
            }

            using (StreamReader reader = new StreamReader(SessionDataPath))
            {
                // セッションIDを読み取る
                string sessionId = reader.ReadLine();

                SessionManagerWindow.UserData result = new SessionManagerWindow.UserData(sessionId, SaveDataPath, SessionDataPath);
                return result;
            }
        }

        private void LoadUserData()
        {
            // 現在入っている、セーブデータの情報
            currentUserData = GetCurrentUserData();

            // Backupセーブデータの情報
            backupUserData = GetBackupUserData();
        }

        // CurrentUserDataをセットする
        private void SetCurrentUserData(UserData userData)
        {
            currentSessionData.Initialize(userData);
            // Current row, button 1 removes the live files and the SaveDataBackup files, so the
            // reloaded current row shows the empty record.
            currentSessionData.OnClickButton1 = (data) =>
            {
                // 削除する
                DeleteUserData(data);

                //バックアップセーブデータを削除
                DeleteCurrentBackupSaveData();

                //再セット
                LoadUserData();
                SetCurrentUserData(currentUserData);

                //セーブデータ再ロード
                SaveData.Load();

                // サーバークライアントのオートログインのセッションを削除(これ呼ばないとオートログインに影響が出る)
                ServerClient.Instance.RemoveSessionData();
            };

            // Current row, button 2 copies the live files into the backup folder; the new backup
            // row matches the current session id, so its buttons are hidden.
            currentSessionData.OnClickButton2 = (data) =>
            {
                //現在のユーザーデータをbackupフォルダにバックアップ
                BackupUserData();

                //再セット
                LoadUserData();
                SetCurrentUserData(currentUserData);
                SetBackupUserData();

                //セーブデータ再ロード
                SaveData.Load();
            };
        }

        // Backupの情報をセットする
        private void SetBackupUserData()
        {
            //リストのクリア
            foreach (Transform trans in backupSessionListGrid.GetChildList())
            {
                NGUITools.Destroy(trans.gameObject);
            }

            backupSessionListGrid.Reposition();

            //リストの作成
            foreach (var backupUserDataList in backupUserData.OrderBy(x => x.Value.userId))
            {
                SessionManagerSessionData data = NGUITools.AddChild(backupSessionListGrid.gameObject, backupSessionData.gameObject).GetComponent<SessionManagerSessionData>();

                // The row for the live session hides both buttons, so the live data cannot be
                // deleted or restored from its own backup.
                if(backupUserDataList.Value.sessionId != currentUserData.sessionId)
                {
                    data.Initialize(backupUserDataList.Value);
                }
                else
                {
                    data.Initialize(backupUserDataList.Value);
                    data.DisableButton();
                }

                //削除
                data.OnClickButton1 = (userdata) =>
                {
                    //削除
                    DeleteUserData(userdata);

                    //再セット
                    LoadUserData();
                    SetBackupUserData();
                };

                //復元
                data.OnClickButton2 = (userdata) =>
                {
                    //現在のユーザーデータをbackupフォルダにバックアップ
                    BackupUserData();

                    //対象のセーブデータを復元
                    RestoreUserData(userdata);

                    //バックアップdatを削除
                    DeleteCurrentBackupSaveData();

                    //再セット
                    LoadUserData();
                    SetCurrentUserData(currentUserData);
                    SetBackupUserData();

                    //セーブデータ再ロード
                    SaveData.Load();

                    // サーバークライアントのオートログインのセッションをロード
                    ServerClient.Instance.LoadSessionData();
                };

                // Clones take the template's active state, so each row is activated here; the grid
                // and scroll view reset after every row.
                data.gameObject.SetActive(true);
                backupSessionListGrid.Reposition();
                backupSessionListScrollView.ResetPosition();
            }
        }

        // 現在のユーザーデータをbackupフォルダにバックアップ
        private void BackupUserData()
        {
            var environment = ServerClient.serverEnvironment.ToString();

            // For session id 42 the save copy becomes SaveData.dat.ENV.42, where ENV is the
            // environment name, which the "SaveData.*" pattern in GetBackupUserData finds;
            // overwrite is on, so backing up the same session again replaces the earlier copy.
            var backupPath = persistentPath + "." + environment + "/";

            if (File.Exists(currentUserData.savedataPath))
            {
                File.Copy(currentUserData.savedataPath, backupPath + ("SaveData.dat." + environment + ".") + currentUserData.sessionId, true);
            }

            if (File.Exists(currentUserData.sessionDataPath))
            {
                File.Copy(currentUserData.sessionDataPath, backupPath + ("SessionData.dat." + environment + ".") + currentUserData.sessionId, true);
            }
        }

        //対象のセーブデータを復元
        private void RestoreUserData(UserData userData)
        {
            // A null savedataPath, from a backup with no matching save file, makes the first
            // File.Copy throw before the session file is copied.
            File.Copy(userData.savedataPath, SaveDataPath, true);
            File.Copy(userData.sessionDataPath, SessionDataPath, true);
        }

        //対象のセーブデータを削除
        private void DeleteUserData(UserData userData)
        {
            // The existence checks let this run on the empty current record.
            if (File.Exists(userData.savedataPath))
            {
                File.Delete(userData.savedataPath);
            }

            if (File.Exists(userData.sessionDataPath))
            {
                File.Delete(userData.sessionDataPath);
            }
        }

        //バックアップセーブデータを削除
        private void DeleteCurrentBackupSaveData()
        {
            //バックアップセーブデータのリストを取得
            var savedataList = Directory.GetFiles(persistentPath, "SaveDataBackup*.dat." + ServerClient.serverEnvironment.ToString()).ToList();

            foreach (var savedata in savedataList)
            {
                File.Delete(savedata);
            }
        }

        /// <summary>
        /// Session id and file paths of one account; the constructor parses the save file's first
        /// line as JSON for USER_ID and UserName, leaving 0 and null when the file is missing.
        /// </summary>
        public class UserData
        {
            public string sessionId;
            public string savedataPath;
            public string sessionDataPath;

            public string userName;
            public int userId;

            public UserData(string sessionId,string savedataPath, string sessionDataPath)
            {
                this.sessionId = sessionId;
                this.savedataPath = savedataPath;
                this.sessionDataPath = sessionDataPath;

                if (File.Exists(savedataPath))
                {
                    using (StreamReader reader = new StreamReader(savedataPath))
                    {
                        var data = reader.ReadLine();

                        // Only the first line is parsed, so the JSON must sit on one line; the
                        // casts expect USER_ID to hold an int and UserName a string.
                        JsonData jsonData = JsonMapper.ToObject(data);

                        userId = (int)jsonData["USER_ID"];
                        userName = (string)jsonData["UserName"];
                    }
                }
            }
        }
    }
}

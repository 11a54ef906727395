/*
 * Shows friends' progress on a stage-select map by placing a cursor marker at the next stage each
 * friend would play. Update runs a sequence over several frames: it refreshes the friend list from
 * the server if the last request is older than 600000 server-time units, builds the markers, then
 * hides or shows each marker depending on its height on screen. Tapping a marker either expands it
 * or opens a friend's info popup. Reset destroys the markers and restarts the sequence. posList
 * must be filled before the build step runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class StageSelectGetFriendList
{
    /// <summary>
    /// Step of Update: 0 checks or requests, 1 waits for the reply, 2 builds markers, 3 updates
    /// marker visibility every frame.
    /// </summary>
    private int Seq = 0;

    /// <summary>
    /// Set from construction or Reset until markers are built, or until Update finds the server
    /// connection inactive.
    /// </summary>
    private bool bBusy = false;

    /// <summary>
    /// Parent menu object; it must have a "Panel/Scroll View" child and a MenuStageSelect
    /// component.
    /// </summary>
    private GameObject gameObject;
    private GameObject f_cursor;
    /// <summary>
    /// Stage buttons keyed by stage number; key 0 is the fallback position for stages not in the
    /// map.
    /// </summary>
    public Dictionary<int, GameObject> posList;

    public class FriendData
    {
        public SaveData.FriendInfo info;
    }

    /// <summary>
    /// One marker, holding the friends whose next stage is the same.
    /// </summary>
    public class FriendClearStageInfo
    {
        public List<FriendData> friendInfo = new List<FriendData>();
        public int dispCount;
        public bool bOpen;
        public GameObject obj;
    }

    /// <summary>
    /// Keyed by next stage number, so each stage gets at most one marker.
    /// </summary>
    private Dictionary<int, FriendClearStageInfo> friendClearStageList = new Dictionary<int, FriendClearStageInfo>();

    public StageSelectGetFriendList( GameObject parent )
    {
        gameObject = parent;

        f_cursor    = Resources.Load("map_root/frend_cursor") as GameObject;

        friendClearStageList.Clear();

        bBusy = true;
    }

    ~StageSelectGetFriendList()
    {
    }

    public void Update()
    {
        switch (Seq) {
        case 0:
            // With no connection, no list is built and the sequence goes straight to the per-frame
            // step.
            if (!SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive) {
                bBusy = false;
                Seq = 3;
                break;
            }

            if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
                long elipse = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime - SingletonMonoBehaviour<ServerClient>.Instance.RequestedTime(ServerClient.SEQ.FRIEND_LIST);
                // A recent enough request skips the network and builds from the friend list
                // already in SaveData.
                if (elipse > 600000) {
                    SingletonMonoBehaviour<ServerClient>.Instance.currentStringParam = "0/0";
                    SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.FRIEND_LIST);
                    Seq ++;
                } else {
                    Seq = 2;
                }
                bBusy = true;
            }
            break;

        case 1:
            if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
                // Clears the groups before step 2 fills them from the fresh reply.
                friendClearStageList.Clear();
                Seq ++;
            }
            break;

        case 2:
            setFriendList();
            bBusy = false;
            Seq ++;
            break;

        case 3:
            bBusy = false;

                foreach( KeyValuePair<int, FriendClearStageInfo> kvp in friendClearStageList ) {
                    FriendClearStageInfo info = kvp.Value;
                    float y = info.obj.transform.position.y;
                    // Markers outside this vertical band are deactivated and collapsed. A marker
                    // that comes back into the band is shown collapsed, with its count and state
                    // sent again.
                    if (y < 1.2f && y > -1.2f) {
                        if (!info.obj.activeSelf) {
                            info.obj.SetActive(true);

                            info.bOpen = false;
                            dispUpdate( info );
                        }
                    } else {
                        if (info.bOpen) {
                            info.bOpen = false;
                            MenuUtil.SetBool( info.obj, null, "open", info.bOpen );
                        }
                        info.obj.SetActive(false);
                    }
                }
            break;
        }
    }

    private void setFriendList()
    {
        GameObject parent = gameObject.transform.Find("Panel/Scroll View").gameObject;
        int maxStageNo = SaveData.GetStageMax( SaveData.Data.showEpisodeId, SaveData.Data.showGradeMode );

        friendClearStageList.Clear();

        foreach( SaveData.FriendInfo friend in SaveData.Data.friendList ) {
            int clearStageNo = 1;

            // Looks only at episode 1 records for the grade mode being shown.
            ServerClientAPI.ResponseData.ClearStage clearStage = friend.clearStageList.FirstOrDefault(s => s.episode_id == 1 && s.grade_mode == (int)SaveData.Data.showGradeMode);

            if ((int)SaveData.Data.showGradeMode == 0) {
                // ノーマルの場合
                if (clearStage == null) {
                    // In normal mode, a friend without a matching record falls back to
                    // ClearStageNo.
                    clearStageNo = friend.ClearStageNo;
                } else {
                    clearStageNo = clearStage.stage_clear;
                }
            } else {
                // In other modes, friends without a record get no marker.
                if (clearStage == null) continue;

                SaveData.StageInfo stage = SaveData.Stage(clearStage.stage_clear);
                clearStageNo = stage.StageNo;
            }
            // The stage after the cleared one, capped at the last stage: with 30 cleared and a
            // maximum of 30, the result is 30.
            int nextStageNo = Mathf.Min( clearStageNo+1, maxStageNo );

            if (!friendClearStageList.ContainsKey(nextStageNo)) {
                FriendClearStageInfo info   = new FriendClearStageInfo();
                FriendData friendData       = new FriendData();
                friendData.info = friend;
                info.friendInfo.Add(friendData);
                friendClearStageList.Add(nextStageNo, info);
            } else {
                FriendClearStageInfo info   = friendClearStageList[nextStageNo];
                FriendData friendData       = new FriendData();
                friendData.info = friend;
                info.friendInfo.Add(friendData);
            }
        }

        if (friendClearStageList.Count > 0 ) {
            foreach( KeyValuePair<int, FriendClearStageInfo> kvp in friendClearStageList ) {
                int nextStageNo         = kvp.Key;
                FriendClearStageInfo info   = kvp.Value;

                GameObject obj = NGUITools.AddChild(parent, f_cursor);
                // Each icon button gets 50000 + stage*5 + slot. For stage 12, slot 3 (i=2) gets
                // 50062, which selectCallback decodes back.
                int i1 = 50000 + nextStageNo*5;
                for( int i=0; i<5; i++ ) {
                    ButtonObject NewLimitedButton = obj.transform.Find(string.Format("friend_{0:D2}", i+1)).GetComponent<ButtonObject>();
                    if (NewLimitedButton != null) {
                        NewLimitedButton.callBackParam = i1+i;
                        NewLimitedButton.callBack = selectCallback;
                    }
                }

                // 友達のいるステージの位置に配置
                if (posList.ContainsKey(nextStageNo)) {
                    Vector3 pos = posList[nextStageNo].transform.position;
                    pos.x = pos.x;
                    obj.transform.position = pos;
                } else {
                    int groupNo = 0;
                    // If stage 0 is also absent, the marker stays where AddChild put it.
                    if (posList.ContainsKey(groupNo)) {
                        Vector3 pos = posList[groupNo].transform.position;
                        pos.x = pos.x;
                        obj.transform.position = pos;
                    }
                }

                int dispIndex = 0;
                // Only the first five friends of a group get an icon; an icon's texture is loaded
                // only when the friend's DiverID is known.
                for( int i=0; i<5 && i<info.friendInfo.Count; i++ ) {
                    GameObject icon = obj.transform.Find(string.Format("friend_{0:D2}", i+1)).gameObject;
                    if (icon != null) {
                        SaveData.FriendInfo friend = info.friendInfo[i].info;

                        if (SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(friend.DiverID)) {
                            DiversData.DiverData diver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[friend.DiverID];
                            MenuUtil.TextureASync(icon, "frame/image", "chF_"+string.Format("{0:D4}", diver.image_id), null, ".png");
                        }
                        dispIndex++;
                    }
                }

                // Icon count, from 0 to 5; it decides whether a tap expands the marker first.
                info.dispCount  = Mathf.Min(dispIndex, 5);
                info.obj        = obj;

                dispUpdate( info );
            }
        }
    }

    /// <summary>
    /// Sends the icon count and the open state to the marker's "fnd_no" and "open" parameters.
    /// </summary>
    public void dispUpdate( FriendClearStageInfo info )
    {
        MenuUtil.SetInteger( info.obj, null, "fnd_no", info.dispCount );
        MenuUtil.SetBool( info.obj, null, "open", info.bOpen );
    }

    private FriendData searchFriendData(int clear_stage, int user_id )
    {
        // The Dictionary indexer throws if no marker exists for clear_stage. Otherwise the match
        // on UserID is returned, or null.
        FriendClearStageInfo baseInfo = friendClearStageList[clear_stage];

        foreach( FriendData data in baseInfo.friendInfo ) {
            if (data.info.UserID == user_id)
                return data;
        }

        return null;
    }

    private void selectCallback( int idx, int param )
    {
        // Taps are ignored while the menu is moving.
        if( Menu.MenuSubRoot.IsMoveMenu() ) return;

        // Decodes the value from setFriendList: 50062 gives 62, so stage 62/5 = 12 and slot 62%5 =
        // 2.
        if (param>=50000 && param<60000) {
            int friend_id               = param-50000;
            int stageNo                 = friend_id / 5;
            int index                   = friend_id % 5;
            FriendClearStageInfo info   = friendClearStageList[stageNo];

	        // A collapsed marker with more than one icon expands on its first tap. Later taps, or
	        // any tap on a single-icon marker, open the popup for the friend in that slot.
	        if (!info.bOpen && info.dispCount > 1) {
	            info.bOpen = true;
	            MenuUtil.SetBool( info.obj, null, "open", info.bOpen );
	            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	        } else {
	            if (info.friendInfo.Count > index) {
			        MenuStageSelect main = gameObject.GetComponent<MenuStageSelect>();
			        main.InitPopupFriendInfo( info.friendInfo[index].info );
		            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                }
            }
        }
	}

    public bool IsBusy()
    {
        return bBusy;
    }

    public void Reset()
    {
        // The cursor objects are destroyed before the groups are cleared, so a rebuild does not
        // leave old markers on the map.
        foreach( KeyValuePair<int, FriendClearStageInfo> kvp in friendClearStageList ) {
            NGUITools.Destroy(kvp.Value.obj);
        }
        friendClearStageList.Clear();

        // Restarts from the connection check, so the next Update may request a new list.
        Seq = 0;
        bBusy = true;
    }
}

/*
 * Holds the ordered object names that TutorialButton.StartEvent uses when its tag parses as a
 * non-negative integer; that integer indexes btnList.
 */
using UnityEngine;

/// <summary>
/// タグ指定でのチュートリアルボタンリスト
/// </summary>
public class TutorialButtonList : MonoBehaviour
{
	/// <summary>
	/// Each entry is a GameObject.Find name or path, or "parent,childIndex"; for example,
	/// "scroll/container,3" selects child 3. Position is the index, so inserting an entry shifts
	/// every later index. Repeated names are allowed.
	/// </summary>
	public readonly string[] btnList=new string[]{
        "btn_st_01",
        "btn_ok",
        "button_yes",

        "faceicon_connect_1/FaceIcon_full(Clone)",

        //チュートリアル中に3回skill発動した後
        "button_skill_start",

        //チュートリアル中に変更でお戻りボタン
        "tab_3",
        "menu_party_formation(Clone)",
        "diver_04",
        "scroll/container,3",


        "button_yes",
        "tab_2",
        "tab_1",
        "btn_quest",
        "btn_mainquest",

        //チュートリアルレベル上げ
        "btn_st_02",
        "btn_ok",
        "button_yes",

        "tab_3",
        "menu_party_powerup(Clone)",
        "scroll/container,0",
        "faceicon_connect_1",

        //スワップリボンマスタ１連
        "scroll/container,5",
        "btn_ok",
        "btn_ok",

        "tab_2",
        "tab_1",
        "btn_quest",
        "btn_mainquest",

        //魔神３体スタメンデッキ
        "btn_st_03",
        "btn_ok",
        "button_yes",

        // 序盤ガチャチュートリアル後に１回魔神変更が出来るので入れ替えたら戻れるようにしておく
        "4001/buttons/twobuttons/btn_one",
        "tab_3",
        "menu_party_megami(Clone)",
        "megami_list_v2(Clone)",
        "btn_select",

        "tab_2",
        "tab_1",
        "btn_quest",
        "btn_mainquest"
    };
}

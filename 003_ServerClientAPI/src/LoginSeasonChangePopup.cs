/*
 * Fills a season-change popup with the previous season's name and rank emblem, and with the new
 * season's name, start and end dates, starting grade text and emblem. Init must get all values
 * before the popup is shown. Both emblems use the same grade-to-sprite-name rule. Start and Update
 * are empty and add no behaviour.
 */
using System;
using UnityEngine;

/// <summary>
/// シーズン切り替え時のユーザー情報変更があった時にログイン時に表示される切り替えポップアップの制御クラス
/// </summary>
public class LoginSeasonChangePopup : MonoBehaviour
{
    /// <summary>
    /// 旧シーズン名
    /// </summary>
    [SerializeField]
    private UILabel prevSeasonLabel;

    /// <summary>
    /// 旧シーズンの階級章
    /// </summary>
    [SerializeField]
    private UISprite prevSeasonEmblem;

    /// <summary>
    /// 新シーズン名
    /// </summary>
    [SerializeField]
    private UILabel currentSeasonLabel;

    /// <summary>
    /// 新シーズン開始時刻(日付)
    /// </summary>
    [SerializeField]
    private UILabel currentSeasonStartDateLabal;

    /// <summary>
    /// 新シーズン終了時刻(日付)
    /// </summary>
    [SerializeField]
    private UILabel currentSeasonEndDateLabal;

    /// <summary>
    /// 新シーズン開始時の階級のラベル
    /// </summary>
    [SerializeField]
    private UILabel currentSeasonGradeLabel;

    /// <summary>
    /// 新シーズンの階級章
    /// </summary>
    [SerializeField]
    private UISprite currentSeasonEmblem;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init( string prevSeasonName, int prevSeasonGrade, string currentSeasonName, int currentSeasonGrade, DateTime currentSeasonStartDate, DateTime currentSeasonEndDate )
    {
        prevSeasonLabel.text = prevSeasonName;
        // D2 pads the grade to at least two digits: grade 3 becomes "grade_03", 12 stays
        // "grade_12", and 105 gives "grade_105".
        prevSeasonEmblem.spriteName = GetEmblemSpriteName(prevSeasonGrade);
        
        currentSeasonLabel.text = currentSeasonName;
        // Both dates print as year/month/day with zero-padded month and day; in a .NET custom
        // format, "/" is the current culture's date separator.
        currentSeasonStartDateLabal.text = currentSeasonStartDate.ToString("yyyy/MM/dd");
        currentSeasonEndDateLabal.text = currentSeasonEndDate.ToString("yyyy/MM/dd");
        // The message text is used as a format string with the new grade as argument 0, so the
        // grade appears only if the text has a {0} placeholder.
        currentSeasonGradeLabel.text = string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "season_change_popup_current_season_start_grade" ), currentSeasonGrade );
        currentSeasonEmblem.spriteName = GetEmblemSpriteName(currentSeasonGrade);
    }

    /// <summary>
    /// 初回フレーム更新前
    /// </summary>
	void Start()
	{
	}
	
    /// <summary>
    /// 毎フレーム更新
    /// </summary>
	void Update()
	{
	}

    /// <summary>
    /// 階級のスプライト名を取得する
    /// </summary>
    private string GetEmblemSpriteName(int grade)
    {
        // 「grade_00」~
        return "grade_" + grade.ToString("D2");
    }
}

using UnityEngine;

/// <summary>
/// ユーザーページのスコアを表示するアイテムクラス
/// </summary>
public class UserInfoItemScore : MonoBehaviour
{
    /// <summary>
    /// タイトル
    /// </summary>
    [SerializeField]
    private UILabel title;

    /// <summary>
    /// アイコン（使用に制限があるので、よく確認して使用する事）
    /// </summary>
    [SerializeField]
    private UISprite icon;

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
    /// セットアップ
    /// </summary>
    /// <param name="title">ラベル名</param>
    /// <param name="gradeLevel">階級アイコンレベル</param>
    public void Setup(string title, int gradeLevel)
    {
        // Title text is set as passed, with no line-break conversion.
        this.title.text = title;
        // Uses the same "grade_NN" naming as the season popup, so grade 7 becomes "grade_07".
        icon.spriteName = string.Format("grade_{0:D2}", gradeLevel);
    }
}

using UnityEngine;

/// <summary>
/// シーン名
/// </summary>
public class Scene
{
	/// <summary> タイトル名 </summary>
	public const string TITLE = "MpTitle";
	/// <summary> メニュー </summary>
	public const string MENU = "MpMenu";
	/// <summary> イベント </summary>
	public const string EVENT = "MpEvent";
	/// <summary> ステージ名 </summary>
	public const string STAGE = "MpStage";
	/// <summary> リザルト </summary>
	public const string RESULT = "MpResult";
}

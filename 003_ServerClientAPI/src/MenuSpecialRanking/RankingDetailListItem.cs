/*
 * Fills one player row of a ranking list: name, score or clear time, overall rank, rank plate,
 * face icon, title frame and grade sprite. Taps on the row button are forwarded to OnClick.
 * SetScore and SetClearDateTime both write the score label, so whichever is called last wins.
 */
using UnityEngine;
using System;

namespace MenuSpecialRanking
{
	/// <summary>
	/// 夢のダイバーのランキング一覧のアイテム
	/// </summary>
    public class RankingDetailListItem : MonoBehaviour
{
	/// <value>ユーザー名</value>
	[SerializeField] private UILabel userName;
	/// <value>記録</value>
	[SerializeField] private UILabel score;	
	/// <value>全体的なランキング</value>
	[SerializeField] private UILabel userRank;	
	/// <value>ランキングフレーム</value>
	[SerializeField] private UISprite rankingFrame;	
	/// <value>順位</value>
	[SerializeField] private UILabel ranking;
	/// <value>顔アイコン</value>
	[SerializeField] private UITexture faceIcon;
	/// <value>称号アイコン</value>
	[SerializeField] private UISprite masterIcon;
	/// <value>グレード</value>
	[SerializeField] private UISprite grade;
	/// <value>ボタンオブジェクト</value>
	[SerializeField] private ButtonObject button;
	/// <value>noContinue</value>
	[SerializeField] private GameObject noContinue;
	
	
	public Action OnClick;

	/// <summary>
	/// 初期化
	/// </summary>
	public void Start()
	{		
		// The button's two callback arguments are ignored. OnClick is read at tap time, so it may
		// be assigned after Start.
		button.callBack = (_, __)=> 
		{
			OnClick.Exec();
		};
	}	
	
	/// <summary>
	/// ユーザー名を設定
	/// </summary>
	/// <param name="name">ユーザー名</param>
	public void SetUserName(string name)
	{
		userName.text = name;
	}
	
	/// <summary>
	/// 記録を設定する
	/// </summary>
	/// <param name="score">記録</param>
	public void SetScore(long score)
	{
		// Groups thousands with no decimals: 1234567 becomes "1,234,567", and 0 stays "0".
		this.score.text = string.Format("{0:#,0}", score);
	}
	
	/// <summary>
	/// クリア時間を設定
	/// </summary>
	/// <param name="dateTime"></param>
	public void SetClearDateTime(long dateTime)
	{
		// The value is taken as milliseconds since the Unix epoch in UTC. It is shown in the
		// device's local time zone, with the date and the time on two lines.
		DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc); 
		DateTime timestamp = epoch.AddMilliseconds(dateTime);
		score.text = timestamp.ToLocalTime().ToString("yyyy/MM/dd\nHH:mm:ss");
	}
	
	/// <summary>
	/// Rankを設定する
	/// </summary>
	/// <param name="rank">記録のランキング</param>
	public void SetUserRank(int rank)
	{
		userRank.text = string.Format("Rank {0}", rank);
	}

	/// <summary>
	/// フレームと順位を切り替える
	/// </summary>
	/// <param name="ranking">順位</param>
	public void SetRanking(int ranking)
	{
		// Ranks 1 to 3 use their own plate and hide the number. Everything else uses plate 04 with
		// the localized rank text, so 15 shows "ranking_plate_s_04".
		switch (ranking)
		{
		case 1:
		case 2:
		case 3:
			rankingFrame.spriteName = string.Format("ranking_plate_s_{0:D2}", ranking );
			this.ranking.gameObject.SetActive(false);
			break;
		default:
			rankingFrame.spriteName = "ranking_plate_s_04";
			this.ranking.gameObject.SetActive(true);
			var rankString = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_rank");
			this.ranking.text = string.Format(rankString, ranking);
			break;
		}
	}
	
	/// <summary>
	/// 顔アイコンを設定
	/// </summary>
	/// <param name="diverID">ダイバーID</param>
	public void SetFaceIcon(int diverID)
	{
		// 0 means no diver, and the icon is left as it was. Otherwise diverID is used directly as
		// the DiverSets key, and image_id is padded to four digits, so 7 becomes "chF_0007".
		if (diverID == 0) return;
		
		var diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[ diverID ];
		string str = string.Format("chF_{0:D4}", diverData.image_id);
		MenuUtil.TextureASync( faceIcon.gameObject, null, str, null, ".png" );

	}
	
	/// <summary>
	/// 称号アイコンを設定
	/// </summary>
	/// <param name="master"></param>
	public void SetMasterIcon(int master)
	{
		// Maps master to a frame index: 0 or less gives 0, 1 to 2 gives 1, 3 to 6 gives 2, and 7
		// or more gives 3. For example, master 4 gives "ranking_frame_02".
		int index = master > 6 ? 3 : master > 2 ? 2 : master >0 ? 1 :  0;
		masterIcon.gameObject.SetActive (true);
		masterIcon.spriteName =  string.Format("ranking_frame_{0:D2}", index);
	}
	
	/// <summary>
	/// グレードスプライトを設定
	/// </summary>
	/// <param name="gradeRank">グレードフレーム</param>
	public void SetGrade(int gradeRank)
	{
		// The grade is padded to two digits, so 3 gives "grade_03".
		MenuUtil.SpriteName(grade.gameObject, null, string.Format("grade_{0:D2}", gradeRank));
	}
}
}

/*
 * Fills the player status labels and the grade sprite once, in Awake, from the values in
 * SaveData.Data. Each serialized reference is optional: a null one is skipped and the others are
 * still filled.
 */
using UnityEngine;


public class MenuPlayerInfo : MonoBehaviour {
	//	現在ランク
	[SerializeField]
	private UILabel lblCurRank;

	//	最大ランク
	[SerializeField]
	private UILabel lblMaxRank;

	//	次ランクまで
	[SerializeField]
	private UILabel lblNextRank;

	//	プレイヤーランクイメージ名
	[SerializeField]
	private UISprite currentGrade;
	
	//	次ランクへ必要な経験値
	[SerializeField]
	private UILabel nextGradeGP;
	
	//	ジェムの所持数
	[SerializeField]
	private UILabel lblGem;
	
	//	ゴールドの所持数
	[SerializeField]
	private UILabel lblMoney;

	//	ダイバーポイントの所持数
	[SerializeField]
	private UILabel lblDiverPoint;
	
	//	ダイバー所持数/最大数
	[SerializeField]
	private UILabel lblDiver;
	//	キューブ所持数
	[SerializeField]
	private UILabel lblGoddess;
	//	交換ポイント
	[SerializeField]
	private UILabel lblExchangePoint;
	//	ふるさとの冠
	[SerializeField]
	private UILabel lblCrown;

	//	ハイスコアマラソンの冠
	[SerializeField]
	private UILabel lblCrown2;

	void Awake ()
	{
		var data = SaveData.Data;

		if ( null != lblCurRank ) {
			lblCurRank.text = data.playerRank.ToString();			
		}
		if ( null != lblMaxRank ) {
			// Prefixes a slash so the label can sit beside the current rank, e.g. a maximum of 50
			// shows as "/50".
			lblMaxRank.text = string.Format( "/{0}" , SaveData.Data.playerRankMax );
		}
		if ( null != lblNextRank ) {
			lblNextRank.text = data.rankupRemainExp.ToString();			
		}
		if ( null != currentGrade ) {
			// Zero-pads the grade level to two digits, so level 3 picks the sprite "grade_03".
			string imgname = string.Format( "grade_{0:00}" , SaveData.Data.GradeLevel );
			currentGrade.spriteName = imgname;
		}

		if ( null != nextGradeGP ) {
			nextGradeGP.text = SaveData.Data.gradeupRemainExp.ToString();
		}

        // The shown gem count is the sum of the two point kinds, e.g. 30 gift plus 120 bought
        // shows 150.
        int gem = data.GiftPoint + data.BuyPoint;
		if ( null != lblGem ) {
			lblGem.text = gem.ToString();
		}

		if ( null != lblMoney ) {
			lblMoney.text = data.Money.ToString();
		}

		if ( null != lblDiverPoint ) {
			lblDiverPoint.text = data.GachaPoint.ToString();
		}

		// Shows one less than the list's entry count, so 11 entries with CardMax 100 display as
		// "10/100".
		var diverCount = data.diverList.Count - 1;
		var diverMax = data.CardMax;
		if ( null != lblDiver ) {
			lblDiver.text = string.Format( "{0}/{1}" , diverCount , diverMax );
		}

		if ( null != lblGoddess ) {
			lblGoddess.text = data.goddessList.Count.ToString();			
		}
		if ( null != lblExchangePoint ) {
			lblExchangePoint.text = data.ExChangePoint.ToString();
		}
		if ( null != lblCrown ) {
			lblCrown.text = data.TotalStars.ToString();
		}
		if (null != lblCrown2)
		{
			lblCrown2.text = data.TotalStars2.ToString();
		}
	}
}

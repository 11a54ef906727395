/*
 * Holds label and icon references for showing score, points and reward.
 */
using UnityEngine;

public class ResultRankingReward : MonoBehaviour {
	
	public UILabel lblScore;
	public UILabel lblPoint;
	public UILabel lblRewardPoint;
	public GameObject itemIcon;
	public GameObject _faceIconObject;
}

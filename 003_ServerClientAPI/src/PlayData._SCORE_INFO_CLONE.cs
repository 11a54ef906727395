/*
 * Copies the score state field by field into a plain class for the resume file, and back again.
 * The constructor that takes a PlayScore.SCORE_INFO copies its totals and one _WAVE_INFO_CLONE per
 * wave in order; Restore builds a new SCORE_INFO from those fields and sets it as
 * GameSystem.playScore.ScoreInfo.
 */
using System.Collections.Generic;

public partial class PlayData
{
	/// <summary>
	/// 復帰ファイルに書くスコア情報(PlayScore.SCORE_INFO の写し)。Restore で GameSystem.playScore に戻す。
	/// </summary>
	public class _SCORE_INFO_CLONE
	{
		/// <summary>
		/// One wave's record, with the same fields as PlayScore.WAVE_INFO so each copies straight
		/// across.
		/// </summary>
		public class _WAVE_INFO_CLONE
		{
			public int no;
			public long score;
			public int turn;
			public long skill_now_dmg;
			public int skill_dmg;
			public long now_dmg;
			public int dmg;
			public int b18;
			public int b1Turn;
		}

		public long score;
		public int turn;
		public int fdID;
		public int fdLevel;
		public int fdSLevel;
		public int count18;
		public double PtRarityRate;
		public bool bExtraWave;
		/// <summary>
		/// Starts empty so the copying constructor can add to it directly.
		/// </summary>
		public List<_WAVE_INFO_CLONE> WAVE_INFO = new List<_WAVE_INFO_CLONE>();
		public string log;

		/// <summary>
		/// Leaves every field at its default and the wave list empty; Restore from such an object
		/// gives a zero score with no waves.
		/// </summary>
		public _SCORE_INFO_CLONE()
		{
		}

		public _SCORE_INFO_CLONE(PlayScore.SCORE_INFO info)
		{
			score = info.score;
			turn = info.turn;
			fdID = info.fdID;
			fdLevel = info.fdLevel;
			fdSLevel = info.fdSLevel;
			count18 = info.count18;
			PtRarityRate = info.PtRarityRate;
			bExtraWave = info.bExtraWave;
			log = info.log;
			foreach (PlayScore.WAVE_INFO wave in info.WAVE_INFO) {
				_WAVE_INFO_CLONE clone = new _WAVE_INFO_CLONE();
				clone.no = wave.no;
				clone.score = wave.score;
				clone.turn = wave.turn;
				clone.skill_now_dmg = wave.skill_now_dmg;
				clone.skill_dmg = wave.skill_dmg;
				clone.now_dmg = wave.now_dmg;
				clone.dmg = wave.dmg;
				clone.b18 = wave.b18;
				clone.b1Turn = wave.b1Turn;
				WAVE_INFO.Add(clone);
			}
		}

		/// <summary>
		/// A field added to SCORE_INFO or WAVE_INFO must be copied both here and in the
		/// constructor, or it is lost across a resume.
		/// </summary>
		public void Restore()
		{
			PlayScore.SCORE_INFO info = new PlayScore.SCORE_INFO();
			info.score = score;
			info.turn = turn;
			info.fdID = fdID;
			info.fdLevel = fdLevel;
			info.fdSLevel = fdSLevel;
			info.count18 = count18;
			info.PtRarityRate = PtRarityRate;
			info.bExtraWave = bExtraWave;
			info.log = log;
			foreach (_WAVE_INFO_CLONE clone in WAVE_INFO) {
				PlayScore.WAVE_INFO wave = new PlayScore.WAVE_INFO();
				wave.no = clone.no;
				wave.score = clone.score;
				wave.turn = clone.turn;
				wave.skill_now_dmg = clone.skill_now_dmg;
				wave.skill_dmg = clone.skill_dmg;
				wave.now_dmg = clone.now_dmg;
				wave.dmg = clone.dmg;
				wave.b18 = clone.b18;
				wave.b1Turn = clone.b1Turn;
				info.WAVE_INFO.Add(wave);
			}
			// The ScoreInfo object is replaced whole, not merged, so values set on the old one are
			// dropped.
			SingletonMonoBehaviour<GameSystem>.Instance.playScore.ScoreInfo = info;
		}
	}
}

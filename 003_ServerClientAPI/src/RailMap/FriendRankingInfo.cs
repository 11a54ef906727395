/*
 * One entry in a friend ranking list, showing a face icon, name, score, rank and rank frame, and
 * reporting taps. The owner sets each field and registers an index along with a callback.
 * TapCallback then passes that index back, so one handler can serve every entry.
 */
using System;

using UnityEngine;

namespace RailMap
{
	/// <summary>
	/// 友達ランキングアイテムクラス
	/// </summary>
	public class FriendRankingInfo : MonoBehaviour
	{
		//-------------------------------------
		// 変数
		//-------------------------------------

		//	参照
		[SerializeField] private Transform  m_transform;
		[SerializeField] private GameObject m_faceIcon;

		[SerializeField] private UILabel    m_userName;
		[SerializeField] private UILabel    m_score;
		[SerializeField] private UILabel    m_rank;
		[SerializeField] private UISprite   m_frame;
		
		private int                         m_index;
		private Action<int>					m_callback;

		//-------------------------------------
		// メソッド
		//-------------------------------------

		/// <summary>
		/// 顔アイコンを登録
		/// </summary>
		public void SetIcon( int imageId )
		{
			// The image id is zero-padded to four digits, so id 42 loads "chF_0042"; the ".png"
			// extension is passed as a separate argument.
			MenuUtil.TextureASync(m_faceIcon, string.Empty, string.Format("chF_{0:D4}", imageId), null, ".png");
		}

		/// <summary>
		/// 座標を設置
		/// </summary>
		public void SetPosition( Vector3 position )
		{
			m_transform.localPosition = position;
		}

		/// <summary>
		/// ユーザー名を設置
		/// </summary>
		public void SetUserName( string name )
		{
			m_userName.text = name;
		}

		/// <summary>
		/// スコアを設置
		/// </summary>
		public void SetScore( string score )
		{
			m_score.text = score;
		}

		/// <summary>
		/// 順位を設置
		/// </summary>
		public void SetRank( string rank )
		{
			m_rank.text = rank;
		}

		/// <summary>
		/// 額縁を設置
		/// </summary>
		public void SetFrame( int rank )
		{
			// Rank 1 selects sprite "rank_frame_01"; ranks of 100 or more keep all their digits.
			m_frame.spriteName = string.Format( "rank_frame_{0:D2}", rank );
		}

		/// <summary>
		/// タップ時のコールバックを登録
		/// </summary>
		public void CallbackRegister( int index, Action<int> callback )
		{
			m_index = index;
			m_callback = callback;
		}

		/// <summary>
		/// タップコールバック処理
		/// </summary>
		public void TapCallback()
		{
			// Before CallbackRegister is called, a tap does nothing.
			if( m_callback != null )
			{
				m_callback( m_index );
            }
		}
	}
}

/*
 * Tracks whether a primary-button press began inside the playable part of the field grid. Update
 * caches the mouse position every frame. UpdateSelf, called from outside, turns that position into
 * grid units on press, sets Touch when it falls in range and clears Touch on any release.
 */
using UnityEngine;

/// <summary>
/// ゲームフィールドでの入力管理.
/// </summary>
public class GameFieldInputManager : SingletonMonoBehaviour<GameFieldInputManager>
{
	#region members
	private bool m_Touch;																											//!< タッチしているか
	private Vector3 m_TouchPosition;																						//!< タッチ位置
	#endregion

	#region variable
	//! タッチアクセサ
	public bool Touch
	{
		get { return this.m_Touch; }
	}

	//! タッチ位置
	public Vector3 TouchPosition
	{
		get { return this.m_TouchPosition; }
	}
	#endregion
	
	#region Unity functions
	//! 開始時に呼ばれる.
	void Start()
	{
	}

	//! 更新時に呼ばれる.
	void Update()
	{
		this.m_TouchPosition = Input.mousePosition;
	}
	#endregion
	
	#region interface
	/// <summary>
	/// 初期化.
	/// </summary>
	public void Initialize()
	{
	}

	/// <summary>
	/// フレーム処理.
	/// </summary>
	public void OnUpdate()
	{
	}

	/// <summary>
	/// 入力に関する処理.
	/// </summary>
	public void UpdateSelf()
	{
		GameFieldParam param = SingletonMonoBehaviour<GameFieldParam>.Instance;
		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;

		if (Input.GetMouseButtonDown(0))
		{
			// Converts pixels to cell units: with offset_y 100 and bheight 50, a y of 225 gives
			// 2.5.
			float y = (m_TouchPosition.y - param.offset_y) / param.bheight;
			if (y >= 0.0f)
			{
				float x = (m_TouchPosition.x - param.offset_x) / param.bwidth;
				float px = x;
				float py = y;
				int validLine = SingletonMonoBehaviour<GameSystem>.Instance.field.GetValidBottomIndex();
				int maxLine = global.FIELD_H1;
				// Presses in rows below GetValidBottomIndex are ignored, as are presses outside
				// columns 0 to FIELD_W.
				if (px >= 0 && px < global.FIELD_W && py >= validLine && py < maxLine)
				{
					this.Down();
				}
			}
		}

		if (Input.GetMouseButtonUp(0))
		{
			// A release clears Touch wherever it happens.
			Cancel();
		}
	}
	#endregion

	#region privates
	/// <summary>
	/// タッチ開始.
	/// </summary>
	public void Down()
	{
		this.m_Touch = true;
	}

	/// <summary>
	/// タッチ終了.
	/// </summary>
	public void Cancel()
	{
		this.m_Touch = false;
	}
	#endregion
}

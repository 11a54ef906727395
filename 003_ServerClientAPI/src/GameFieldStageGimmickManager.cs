/*
 * Runs the stage gimmicks: a moving floor, cannons and a black hole. Initialize creates each
 * gimmick once and keeps it on later calls. Each Run method advances one gimmick; when that
 * gimmick's Update returns false, the method clears the gimmick's turn flag and calls the caller's
 * callback. TurnOnceReset sets all three flags together. Cannon and black hole state go into the
 * resume info in PlayData and are restored from it; moving-floor state is not saved.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameFieldStageGimmickManager : GameFieldManager<GameFieldStageGimmickManager>
{
	[SerializeField]
	public GameObject BlackHolePrefab;

	private MoveField moveField;
	private BlackHole blackHole;

	// 一回のみ更新制限のフラグ
	public bool isTurnOnceMoveField { get; set; }
	public bool isTurnOnceCannon { get; set; }
	public bool isTurnOnceBlackHole { get; set; }

	public Cannons cannons { get; set; }

	/// <summary>
	/// Gimmicks are created only while their field is null, so repeated calls keep existing state,
	/// but the three flags are cleared every time. BlackHolePrefab must be assigned before the
	/// first call.
	/// </summary>
	public void Initialize()
	{
		if (moveField == null)
		{
			moveField = new MoveField();
			moveField.Init();
		}

		if(cannons == null)
		{
			cannons = new Cannons();
			cannons.Init();
		}

		if (blackHole == null)
		{
			blackHole = new BlackHole(BlackHolePrefab);
		}

		isTurnOnceMoveField = false;
		isTurnOnceCannon = false;
		isTurnOnceBlackHole = false;
	}

	/// <summary>
	/// 動く床の起動
	/// </summary>
	public void RunMoveField(UnityEngine.Events.UnityAction callback)
	{
		// A false result means the floor has finished. A true result leaves the flag set and the
		// callback not called.
		if (!moveField.Update())
		{
			isTurnOnceMoveField = false;
			callback();
		}
	}

	/// <summary>
	/// 大砲アクションの起動
	/// </summary>
	public void RunCannon(UnityEngine.Events.UnityAction callback)
	{
		if (!cannons.Update())
		{
			isTurnOnceCannon = false;
			callback();
		}
	}

	/// <summary>
	/// ブラックホールアクションの起動
	/// </summary>
	public void RunBlackHole(UnityEngine.Events.UnityAction callback)
	{
		if (!blackHole.Update())
		{
			isTurnOnceBlackHole = false;
			callback();
		}
	}

	/// <summary>
	/// 動く床を表示する
	/// </summary>
	public void VisibleMoveField()
	{
		moveField.Visible();
		moveField.CheckCellStatus();
	}

	/// <summary>
	/// ウェーブ開始で発生する演出一覧の開始
	/// </summary>
	public void WaveStart()
	{
		cannons.WaveStart();
		blackHole.WaveStart();
	}

	/// <summary>
	/// 動く床の更新
	/// </summary>
	public void DrawUpdateMoveField()
	{
		moveField.DrawUpdate();
	}

	/// <summary>
	/// 更新判定のリセット
	/// </summary>
	public void TurnOnceReset()
	{
		isTurnOnceMoveField = true;
		isTurnOnceCannon = true;
		isTurnOnceBlackHole = true;
	}

	public override void OnRestoreData(PlayData data)
	{
		// A missing saved cannon list keeps the current list, and Restore runs either way. The
		// black hole list is assigned even when the saved value is null.
		if (data.RESUME_INFO.SG_CANNON_INFO != null)
		{
			cannons.cannons = data.RESUME_INFO.SG_CANNON_INFO;
		}
		cannons.Restore();
		blackHole.BlackHoles = data.RESUME_INFO.SG_BLACKHOLE_INFO;
		blackHole.Restore();
	}

	public override void OnWriteData(PlayData data)
	{
		// Fresh lists are built on each write, so earlier saved entries are never appended to.
		// Each entry is a new object constructed from the live one.
		data.RESUME_INFO.SG_CANNON_INFO = new List<Cannons.Cannon>();

		foreach(var cannon in cannons.cannons)
		{
			data.RESUME_INFO.SG_CANNON_INFO.Add(new Cannons.Cannon(cannon));
		}

		data.RESUME_INFO.SG_BLACKHOLE_INFO = new List<BlackHole.BlackHoleInfo>();
		foreach(var bh in blackHole.BlackHoles)
		{
			data.RESUME_INFO.SG_BLACKHOLE_INFO.Add(new BlackHole.BlackHoleInfo(bh));
		}
	}
}

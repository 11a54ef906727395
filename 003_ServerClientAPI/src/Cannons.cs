/*
 * Runs the wave cannons on the gem field. WaveStart retires the previous wave's cannons and spawns
 * new ones from the current wave's map data, turning their cells into cannon blocks. Update is a
 * state machine: it counts cannons down, starts the fire coroutine once any counter reaches zero,
 * waits for it to finish, then moves fired cannons to their next block. Each block supplies a turn
 * count, a rotation and optional change params; getTargets walks the cells in the rotation's
 * direction, and Break or ColorChange attack them. Init must run before WaveStart, Update or
 * Restore.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cannons
{
	/// <summary>
	/// fire() treats a data.type of 1 as Break and any other value as ColorChange, whose implicit
	/// value is 2.
	/// </summary>
	public enum Type
	{
		Break = 1,
		ColorChange
	}

	/// <summary>
	/// Update cycles COUNTDOWN to FIRE to END and back to COUNTDOWN; the default value, COUNTDOWN,
	/// is the starting state.
	/// </summary>
	private enum STATUS
	{
		COUNTDOWN,
		FIRE,
		END
	}

	/// <summary>
	/// Pairs a cannon's map data with its spawned object. Break sets fireStart and fireEnd, and
	/// fire() polls them to know when a shot has finished.
	/// </summary>
	public class Cannon
	{
		public MapData.Cannon data;

		public GameObject go;

		public bool fireStart;

		public bool fireEnd;

		public Cannon()
		{
		}

		/// <summary>
		/// Copies only data; go and both flags keep their defaults.
		/// </summary>
		public Cannon(Cannons.Cannon info)
		{
			data = info.data;
		}
	}

	private Cannons.STATUS status;

	public List<Cannons.Cannon> cannons;

	private bool fireFinished;

	/// <summary>
	/// Together with seDisappear, lets each sound play once per WaveStart call however many cannons
	/// appear or vanish; both are reset at the end of WaveStart.
	/// </summary>
	private bool seAppear;

	private bool seDisappear;

	/// <summary>
	/// Built lazily on first use and shared by all instances. Kind 0 params become element-change
	/// targets and kind 1 params become lock targets.
	/// </summary>
	private static Dictionary<string, int> changeParamKinds;

	public void Init()
	{
		cannons = new List<Cannons.Cannon>();
	}

	public void WaveStart()
	{
		// The previous wave's cells are set to BLOCK_NONE at once, but each object is destroyed
		// only after its tweens finish.
		if (cannons.Count > 0)
		{
			using (List<Cannons.Cannon>.Enumerator enumerator = cannons.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Cannons.Cannon current = enumerator.Current;
					current.go.transform.Find("end1").gameObject.SetActive(true);
					current.go.transform.Find("end2").gameObject.SetActive(true);
					// The second tween scales to the same zero size for 1s, so it acts only as a
					// delay: each object is destroyed about 1.5s after the wave starts.
					EventDelegate.Set(TweenScale.Begin(current.go, 0.5f, new Vector3(0f, 0f, 1f)).onFinished, delegate
					{
						EventDelegate.Set(TweenScale.Begin(current.go, 1f, new Vector3(0f, 0f, 1f)).onFinished, delegate
						{
							UnityEngine.Object.Destroy(current.go);
						});
					});
					BlockObject blockObject = SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks[current.data.posX, current.data.posY];
					blockObject.setStatus(BlockObject.BLOCK_STATUS.BLOCK_NONE);
					if (!seDisappear)
					{
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("ene_pitfall", true);
						seDisappear = true;
					}
				}
			}
			cannons.Clear();
		}
		// The cannon list is chosen by the enemy manager's current wave count.
		List<MapData.Cannon> waveCannons = SingletonMonoBehaviour<GameSystem>.Instance.mapData.WaveSets[SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.EnemyWaveCount].cannons;
		foreach (MapData.Cannon current2 in waveCannons)
		{
			Cannons.Cannon cannon = new Cannons.Cannon();
			cannon.data = current2;
			// Resets the block sequence so every wave starts from the first block.
			cannon.data.blockIndex = 0;
			GameObject original = Resources.Load("INGame/Gem_Cannon") as GameObject;
			GameObject cannonObject = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, original);
			Vector2 localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(cannon.data.posX, cannon.data.posY);
			cannonObject.transform.localPosition = (Vector3)localPosition;
			MenuUtil.SetLayer(cannonObject, original);
			cannonObject.transform.Find("in").gameObject.SetActive(true);
			if (!seAppear)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("ene_heavy_appear", true);
				seAppear = true;
			}
			cannon.go = cannonObject;
			// The attack, gem and block object on the cell are cleared before the cell is marked
			// as a cannon.
			SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock(cannon.data.posX, cannon.data.posY, null);
			SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.BreakGem(cannon.data.posX, cannon.data.posY, true);
			SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ReleaseBlockObject(cannon.data.posX, cannon.data.posY);
			BlockObject blockObject2 = SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks[cannon.data.posX, cannon.data.posY];
			blockObject2.setStatus(BlockObject.BLOCK_STATUS.BLOCK_CANNON);
			blockObject2.Set(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK);
			// isRestore is false here, so the counter is set to the first block's turn count.
			this.blockInit(cannon, false);
			cannons.Add(cannon);
		}
		seAppear = false;
		seDisappear = false;
	}

	/// <summary>
	/// Returns true while a volley is running. For example, a counter of 1 drops to 0 on one call:
	/// fire starts, the state becomes FIRE and the call returns true. Later calls return true until
	/// fireFinished, then once more as the state moves to END. The next call advances the fired
	/// cannons and returns false.
	/// </summary>
	public bool Update()
	{
		switch (status)
		{
		case Cannons.STATUS.COUNTDOWN:
			foreach (Cannons.Cannon current in cannons)
			{
				// Every cannon is decremented and its label refreshed before any is checked, so
				// one call can bring several cannons to zero together.
				current.data.blocks[current.data.blockIndex].counter--;
				countDown(current);
			}
			foreach (Cannons.Cannon current2 in cannons)
			{
				if (current2.data.blocks[current2.data.blockIndex].counter <= 0)
				{
					// fireFinished must be cleared before the coroutine starts, because the
					// coroutine sets it when done.
					fireFinished = false;
					SingletonMonoBehaviour<GameSystem>.Instance.field.StartCoroutine(fire());
					status = Cannons.STATUS.FIRE;
					return true;
				}
			}
			break;
		case Cannons.STATUS.FIRE:
			if (fireFinished)
			{
				status = Cannons.STATUS.END;
			}
			return true;
		case Cannons.STATUS.END:
			// Counters are not changed during FIRE, so at least one cannon still reads zero here
			// and the state returns to COUNTDOWN.
			foreach (Cannons.Cannon current3 in cannons)
			{
				if (current3.data.blocks[current3.data.blockIndex].counter <= 0)
				{
					nextBlock(current3);
					blockInit(current3, false);
					status = Cannons.STATUS.COUNTDOWN;
				}
			}
			break;
		}
		return false;
	}

	/// <summary>
	/// Rebuilds the objects for cannons already in the list. It keeps their saved counters, and it
	/// does not touch field cells or play sounds.
	/// </summary>
	public void Restore()
	{
		foreach (Cannons.Cannon current in cannons)
		{
			GameObject original = Resources.Load("INGame/Gem_Cannon") as GameObject;
			GameObject cannonObject = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, original);
			Vector2 localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(current.data.posX, current.data.posY);
			cannonObject.transform.localPosition = (Vector3)localPosition;
			MenuUtil.SetLayer(cannonObject, original);
			current.go = cannonObject;
			blockInit(current, true);
		}
	}

	private IEnumerator Break(Cannons.Cannon cannon)
	{
		List<BlockObject> targets = getTargets(cannon);
		SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.SetEnemyAttackStart(17, 1, null, ELEMENT.NONE, 0);
		Transform cannonSprite = cannon.go.transform.Find("Cannon/CannonSprite");
		Transform shock = cannon.go.transform.Find("Cannon/CannonSprite/ShockSprite");
		Transform smoke = cannon.go.transform.Find("Cannon/CannonSprite/SmokeSprite");
		Transform cannonball = cannon.go.transform.Find("CannonballSprite");
		// These direction steps also decide which axis and sign the passing test below uses.
		int addX = getNextX(cannon.data.blocks[cannon.data.blockIndex].rotate);
		int addY = getNextY(cannon.data.blocks[cannon.data.blockIndex].rotate);
		// The ball aims one cell past the last target, relative to the cannon. For example, a
		// cannon at (3,2) with rotate 0 targets (3,3) to (3,7) and aims at (3,8). The list cannot
		// be empty, because fire() only starts a cannon that has at least one target.
		Vector2 pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(targets[targets.Count - 1].GetX() + addX, targets[targets.Count - 1].GetY() + addY);
		pos = (Vector2)((Vector3)pos - cannon.go.transform.localPosition);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("taiho", true);
		EventDelegate.Set(TweenAlpha.Begin(shock.gameObject, 0.1f, 1f).onFinished, delegate
		{
			TweenAlpha.Begin(shock.gameObject, 0.6f, 0f);
		});
		EventDelegate.Set(TweenAlpha.Begin(smoke.gameObject, 0.3f, 1f).onFinished, delegate
		{
			TweenAlpha.Begin(smoke.gameObject, 0.4f, 0f);
		});
		EventDelegate.Set(TweenScale.Begin(smoke.gameObject, 1f, new Vector3(2f, 2f, 1f)).onFinished, delegate
		{
			smoke.localScale = Vector3.one;
		});
		EventDelegate.Set(TweenPosition.Begin(cannonSprite.gameObject, 0.1f, new Vector3(0f, -10f, 0f)).onFinished, delegate
		{
			TweenPosition.Begin(cannonSprite.gameObject, 0.1f, new Vector3(0f, 0f, 0f));
		});
		cannon.fireStart = true;
		cannon.fireEnd = false;
		bool finished = false;
		// The flight takes 0.1s per target plus 0.1s, so five targets give 0.6s.
		EventDelegate.Set(TweenPosition.Begin(cannonball.gameObject, 0.1f * (float)(targets.Count + 1), (Vector3)pos).onFinished, delegate
		{
			finished = true;
			cannonball.transform.localPosition = Vector3.zero;
		});
		TweenPosition ball = cannonball.GetComponent<TweenPosition>();
		while (!finished)
		{
			// Each frame, any target the ball has passed in its direction of travel is hit and
			// removed. Iterating backwards keeps indices valid after Remove, and disabling the
			// tween pauses the ball for 0.05s at each hit.
			for (int i = targets.Count - 1; i >= 0; i--)
			{
				Vector2 targetPos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(targets[i].GetX(), targets[i].GetY());
				targetPos = (Vector2)((Vector3)targetPos - cannon.go.transform.localPosition);
				if ((addX > 0 && cannonball.localPosition.x > targetPos.x) || (addX < 0 && cannonball.localPosition.x < targetPos.x) || (addY > 0 && cannonball.localPosition.y > targetPos.y) || (addY < 0 && cannonball.localPosition.y < targetPos.y))
				{
					SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.SetEnemyAttack(targets[i].GetX(), targets[i].GetY(), 17, 0);
					SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.SetEnemyAttackEnd(17);
					targets.Remove(targets[i]);
					ball.enabled = false;
					yield return new WaitForSeconds(0.05f);
					ball.enabled = true;
				}
			}
			yield return null;
		}
		// Targets the per-frame test never caught are hit once the flight ends.
		foreach (BlockObject current in targets)
		{
			SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.SetEnemyAttack(current.GetX(), current.GetY(), 17, 0);
		}
		SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.SetEnemyAttackEnd(17);
		// Setting fireEnd lets fire() stop waiting for this cannon.
		cannon.fireEnd = true;
	}

	/// <summary>
	/// Never sets fireStart, so fire() does not wait for this coroutine.
	/// </summary>
	private IEnumerator ColorChange(Cannons.Cannon cannon)
	{
		List<BlockObject> targets = getTargets(cannon);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("taiho", true);
		// The current block's params take precedence; if the block has none, the cannon-level
		// params are used. The resulting list needs at least one entry.
		List<string> changeParams = cannon.data.blocks[cannon.data.blockIndex].changeParams;
		if (changeParams.Count < 1)
		{
			changeParams = cannon.data.changeParams;
		}
		string changeParam = changeParams[0];
		List<BlockObject> strokeTargets = new List<BlockObject>();
		List<string> strokeParams = new List<string>();
		List<BlockObject> lockTargets = new List<BlockObject>();
		for (int i = 0; i < targets.Count; i++)
		{
			// Targets beyond the end of the list reuse the last param: with two params and four
			// targets, the targets get the first, then the second three times.
			if (i < changeParams.Count)
			{
				changeParam = changeParams[i];
			}
			if (changeParam != null)
			{
				if (changeParamKinds == null)
				{
					changeParamKinds = new Dictionary<string, int>(7)
					{
						{
							"r",
							0
						},
						{
							"g",
							0
						},
						{
							"b",
							0
						},
						{
							"l",
							0
						},
						{
							"p",
							0
						},
						{
							"m",
							0
						},
						{
							"c",
							1
						}
					};
				}
				int kind;
				// Params missing from the table are skipped and produce no attack.
				if (changeParamKinds.TryGetValue(changeParam, out kind))
				{
					switch (kind)
					{
					case 0:
						strokeTargets.Add(targets[i]);
						strokeParams.Add(changeParam);
						continue;
					case 1:
						break;
					default:
						continue;
					}
					lockTargets.Add(targets[i]);
				}
			}
		}
		if (strokeTargets.Count > 0)
		{
			// Waits while the attack manager reports a field change in progress before starting
			// attack 19.
			while (SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.IsChangeField())
			{
				yield return null;
			}
			// The element params are joined with commas; for example, r and g give
			// "[elem:r,g][pattern:cycle]".
			SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.SetEnemyAttackStart(19, 9, string.Format("[elem:{0}][pattern:cycle]", string.Join(",", strokeParams.ToArray())), ELEMENT.NONE, 0);
			foreach (BlockObject current in strokeTargets)
			{
				SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.SetEnemyAttack(current.GetX(), current.GetY(), 19, 0);
			}
		}
		if (lockTargets.Count > 0)
		{
			SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.SetEnemyAttackStart(1, 0, null, ELEMENT.NONE, 0);
			foreach (BlockObject current2 in lockTargets)
			{
				SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.SetEnemyAttack(current2.GetX(), current2.GetY(), 1, 0);
			}
		}
		yield break;
	}

	/// <summary>
	/// Starts a shot for each cannon whose counter is zero or below and that has at least one
	/// target, then waits, yielding at least one frame, until no cannon is between fireStart and
	/// fireEnd. It then clears all the flags and sets fireFinished for Update.
	/// </summary>
	private IEnumerator fire()
	{
		foreach (Cannons.Cannon cannon in cannons)
		{
			if (cannon.data.blocks[cannon.data.blockIndex].counter <= 0 && getTargets(cannon).Count >= 1)
			{
				if (cannon.data.type == 1)
				{
					SingletonMonoBehaviour<GameSystem>.Instance.field.StartCoroutine(Break(cannon));
				}
				else
				{
					SingletonMonoBehaviour<GameSystem>.Instance.field.StartCoroutine(ColorChange(cannon));
				}
			}
		}
		bool loop = true;
		while (loop)
		{
			loop = false;
			foreach (Cannons.Cannon current in cannons)
			{
				if (current.fireStart && !current.fireEnd)
				{
					loop = true;
				}
			}
			yield return null;
		}
		foreach (Cannons.Cannon current2 in cannons)
		{
			current2.fireStart = false;
			current2.fireEnd = false;
		}
		fireFinished = true;
		yield return null;
	}

	/// <summary>
	/// On restore the saved counter is kept. The Cannon child is rotated by the negative of the
	/// block's angle, and the sprite is chosen by type.
	/// </summary>
	private void blockInit(Cannons.Cannon cannon, bool isRestore = false)
	{
		if (!isRestore)
		{
			cannon.data.blocks[cannon.data.blockIndex].counter = cannon.data.blocks[cannon.data.blockIndex].turn;
		}
		countDown(cannon);
		cannon.go.transform.Find("Cannon").localEulerAngles = new Vector3(0f, 0f, (float)(-(float)cannon.data.blocks[cannon.data.blockIndex].rotate));
		Transform transform = cannon.go.transform.Find("Cannon/CannonSprite");
		transform.GetComponent<UISprite>().spriteName = ((cannon.data.type != 1) ? "TX_Gem_Cannon_white" : "TX_Gem_Cannon_black");
	}

	private void countDown(Cannons.Cannon cannon)
	{
		int counter = cannon.data.blocks[cannon.data.blockIndex].counter;
		Transform transform = cannon.go.transform.Find("Label");
		transform.GetComponent<UILabel>().text = counter.ToString();
		// Counters of 0 and 1 show at 1.7 scale and 2 at 1.4; every other value, including
		// negatives, shows at 1.
		switch (counter)
		{
		case 0:
			transform.localScale = new Vector3(1.7f, 1.7f, 1f);
			break;
		case 1:
			transform.localScale = new Vector3(1.7f, 1.7f, 1f);
			break;
		case 2:
			transform.localScale = new Vector3(1.4f, 1.4f, 1f);
			break;
		default:
			transform.localScale = new Vector3(1f, 1f, 1f);
			break;
		}
	}

	/// <summary>
	/// At a loopEnd block the index jumps to the first loopStart block. If no block has loopStart,
	/// the index advances normally; at the last block it stays put.
	/// </summary>
	private void nextBlock(Cannons.Cannon cannon)
	{
		if (cannon.data.blocks[cannon.data.blockIndex].loopEnd)
		{
			for (int i = 0; i < cannon.data.blocks.Count; i++)
			{
				if (cannon.data.blocks[i].loopStart)
				{
					cannon.data.blockIndex = i;
					return;
				}
			}
		}
		if (cannon.data.blockIndex + 1 < cannon.data.blocks.Count)
		{
			cannon.data.blockIndex++;
		}
	}

	/// <summary>
	/// Collects the cells from the one next to the cannon up to the edge of the valid range. An
	/// unlisted rotation gives a zero step, so the guard returns an empty list instead of looping
	/// forever.
	/// </summary>
	private List<BlockObject> getTargets(Cannons.Cannon cannon)
	{
		List<BlockObject> list = new List<BlockObject>();
		int x = cannon.data.posX;
		int y = cannon.data.posY;
		int dx = getNextX(cannon.data.blocks[cannon.data.blockIndex].rotate);
		int dy = getNextY(cannon.data.blocks[cannon.data.blockIndex].rotate);
		x += dx;
		y += dy;
		while ((dx != 0 || dy != 0) && isRange(x, y))
		{
			list.Add(SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks[x, y]);
			x += dx;
			y += dy;
		}
		return list;
	}

	/// <summary>
	/// The angle is in degrees: 0 steps +y and 90 steps +x, rising in 45-degree steps. Any unlisted
	/// angle gives 0.
	/// </summary>
	private int getNextX(int rotate)
	{
		int result = 0;
		switch (rotate)
		{
		case 0:
			result = 0;
			break;
		case 45:
			result = 1;
			break;
		case 90:
			result = 1;
			break;
		case 135:
			result = 1;
			break;
		case 180:
			result = 0;
			break;
		case 225:
			result = -1;
			break;
		case 270:
			result = -1;
			break;
		case 315:
			result = -1;
			break;
		}
		return result;
	}

	private int getNextY(int rotate)
	{
		int result = 0;
		switch (rotate)
		{
		case 0:
			result = 1;
			break;
		case 45:
			result = 1;
			break;
		case 90:
			result = 0;
			break;
		case 135:
			result = -1;
			break;
		case 180:
			result = -1;
			break;
		case 225:
			result = -1;
			break;
		case 270:
			result = 0;
			break;
		case 315:
			result = 1;
			break;
		}
		return result;
	}

	private void breakGem(int x, int y)
	{
		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		// Cells already BLOCK_NONE or BLOCK_NOBLOCK are left alone; other cells are cleared the
		// same way WaveStart clears a cannon cell.
		if (field.GemManager.fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_NONE) || field.GemManager.fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK))
		{
			return;
		}
		SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock(x, y, null);
		SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.BreakGem(x, y, true);
		SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ReleaseBlockObject(x, y);
	}

	private bool isRange(int x, int y)
	{
		int validBottomIndex = SingletonMonoBehaviour<GameSystem>.Instance.field.GetValidBottomIndex();
		int sizeX = 7;
		int sizeY = 9;
		// x must lie from 0 to 6, and y from the field's valid bottom index up to 7 inclusive.
		return x >= 0 && x < sizeX && y >= validBottomIndex && y <= sizeY - 2;
	}
}

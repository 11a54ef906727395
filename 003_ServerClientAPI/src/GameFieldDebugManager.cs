/*
 * Drives an in-game debug panel that edits a running puzzle field: HP, waves, enemy life, skill
 * gauges, game status and gem colours. The field and its managers are fetched lazily from
 * GameSystem and cached on first use. While the select-convert toggle is on, Update rewrites every
 * selected convertible gem each frame to the chosen element and special power, then empties the
 * selection. Toggle callbacks set that element, and the multi-gem button sets that power.
 */
using UnityEngine;

public class GameFieldDebugManager : GameFieldManager<GameFieldDebugManager>
{
	[SerializeField]
	private GameObject[] modules;

	[SerializeField]
	private GameObject backButton;

	[SerializeField]
	private UILabel wave;

	[SerializeField]
	private UIToggle selectElementConvert;

	[SerializeField]
	private UILabel stateLabel;

	[SerializeField]
	private UILabel scoreLog;

	[SerializeField]
	private UISlider setHP;

	[SerializeField]
	private UILabel multiGemSpecialPowUILabel;

	private bool isMenuOpen;

	private GameFieldObject _field;
	/// <summary>
	/// The getter is cached only once it returns non-null, so it keeps retrying until the field
	/// exists.
	/// </summary>
	private GameFieldObject Field
	{
		get
		{
			if (_field != null) return _field;
			return _field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		}
	}

	private GameFieldDiverManager _diverManager;
	private GameFieldDiverManager DiverManager
	{
		get
		{
			if (_diverManager != null) return _diverManager;
			return _diverManager = SingletonMonoBehaviour<GameSystem>.Instance.field.diverManager;
		}
	}

	private EnemyManager _enemyManager;
	private EnemyManager EnemyManager
	{
		get
		{
			if (_enemyManager != null) return _enemyManager;
			return _enemyManager = SingletonMonoBehaviour<GameSystem>.Instance.field.enemy_manager;
		}
	}

	private EnemyAttackManager _enemyAtkManager;
	private EnemyAttackManager EnemyAtkManager
	{
		get
		{
			if (_enemyAtkManager != null) return _enemyAtkManager;
			return _enemyAtkManager = SingletonMonoBehaviour<GameSystem>.Instance.field.enemy_atk_manager;
		}
	}

	private GameFieldGemManager _gemManager;
	private GameFieldGemManager GemManager
	{
		get
		{
			if (_gemManager != null) return _gemManager;
			return _gemManager = SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager;
		}
	}

	private ELEMENT gemConvertElement = ELEMENT.RED;

	private int gemSpecialPow = 0;

	void Start()
	{
		// The panel starts hidden.
		gameObject.SetActive(false);
	}

	void Update()
	{
		if (Field != null && stateLabel != null)
		{
			stateLabel.text = Field.GameStatus.ToString();
		}

		if (selectElementConvert != null && selectElementConvert.value)
		{
			// The selection list is emptied every frame while the toggle is on, so each gem the
			// player selects is converted once and then dropped.
			foreach (var block in Field.selList)
			{
				if (Field.GetConvertibleBlock().Contains(block))
				{
					Field.GemManager.ChangeBlock(block.GetX(), block.GetY(), gemConvertElement, false);
					// The special power is set after ChangeBlock, so the converted gem keeps the
					// power chosen with OnClickGem_Multi.
					block.specialPow = gemSpecialPow;
					block.Clear(BlockObject.BLOCK_STATUS.BLOCK_CONNECT);
				}
			}
			Field.selList.Clear();
		}
	}

	public void OnSwitchMenu()
	{
		isMenuOpen = !isMenuOpen;
		// Any change of menu turns off select-convert, so gems are not rewritten while another
		// module is open.
		SetSelectElementConvertEnabled(false);

		if (isMenuOpen)
		{
			backButton.SetActive(true);
			modules[0].SetActive(true);
		}
		else
		{
			backButton.SetActive(false);
			SetActiveAll(modules, false);
		}
	}

	public void OnSelectModule(GameObject activeObject)
	{
		SetSelectElementConvertEnabled(false);
		SetActiveAll(modules, false);
		activeObject.SetActive(true);
	}

	public void HealHP()
	{
		DiverManager.diver_manager.SetHealPoint(65535, false);
	}

	public void SetHP()
	{
		// An NGUI slider value from 0 to 1 maps to HP from 1 to 10001. For example, 0.5 gives
		// 5001. Current and maximum HP are set equal.
		DiverManager.diver_manager.Hitpoint = (int)(setHP.value * 10000 + 1);
		DiverManager.diver_manager.MaxHitpoint = (int)(setHP.value * 10000 + 1);
	}

	public void StageRestart()
	{
		DiverStatusReset();
		Field.selList.Clear();
		Field.GemManager.AllDeleteFieldBlock();
		Field.Initialize(true);
	}

	public void OnWaveAdd()
	{
		// The wave label is clamped between 1 and EnemyWaveCountMax. int.Parse throws if the label
		// is not a number.
		wave.text = System.Math.Min(int.Parse(wave.text) + 1, EnemyManager.EnemyWaveCountMax).ToString();
	}

	public void OnWaveSub()
	{
		wave.text = System.Math.Max(int.Parse(wave.text) - 1, 1).ToString();
	}

	public void WaveChange()
	{
		Field.GemManager.forceGem.Clear();
		Field.isWaveUpdate = true;
		// The label counts waves from 1, and the stored count is one less, so a label of 3 stores
		// 2.
		EnemyManager.EnemyWaveCount = int.Parse(wave.text) - 1;
		EnemyManager.ClearAttackInfo();
		EnemyManager.ClearDefInfo();
		GameStatusChange(GameFieldObject.GAME_STATUS.ENEMY_WAVE_END);
	}

	public void KillAll()
	{
		// Drops enemy life to 1 and gives the first diver 100 charge. It then marks every combo
		// and jumps the status straight to the attack phase.
		EnemyManager.DebugEnemyLife(1);
		DiverManager.diver_manager.Diver(0).ChargePoint = (CheckedLong)100L;
		Field.ComboCtx.All = true;
		Field.GameStatus = GameFieldObject.GAME_STATUS.BLOCK_ATTACK_NOW;
	}

	public void SkillCharge()
	{
		DiverManager.diver_manager.AddDiverSkillGauge(99);
	}

	public void EnemyTurn()
	{
		GameStatusChange(GameFieldObject.GAME_STATUS.ENEMY_ATK_CHECK_PRE);
	}

	public void DiverStatusReset()
	{
		foreach (DiverObject diver in DiverManager.diver_manager.GetDivers())
		{
			diver.CancelStatusExclude();
			diver.SetStatusDefault();
		}
	}

	public void GemToggleChange()
	{
		if (UIToggle.current.value)
		{
			// Reacts only when a toggle turns on. The first letter of that toggle's object name,
			// lowercased, chooses the element.
			gemConvertElement = ElementUtil.SuffixToElement(UIToggle.current.gameObject.name.Substring(0, 1).ToLower());
		}
	}

	public void OnClickGem_Multi()
	{
		// Ignored unless MULTI is chosen. Each press multiplies by ten and wraps past 10000, so
		// the label cycles through x10, x100, x1000, x10000, then x1.
		if (gemConvertElement == ELEMENT.MULTI)
		{
			if (gemSpecialPow == 0)
			{
				gemSpecialPow = 1;
			}
			gemSpecialPow *= 10;
			if (gemSpecialPow > 10000)
			{
				gemSpecialPow = 1;
			}
			multiGemSpecialPowUILabel.text = "x" + gemSpecialPow;
		}

	}

	public void GemConvertAll()
	{
		foreach (var block in Field.GetConvertibleBlock())
		{
			// _field is read directly because the Field getter in the foreach header has already
			// cached it.
			_field.GemManager.ChangeBlock(block.GetX(), block.GetY(), gemConvertElement, false);
		}
	}

	public bool isLogOpened = false;

	public void AddDebugLog(string logText)
	{
		scoreLog.text += logText + "\n";
	}

	private void SetActiveAll(GameObject[] objects, bool isActive)
	{
		foreach (GameObject obj in objects)
			obj.SetActive(isActive);
	}

	void GameStatusChange(GameFieldObject.GAME_STATUS status)
	{
		Field.GameStatus = status;
	}

	void SetSelectElementConvertEnabled(bool val)
	{
		if (selectElementConvert != null)
		{
			selectElementConvert.value = val;
		}
	}
}

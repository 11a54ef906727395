/*
 * Runs the in-game pause menu on top of the two-button popup base. Start loads the display toggles
 * and the three volume sliders from SaveData, fills the stage title and wave labels, makes the
 * back key act as the no button, and pauses sound. An animator switches between the pause and
 * option views, and displayMode tracks which one is shown so that Back either closes the menu or
 * returns to pause. Every closing path runs CoClose, which plays the end animation, waits, calls
 * the given callback and destroys the popup. Giving up requires two confirmations first.
 */
using UnityEngine;
using System.Collections;

public class PopupInGamePause : PopupInGame2Btn
{
	#region Serialize
	public enum DisplayMode
	{
		Pause,
		Option,
	}
	/// <summary>
	/// OnClick_Back reads this to choose between closing the menu and going back from options to
	/// pause.
	/// </summary>
	DisplayMode displayMode = DisplayMode.Pause;

	[SerializeField]
	protected UILabel labelWave = null;
	
	[SerializeField]
	protected UISlider sliderMusicVolume = null;
	
	[SerializeField]
	protected UISlider sliderSeVolume = null;
	
	[SerializeField]
	protected UISlider sliderVoiceVolume = null;
	
	[SerializeField]
	protected UICompositeToggle toggleAtb = null;
	
	[SerializeField]
	protected UICompositeToggle toggleGemRate = null;

	[SerializeField]
	private Animator animator = null;
	#endregion

	public EventDelegate.Callback onClose = null;
	public EventDelegate.Callback onGiveUp = null;
	public EventDelegate.Callback onODSkill = null;

	bool givenUp = false;
	protected override void Start()
	{
		base.Start();

		// トグル
		toggleAtb.booleanValue = !SaveData.TestFlag(SaveData.SYSTEM_FLAG.HIDE_ATB);
		toggleGemRate.booleanValue = !SaveData.TestFlag(SaveData.SYSTEM_FLAG.HIDE_GEM_RATE);

		animator.SetTrigger("start");

		// 音量
		sliderMusicVolume.SetValueByPercent(SaveData.GetVolume(SaveData.VOLUME_ID.BGM));
		sliderSeVolume.SetValueByPercent(SaveData.GetVolume(SaveData.VOLUME_ID.SE));
		sliderVoiceVolume.SetValueByPercent(SaveData.GetVolume(SaveData.VOLUME_ID.VOICE));

		var globalParam = GlobalParamObject.Instance;
		var enemyManager = GameSystem.Instance.enemy_manager;
		// Labels are filled only when stage info and the enemy manager exist. The wave count is
		// shown one-based, so EnemyWaveCountDisp 0 with a maximum of 3 gives BATTLE 1/3.
		if (globalParam != null && globalParam.stageInfo != null && enemyManager != null)
		{
			labelTitle.text = GetTitle();
			labelMessage.text = globalParam.stageInfo.info.stage_name;
			labelWave.text = string.Format("BATTLE {0}/{1}", enemyManager.EnemyWaveCountDisp + 1, enemyManager.EnemyWaveCountMaxDisp);
		}

		// [No]でポーズを解除する
		var buttonBack = buttonNo.GetComponent<ButtonObject>();
		buttonBack.callBack = (index, param) => {
			EventDelegate.Execute(buttonNo.onClick);
		};
		buttonBack.enableBack();


		// Sound stays paused until Back in pause mode or the skill button resumes it; the give-up
		// path does not resume it here.
		SoundManager.Instance.Pause(true);
	}

	/// <summary>
	/// ギブアップボタン
	/// </summary>
	public void OnClick_GiveUp()
	{
		// Once the second confirmation has been accepted, this blocks the whole confirmation
		// sequence from opening again.
		if (givenUp) return;

		SoundManager.Instance.PlaySE_ButtonSysOK();

		var msgData = MessageData.Instance;
		// ギブアップしますか
		var pop = GameFieldUIManager.Instance.OpenPopupGiveUp(
			() => 
			{
				// ギブアップしますか【本当に】
				GameFieldUIManager.Instance.OpenPopupGiveUp(
					() => 
					{
						givenUp = true;
						StartCoroutine(CoClose());
						
						if (onGiveUp != null)
						{
							onGiveUp();
						}
					}, 
					() => 
					{
						;//なにもしない
					});
			}, 
			() => 
			{
				;//なにもしない
			});
		// These texts are set on the first confirmation popup, the one returned here, not on the
		// second.
		pop.SetText(msgData.Get("menu", "pause_yn_t"), msgData.Get("menu", "pause_yn"));
	}

	/// <summary>
	/// 戻る
	/// </summary>
	public void OnClick_Back()
	{
		switch (displayMode)
		{
		case DisplayMode.Pause:
			SoundManager.Instance.PlaySE_ButtonSysNG();
			// onClose runs after the close animation's wait and just before the object is
			// destroyed.
			StartCoroutine(CoClose(onClose));
			SoundManager.Instance.Pause(false);
			break;
			
		case DisplayMode.Option:
			SoundManager.Instance.PlaySE_ButtonSysOK();
			animator.SetTrigger("pause");
			displayMode = DisplayMode.Pause;
			break;
		}
	}

	IEnumerator CoClose(EventDelegate.Callback onClose = null)
	{
		animator.SetTrigger("end");

		// The half-second wait lets the end animation play before the callback and Destroy.
		yield return new WaitForSeconds(0.5f);

		if (onClose != null)
		{
			onClose();
		}
		Destroy(gameObject);
	}

	/// <summary>
	/// オプションボタン
	/// </summary>
	public void OnClick_Option()
	{
		SoundManager.Instance.PlaySE_ButtonSysOK();
		animator.SetTrigger("option");
		displayMode = DisplayMode.Option;
	}

	/// <summary>
	/// 過重解放
	/// </summary>
	public void OnClick_ODSkill()
	{
		SoundManager.Instance.PlaySE_ButtonSysOK();
		StartCoroutine(CoClose(onODSkill));
		SoundManager.Instance.Pause(false);
	}

	/// <summary>
	/// ATG表示切り替え
	/// </summary>
	public void OnClick_SwitchAtb()
	{
		SoundManager.Instance.PlaySE_ButtonSysOK();

		// ATB and gem rate are never both shown. Turning ATB on sets the gem-rate hide flag and
		// switches that toggle off, while turning ATB off only hides ATB, so both can be off.
		toggleAtb.booleanValue = !toggleAtb.booleanValue;
		if (toggleAtb.booleanValue)
		{
			SaveData.ClearFlag(SaveData.SYSTEM_FLAG.HIDE_ATB);

			SaveData.SetFlag(SaveData.SYSTEM_FLAG.HIDE_GEM_RATE);
			toggleGemRate.booleanValue = false;
		}
		else
		{
			SaveData.SetFlag(SaveData.SYSTEM_FLAG.HIDE_ATB);
		}
		
		// Both displays are refreshed because either flag may have changed.
		GameFieldObject.Instance.UpdateDiagram();
		GameFieldObject.Instance.UpdateGemRate();
	}

	/// <summary>
	/// ジェム獲得率表示切り替え
	/// </summary>
	public void OnClick_SwitchGemRate()
	{
		SoundManager.Instance.PlaySE_ButtonSysOK();

		toggleGemRate.booleanValue = !toggleGemRate.booleanValue;
		// Mirrors the ATB toggle: showing gem rate hides ATB and switches its toggle off.
		if (toggleGemRate.booleanValue)
		{
			SaveData.ClearFlag(SaveData.SYSTEM_FLAG.HIDE_GEM_RATE);

			SaveData.SetFlag(SaveData.SYSTEM_FLAG.HIDE_ATB);
			toggleAtb.booleanValue = false;
		}
		else
		{
			SaveData.SetFlag(SaveData.SYSTEM_FLAG.HIDE_GEM_RATE);
		}
		
		GameFieldObject.Instance.UpdateDiagram();
		GameFieldObject.Instance.UpdateGemRate();
	}

	/// <summary>
	/// Any slider change saves all three volumes, not only the one that moved.
	/// </summary>
	public void OnSliderValueChanged()
	{
		SetVolume(SaveData.VOLUME_ID.BGM, sliderMusicVolume);
		SetVolume(SaveData.VOLUME_ID.SE, sliderSeVolume);
		SetVolume(SaveData.VOLUME_ID.VOICE, sliderVoiceVolume);
	}

	void SetVolume(SaveData.VOLUME_ID id, UISlider value)
	{
		int volume = value.GetValueByPercent();
		SaveData.SetVolume(id, volume);
	}

	private string GetTitle()
	{
		var globalParam = GlobalParamObject.Instance;

		// Special stages show the chapter title. Other stages show the stage number, with a HARD
		// prefix whenever the grade mode is not NORMAL, so stage 12 in that mode gives HARD STAGE
		// 12.
		if (globalParam.SpecialStageType > 0)
		{
			return globalParam.stageInfo.info.chapter_title;
		}
		else
		{
			var format = SaveData.Data.showGradeMode == GradeMode.NORMAL ? "STAGE {0}" : "HARD STAGE {0}";

			return string.Format(format, SaveData.SelectStageNo);
		}
	}
}

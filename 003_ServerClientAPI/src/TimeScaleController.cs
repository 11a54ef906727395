/*
 * Keeps one persistent instance that, on startup, turns off vsync, sets the frame rate from saved
 * data and warms up shaders. Each frame while MpStage is loaded it smooths the frame time, raises
 * Time.timeScale when the frame rate drops below 60, and derives fMulTime from the frame rate.
 * Loading any other scene resets the time scale to 1.
 */
using UnityEngine;
using System.Runtime;
using System;

public class TimeScaleController : SingletonMonoBehaviour<TimeScaleController>
{

	//プライベート変数
	private float deltaTime = 0.0f;
	public GUIStyle textStyle;
	//パブリック定数
	public const float fBaseScaleTime = 1.0f;
	public const float fScaleTime = 1.5f;
	public const float fMulBaseTime = 1.0f; // フレーム補正用
	public const float fMulDelayTime = 2.0f; // フレーム補正用
	public const float fMulSkillTime = 0.5f; // フレーム補正用
	public const float fMulComboTime = 0.1f; // フレーム補正用

	//パブリック変数
	public float fMulTime = 0.5f; // フレーム数 * 係数 で処理スピードを調整(フレーム数の逆数にすると処理スピードが一定になる)


	//プライベート変数
	private bool bMpScene = false;

	
	//初期化処理
	public void Awake()
	{
		//二重起動チェック
		if( this != Instance ) {
			Destroy( gameObject );
			return;
		}

		//シーン遷移時に破棄しない
		DontDestroyOnLoad( gameObject );
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = SaveData.Data.fps;

		Shader.WarmupAllShaders();
	}

	void OnLevelWasLoaded(){
		var name = Application.loadedLevelName;
		if(!name.Equals("MpStage")){
			Time.timeScale = 1.0f;
		}
	}

	void Update(){
		var name = Application.loadedLevelName;
		if(name.Equals("MpStage")){
			// Moves the average 10% toward each new frame time, starting from zero.
			deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
			float fps = 1.0f / deltaTime;
			// At 30 fps, log base 30 of 60 is about 1.2. At 60 fps or more it is at most 1, so the
			// next line clamps it to 1 and caps it at 50.
			float slow = Mathf.Log(60f, fps);

			Time.timeScale = Mathf.Min(slow < 1f ? 1f : slow, 50);
			
			float timeScale = fps * Mathf.Deg2Rad;
			// At 30 fps this gives about 0.52, and from about 57.3 fps upward it is held at 1.
			fMulTime = timeScale > 1.0f ? 1.0f : timeScale;
		}
	}

	public float getMulTime(){
		return fMulTime;
	}
	public float getMulBaseTime(){
		return fMulBaseTime;
	}
	public int getComboTime(){
		return 0;
	}
}

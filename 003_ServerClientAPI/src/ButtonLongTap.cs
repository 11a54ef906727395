using UnityEngine;

/// <summary>
/// button is read in Update without a null check, so the UIButton is required.
/// </summary>
[RequireComponent(typeof(UIButton))]
public class ButtonLongTap : MonoBehaviour {
	//長押し判定時間(秒)
	private const float tapTime = 0.5f;
	//ボタン
	private UIButton button;
	//独自拡張ボタンオブジェクト
	private ButtonObject buttonObj;
	//経過時間
	private float elapsedTime;
	//このボタンが押されているか
	private bool pressed;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start ()
	{
		// ButtonObject is optional and stays null when absent.
		button = GetComponent<UIButton>();
		buttonObj = GetComponent<ButtonObject>();
	}
	/// <summary>
	/// Receives the NGUI press event for this button.
	/// </summary>
	void OnPress (bool isPressed)
	{
		pressed = isPressed;
	}
    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        // タッチしたとき
        if (pressed && Input.touchCount > 0)
        {
			// 経過時間
			elapsedTime += Time.deltaTime;
        }
        // タッチしていないとき
        else
        {
            // 経過時間リセット
			elapsedTime = 0;
        }
        // タッチ判定時間を経過していたら強制タッチ
        if (elapsedTime >= tapTime)
        {
			// Counts only a touch held on this button; while it is held this fires every 0.5 s.
			foreach(var onClick in button.onClick){
				onClick.Execute();
			}
			//ボタンオブジェクトが付加されているとき
			if(buttonObj != null){
				//拡張ボタンオブジェクトのタップメソッドを呼ぶ
				buttonObj.onButton();
			}
			//時間をリセットする
			elapsedTime = 0;
        }
    }
}

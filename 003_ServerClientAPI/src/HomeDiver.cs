/*
 * Shows one diver card in the home carousel: SetDiver loads the diver image and picks one of four
 * home lines at random, and the scroll owner reports drag start, centering and drag end so the
 * speech bubble appears only while the card sits settled in the middle.
 */
using UnityEngine;

public class HomeDiver : MonoBehaviour
{
	[SerializeField]
	private UITexture image;
	[SerializeField]
	private UILabel message;
	[SerializeField]
	private Animator animator;

	private bool isCenter;
	private DiversData.DiverData diverDataCache;

	/// <summary>
	/// 画像とメッセージの初期化
	/// </summary>
	public void SetDiver(DiversData.DiverData diverData)
	{
		// image_id 12 gives "chB_0012"; the texture is assigned only in the load callback.
		string imageName = string.Format("chB_{0:D4}", diverData.image_id);
		Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.LoadTexture(imageName,() => {
			image.mainTexture = Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.Texture(imageName);
		});
		image.transform.localPosition = new Vector2(diverData.offset_home_w, diverData.offset_home_h);

		message.text = GetRandomMessage(diverData);

		diverDataCache = diverData;
		// Needs diverDataCache set first, and replaces the line chosen above with a new random
		// one.
		ChangeMessage();
	}

	/// <summary>
	/// ドラッグ開始のタイミング
	/// </summary>
	public void OnDragStart()
	{
		SetViewMessage(false);
		isCenter = false;
	}

	/// <summary>
	/// ドラッグ終了のタイミング
	/// </summary>
	public void OnDragEnd()
	{
		// Shows the message only if OnCenter ran since the last OnDragStart.
		if (isCenter)
		{
			SetViewMessage(true);
		}
	}

	/// <summary>
	/// xボタンが押した時の処理
	/// </summary>
	public void OnClick()
	{
		ChangeMessage();
	}

	/// <summary>
	/// ダイバーが中央に来た時に呼ぶ
	/// </summary>
	public void OnCenter()
	{
		isCenter = true;
	}

	public void OnFinish()
	{
		animator.SetBool("ViewDiver", false);
		SetViewMessage(false);
	}

	void ChangeMessage()
	{
		message.text = GetRandomMessage(diverDataCache);
	}

	private void SetViewMessage(bool b)
	{
		animator.SetBool("ViewMessage", b);
	}

	string GetRandomMessage(DiversData.DiverData diverData)
	{
		string msg = string.Empty;
		// The integer Range excludes 4, so each of the four lines has an equal chance.
		switch (Random.Range(0, 4))
		{
			case 0:
				msg = diverData.home_words1;
				break;
			case 1:
				msg = diverData.home_words2;
				break;
			case 2:
				msg = diverData.home_words3;
				break;
			case 3:
				msg = diverData.home_words4;
				break;
		}

		return msg;
	}
}

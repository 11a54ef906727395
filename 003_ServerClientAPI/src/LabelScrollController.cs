using UnityEngine;

/// <summary>
/// A ticker: two labels with the same text run leftwards across a view one after the other. The
/// first starts at the view's left edge and waits the stop time there; the second (SetAnother's
/// second argument true) follows one text length behind; a label that has left the view goes back
/// behind the other.
/// </summary>
[RequireComponent(typeof(UILabel))]
public class LabelScrollController : MonoBehaviour
{
	// 1秒に動くピクセル数
	private const float SPEED = 80f;
	// 2つのラベルの間隔
	private const float SPACE = 40f;

	private UILabel label = null;
	private LabelScrollController another = null;
	private bool bSecond = false;
	private Vector2 screenSize = new Vector2(640f, 40f);
	private float stopTime = 0f;
	private float waitTime = 0f;

	void Awake()
	{
		label = GetComponent<UILabel>();
	}

	public void SetAnother(LabelScrollController other, bool second)
	{
		another = other;
		bSecond = second;
	}

	public void SetScreenSize(Vector2 size)
	{
		screenSize = size;
	}

	public void SetStopTime(float time)
	{
		stopTime = time;
	}

	public void SetString(string text)
	{
		label.text = text;
		Reset();
	}

	/// <summary>
	/// The width the text takes: the label is sized to its text.
	/// </summary>
	private float TextWidth()
	{
		return label.width;
	}

	private float StartX()
	{
		return -screenSize.x * 0.5f;
	}

	public void Reset()
	{
		float x = StartX();
		if (bSecond)
		{
			x += TextWidth() + SPACE;
		}
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(x, pos.y, pos.z);
		waitTime = stopTime;
	}

	void Update()
	{
		if (waitTime > 0f)
		{
			waitTime -= Time.deltaTime;
			return;
		}
		Vector3 pos = transform.localPosition;
		pos.x -= SPEED * Time.deltaTime;
		// 画面左に抜けたら相方の後ろへ
		if (pos.x + TextWidth() < StartX() && another != null)
		{
			pos.x = another.transform.localPosition.x + another.TextWidth() + SPACE;
		}
		transform.localPosition = pos;
	}
}

using UnityEngine;

/// <summary>
/// Types a text onto its label a few characters at a time. Reset starts typing a new text, Restart
/// types it again from the start, SetEnd shows all of it at once, IsEnd tells whether all is shown.
/// </summary>
[RequireComponent(typeof(UILabel))]
public class TypewriterEffectEx : MonoBehaviour
{
	public int charsPerSecond = 20;

	private UILabel label = null;
	private string fullText = string.Empty;
	private float shown = 0f;

	void Awake()
	{
		label = GetComponent<UILabel>();
	}

	public void Reset(string text)
	{
		fullText = text ?? string.Empty;
		shown = 0f;
		label.text = string.Empty;
	}

	public void Restart(string text)
	{
		Reset(text);
	}

	public bool IsEnd()
	{
		return (int)shown >= fullText.Length;
	}

	public void SetEnd()
	{
		shown = fullText.Length;
		label.text = fullText;
	}

	void Update()
	{
		if (IsEnd())
		{
			return;
		}
		shown = Mathf.Min(shown + charsPerSecond * Time.deltaTime, fullText.Length);
		label.text = fullText.Substring(0, (int)shown);
	}
}

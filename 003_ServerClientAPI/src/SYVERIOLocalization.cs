using UnityEngine;

/// <summary>
/// Puts the menu message of MessageId on the label beside it.
/// </summary>
[RequireComponent(typeof(UILabel))]
public class SYVERIOLocalization : MonoBehaviour
{
	[SerializeField] private string messageId = null;

	public string MessageId
	{
		get { return messageId; }
		set
		{
			messageId = value;
			Localize();
		}
	}

	void Start()
	{
		Localize();
	}

	private void Localize()
	{
		if (!string.IsNullOrEmpty(messageId) && SingletonMonoBehaviour<MessageData>.Instance != null)
		{
			GetComponent<UILabel>().text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", messageId);
		}
	}
}

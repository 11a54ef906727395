/*
 * Drives a two-button in-game popup. Start plays every tween forward from its beginning, and
 * SetCallback or SetCallbackWithoutClose wires the yes and no buttons. A wired button calls Close,
 * which plays the chosen sound and clears both buttons' click lists. It then reverses the tweens
 * and destroys the object when the first tween finishes, running the caller's callback first. With
 * no tweens, Close only runs the callback and the object stays alive.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PopupInGame2Btn : MonoBehaviour
{
	#region Serialize
	[SerializeField]
	protected UIButton buttonYes = null;

	[SerializeField]
	protected UIButton buttonNo = null;

	[SerializeField]
	protected UILabel labelTitle = null;

	[SerializeField]
	protected UILabel labelMessage = null;

	[SerializeField]
	protected List<UITweener> tweens = new List<UITweener>();
	#endregion

	protected virtual void Start()
	{
		if (tweens.Any())
		{
			foreach (var tween in tweens)
			{
				tween.ResetToBeginning();
				tween.PlayForward();
			}
		}
	}



	void Close(EventDelegate.Callback onClose = null, CloseSe seClose = CloseSe.None)
	{
		switch (seClose)
		{
		case CloseSe.Ok:
			SoundManager.Instance.PlaySE_ButtonSysOK();
			break;
		case CloseSe.Ng:
			SoundManager.Instance.PlaySE_ButtonSysNG();
			break;
		}

		// Clearing both click lists stops a second tap from starting another close while the
		// tweens reverse.
		if (buttonYes)
		{
			buttonYes.onClick.Clear();
		}

		if (buttonNo)
		{
			buttonNo.onClick.Clear();
		}

		if (tweens.Any())
		{
			if (onClose != null)
			{
				// SetOnFinished replaces any earlier finish handlers, and the destroy appended
				// next runs after onClose.
				tweens[0].SetOnFinished(onClose);
			}
			tweens[0].AddOnFinished(() => {
				Destroy(gameObject);
			});

			foreach (var tween in tweens)
			{
				tween.PlayReverse();
			}
		}
		else
		{
			if (onClose != null)
			{
				onClose();
			}
		}
	}




	public void SetCallback(EventDelegate.Callback onYes = null, EventDelegate.Callback onNo = null, CloseSe seYes = CloseSe.Ok, CloseSe seNo = CloseSe.Ng)
	{
		if (onYes != null && buttonYes)
		{
			var reserve = onYes;
			EventDelegate.Set(buttonYes.onClick, () => {
				Close(reserve, seYes);
			});
		}

		if (onNo != null && buttonNo)
		{
			var reserve = onNo;
			EventDelegate.Set(buttonNo.onClick, () => {
				Close(reserve, seNo);
			});

			// The no button must also carry a ButtonObject; its back handler replays the no click,
			// so the back key closes the popup the same way.
			var buttonBack = buttonNo.GetComponent<ButtonObject>();
			buttonBack.callBack = (index, param) => {
				EventDelegate.Execute(buttonNo.onClick);
			};
			buttonBack.enableBack();
		}
	}

	public void SetCallbackWithoutClose(EventDelegate.Callback onYes = null, EventDelegate.Callback onNo = null, CloseSe seNo = CloseSe.Ng)
	{
		if (onYes != null && buttonYes)
		{
			// Yes runs onYes directly without Close, so the popup stays open and its buttons stay
			// wired.
			EventDelegate.Set(buttonYes.onClick, onYes);
		}

		if (onNo != null && buttonNo)
		{
			EventDelegate.Set(buttonNo.onClick, () => {
				Close(onNo, seNo);
			});

			var buttonBack = buttonNo.GetComponent<ButtonObject>();
			buttonBack.callBack = (index, param) => {
				EventDelegate.Execute(buttonNo.onClick);
			};
			buttonBack.enableBack();
		}
	}

	public void SetText(string title = "", string message = "")
	{
		if (labelTitle)
		{
			labelTitle.text = title;
		}
		if (labelMessage)
		{
			labelMessage.text = message;
		}
	}

	public void SetupButtonText(string yes = null, string no = null)
	{
		if (buttonYes && !string.IsNullOrEmpty(yes))
		{
			buttonYes.GetComponentInChildren<UILabel>().text = yes;
		}
		if (buttonNo && !string.IsNullOrEmpty(no))
		{
			buttonNo.GetComponentInChildren<UILabel>().text = no;
		}
	}

	public enum CloseSe
	{
		None,
		Ok,
		Ng,
	}
}

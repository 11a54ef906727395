/*
 * One row of the session manager: Initialize shows a UserData's user id, name and session id and
 * keeps the record, and the two button handlers pass that kept record to whatever actions the
 * window assigned to OnClickButton1 and OnClickButton2. Reset blanks the labels; DisableButton
 * hides both buttons.
 */
using System;
using UnityEngine;

namespace MpDebugOption
{
	public class SessionManagerSessionData : MonoBehaviour
	{
		//使用しているコンポーネント
		[SerializeField] private UILabel userId;
		[SerializeField] private UILabel userName;
		[SerializeField] private UILabel sessionId;

		[SerializeField] private GameObject button1;
		[SerializeField] private GameObject button2;

		public Action<SessionManagerWindow.UserData> OnClickButton1;
		public Action<SessionManagerWindow.UserData> OnClickButton2;

		/// <summary>
		/// Set only by Initialize; until then the button handlers pass null.
		/// </summary>
		private SessionManagerWindow.UserData userData;

		public void Initialize(SessionManagerWindow.UserData userData)
		{
			this.userData = userData;

			userId.text = userData.userId.ToString();
			userName.text = userData.userName;
			sessionId.text = userData.sessionId.ToString();
		}
		public void Reset()
		{
			userId.text = string.Empty;
			userName.text = string.Empty;
			sessionId.text = string.Empty;
		}
		public void DisableButton()
		{
			button1.SetActive(false);
			button2.SetActive(false);
		}

		public void OnClickButton1Method()
		{
			OnClickButton1.Call(userData);
		}
		public void OnClickButton2Method()
		{
			OnClickButton2.Call(userData);
		}
	}
}

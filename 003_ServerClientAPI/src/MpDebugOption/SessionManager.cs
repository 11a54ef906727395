/*
 * Button that opens the session manager window on click, after giving the window an empty close
 * callback.
 */
using UnityEngine;

namespace MpDebugOption
{
	public class SessionManager : DebugButtonTemplate
	{
		//使用しているコンポーネント
		[SerializeField] private SessionManagerWindow sessionManagerWindow;

		//使用しているEvent

		//パラメータ


		//作成した関数グループ
		#region UI Event

		void Start()
		{
			sessionManagerWindow.onClose = () =>
			{
				
			};

			Initialize(() =>
			{
				sessionManagerWindow.Open();
			});
		}
		#endregion
	}
}

/*
 * Shows and hides a panel by setting its "switch" bool through MenuUtil, and passes OK and Cancel
 * clicks to the callbacks that Initialize stores, so Initialize should run before the buttons are
 * used.
 */
using UnityEngine;
using System;

namespace SYVERIO_Title
{
	public class InfoRoot : MonoBehaviour
	{
		[SerializeField]
		Action okCallback;
		[SerializeField]
		Action cancelCallback;


		/// <summary>
		/// Each call replaces both stored callbacks, and any callback not passed is stored as null.
		/// </summary>
		public void Initialize (Action okCallback = null, Action cancelCallback = null)
		{
			this.okCallback = okCallback;
			this.cancelCallback = cancelCallback;
		}

		public void Open ()
		{
			MenuUtil.SetBool (gameObject, null, "switch", true);
		}


		public void Close ()
		{
			MenuUtil.SetBool (gameObject, null, "switch", false);
		}
		

		public void OnClickOK ()
		{
			okCallback.Call ();
		}


		public void OnClickCancel ()
		{
			cancelCallback.Call ();
		}
	}
}

/*
 * Keeps the action passed to Initialize and runs it through Call whenever OnClickButton is
 * invoked.
 */
using System;
using UnityEngine;

namespace MpDebugOption
{
	public class DebugButtonTemplate : MonoBehaviour
	{
		private System.Action callback;

		public void Initialize(Action callback)
		{
			this.callback = callback;
		}
		public void OnClickButton()
		{
			callback.Call();
		}
	}
}

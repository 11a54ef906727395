// Stands in for the Unity engine.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEvent<T0>
	{
		/// <summary>
		/// Only listeners added in code; Unity also calls Inspector-set ones.
		/// </summary>
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void RemoveAllListeners() { listeners.Clear(); }
		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void Invoke(T0 arg0) { foreach (var a in listeners.ToArray()) a(arg0); }
	}
}

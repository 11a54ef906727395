using UnityEngine;

namespace Gallerex.Sdk.Util
{
	/// <summary>
	/// A component of which the program uses one: Instance finds it among the live objects, or
	/// makes it on an object of its own that outlasts scene changes.
	/// </summary>
	public class UnitySingleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<T>();
				}
				if (instance == null)
				{
					GameObject go = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(go);
					instance = go.AddComponent<T>();
				}
				return instance;
			}
		}
	}
}

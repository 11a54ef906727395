// Stands in for NGUI.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A callback kept in a list (onClick, onChange, onFinished): either a delegate or a method named
/// on a target component.
/// </summary>
public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;
	MonoBehaviour mTarget;
	string mMethodName;

	public EventDelegate() { }

	public EventDelegate(Callback call) { mCallback = call; }

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	/// <summary>
	/// An argument that the inspector gives the method: the object it names.
	/// </summary>
	public class Parameter
	{
		public Object obj;
	}

	Parameter[] mParameters;

	/// <summary>
	/// The method's arguments as the inspector gives them, one for each of its parameters.
	/// </summary>
	public Parameter[] parameters
	{
		get
		{
			if (mParameters == null)
			{
				MethodInfo method = Method();
				mParameters = new Parameter[method == null ? 0 : method.GetParameters().Length];
				for (int i = 0; i < mParameters.Length; ++i) mParameters[i] = new Parameter();
			}
			return mParameters;
		}
	}

	MethodInfo Method()
	{
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return null;
		for (System.Type type = mTarget.GetType(); type != null; type = type.BaseType)
		{
			foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (m.Name == mMethodName) return m;
			}
		}
		return null;
	}

	/// <summary>
	/// Calls the delegate, or the target's method by name; parameters the method takes are given
	/// the objects the inspector names, else their default values.
	/// </summary>
	public bool Execute()
	{
		if (mCallback != null)
		{
			mCallback();
			return true;
		}
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
		MethodInfo method = Method();
		if (method == null)
		{
			Debug.LogError("EventDelegate: " + mTarget.GetType() + " has no method " + mMethodName);
			return false;
		}
		ParameterInfo[] ps = method.GetParameters();
		object[] args = new object[ps.Length];
		for (int i = 0; i < ps.Length; ++i)
		{
			if (mParameters != null && ps[i].ParameterType.IsInstanceOfType(mParameters[i].obj)) args[i] = mParameters[i].obj;
			else if (ps[i].HasDefaultValue) args[i] = ps[i].DefaultValue;
			else if (ps[i].ParameterType.IsValueType) args[i] = System.Activator.CreateInstance(ps[i].ParameterType);
		}
		method.Invoke(mTarget, args);
		return true;
	}

	public override bool Equals(object obj)
	{
		if (obj is Callback) return mCallback != null && mCallback.Equals(obj);
		EventDelegate other = obj as EventDelegate;
		if (other == null) return false;
		if (mCallback != null || other.mCallback != null) return object.Equals(mCallback, other.mCallback);
		return mTarget == other.mTarget && mMethodName == other.mMethodName;
	}

	public override int GetHashCode() { return 0; }

	/// <summary>
	/// Runs the delegates the list holds when called, in order. Delegates that the callbacks add
	/// run on the next call.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray())
		{
			if (del != null) del.Execute();
		}
	}

	/// <summary>
	/// Replaces the list's contents with the one callback.
	/// </summary>
	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		EventDelegate del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	/// <summary>
	/// Adds the callback unless the list already holds it.
	/// </summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		foreach (EventDelegate d in list)
			if (d != null && d.Equals(callback)) return d;
		EventDelegate del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null) return;
		foreach (EventDelegate d in list)
			if (d != null && d.Equals(ev)) return;
		list.Add(ev);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] != null && list[i].Equals(callback)) { list.RemoveAt(i); return true; }
		}
		return false;
	}
}

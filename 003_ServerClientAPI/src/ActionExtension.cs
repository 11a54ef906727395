using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Calls a delegate only when one is set.
/// </summary>
public static class ActionExtension
{
	public static void Call(this Action action)
	{
		if (action != null)
		{
			action();
		}
	}

	public static void Call<T>(this Action<T> action, T arg)
	{
		if (action != null)
		{
			action(arg);
		}
	}

	public static void Call<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
	{
		if (action != null)
		{
			action(arg1, arg2);
		}
	}

	public static void Exec(this Action action)
	{
		Call(action);
	}
}

public static class CollectionExtension
{
	public static bool IsNullOrEmpty<T>(this ICollection<T> list)
	{
		return list == null || list.Count == 0;
	}
}

public static class StringExtension
{
	public static string ConvertEmptyToNull(this string str)
	{
		return string.IsNullOrEmpty(str) ? null : str;
	}

	public static string ReplaceTagToBR(this string str)
	{
		return MenuUtil.ReplaceTagToBR(str);
	}

	public static string ReplaceBRtoLF(this string str)
	{
		return MenuUtil.ReplaceTagToBR(str);
	}
}

public static class GameObjectExtension
{
	public static void SetLayer(GameObject obj, int layer, bool includeChildren)
	{
		if (!includeChildren)
		{
			obj.layer = layer;
			return;
		}
		MenuUtil.SetLayer(obj, layer);
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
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

	public static void Exec<T>(this Action<T> action, T arg)
	{
		Call(action, arg);
	}
}

public static class CollectionExtension
{
	public static bool IsNullOrEmpty<T>(this ICollection<T> list)
	{
		return list == null || list.Count == 0;
	}

	/// <summary>
	/// One item picked at random; the type's default when there is none.
	/// </summary>
	public static T TakeRandom<T>(this IEnumerable<T> list)
	{
		return list.OrderBy(i => Guid.NewGuid()).FirstOrDefault();
	}

	/// <summary>
	/// count items picked at random (all of them when there are fewer).
	/// </summary>
	public static List<T> TakeRandom<T>(this IEnumerable<T> list, int count)
	{
		return list.OrderBy(i => Guid.NewGuid()).Take(count).ToList();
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
	public static void SetLayer(this GameObject obj, int layer)
	{
		SetLayer(obj, layer, true);
	}

	public static void SetLayer(this GameObject obj, int layer, bool includeChildren)
	{
		if (!includeChildren)
		{
			obj.layer = layer;
			return;
		}
		MenuUtil.SetLayer(obj, layer);
	}

	public static GameObject AddChild(this GameObject parent, GameObject prefab)
	{
		return NGUITools.AddChild(parent, prefab);
	}

	public static void SetBool(this GameObject obj, string tag, string name, bool value)
	{
		MenuUtil.SetBool(obj, tag, name, value);
	}

	public static UILabel LabelText(this GameObject obj, string tag, string text)
	{
		return MenuUtil.LabelText(obj, tag, text);
	}
}

public static class UILabelExtension
{
	// 行頭に来てはいけない文字
	private const string NOT_LINE_START = "、。，．・：；？！ー」』）】〉》”’ぁぃぅぇぉっゃゅょゎァィゥェォッャュョヮヵヶ!),.:;?]}";

	/// <summary>
	/// The text broken into lines that fit the label's width, Japanese style: a line breaks at any
	/// character, but a closing mark or small kana is kept on the line before. A character is taken
	/// as wide as the label's line, which is the label's height.
	/// </summary>
	public static string JapaneseHyphenationLabel(this UILabel label, string text)
	{
		if (string.IsNullOrEmpty(text) || label.height <= 0 || label.width <= 0)
		{
			return text;
		}
		int perLine = Mathf.Max(1, label.width / label.height);
		StringBuilder sb = new StringBuilder();
		int count = 0;
		foreach (char c in text)
		{
			if (c == '\n')
			{
				sb.Append(c);
				count = 0;
				continue;
			}
			if (count >= perLine && NOT_LINE_START.IndexOf(c) < 0)
			{
				sb.Append('\n');
				count = 0;
			}
			sb.Append(c);
			count++;
		}
		return sb.ToString();
	}
}

public static class ArrayExtension
{
	/// <summary>
	/// An item of a field and where it is.
	/// </summary>
	public struct IndexedItem<T>
	{
		public T Element;
		public int X;
		public int Y;
	}

	/// <summary>
	/// Every item of the two-dimensional array with its indices, row by row.
	/// </summary>
	public static IEnumerable<IndexedItem<T>> WithIndex<T>(this T[,] array)
	{
		return WithIndex(array, item => item);
	}

	/// <summary>
	/// The same with each item passed through selector.
	/// </summary>
	public static IEnumerable<IndexedItem<TResult>> WithIndex<T, TResult>(this T[,] array, Func<T, TResult> selector)
	{
		for (int x = 0; x < array.GetLength(0); x++)
		{
			for (int y = 0; y < array.GetLength(1); y++)
			{
				yield return new IndexedItem<TResult> { Element = selector(array[x, y]), X = x, Y = y };
			}
		}
	}
}

public static class UIExtension
{
	/// <summary>
	/// The slider at percent (0-100).
	/// </summary>
	public static void SetValueByPercent(this UISlider slider, int percent)
	{
		slider.value = Mathf.Clamp01(percent / 100f);
	}

	public static int GetValueByPercent(this UISlider slider)
	{
		return Mathf.RoundToInt(slider.value * 100f);
	}

	/// <summary>
	/// Draws every particle of the system with the shader.
	/// </summary>
	public static void SetShader(this ParticleSystem particle, Shader shader)
	{
		Renderer renderer = particle.GetComponent<Renderer>();
		if (renderer != null)
		{
			renderer.material = new Material(shader);
		}
	}

	public static void AddDynamicListener<T>(this UnityEngine.Events.UnityEvent<T> e, UnityEngine.Events.UnityAction<T> call)
	{
		e.AddListener(call);
	}
}

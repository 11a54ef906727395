/*
 * Reads the master data's bracketed parameter strings and JSON lists into string dictionaries, and
 * turns single values into numbers, flags, elements and enums, giving zero, false or the caller's
 * default for unreadable text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

/// <summary>
/// マスターデータのパラメータ文字列を読む。
/// 書式は "[key:value][key2:value2]"、値はカンマ区切りのリストも取る(例 "[elem:1,2][pattern:cycle]")。
/// </summary>
public static class StringParser
{
	/// <summary>
	/// The key is trimmed and holds no colon or bracket; the value runs untrimmed to the next
	/// closing bracket, so "[ elem : 1,2]" gives key "elem" and value " 1,2".
	/// </summary>
	static readonly Regex pairRegex = new Regex(@"\[\s*([^:\[\]]+?)\s*:([^\[\]]*)\]");

	// 全てのキーと値
	public static Dictionary<string, string> Parse(string str)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		if (string.IsNullOrEmpty(str)) {
			return dic;
		}
		foreach (Match m in pairRegex.Matches(str)) {
			// A repeated key keeps its last value, and text outside any bracket pair is skipped.
			dic[m.Groups[1].Value] = m.Groups[2].Value;
		}
		return dic;
	}

	// キーの値、無ければ null
	public static string Parse(string str, string key)
	{
		string value;
		// A missing key leaves value null.
		Parse(str).TryGetValue(key, out value);
		return value;
	}

	// JSON の配列 [{"key":"value",...},...] を読む
	public static List<Dictionary<string, string>> ParseOfListValue(string str)
	{
		List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
		if (string.IsNullOrEmpty(str)) {
			return list;
		}
		LitJson.JsonData data = LitJson.JsonMapper.ToObject(str);
		for (int i = 0; i < data.Count; i++) {
			Dictionary<string, string> dic = new Dictionary<string, string>();
			foreach (string key in data[i].Keys) {
				LitJson.JsonData value = data[i][key];
				// Numbers, flags and nested objects keep their JSON text, so 5 becomes "5".
				dic[key] = value.IsString ? (string)value : value.ToJson();
			}
			list.Add(dic);
		}
		return list;
	}

	public static int String2Int(string str)
	{
		int value;
		// Null or unreadable text leaves value at 0.
		int.TryParse(str != null ? str.Trim() : null, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
		return value;
	}

	public static float String2Float(string str)
	{
		float value;
		float.TryParse(str != null ? str.Trim() : null, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		return value;
	}

	// "1" "true" が真
	public static bool String2Flag(string str)
	{
		if (str == null) {
			return false;
		}
		str = str.Trim();
		return str == "1" || string.Equals(str, "true", StringComparison.OrdinalIgnoreCase);
	}

	// 数値か名前("red" "R" など)、読めなければ def
	public static ELEMENT String2Element(string str, ELEMENT def)
	{
		if (string.IsNullOrEmpty(str)) {
			return def;
		}
		str = str.Trim();
		int value;
		if (int.TryParse(str, out value)) {
			return (ELEMENT)value;
		}
		ELEMENT elem = ElementUtil.element(str.ToLower());
		// A one-letter name is tried as an element suffix, and ANY there counts as unreadable.
		if (elem == ELEMENT.NONE && str.Length == 1) {
			elem = ElementUtil.SuffixToElement(str.ToLower());
			if (elem == ELEMENT.ANY) {
				return def;
			}
		}
		// NONE is kept only when the text is "none"; otherwise it means the name was not read.
		return (elem == ELEMENT.NONE && str.ToLower() != "none") ? def : elem;
	}

	public static DiverObject.DIVER_TYPE String2DiverType(string str, DiverObject.DIVER_TYPE def)
	{
		DiverObject.DIVER_TYPE type;
		return String2Enum(str, out type, true) ? type : def;
	}

	public static DiverObject.STATUS_TYPE String2StatusType(string str)
	{
		DiverObject.STATUS_TYPE type;
		// The result is ignored, so unreadable text gives the enum's zero value.
		String2Enum(str, out type, true);
		return type;
	}

	// 数値か名前で列挙値を読む。読めなければ既定値を入れて false
	public static bool String2Enum<T>(string str, out T value, bool ignoreCase) where T : struct
	{
		value = default(T);
		if (string.IsNullOrEmpty(str)) {
			return false;
		}
		str = str.Trim();
		int number;
		if (int.TryParse(str, out number)) {
			// A number is cast as it is, even when no member has it, while a name must also be a
			// defined member.
			value = (T)Enum.ToObject(typeof(T), number);
			return true;
		}
		return Enum.TryParse(str, ignoreCase, out value) && Enum.IsDefined(typeof(T), value);
	}
}

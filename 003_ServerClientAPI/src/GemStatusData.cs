/*
 * Loads a stage's trap descriptions from an XML asset into TrapSets, keyed by trap type. The old
 * set is cleared first, so a stage with no name or no file shows none.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// 盤面の仕掛けの説明。ステージの trapdata(Resources の XML)を読む。
/// &lt;trap type="Lock"&gt;&lt;title&gt;…&lt;/title&gt;&lt;text&gt;…&lt;/text&gt;&lt;/trap&gt;
/// </summary>
public class GemStatusData : MonoBehaviour
{
	public class TrapInfo
	{
		public string title;
		public string text;
	}

	public Dictionary<TrapUtil.TRAP_TYPE, TrapInfo> TrapSets = new Dictionary<TrapUtil.TRAP_TYPE, TrapInfo>();

	// ファイルが無ければ説明なし
	public void Load(string name)
	{
		TrapSets.Clear();
		TextAsset text = string.IsNullOrEmpty(name) ? null : Resources.Load(name) as TextAsset;
		if (text == null) {
			return;
		}

		XmlDocument doc = new XmlDocument();
		doc.LoadXml(text.text);
		foreach (XmlNode node in doc.GetElementsByTagName("trap")) {
			TrapUtil.TRAP_TYPE type;
			// A type string that does not parse to TRAP_TYPE is skipped, and a repeated type
			// replaces the earlier entry.
			if (!StringParser.String2Enum(node.Attributes["type"].InnerText, out type, true)) {
				continue;
			}
			TrapInfo info = new TrapInfo();
			foreach (XmlNode it in node.ChildNodes) {
				if (it.Name == "title") {
					info.title = it.InnerText;
				} else if (it.Name == "text") {
					info.text = it.InnerText;
				}
			}
			TrapSets[type] = info;
		}
	}
}

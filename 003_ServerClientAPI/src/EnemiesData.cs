/*
 * Reads the enemy master data from the enemydata text resource, as XML, into EnemySets keyed by
 * each enemy's id. Load empties the table first, so a missing resource leaves it empty. A later
 * entry with a repeated id replaces the earlier one. Each enemy element's category, image id and
 * voice children fill one EnemyData.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// 敵のマスターデータ。Resources の enemydata(XML)を読む。
/// &lt;enemy id="" category="zako|boss" image_id="" name=""&gt;&lt;voice_start/&gt;&lt;voice_win/&gt;&lt;voice_lose/&gt;
/// &lt;voice_dmg/&gt;…&lt;voice_atk_long/&gt;…&lt;voice_atk_short/&gt;…&lt;/enemy&gt;
/// </summary>
public class EnemiesData : MonoBehaviour
{
	public enum CATEGORY
	{
		ZAKO,	// 雑魚
		BOSS,	// ボス
	}

	public class EnemyData
	{
		public int id;
		public CATEGORY category;
		public int image_id;
		public string voiceStart;
		public string voiceWin;
		public string voiceLose;
		public List<string> voiceDmg = new List<string>();
		public List<string> voiceAtk_long = new List<string>();
		public List<string> voiceAtk_short = new List<string>();
	}

	public Dictionary<int, EnemyData> EnemySets = new Dictionary<int, EnemyData>();

	public void Load()
	{
		EnemySets.Clear();
		TextAsset text = Resources.Load("enemydata") as TextAsset;
		if (text == null) {
			return;
		}

		XmlDocument doc = new XmlDocument();
		doc.LoadXml(text.text);
		foreach (XmlNode node in doc.GetElementsByTagName("enemy")) {
			EnemyData data = new EnemyData();
			// The id attribute is read directly, unlike those read through Attribute, so an enemy
			// element without one throws here.
			data.id = StringParser.String2Int(node.Attributes["id"].InnerText);
			// Any category other than "boss", including a missing one, counts as ZAKO.
			data.category = Attribute(node, "category") == "boss" ? CATEGORY.BOSS : CATEGORY.ZAKO;
			data.image_id = StringParser.String2Int(Attribute(node, "image_id"));
			foreach (XmlNode it in node.ChildNodes) {
				switch (it.Name) {
				case "voice_start":		data.voiceStart = it.InnerText;			break;
				case "voice_win":		data.voiceWin = it.InnerText;			break;
				case "voice_lose":		data.voiceLose = it.InnerText;			break;
				// Repeated voice_dmg and voice_atk tags add to their lists, while a repeated
				// start, win or lose voice keeps the last one.
				case "voice_dmg":		data.voiceDmg.Add(it.InnerText);		break;
				case "voice_atk_long":	data.voiceAtk_long.Add(it.InnerText);	break;
				case "voice_atk_short":	data.voiceAtk_short.Add(it.InnerText);	break;
				}
			}
			EnemySets[data.id] = data;
		}
	}

	static string Attribute(XmlNode node, string name)
	{
		XmlAttribute attr = node.Attributes[name];
		return attr != null ? attr.InnerText : null;
	}
}

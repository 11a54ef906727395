/*
 * Reads battle-wide tuning values from the gamesystemdata XML in Resources into public fields, and
 * keeps named lists of diver ids for GetSpecificDivers. Load walks the root's child elements once
 * and ignores names it does not know. With no file it returns at once, and every value keeps what
 * it had.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// バトルの共通設定。Resources の gamesystemdata(XML)を読む。
/// &lt;attack dmg_rate_combo="" dmg_rate_gem="" dmg_power_gem=""/&gt;、&lt;gem_create_rate&gt;属性順の重み&lt;/gem_create_rate&gt;、
/// &lt;goddess18_num&gt;、&lt;combo_block_num&gt;、&lt;specific_divers name=""&gt;ダイバーID,…&lt;/specific_divers&gt;
/// </summary>
public class GameSystemData : MonoBehaviour
{
	// 攻撃の倍率
	public class Attack
	{
		public float dmgRateCombo;		// マルチの倍率一段分
		public float dmgRateGem;		// 宝石一個増えるごとの倍率
		public int dmgPowerGem;			// パワー宝石一個の個数
	}

	// 属性別の宝石出現の重み(ELEMENT の並び、白～マルチ)
	public class GemElementRate
	{
		/// <summary>
		/// One weight per ELEMENT value up to MULTI, so the length is MULTI + 1.
		/// </summary>
		public float[] rate = new float[(int)ELEMENT.MULTI + 1];
	}

	public Attack AttackData = new Attack();
	public GemElementRate GemCreateRateData = new GemElementRate();
	public int Goddess18Num;		// 女神が来る連結数
	public int ComboBlockNum;		// チェインジェムができる連結数

	Dictionary<string, List<int>> specificDivers = new Dictionary<string, List<int>>();

	public void Load()
	{
		TextAsset text = Resources.Load("gamesystemdata") as TextAsset;
		if (text == null) {
			return;
		}

		XmlDocument doc = new XmlDocument();
		doc.LoadXml(text.text);
		specificDivers.Clear();
		foreach (XmlNode node in doc.DocumentElement.ChildNodes) {
			switch (node.Name) {
			case "attack":
				// An attack element missing any of these three attributes throws, because the
				// attribute lookup returns null.
				AttackData.dmgRateCombo = StringParser.String2Float(node.Attributes["dmg_rate_combo"].InnerText);
				AttackData.dmgRateGem = StringParser.String2Float(node.Attributes["dmg_rate_gem"].InnerText);
				AttackData.dmgPowerGem = StringParser.String2Int(node.Attributes["dmg_power_gem"].InnerText);
				break;
			case "gem_create_rate":
				string[] rates = node.InnerText.Split(',');
				// Extra weights past the array are dropped, and absent ones keep their old value:
				// three numbers set slots 0 to 2 only.
				for (int i = 0; i < rates.Length && i < GemCreateRateData.rate.Length; i++) {
					GemCreateRateData.rate[i] = StringParser.String2Float(rates[i]);
				}
				break;
			case "goddess18_num":
				Goddess18Num = StringParser.String2Int(node.InnerText);
				break;
			case "combo_block_num":
				ComboBlockNum = StringParser.String2Int(node.InnerText);
				break;
			case "specific_divers":
				List<int> ids = new List<int>();
				foreach (string id in node.InnerText.Split(',')) {
					// Blank entries, such as one after a trailing comma, are skipped.
					if (id.Trim().Length > 0) {
						ids.Add(StringParser.String2Int(id));
					}
				}
				specificDivers[node.Attributes["name"].InnerText] = ids;
				break;
			}
		}
	}

	// 特別扱いするダイバーの一覧
	public List<int> GetSpecificDivers(string name)
	{
		List<int> ids;
		if (specificDivers.TryGetValue(name, out ids)) {
			return ids;
		}
		// An unknown name gets a new empty list that is not stored here.
		return new List<int>();
	}
}

/*
 * Builds a typed parameter set from a string-keyed dictionary of skill settings. Each recognised
 * key is parsed through StringParser into its own field, and any other key is ignored. A key that
 * is absent leaves its field at its default: NONE for the ELEMENT fields, and zero, false or null
 * for the rest. Colors then collects the seven colour slots into one list.
 */
using System.Collections.Generic;

public class GenericParam
{
	public DiverObject.DIVER_TYPE diverType;

	public int raceType;

	public ELEMENT diverColor = ELEMENT.NONE;

	public ELEMENT gemColor = ELEMENT.NONE;

	public DiverObject.STATUS_TYPE statusType;

	public float rate;

	public float greaterRate;

	public float lessRate;

	public int num;

	public bool flag;

	public string specific;

	public string progID;

	public int chNum;

	public int id;

	public ELEMENT color0 = ELEMENT.NONE;

	public ELEMENT color1 = ELEMENT.NONE;

	public ELEMENT color2 = ELEMENT.NONE;

	public ELEMENT color3 = ELEMENT.NONE;

	public ELEMENT color4 = ELEMENT.NONE;

	public ELEMENT color5 = ELEMENT.NONE;

	public ELEMENT color6 = ELEMENT.NONE;

	/// <summary>
	/// Rebuilt on every read of Colors, so a list returned earlier is not changed by a later read.
	/// </summary>
	private List<ELEMENT> colors;

	public GenericParam(Dictionary<string, string> param)
	{
		foreach (KeyValuePair<string, string> keyValuePair in param)
		{
			string key = keyValuePair.Key;
			switch (key)
			{
			case "diverType":
				// Diver type and element values are parsed with NONE passed as the fallback, while
				// statusType is parsed with no fallback argument.
				this.diverType = StringParser.String2DiverType(keyValuePair.Value, DiverObject.DIVER_TYPE.NONE);
				break;
			case "raceType":
				this.raceType = StringParser.String2Int(keyValuePair.Value);
				break;
			case "diverColor":
				this.diverColor = StringParser.String2Element(keyValuePair.Value, ELEMENT.NONE);
				break;
			case "gemColor":
				this.gemColor = StringParser.String2Element(keyValuePair.Value, ELEMENT.NONE);
				break;
			case "statusType":
				this.statusType = StringParser.String2StatusType(keyValuePair.Value);
				break;
			case "rate":
				this.rate = StringParser.String2Float(keyValuePair.Value);
				break;
			case "greaterRate":
				this.greaterRate = StringParser.String2Float(keyValuePair.Value);
				break;
			case "lessRate":
				this.lessRate = StringParser.String2Float(keyValuePair.Value);
				break;
			case "num":
				this.num = StringParser.String2Int(keyValuePair.Value);
				break;
			case "flag":
				this.flag = StringParser.String2Flag(keyValuePair.Value);
				break;
			// The key "spec" fills the field specific. That value and progID are stored as raw
			// strings without parsing.
			case "spec":
				this.specific = keyValuePair.Value;
				break;
			case "progID":
				this.progID = keyValuePair.Value;
				break;
			case "chNum":
				this.chNum = StringParser.String2Int(keyValuePair.Value);
				break;
			case "color0":
				this.color0 = StringParser.String2Element(keyValuePair.Value, ELEMENT.NONE);
				break;
			case "color1":
				this.color1 = StringParser.String2Element(keyValuePair.Value, ELEMENT.NONE);
				break;
			case "color2":
				this.color2 = StringParser.String2Element(keyValuePair.Value, ELEMENT.NONE);
				break;
			case "color3":
				this.color3 = StringParser.String2Element(keyValuePair.Value, ELEMENT.NONE);
				break;
			case "color4":
				this.color4 = StringParser.String2Element(keyValuePair.Value, ELEMENT.NONE);
				break;
			case "color5":
				this.color5 = StringParser.String2Element(keyValuePair.Value, ELEMENT.NONE);
				break;
			case "color6":
				this.color6 = StringParser.String2Element(keyValuePair.Value, ELEMENT.NONE);
				break;
			case "id":
				this.id = StringParser.String2Int(keyValuePair.Value);
				break;
			}
		}
	}

	/// <summary>
	/// Slots are added in order from color0 to color6 and NONE entries are then removed. If only
	/// color1 and color4 are set, the result is [color1, color4]; with no slot set it is empty.
	/// </summary>
	public List<ELEMENT> Colors
	{
		get
		{
			this.colors = new List<ELEMENT>();
			this.colors.Add(this.color0);
			this.colors.Add(this.color1);
			this.colors.Add(this.color2);
			this.colors.Add(this.color3);
			this.colors.Add(this.color4);
			this.colors.Add(this.color5);
			this.colors.Add(this.color6);
			this.colors.RemoveAll((ELEMENT e) => e == ELEMENT.NONE);
			return this.colors;
		}
	}
}

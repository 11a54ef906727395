/*
 * Sets num on load from every value of every generic parameter dictionary, ignoring the keys, so
 * the last value parsed is the one kept.
 */
using System.Collections.Generic;

public class GoddessTurnPlus : LeaderSkill
{
	public int num;

	public GoddessTurnPlus()
	{
	}

	private void SetParamList()
	{
		for (int i = 0; i < base.skillData.genericParamDic.Count; i++)
		{
			foreach (KeyValuePair<string, string> keyValuePair in base.skillData.genericParamDic[i])
			{
				this.num = StringParser.String2Int(keyValuePair.Value);
			}
		}
	}

	protected override void CallOnLoad(int index)
	{
		this.SetParamList();
	}
}

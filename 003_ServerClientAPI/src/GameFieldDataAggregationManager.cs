/*
 * Collects statistics about one puzzle run in a serialisable object: goddess appearances, gems
 * cleared per element, chain gems created and the best multi-gem rate. The object is swapped in
 * and out of the resume data on restore and write, so the same instance keeps counting across a
 * resumed session. Initialize must run, or a restore must happen, before any Add method, because
 * the dictionaries are created there.
 */
using System.Collections.Generic;
using UnityEngine;

public class PuzzleAggregateData
{
	public Dictionary<string, int> goddessAppearCount;

	public Dictionary<string, int> deleteGemCount;
	public int createdChainGemCount;
	public int maxChainGemRate;
	public List<long> diverInventoryIdList;
	public Dictionary<string, long> damage;
	public long totalDamage;
	public int turn;

	/// <summary>
	/// Shortens the field names in serialised text, using case-sensitive replacements. For that
	/// reason "damage" does not alter "totalDamage", which is later renamed to f6 on its own.
	/// </summary>
	public static string Minify(string text)
	{
		return text
			.Replace("goddessAppearCount", "f0")
			.Replace("deleteGemCount", "f1")
			.Replace("createdChainGemCount", "f2")
			.Replace("maxChainGemRate", "f3")
			.Replace("diverInventoryIdList", "f4")
			.Replace("damage", "f5")
			.Replace("totalDamage", "f6")
			.Replace("turn", "f7");
	}
}

public class GameFieldDataAggregationManager : GameFieldManager<GameFieldDataAggregationManager>
{
	private PuzzleAggregateData data;

	public void Initialize()
	{
		data = new PuzzleAggregateData();

		data.goddessAppearCount = new Dictionary<string, int>();

		data.deleteGemCount = new Dictionary<string, int>();
		// Every listed element is seeded with 0, so that element always appears in the output. Any
		// other element is counted under the "OTHER" key.
		data.deleteGemCount[ELEMENT.WHITE.ToString()] = 0;
		data.deleteGemCount[ELEMENT.RED.ToString()] = 0;
		data.deleteGemCount[ELEMENT.BLUE.ToString()] = 0;
		data.deleteGemCount[ELEMENT.GREEN.ToString()] = 0;
		data.deleteGemCount[ELEMENT.PURPLE.ToString()] = 0;
		data.deleteGemCount[ELEMENT.LIFE.ToString()] = 0;
		data.deleteGemCount[ELEMENT.MULTI.ToString()] = 0;
		data.deleteGemCount[ELEMENT.MULTI2.ToString()] = 0;
		data.deleteGemCount["OTHER"] = 0;

		data.createdChainGemCount = 0;
		data.maxChainGemRate = 0;
	}

	public void AddGoddessAppearCount()
	{
		int goddessId = SingletonMonoBehaviour<GameFieldGoddessManager>.Instance.goddessId;

		// Keyed by the goddess id as a string. The first appearance of an id inserts 1.
		if (data.goddessAppearCount.ContainsKey(goddessId.ToString()))
		{
			data.goddessAppearCount[goddessId.ToString()]++;
		}
		else
		{
			data.goddessAppearCount.Add(goddessId.ToString(), 1);
		}
	}

	public void AddDeleteGemCount(List<BlockObject> deleteGemList)
	{
		foreach (var block in deleteGemList)
		{
			if (data.deleteGemCount.ContainsKey(block.element.ToString()))
			{
				data.deleteGemCount[block.element.ToString()]++;
			}
			else
			{
				data.deleteGemCount["OTHER"]++;
			}
		}
	}

	public void AddCreateChainGemCount()
	{
		data.createdChainGemCount++;
	}

	public void UpdateMaxChangemRate(int specialPow)
	{
		// The multiplier is rounded to one decimal place and stored as an integer times ten. For
		// example, specialPow 3 with a dmgRateCombo of 0.1 gives 1.3, stored as 13. Only a larger
		// value replaces the stored maximum.
		double rate = System.Math.Round((1.0f + (specialPow * SingletonMonoBehaviour<RootController>.Instance.gameSystemData.AttackData.dmgRateCombo)), 1);

		int integer = (int)(rate * 10);

		if (data.maxChainGemRate < integer)
		{
			data.maxChainGemRate = integer;
		}
	}


	override public void OnRestoreData(PlayData playData)
	{
		// Adopts the restored object by reference, so later counts go straight into the resume
		// data.
		data = playData.RESUME_INFO.puzzleAggregationData;
	}

	override public void OnWriteData(PlayData playData)
	{
		playData.RESUME_INFO.puzzleAggregationData = data;
	}

	public PuzzleAggregateData GetAggregateData()
	{
		return data;
	}

	[ContextMenu("Method")]
	private void OutputDebugLog()
	{
		foreach (var key in data.goddessAppearCount.Keys)
		{
		}
		foreach (var key in data.deleteGemCount.Keys)
		{
		}
	}
}

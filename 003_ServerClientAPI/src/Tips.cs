using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Holds two lookups loaded from bundled XML. One maps a tips table id to the tip ids each screen
/// may show. The other maps a tip id to its texts.
/// </summary>
public class Tips {

	public Tips() { }

	Dictionary<int, TipsTable> tips_table = new Dictionary<int, TipsTable>();
	Dictionary<int, TipsData> tips_data = new Dictionary<int, TipsData>();

	public class TipsTable
	{
		public int user_clear_stage = 0;
		public List<int> download_id = new List<int>();
		public List<int> gameclear_id = new List<int>();
		public List<int> gameover_id = new List<int>();
	}
	public class TipsData
	{
		public string title;
		public string text;
		public string image;
		public int time;
	}

	// Use this for initialization
	void Awake () {
	
	}

	void Start () {
	
	}

	public void LoadTips()
	{
		string loadTips = Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.LoadXML("tips_table", "xml");
		
        XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(loadTips);

		// Clearing first lets LoadTips run again without Add throwing on ids already loaded. A
		// repeated id within one file still throws.
		tips_table.Clear();	

		XmlNodeList tipsArray = xmlDoc.GetElementsByTagName("tipsArray");
		foreach (XmlNode chara in tipsArray)
		{
			XmlNodeList nodeList2 = chara.ChildNodes;
			TipsTable tipsTable = new TipsTable();
			int id = int.Parse(chara.Attributes["id"].InnerText);
			foreach (XmlNode tips in nodeList2)
			{
				if (tips.Name == "UserClearStage")
				{
					tipsTable.user_clear_stage = int.Parse(tips.InnerText);
				}
				else if (tips.Name == "downloadTipsData_id")
				{
					// Ids are comma separated. int.Parse accepts surrounding spaces, but an empty
					// item, as from a trailing comma, throws.
					string[] ids = tips.InnerText.Split(',');
					for (int i = 0; i < ids.Length; i++) {tipsTable.download_id.Add(int.Parse(ids[i]));}
				}
				else if (tips.Name == "clearTipsData_id")
				{
					string[] ids = tips.InnerText.Split(',');
					for (int i = 0; i < ids.Length; i++) {tipsTable.gameclear_id.Add(int.Parse(ids[i]));}
				}
				else if (tips.Name == "gameOverTipsData_id")
				{
					string[] ids = tips.InnerText.Split(',');
					for (int i = 0; i < ids.Length; i++) {tipsTable.gameover_id.Add(int.Parse(ids[i]));}
				}
			}
			tips_table.Add(id, tipsTable);
		}

		//--------

		string loadTipsData = Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.LoadXML("tips_data", "xml");
		
        XmlDocument xmlDocData = new XmlDocument();
		xmlDocData.LoadXml(loadTipsData);

		tips_data.Clear();	


		XmlNodeList tipsDataArray = xmlDocData.GetElementsByTagName("tipsData");
		foreach (XmlNode chara in tipsDataArray)
		{
			XmlNodeList nodeList2 = chara.ChildNodes;
			TipsData tipsData = new TipsData();
			int id = int.Parse(chara.Attributes["id"].InnerText);
			foreach (XmlNode tips in nodeList2)
			{
				if (tips.Name == "title")
				{
					tipsData.title = tips.InnerText;
				}
				else if (tips.Name == "text")
				{
					tipsData.text = tips.InnerText;
				}
				else if (tips.Name == "image")
				{
					tipsData.image = tips.InnerText;
				}
				else if (tips.Name == "time")
				{
					tipsData.time = int.Parse(tips.InnerText);
				}
			}
			tips_data.Add(id, tipsData);
		}
	}

	public void GetTipsDownload(ref string title, ref string text, ref string image ,int index)
	{
		int user_clear_stage = 1;
		int download_count = tips_table[user_clear_stage].download_id.Count;
		
		// The modulo cycles through the list as index grows. For example, with 3 ids an index of 4
		// picks the second entry.
		int dataID = tips_table[user_clear_stage].download_id[(index % download_count)];
		// When no tip has dataID, the ref arguments keep the values the caller passed in.
		foreach (KeyValuePair<int, TipsData> data in tips_data)
		{
			if (data.Key == dataID)
			{
				title = data.Value.title;
				text = data.Value.text;
				image = data.Value.image;
				break;
			}
		}
	}
	
	public void GetTipsGameClear(ref string title, ref string text)
	{
        // The stage after the highest cleared one (the count of cleared stages, from 0; stage ids
        // count from 1), clamped to the last: with 20 stages a value of 25 reads stage 20.
        int clearedStage = SaveData.GetClearedStageMax(1);
        if(SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet.Count <= clearedStage)
            clearedStage = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet.Count - 1;
        MapData.StageInfo stageInfo = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet[clearedStage + 1];
        // A tips_table_id below 1 means the stage has no tips, and title and text stay unchanged.
        if(stageInfo.tips_table_id < 1)
        {
            return;
        }    
		int gameclear_count = tips_table[stageInfo.tips_table_id].gameclear_id.Count;
        
		// The int overload of Random.Range excludes its upper bound, so the index stays within 0
		// to count minus 1.
		int dataID = tips_table[stageInfo.tips_table_id].gameclear_id[UnityEngine.Random.Range(0, gameclear_count)];
		foreach (KeyValuePair<int, TipsData> data in tips_data)
		{
			if (data.Key == dataID)
			{
				title = data.Value.title;
				text = data.Value.text;
				break;
			}
		}
	}
	
	/// <summary>
	/// Same selection as GetTipsGameClear, drawing from the game-over list.
	/// </summary>
	public void GetTipsGameOver(ref string title, ref string text)
	{
        int clearedStage = SaveData.GetClearedStageMax(1);
        if(SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet.Count <= clearedStage)
            clearedStage = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet.Count - 1;
        
        MapData.StageInfo stageInfo = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet[clearedStage + 1];
        if(stageInfo.tips_table_id < 1)
        {
            return;
        }    
		int gameover_count = tips_table[stageInfo.tips_table_id].gameover_id.Count;
        
		int dataID = tips_table[stageInfo.tips_table_id].gameover_id[UnityEngine.Random.Range(0, gameover_count)];
		foreach (KeyValuePair<int, TipsData> data in tips_data)
		{
			if (data.Key == dataID)
			{
				title = data.Value.title;
				text = data.Value.text;
				break;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

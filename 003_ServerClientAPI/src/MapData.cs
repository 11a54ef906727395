/*
 * Keeps stage master data along with the board, waves and enemy behaviour of the stage currently
 * loaded. Stage info and rewards come in first, keyed by id, from server responses or bundled
 * resources. LoadStageDataXML then builds the stage list by looking those ids up, and the area
 * loaders pick stages from that list, so the calls must run in that order or the lookups come back
 * empty. LoadStage, reached through the three LoadFromName methods, replaces every per-stage
 * collection with a fresh one and fills it from one XML file, reading attributes through the small
 * Str, Int and Strs helpers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// ステージのマスターデータと、選んだステージの盤面・ウェーブ・敵の行動。
/// ステージ情報と報酬はサーバーの返答(接続しない時は Resources の stage と stage_reward、同じ形の JSON)、
/// ステージ一覧は Resources の stagedata、エリアは areadata と areadata_ep2、盤面は stage/ 以下の XML を読む。
/// </summary>
public class MapData : MonoBehaviour
{
	public enum BalloonType
	{
		Invalid = -1,
		Normal,
		Shout,
	}

	// ---- マスター ----
	[Serializable]
	public class StageInfo
	{
		public int id;
		public int episode_id;
		public int area_id;
		public int stage_map_id;
		public string chapter_title;
		public string stage_name;
		public ELEMENT stage_attribution;
		public bool hidden_stage_attribution_flag;
		public int battle_category;
		public int use_ap;
		public int continue_cost;
		public int tips_table_id;
		public int star1_score;
		public int star2_score;
		public int star3_score;
		public int treasure_box_comp_item_category;
		public int treasure_box_comp_item_id;
		public int treasure_box_comp_box_icon;
		public int skill_charge_ticket_enable_flag;
	}

	[Serializable]
	public class StageReward
	{
		public int id;
		public int treasure_box1_drop_rate;
		public int treasure_box2_drop_rate;
		public int treasure_box3_drop_rate;
		public int treasure_box4_drop_rate;
		public int treasure_box1_box_icon;
		public int treasure_box2_box_icon;
		public int treasure_box3_box_icon;
		public int treasure_box4_box_icon;
		public int treasure_box1_item_category;
		public int treasure_box2_item_category;
		public int treasure_box3_item_category;
		public int treasure_box4_item_category;
		public int treasure_box1_item_id;
		public int treasure_box2_item_id;
		public int treasure_box3_item_id;
		public int treasure_box4_item_id;

		// index 0～3 が宝箱1～4
		public int treasureBoxIcon(int index)
		{
			// The array is built on each call only to be indexed, and an index outside 0 to 3
			// throws IndexOutOfRangeException; the next two methods work the same way.
			return new int[] { treasure_box1_box_icon, treasure_box2_box_icon, treasure_box3_box_icon, treasure_box4_box_icon }[index];
		}

		public int treasureCategory(int index)
		{
			return new int[] { treasure_box1_item_category, treasure_box2_item_category, treasure_box3_item_category, treasure_box4_item_category }[index];
		}

		public int treasureItemID(int index)
		{
			return new int[] { treasure_box1_item_id, treasure_box2_item_id, treasure_box3_item_id, treasure_box4_item_id }[index];
		}
	}

	// 選ぶステージ: 情報、報酬、盤面ファイル
	[Serializable]
	public class AreaStageInfo
	{
		public int stageId;
		public StageInfo info;
		public StageReward reward;
		public string set;
	}

	// エピソード1のエリア
	public class Area
	{
		public int id;
		public int goddessId;
		public string goddessImage;
		public string bgID;			// 地図のプレハブ
		public string bgImage;
		public int bgmID;
		public List<AreaStageInfo> stageList = new List<AreaStageInfo>();
	}

	// ---- 盤面 ----
	public class FieldInfo
	{
		/// <summary>
		/// Indexed [row, column] as nine rows of seven cells. LoadField writes the digit of each
		/// character, and cells the XML leaves out stay 0.
		/// </summary>
		public short[,] fieldData = new short[9, 7];	// 上の段から。1 は穴
		public int gameTurn;		// ターン制限(0 以下で無し)
		public int bgmNo;
		public int gemRandom;		// 未クリア時の乱数の種
		public int gemSeed;			// 乱数の種
		public string BackImageName;
		public string FrontImageName;
		public string PitFallImageName;
		public string bgFileTopA;
		public string bgFileTopB;
		public string bgFileTopC;
		/// <summary>
		/// This default survives when the field element has no trapdata attribute, because
		/// LoadField keeps the old value in that case.
		/// </summary>
		public string trapdata = Constant.Stage.DefaultTrapDataFileName;
		public string battleText_Wave;
		public string battleText_Boss;
		public string battleText_TreasureChance;
	}

	// 最初から置く敵の攻撃ブロック
	public class InitSet
	{
		public int x;
		public int y;
		public int status;		// 攻撃の番号
	}

	public class Position
	{
		public int x;
		public int y;
	}

	public class Enemy
	{
		public int enemyID;
		public int hp;
		public int attack;
		public ELEMENT element = ELEMENT.NONE;
		public int actionTID;		// 行動テーブル
	}

	public class CannonBlock
	{
		public int counter;
		public int turn;			// 発射までのターン
		public int rotate;			// 向き(度)
		public bool loopStart;		// 繰り返しの始め
		public bool loopEnd;		// 繰り返しの終わり
		/// <summary>
		/// Null when the block's XML has no change attribute, unlike Cannon.changeParams, which is
		/// always a list and is empty when the attribute is absent.
		/// </summary>
		public List<string> changeParams;
	}

	public class Cannon
	{
		public int posX;
		public int posY;
		public int type;
		public int blockIndex;
		public List<CannonBlock> blocks = new List<CannonBlock>();
		public List<string> changeParams = new List<string>();
	}

	public class WaveSet
	{
		public string type;			// "boss" でボスウェーブ
		public int bgmID = -1;
		public bool extra;			// おまけ(宝箱)ウェーブ
		public string bgFileTop;
		public List<Enemy> enemies = new List<Enemy>();
		public List<Cannon> cannons = new List<Cannon>();
		public List<Position> blackHoles = new List<Position>();
	}

	// 動く床: 上の宝石を dir の方へ一マス運ぶ
	public class MoveFloor
	{
		public int x;
		public int y;
		public int dx;
		public int dy;
	}

	// ---- 敵の行動 ----
	public class Turn
	{
		public int id;
		public string action;
		public string actionName;
		public int actionParam;
		public string actionParamString;
		public string actionColorParam;
		public int bgm = -1;
		public int lockOn = -1;
		public string warning;
		public string balloon;
		public BalloonType BalloonType = BalloonType.Invalid;
	}

	public class ActionBlock
	{
		public int totalTurn;
		/// <summary>
		/// Stays 1 unless the block's loop attribute is given.
		/// </summary>
		public int loopCount = 1;
		public List<Turn> turn = new List<Turn>();
		/// <summary>
		/// Conditions and jumps are appended in pairs, so jumps[i] is the target for conditions[i];
		/// a condition with no jump attribute stores -1.
		/// </summary>
		public List<string> conditions = new List<string>();
		public List<int> jumps = new List<int>();
	}

	public class ActionTable
	{
		public List<ActionBlock> actionBlocks = new List<ActionBlock>();

		// 行動ブロックの分岐条件
		public List<string> Condition(int blockIndex)
		{
			// A blockIndex outside actionBlocks makes the list throw ArgumentOutOfRangeException.
			return actionBlocks[blockIndex].conditions;
		}

		// 成り立った条件の飛び先、無ければ -1
		public int GetJumpIndex(int blockIndex, int conditionIndex)
		{
			// A negative conditionIndex means no condition held, so the method returns -1 without
			// touching the lists; by contrast, GetJumpIndex(0, 1) returns block 0's second jump
			// value.
			if (conditionIndex < 0) {
				return -1;
			}
			return actionBlocks[blockIndex].jumps[conditionIndex];
		}
	}

	public class TargetSet
	{
		public string type;			// "position" "chain" など、カンマ区切り
		public int num;
		public string order;
		public List<Position> positions = new List<Position>();
	}

	// ---- マスター ----
	public Dictionary<int, StageInfo> StageInfoSet = new Dictionary<int, StageInfo>();
	public Dictionary<int, StageReward> StageRewardSet = new Dictionary<int, StageReward>();
	public Dictionary<int, AreaStageInfo> AreaStageInfoSets = new Dictionary<int, AreaStageInfo>();
	public Dictionary<int, Area> AreaSets = new Dictionary<int, Area>();
	public Dictionary<int, AreaData> AreaDataList = new Dictionary<int, AreaData>();
	public AreaStageInfo EventStage = new AreaStageInfo();		// 特殊ステージ用(情報は選ぶ時に入れる)
	public AreaStageInfo TutorialStage;

	// ---- 読み込んだステージ ----
	public FieldInfo Info = new FieldInfo();
	/// <summary>
	/// LoadStage replaces these per-stage members with new instances, so a reference kept from
	/// before a load still points at the previous stage's data.
	/// </summary>
	public List<ELEMENT> Gems = new List<ELEMENT>();
	public List<InitSet> InitSets = new List<InitSet>();
	public List<WaveSet> WaveSets = new List<WaveSet>();
	public Dictionary<int, ActionTable> ActionTables = new Dictionary<int, ActionTable>();
	public Dictionary<int, TargetSet> TargetSets = new Dictionary<int, TargetSet>();
	public List<MoveFloor> MoveFloorList = new List<MoveFloor>();

	// ---- ステージ情報と報酬 ----
	public void LoadStageInfoJson(JSON_StageInfo data)
	{
		// Clearing first means the dictionary holds only the latest response; rows sharing an id
		// keep the last one.
		StageInfoSet.Clear();
		foreach (StageInfo info in data.GAME_DATA.gameDataStage) {
			StageInfoSet[info.id] = info;
		}
	}

	public void LoadStageRewardJson(JSON_StageReward data)
	{
		StageRewardSet.Clear();
		foreach (StageReward reward in data.GAME_DATA.gameDataStageReward) {
			StageRewardSet[reward.id] = reward;
		}
	}

	// 接続しない時
	public void LoadStageInfoReward()
	{
		// A missing resource leaves the matching dictionary untouched.
		TextAsset stage = Resources.Load("stage") as TextAsset;
		if (stage != null) {
			LoadStageInfoJson(JsonUtility.FromJson<JSON_StageInfo>(stage.text));
		}
		TextAsset reward = Resources.Load("stage_reward") as TextAsset;
		if (reward != null) {
			LoadStageRewardJson(JsonUtility.FromJson<JSON_StageReward>(reward.text));
		}
	}

	// ステージ一覧 &lt;stage id="" set=""/&gt;、&lt;tutorial set=""/&gt;
	public void LoadStageDataXML()
	{
		// TutorialStage is not reset here, so it keeps its previous value if the file has no
		// tutorial element.
		AreaStageInfoSets.Clear();
		XmlDocument doc = LoadXml("stagedata");
		if (doc == null) {
			return;
		}
		foreach (XmlNode node in doc.DocumentElement.ChildNodes) {
			if (node.Name == "stage") {
				// Stage info and reward are looked up at this point, so StageInfoSet and
				// StageRewardSet must already be loaded.
				AreaStageInfo info = NewAreaStageInfo(Int(node, "id"), Str(node, "set"));
				AreaStageInfoSets[info.stageId] = info;
			} else if (node.Name == "tutorial") {
				TutorialStage = NewAreaStageInfo(Int(node, "id"), Str(node, "set"));
			}
		}
	}

	AreaStageInfo NewAreaStageInfo(int stageId, string set)
	{
		AreaStageInfo info = new AreaStageInfo();
		info.stageId = stageId;
		info.set = set;
		// TryGetValue sets the field to null when the id is absent, so info and reward can be null
		// for a stage with no master row.
		StageInfoSet.TryGetValue(stageId, out info.info);
		StageRewardSet.TryGetValue(stageId, out info.reward);
		return info;
	}

	// エピソード1のエリア &lt;area id="" goddess="" goddess_image="" bg="" bg_image="" bgm=""&gt;&lt;stage id=""/&gt;…&lt;/area&gt;
	public void LoadAreaDataXML()
	{
		AreaSets.Clear();
		XmlDocument doc = LoadXml("areadata");
		if (doc == null) {
			return;
		}
		// GetElementsByTagName finds area elements at any depth, while SelectNodes("stage") below
		// takes only direct children.
		foreach (XmlNode node in doc.GetElementsByTagName("area")) {
			Area area = new Area();
			area.id = Int(node, "id");
			area.goddessId = Int(node, "goddess");
			area.goddessImage = Str(node, "goddess_image");
			area.bgID = Str(node, "bg");
			area.bgImage = Str(node, "bg_image");
			area.bgmID = Int(node, "bgm");
			foreach (XmlNode stage in node.SelectNodes("stage")) {
				AreaStageInfo info;
				// Stage ids missing from AreaStageInfoSets are skipped, so this must run after
				// LoadStageDataXML.
				if (AreaStageInfoSets.TryGetValue(Int(stage, "id"), out info)) {
					area.stageList.Add(info);
				}
			}
			AreaSets[area.id] = area;
		}
	}

	// エピソード2のエリア(AreaData の JSON の配列 {"areas":[…]})
	public void LoadAreaDataXML_Episode2()
	{
		AreaDataList.Clear();
		TextAsset text = Resources.Load("areadata_ep2") as TextAsset;
		if (text == null) {
			return;
		}
		// Unlike LoadStageDataXML, this does not clear AreaStageInfoSets; entries are added or
		// overwritten by stage id. The reward here is looked up by rewardId rather than by the
		// stage id.
		foreach (AreaData area in JsonUtility.FromJson<AreaDataSet>(text.text).areas) {
			foreach (AreaData.StageData stage in area.stageList) {
				StageInfoSet.TryGetValue(stage.id, out stage.stageInfo);
				StageRewardSet.TryGetValue(stage.rewardId, out stage.stageReward);
				AreaStageInfoSets[stage.id] = stage.ToAreaStageInfo();
			}
			AreaDataList[area.id] = area;
		}
	}

	/// <summary>
	/// Wrapper whose areas field matches the top-level key of the episode 2 JSON object, so
	/// JsonUtility can fill the list.
	/// </summary>
	[Serializable]
	class AreaDataSet
	{
		public List<AreaData> areas = new List<AreaData>();
	}

	// ---- 盤面 ----
	public void LoadFromName(string name)
	{
		LoadStage("stage/" + name);
	}

	// 特殊ステージ
	public void LoadFromNameSp(string name)
	{
		LoadStage("stage_sp/" + name);
	}

	public void LoadFromNameSubstory(string name)
	{
		LoadStage("stage_substory/" + name);
	}

	/// <summary>
	/// &lt;stage&gt;
	///   &lt;field turn="" bgm="" gem_random="" gem_seed="" back="" front="" pitfall="" top_a="" top_b="" top_c="" trapdata="" text_wave="" text_boss="" text_treasure=""&gt;
	///     &lt;row&gt;0000000&lt;/row&gt;×9(上の段から、1 は穴)&lt;/field&gt;
	///   &lt;gems&gt;0,1,2,3,4,5&lt;/gems&gt;(出る属性)
	///   &lt;init x="" y="" status=""/&gt;
	///   &lt;wave type="" bgm="" extra="" bg_top=""&gt;&lt;enemy id="" level="" hp="" attack="" element="" action=""/&gt;
	///     &lt;cannon x="" y="" type="" change=""&gt;&lt;block turn="" rotate="" change="" loop_start="" loop_end=""/&gt;&lt;/cannon&gt;&lt;black_hole x="" y=""/&gt;&lt;/wave&gt;
	///   &lt;move_floor x="" y="" dx="" dy=""/&gt;
	///   &lt;action_table id=""&gt;&lt;block total_turn="" loop=""&gt;&lt;turn id="" action="" name="" param="" param_str="" color=""
	///     bgm="" lock_on="" warning="" balloon="" balloon_type=""/&gt;&lt;condition value="" jump=""/&gt;&lt;/block&gt;&lt;/action_table&gt;
	///   &lt;target_set id="" type="" num="" order=""&gt;&lt;position x="" y=""/&gt;&lt;/target_set&gt;
	/// &lt;/stage&gt;
	/// </summary>
	void LoadStage(string path)
	{
		// Every per-stage collection is replaced before parsing, so a missing file leaves an empty
		// stage rather than the previous one.
		Info = new FieldInfo();
		Gems = new List<ELEMENT>();
		InitSets = new List<InitSet>();
		WaveSets = new List<WaveSet>();
		ActionTables = new Dictionary<int, ActionTable>();
		TargetSets = new Dictionary<int, TargetSet>();
		MoveFloorList = new List<MoveFloor>();

		XmlDocument doc = LoadXml(path);
		if (doc == null) {
			return;
		}
		// Child elements are handled in document order. Repeated init, wave and move_floor
		// elements append in that order, action_table and target_set entries with a repeated id
		// overwrite the earlier one, and unknown element names are ignored.
		foreach (XmlNode node in doc.DocumentElement.ChildNodes) {
			switch (node.Name) {
			case "field":
				LoadField(node);
				break;
			case "gems":
				// For example, "0,1,2" gives three entries, each piece going through
				// String2Element with ELEMENT.NONE as its second argument.
				foreach (string elem in node.InnerText.Split(',')) {
					Gems.Add(StringParser.String2Element(elem, ELEMENT.NONE));
				}
				break;
			case "init":
				InitSet init = new InitSet();
				init.x = Int(node, "x");
				init.y = Int(node, "y");
				init.status = Int(node, "status");
				InitSets.Add(init);
				break;
			case "wave":
				WaveSets.Add(LoadWave(node));
				break;
			case "move_floor":
				MoveFloor floor = new MoveFloor();
				floor.x = Int(node, "x");
				floor.y = Int(node, "y");
				floor.dx = Int(node, "dx");
				floor.dy = Int(node, "dy");
				MoveFloorList.Add(floor);
				break;
			case "action_table":
				ActionTables[Int(node, "id")] = LoadActionTable(node);
				break;
			case "target_set":
				TargetSet target = new TargetSet();
				target.type = Str(node, "type");
				target.num = Int(node, "num");
				target.order = Str(node, "order");
				foreach (XmlNode pos in node.SelectNodes("position")) {
					target.positions.Add(LoadPosition(pos));
				}
				TargetSets[Int(node, "id")] = target;
				break;
			}
		}
	}

	void LoadField(XmlNode node)
	{
		Info.BackImageName = Str(node, "back");
		Info.FrontImageName = Str(node, "front");
		Info.PitFallImageName = Str(node, "pitfall");
		Info.bgFileTopA = Str(node, "top_a");
		Info.bgFileTopB = Str(node, "top_b");
		Info.bgFileTopC = Str(node, "top_c");
		// The ?? operator keeps the default set by the FieldInfo constructor when trapdata is
		// missing.
		Info.trapdata = Str(node, "trapdata") ?? Info.trapdata;
		Info.battleText_Wave = Str(node, "text_wave");
		Info.battleText_Boss = Str(node, "text_boss");
		Info.battleText_TreasureChance = Str(node, "text_treasure");
		Info.gameTurn = Int(node, "turn");
		Info.bgmNo = Int(node, "bgm");
		Info.gemRandom = Int(node, "gem_random");
		Info.gemSeed = Int(node, "gem_seed");
		XmlNodeList rows = node.SelectNodes("row");
		// Rows beyond nine and characters beyond seven are ignored, and shorter rows leave the
		// rest of their cells at 0.
		for (int y = 0; y < rows.Count && y < Info.fieldData.GetLength(0); y++) {
			string row = rows[y].InnerText.Trim();
			for (int x = 0; x < row.Length && x < Info.fieldData.GetLength(1); x++) {
				// Subtracting '0' turns the character into its digit, so "0100000" puts 1 in
				// column 1 of that row.
				Info.fieldData[y, x] = (short)(row[x] - '0');
			}
		}
	}

	WaveSet LoadWave(XmlNode node)
	{
		WaveSet wave = new WaveSet();
		wave.type = Str(node, "type");
		// Checking the attribute text first separates an absent attribute (-1) from any value
		// written in the file; the same pattern is used for loop, lock_on and jump.
		wave.bgmID = Str(node, "bgm") != null ? Int(node, "bgm") : -1;
		wave.extra = StringParser.String2Flag(Str(node, "extra"));
		wave.bgFileTop = Str(node, "bg_top");
		// Walking ChildNodes keeps enemies, cannons and black holes in file order.
		foreach (XmlNode it in node.ChildNodes) {
			if (it.Name == "enemy") {
				Enemy enemy = new Enemy();
				enemy.enemyID = Int(it, "id");
				enemy.hp = Int(it, "hp");
				enemy.attack = Int(it, "attack");
				enemy.element = StringParser.String2Element(Str(it, "element"), ELEMENT.NONE);
				enemy.actionTID = Int(it, "action");
				wave.enemies.Add(enemy);
			} else if (it.Name == "cannon") {
				Cannon cannon = new Cannon();
				cannon.posX = Int(it, "x");
				cannon.posY = Int(it, "y");
				cannon.type = Int(it, "type");
				cannon.changeParams = Strs(it, "change");
				foreach (XmlNode b in it.SelectNodes("block")) {
					CannonBlock block = new CannonBlock();
					block.turn = Int(b, "turn");
					// The countdown starts full, at the block's turn value.
					block.counter = block.turn;
					block.rotate = Int(b, "rotate");
					block.loopStart = StringParser.String2Flag(Str(b, "loop_start"));
					block.loopEnd = StringParser.String2Flag(Str(b, "loop_end"));
					block.changeParams = Str(b, "change") != null ? Strs(b, "change") : null;
					cannon.blocks.Add(block);
				}
				wave.cannons.Add(cannon);
			} else if (it.Name == "black_hole") {
				wave.blackHoles.Add(LoadPosition(it));
			}
		}
		return wave;
	}

	ActionTable LoadActionTable(XmlNode node)
	{
		ActionTable table = new ActionTable();
		foreach (XmlNode b in node.SelectNodes("block")) {
			ActionBlock block = new ActionBlock();
			block.totalTurn = Int(b, "total_turn");
			block.loopCount = Str(b, "loop") != null ? Int(b, "loop") : 1;
			foreach (XmlNode it in b.ChildNodes) {
				if (it.Name == "turn") {
					Turn turn = new Turn();
					turn.id = Int(it, "id");
					turn.action = Str(it, "action");
					turn.actionName = Str(it, "name");
					turn.actionParam = Int(it, "param");
					turn.actionParamString = Str(it, "param_str");
					turn.actionColorParam = Str(it, "color");
					turn.bgm = Str(it, "bgm") != null ? Int(it, "bgm") : -1;
					turn.lockOn = Str(it, "lock_on") != null ? Int(it, "lock_on") : -1;
					turn.warning = Str(it, "warning");
					turn.balloon = Str(it, "balloon");
					// BalloonType stays Invalid when there is no balloon; with a balloon but no
					// balloon_type, it is parsed from "Normal".
					if (turn.balloon != null) {
						StringParser.String2Enum(Str(it, "balloon_type") ?? "Normal", out turn.BalloonType, true);
					}
					block.turn.Add(turn);
				} else if (it.Name == "condition") {
					block.conditions.Add(Str(it, "value"));
					block.jumps.Add(Str(it, "jump") != null ? Int(it, "jump") : -1);
				}
			}
			table.actionBlocks.Add(block);
		}
		return table;
	}

	static Position LoadPosition(XmlNode node)
	{
		Position pos = new Position();
		pos.x = Int(node, "x");
		pos.y = Int(node, "y");
		return pos;
	}

	// ---- XML ----
	static XmlDocument LoadXml(string path)
	{
		TextAsset text = Resources.Load(path) as TextAsset;
		if (text == null) {
			return null;
		}
		XmlDocument doc = new XmlDocument();
		// Malformed XML makes XmlDocument.LoadXml throw XmlException; only a missing resource
		// returns null.
		doc.LoadXml(text.text);
		return doc;
	}

	static string Str(XmlNode node, string name)
	{
		// The indexer returns null for a missing attribute, so Str returns null rather than an
		// empty string, which callers use to tell absent from present.
		XmlAttribute attr = node.Attributes[name];
		return attr != null ? attr.InnerText : null;
	}

	static int Int(XmlNode node, string name)
	{
		// A missing attribute reaches String2Int as null.
		return StringParser.String2Int(Str(node, name));
	}

	static List<string> Strs(XmlNode node, string name)
	{
		string value = Str(node, name);
		// For example, "a,b" gives ["a", "b"], while null or empty text gives an empty list, never
		// null.
		return string.IsNullOrEmpty(value) ? new List<string>() : new List<string>(value.Split(','));
	}

	#region Module
	/// <summary>
	/// JsonUtility fills only [Serializable] classes and fields whose names match the JSON keys, so
	/// these names follow the response.
	/// </summary>
	[Serializable]
	public class JSON_STAGE_GAME_DATA
	{
		public List<StageInfo> gameDataStage = new List<StageInfo>();
	}

	[Serializable]
	public class JSON_StageInfo : ServerClientAPI.ResponseData.ResponseBase
	{
		public JSON_STAGE_GAME_DATA GAME_DATA;
	}

	[Serializable]
	public class JSON_STAGE_REWARD_GAME_DATA
	{
		public List<StageReward> gameDataStageReward = new List<StageReward>();
	}

	[Serializable]
	public class JSON_StageReward : ServerClientAPI.ResponseData.ResponseBase
	{
		public JSON_STAGE_REWARD_GAME_DATA GAME_DATA;
	}
	#endregion
}

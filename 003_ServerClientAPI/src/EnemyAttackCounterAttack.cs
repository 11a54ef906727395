/*
 * Gives an enemy a counter-attack status. When the attack starts, SetCounterAttack creates one
 * CounterAttackInfo per enemy GUID, or adds turns to the one that exists, builds its buff icon
 * controller and subscribes to that enemy's OnDamage. The first damage to that enemy in a turn
 * goes to OnDamageEvent, which queues a chain of field events through AttackCounter: a cut-in
 * first, then CounterAction, which runs the move named by the "action" key. UpdateField counts
 * every entry down once per turn, then drops expired entries together with their icon and
 * subscription. targetEnemyGUIDList is shared by these steps and holds the counters queued in the
 * current turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 反撃ダメージアタック
/// </summary>
public class EnemyAttackCounterAttack : EnemyAttack
{
	#region プロパティ

	/// <summary>
	/// GUID of the enemy this attack was set up for. SetEnemyAttackParam sets it and
	/// SetCounterAttack reads it.
	/// </summary>
	private int enemyGUID;

	/// <summary>
	/// Number of turns a new counter lasts, or the turns added to an existing one.
	/// </summary>
	private int turnCount;

	private readonly int DEFAULT_TURN_COUNT = 3;

	private ELEMENT elem = ELEMENT.NONE;

	/// <summary>
	/// Parameter string read by AttackCounter and CounterAction. OnDamageEvent overwrites it with
	/// the triggered entry's CutinTitle, which holds the parameter string that was current when
	/// that entry was made.
	/// </summary>
	private string param_str = string.Empty;

	/// <summary>
	/// Holds at most one entry per enemy GUID, because SetCounterAttack extends an existing entry
	/// instead of adding a second one.
	/// </summary>
	public List<CounterAttackInfo> counterList = new List<CounterAttackInfo>();

    /// <summary>
    /// Counter state for one enemy. TurnCount can only change through SetCount and AddTurn, and
    /// both copy the new value to the attached Controller.
    /// </summary>
    public class CounterAttackInfo
    {
        public int EnemyGUID { get; set; }
        public int TurnCount { get; private set; }
        public string CutinTitle { get; set; }

        #region 内部管理用(シリアライズ時はnull)
        public CounterAttackController Controller;
        #endregion

        public CounterAttackInfo() { }
        public CounterAttackInfo(int enemyGUID, int turnCount, string cutinTitle)
        {
            this.EnemyGUID = enemyGUID;
            this.TurnCount = turnCount;
            this.CutinTitle = cutinTitle;
        }
        public CounterAttackInfo(int enemyGUID, int turnCount, string cutinTitle, CounterAttackController controller)
            : this(enemyGUID, turnCount, cutinTitle)
        {
            this.Controller = controller;
        }
        /// <summary>
        /// Copies the GUID, count and title but not Controller, so the copy has no link to an icon.
        /// </summary>
        public CounterAttackInfo(CounterAttackInfo info)
            : this(info.EnemyGUID, info.TurnCount, info.CutinTitle)
        { }
        public void SetCount(int count)
        {
            TurnCount = count;
            UpdateControllerCount(TurnCount);
        }

        /// <summary>
        /// Lowers TurnCount by addTurnCount; with the default of 1, a count of 3 becomes 2. The
        /// value can reach zero or go below it.
        /// </summary>
        public void AddTurn(int addTurnCount = 1)
        {
            SetCount(TurnCount - addTurnCount);
            UpdateControllerCount(TurnCount);
        }

        private void UpdateControllerCount(int count)
        {
            if (Controller == null)
                return;

            this.Controller.SetCount(count);
        }
    }
    /// <summary>
    /// GUIDs whose counter chain is queued this turn. The position of a GUID sets how far
    /// AttackCounter staggers its events. The GUID is removed when its chain ends, and UpdateField
    /// clears the whole list.
    /// </summary>
    private List<int> targetEnemyGUIDList = new List<int>();

    /// <summary>
    /// Local position for the boss counter icon, 140 units up. BuffIconActivation uses it when the
    /// boss pane is not showing and after each reposition.
    /// </summary>
    private readonly Vector3 counterIconOffset = new Vector3(0f, 140f, 0f);

    #endregion

    public EnemyAttackCounterAttack()
    {
        // One lazily loaded icon prefab is shared by all entries of this instance. Its name is
        // also the key used to remove icons from the buff panes.
        this.counterIcon = new LazyLoadedGameObject("chara/st_counter_icon");
    }

    /// <param name="param">効果ターン数</param>
    /// <param name="param_str">ログに表示される台詞とか</param>
    public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
    {
        this.enemyGUID = enmy_guid;
        // A param of 0 means the default of 3 turns; any other value is used as given.
        this.turnCount = param == 0 ? DEFAULT_TURN_COUNT : param;
        this.param_str = param_str;
        this.elem = elem;
    }

    public override void SetEnemyAttackStart()
    {
        this.SetCounterAttack();
    }

    /// <summary>
    /// Runs once per turn. Each entry loses one turn. If the entry has a controller, the
    /// controller's IsTurnZero decides expiry; otherwise TurnCount of 0 or less does. An expired
    /// entry loses its icon and its OnDamage subscription. Always returns false.
    /// </summary>
    public override bool UpdateField()
    {
        // Expired entries are collected here and removed after the loop, because removing them
        // inside the index loop would skip the entry that follows.
        var removeList = new List<CounterAttackInfo>();
        for (int i = 0; i < counterList.Count; i++)
        {
            var info = counterList[i];
            var controller = info.Controller;
            info.AddTurn();
            // A controller can be null after Restore when no icon could be made; then the entry's
            // own turn count decides expiry.
            if (controller != null)
                controller.EndExec();
            if (controller != null ? controller.IsTurnZero() : info.TurnCount <= 0)
            {
                if (controller != null)
                {
                    // An icon that is not active in the hierarchy is destroyed at once. Otherwise
                    // it is destroyed when its end animation completes.
                    if (!controller.gameObject.activeInHierarchy)
                        UnityEngine.Object.Destroy(controller.gameObject);
                    controller.PlayEnd(() =>
                    {
                        UnityEngine.Object.Destroy(controller.gameObject);
                    });
                }
                var enemy = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemy(info.EnemyGUID);
                if (enemy != null)
                {
                    enemy.OnDamage -= OnDamageEvent;
                }
                // With activate false no controller is set up, so the turn count passed here has
                // no effect.
                BuffIconActivation(false, info.EnemyGUID, this.turnCount);
                removeList.Add(info);
            }
        }
        foreach (var remove in removeList)
        {
            counterList.Remove(remove);
        }
        // Clearing the list lets every enemy trigger its counter again in the next turn.
        this.targetEnemyGUIDList.Clear();
        return false;
    }

    private LazyLoadedGameObject counterIcon;

    /// <summary>
    /// 指定のモンスターのアイコンを表示/非表示する
    /// </summary>
    /// <param name="activate">true:表示/false:非表示</param>
    /// <param name="enemyGUID">モンスターのGUID</param>
    /// <param name="turnCount">オブジェクトのtrunCount</param>
    private CounterAttackController BuffIconActivation(bool activate, int enemyGUID, int turnCount)
    {
        // Locates the enemy's connector by index and adds or removes the counter icon. A normal
        // enemy uses the EnemyBuffPane under the connector; a boss uses the BossBuffPane under
        // "Boss_Connecters". Returns the new icon's controller, or null when removing or when the
        // needed objects are not found.
        var enemyManager = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;
        var parent = GameObject.Find("Enemy_Connecters");
        if (parent)
        {
            GameObject connector = null;
            GameObject buffIcon = null;
            int index = enemyManager.GetEnemyIndex(enemyGUID);
            bool isBoss = enemyManager.IsBoss(enemyGUID);
            // Indexes are 0-based and names are 1-based with two digits: index 0 gives
            // "ip4_offset/Enemy_Connect_01".
            var connectorName = string.Format("ip4_offset/Enemy_Connect_{0:D2}", index + 1);
            var cn = parent.transform.Find(connectorName);
            if (cn != null)
            {
                connector = cn.gameObject;
                // The connector is activated even for bosses and for removal.
                connector.SetActive(true);
                buffIcon = null;
                if (isBoss == false)
                {
                    EnemyBuffPane buffPane = connector.GetComponentInChildren<EnemyBuffPane>();
                    if (buffPane != null)
                    {
                        if (activate)
                        {
                            buffIcon = buffPane.SetBuffIcon(this.counterIcon);
                        }
                        else
                        {
                            buffPane.RemoveBuffIcon(this.counterIcon.GameObject.name);
                        }
                    }
                }
            }

            CounterAttackController controller = null;

            if (buffIcon != null)
            {
                // Only a normal enemy's icon reaches this point; a boss icon is handled below.
                controller = buffIcon.GetComponent<CounterAttackController>();
                if (controller != null)
                {
                    controller.SetCount(turnCount);
                    controller.PlayStart();
                }
            }

            if (isBoss)
            {
                // ボスキャラバフ処理
                var parent2 = GameObject.Find("Boss_Connecters");
                if (parent2)
                {
                    BossBuffPane buffPane = parent2.GetComponentInChildren<BossBuffPane>();
                    if (buffPane == null)
                        return null;

                    if (activate)
                    {
                        GameObject buff = buffPane.SetBuffIcon(this.counterIcon);
                        if (buff != null)
                        {
                            // Once the boss pane is open, the pane places its own icons; only an
                            // icon added while it is hidden gets the fixed offset.
                            if (!buffPane.Showing)
                            {
                                buff.transform.localPosition = counterIconOffset;
                            }
                            controller = buff.GetComponent<CounterAttackController>();
                            controller.gameObject.SetActive(true);
                            if (controller != null)
                            {
                                controller.SetCount(turnCount);
                                controller.PlayStart();
                            }

                            if (controller != null)
                            {
                                // repos puts the icon back at the offset and unsubscribes itself,
                                // so it runs once after each reposition it is armed for.
                                Action repos = null;
                                repos = () =>
                                {
                                    buff.transform.localPosition = counterIconOffset;
                                    buffPane.OnRepositionAfter -= repos;
                                };

                                Action close = null;
                                // Each time the boss pane closes, close shows the icon again and
                                // arms repos. After the icon object has been destroyed, it
                                // detaches both handlers instead.
                                close = () =>
                                {
                                    // This uses Unity's null check, which is also true for a
                                    // destroyed object.
                                    if (buff == null)
                                    {
                                        buffPane.OnCloseBuffPane -= close;
                                        buffPane.OnRepositionAfter -= repos;
                                    }
                                    else
                                    {
                                        buff.SetActive(true);
                                        buffPane.OnRepositionAfter += repos;
                                    }
                                };
                                buffPane.OnCloseBuffPane += close;
                            }
                        }
                    }
                    else
                    {
                        buffPane.RemoveBuffIcon(counterIcon.GameObject.name);
                    }
                }
            }
            return controller;
        }
        return null;
    }

    /// <summary>
    /// カウンター攻撃条件のExecアニメーションを終了する
    /// </summary>
    public void EndExecAnimation()
    {
        // OnDamageEvent subscribes this method to OnDiverDamaged, so the Exec animation of every
        // counter icon stops when a diver is damaged.
        foreach (var info in counterList)
        {
            if (info.Controller != null)
            {
                info.Controller.EndExec();
            }
        }
    }

    private void SetCounterAttack()
    {
        // The first counter on an enemy creates the icon, the entry and the damage subscription. A
        // repeat only extends the existing entry: 2 turns left plus 3 new turns gives 5.
        EnemyManager enemyManager = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;
        EnemyObject enemy = enemyManager.GetEnemy(this.enemyGUID);
        var enemyInfo = counterList.FirstOrDefault(o => o.EnemyGUID == this.enemyGUID);
        if (enemyInfo == null)
        {
            var controller = CreateIconObject(this.enemyGUID, this.turnCount);
            var info = new CounterAttackInfo(this.enemyGUID, this.turnCount, this.param_str, controller);
            // Also pushes the count to the controller after it has been attached to the entry.
            info.SetCount(this.turnCount);
            SetEvent(info);
            counterList.Add(info);
        }
        else
        {
            // カウンターが既にあればカウンターターン数を加算する
            enemyInfo.SetCount(enemyInfo.TurnCount + this.turnCount);
        }
        // The sound effect plays for both a new counter and an extended one.
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("counter_attack", true);
    }

    /// <summary>
    /// アイコンオブジェクトを作る
    /// </summary>
    private CounterAttackController CreateIconObject(int enemyGUID, int turnCount)
    {
        return BuffIconActivation(true, enemyGUID, turnCount);
    }

    /// <summary>
    /// モンスターからイベントの設定
    /// </summary>
    private void SetEvent(CounterAttackInfo info)
    {
        // The enemy returned for the GUID is used without a null check. Restore calls this again
        // for each saved entry.
        EnemyObject enemy = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemy(info.EnemyGUID);
        enemy.OnDamage += OnDamageEvent;
    }

    /// <summary>
    /// ダメージを受けた時のイベント
    /// </summary>
    private void OnDamageEvent(int guid, int hp)
    {
        // Only the first hit on an enemy triggers a counter; more hits are ignored until its chain
        // ends or the turn ends.
        if (this.targetEnemyGUIDList.Contains(guid))
        {
            return;
        }
        targetEnemyGUIDList.Add(guid);
        // First expects an entry for guid to exist in counterList.
        var info = counterList.First(e => e.EnemyGUID == guid);
        var enemy = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemy(info.EnemyGUID);
        // Uses the triggered entry's own parameter string in place of the one from the last
        // SetEnemyAttackParam call.
        this.param_str = info.CutinTitle;
        if (info.Controller != null)
            info.Controller.PlayExec();
        AttackCounter(info.EnemyGUID);
        // Removing the handler before adding it keeps exactly one subscription, however many
        // counters trigger.
        SingletonMonoBehaviour<GameSystem>.Instance.field.OnDiverDamaged -= EndExecAnimation;
        SingletonMonoBehaviour<GameSystem>.Instance.field.OnDiverDamaged += EndExecAnimation;

    }

    /// <summary>
    /// 特定の敵のアイコンを削除
    /// </summary>
    public void DeleteIcon(int guid)
    {
        // Removes one enemy's counter. The pane icon is removed here only for bosses; for any
        // enemy, the controller plays its end animation and is then destroyed immediately.
        var info = counterList.FirstOrDefault(e => e.EnemyGUID == guid);
        if (info == null)
        {
            return;
        }
        EnemyObject enemy = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemy(info.EnemyGUID);
        if (enemy.isBoss())
        {
            BuffIconActivation(false, info.EnemyGUID, this.turnCount);
        }
        enemy.OnDamage -= OnDamageEvent;
        counterList.Remove(info);
        if (info.Controller != null)
        {
            info.Controller.PlayEnd(() =>
            {
                MonoBehaviour.DestroyImmediate(info.Controller.gameObject);
            });
        }
    }

    /// <summary>
    /// カウンター攻撃(反撃)を行う
    /// </summary>
    private void AttackCounter(int enemyGUID)
    {
        // Three nested field events: the first schedules the cut-in, which then schedules the
        // action. Each queued counter adds 60 to the first two values: index 0 gives 20 and 40,
        // index 1 gives 80 and 100. The last value is always 60.
        var index = targetEnemyGUIDList.Count - 1;
        // param_str is captured now, because another counter can overwrite it before these events
        // run. It is put back just before CounterAction reads it.
        var counterParamStr = param_str;
        var evaluateState = GameFieldObject.GAME_STATUS.TURN_ADD;
        SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent((con) =>
        {
            EnemyObject enemy = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemy(enemyGUID);
            SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent((c) =>
            {
                string[] result = null;
                // Splits on bracket groups such as "[key:value]". The captured group contents are
                // also kept in the result, and the first piece with no colon is used as the cut-in
                // text. First throws if every piece contains a colon.
                result = System.Text.RegularExpressions.Regex.Split(counterParamStr, System.Text.RegularExpressions.Regex.Escape("[") + "(.*?)]");
                string str = result.First(s => s.Contains(':') == false);

                SingletonMonoBehaviour<GameFieldCutInManager>.Instance.StartEnemySkillCutIn(str);
                SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent((d) =>
                {
                    param_str = counterParamStr;
                    CounterAction(enemyGUID);
                    // Removing the GUID lets this enemy counter again within the same turn.
                    targetEnemyGUIDList.Remove(enemyGUID);
                }, 0, 60, true, evaluateState);
            }, 0, 40 + index * 60, true, evaluateState);
        }, 0, 20 + index * 60, true, evaluateState);
    }

    /// <summary>
    /// カウンター時の追加アクションを行う
    /// </summary>
    private void CounterAction(int enemyGUID)
    {
        string action = StringParser.Parse(param_str, "action");
        string powerStr = StringParser.Parse(param_str, "power");
        int powerVal = StringParser.String2Int(powerStr);
        int turn = StringParser.String2Int(StringParser.Parse(param_str, "turn"));
        // A tgt_count of zero or less becomes 1, so at least one block is asked for.
        int count = Mathf.Max(1, StringParser.String2Int(StringParser.Parse(param_str, "tgt_count")));

        EnemyObject enemy = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemy(enemyGUID);
        // Random convertible blocks are chosen before the switch, even for actions that do not use
        // them.
        var selectedBlocks = SingletonMonoBehaviour<GameFieldObject>.Instance.GetConvertibleBlock().TakeRandom(count);
        switch (action)
        {
            case "bomb":
                foreach (var block in selectedBlocks)
                {
                    FieldAction.Bomb(turn, enemyGUID, block);
                }
                break;

            case "ch_color":
                foreach (var block in selectedBlocks)
                {
                    FieldAction.ConvertToColorGem(this.elem, block, powerVal);
                }
                break;

            case "attackToDiver":
                foreach (var block in selectedBlocks)
                {
                    FieldAction.GemAttackToDiver(powerVal, enemyGUID, block);
                }
                break;

            case "ratioAttackCurrent":
                FieldAction.RatioAttackCurrentHP(enemyGUID, powerVal);
                break;

            case "ratioAttackMax":
                FieldAction.RatioAttackMaxHP(enemyGUID, powerVal);
                break;

            case "allBreak":
                FieldAction.AllBreak();
                break;

            case "gemBreak":
                foreach (var block in selectedBlocks)
                {
                    FieldAction.GemBreak(block);
                }
                break;

            // An unknown or empty action falls back to a direct attack, with power only when a
            // power value was given.
            default:
                if (string.IsNullOrEmpty(powerStr))
                {
                    enemy.SetDirectAttack();
                }
                else
                {
                    enemy.SetDirectAttack(powerVal);
                }
                break;
        }
    }

    /// <summary>
    /// バトルのクイック再生で状態を復帰させるためのメソッド
    /// </summary>
    public override void Restore()
    {
        // Rebuilds every saved entry's icon controller with its current TurnCount and subscribes
        // to the enemy's OnDamage again.
        foreach (var info in this.counterList)
        {
            info.Controller = this.CreateIconObject(info.EnemyGUID, info.TurnCount);
            this.SetEvent(info);
        }
    }
}

/*
 * Holds the game field's state list and the small handlers that move GameStatus between those
 * states. Poison attacks mark each chosen enemy, start a fixed 1-point purple hit on it and send
 * an effect from the diver. The goddess handlers attack or refresh the countdown and then hand
 * over to BLOCK_CHECK, ENEMY_ATK_END or ENEMY_WAVE_START_WAIT. The continue and give-up handlers
 * route between the confirm, reconfirm, shop, server-check and LOSE states, and the popup handlers
 * set LOSE only from their close callbacks. The remaining helpers adjust presentation: a shader
 * keyword chosen by frame rate, field shaking and the bottom panel's height.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TapjoyUnity;

public partial class GameFieldObject : SingletonMonoBehaviour<GameFieldObject>
{
    /// <summary>
    /// Members after NONE = 0 take implicit values in declaration order, so inserting or reordering
    /// a member renumbers every later one and changes anything that stores these states as ints.
    /// </summary>
    public enum GAME_STATUS
    {
        //--------------------------------------
        // ゲーム中
        //--------------------------------------
        NONE = 0,               //＝初期化状態

        FIELD_MAKE,
        BLOCK_START_FIRST,      //ブロック動作
        BLOCK_START,            //
        RESUME,
        RESUME_UPDATE,
        MOVE_FLOOR,             // 進む待ち

        CANNON,                 //大砲演出待ち
        BLACK_HOLE,             //黒穴演出待ち

        INPUT_PRE,          //入力用演出時
        INPUT,                  // 入力待ち
        BLOCK_POPUP,            // フォーカス移動待ち

        SHUFFLE,                // シャッフル演出
        SHUFFLE_DEFAULT_RATE,   //どの属性も均等に
        BLOCK_DELETE_ENEMY,     // 削除演出(敵）
        BLOCK_DELETING_ENEMY,   // 削除演出終了まち(敵）
        BLOCK_DELETE_DIVER,     // 削除演出開始(ダイバー）
        BLOCK_DELETE_LEADERSKILL, //毒攻撃開始
        BLOCK_DELETING_DIVER,   // 削除演出終了まち(ダイバー）

        BLOCK_COMBO,
        BLOCK_ATTACK,           // 攻撃
        BLOCK_ATTACK_NOW,
        BLOCK_ATTACK_NOW_CHECK,
        BLOCK_ATTACK_POISON,

        BLOCK_CHECK_TO_INPUT,

        BLOCK_CHECK,

        RESET_GAME,             // 盤面更新
        TURN_ADD,               // ターン追加演出
        TURN_END,               // ターン終了演出

        ENEMY_ATK_CHECK_PRE,    //ヴォイドフィールド、デバフ演出
        ENEMY_ATK_CHECK,        // ヴォイドフィールド、デバフ、など演出
        ENEMY_ATK_END,          // 敵の攻撃の終了

        SKILL_ATK,              //リーダースキル出現からの攻撃

        WIN_BOX_WAIT,           //箱開封
        WIN_WAIT,               // クリア演出弱 //使用しない
        WIN,                    // クリア演出強

        LOSE,                   // ステージオーバー
        CONTINUE,               // コンティニュー開始

        CONTINUE_YN_ST,         // コンティニュー確認演出（リザルト表示と同様）
        CONTINUE_RECONFIRM_ST,  //コンティニューアイテム表示確認演出
        CONTINUE_YN_SERVER_CHECK,// コンティニューアイテム選択

        GIVE_UP_YN_ST,          //	あきらめる確認演出（リザルト表示と同様）

        TURN_OVER_CHECK,  //（コンティニュー前のターンオーバーを検出
        LOSE_CONTINUE_DISABLE,  //コンティニュー不可
        LOSE_CANT_DELETE_GEM, //ドロップ消せない!!

        CONTINUE_DCSHOP_ST,     // コンティニューアイテム演出
        CONTINUE_DCSHOP,        // コンティニューアイテム購入画面
        WAIT,                   // 入力待ち
        WAIT2,                  // 入力待ち
        WAIT_BGM_CHANGE,        // BGMの切り替わりを待つ

        WAIT_POPUP,             // popup後の入力待ち

        //前のシーンに戻る
        POPUP_UI,               // popup_uiを開く

        END,                    // 終了演出へ
        END_WAIT,               // 終了待ち
      
        ENEMY_WAVE_WALK_START, // げんなりする
        ENEMY_WAVE_DISP,    // 次の波を表示
        ENEMY_WAVE_DISP_WAIT_MEASURE,    // 次の波を表示
        ENEMY_WAVE_START,   // 敵の旗入場演出の開始
        ENEMY_WAVE_START_PLAYER_SKILL_ACTION_SEPARATE,  // 敵の旗入場演出時にPlayerSkillActionTiming.ENEMY_WAVE_ENTERGAMEを処理（別枠スキル）
        ENEMY_WAVE_START_PLAYER_SKILL_ACTION_ALL,       // 敵の旗入場演出時にPlayerSkillActionTiming.ENEMY_WAVE_ENTERGAMEを処理（全扱い通常スキル）
        ENEMY_WAVE_START_WAIT, // 敵の旗入場演出まち
        ENEMY_WAVE_END,     // お宝演出へ遷移する
        ENEMY_WAVE_FREEZE,  // お宝演出の待機

        GODDESS_ATK_DIVER_AFTER_START,  // 女神の攻撃後処理開始(ダイバー）（ターンスタート
        GODDESS_ATK_DIVER_AFTER_WAIT,   // 女神の攻撃後処理終了まち(ダイバー）（ターンスタート
        GODDESS_ATK_ENEMY_AFTER_START,  // 女神の攻撃後処理開始(敵）（ターンスタート
        GODDESS_ATK_ENEMY_AFTER_WAIT,   // 女神の攻撃後処理終了待ち(敵）（ターンスタート
        GODDESS_ATK_ENEMY_AFTER_START_TURN_START,    // 女神の攻撃後処理開始(敵）（敵のターン開始前
        GODDESS_ATK_ENEMY_AFTER_WAIT_TURN_START,     // 女神の攻撃後処理終了待ち(敵）（敵のターン開始前
        INPUT_PRE_WAIT,     //入力用演出待ち
    }

    /// <summary>
    /// Single target when isAttackAll is false: one estimated purple target. Otherwise every enemy
    /// that is alive is processed in the same way.
    /// </summary>
    void AttackEnemyPoison(DiverObject diver, bool isAttackAll)
    {
        EnemyManager.DamageInfo.EFFECT_KIND eff = EnemyManager.DamageInfo.EFFECT_KIND.POISON;
        if (isAttackAll)    //全体攻撃するかどうか
        {
            // The alive list holds positions in enemy_list, which is why each one is used directly
            // as an index below.
            List<int> enemyAlive = enemy_manager.GetEnemyAliveList();
            foreach (int index in enemyAlive)
            {
                EnemyObject enemy = enemy_manager.enemy_list[index];

                enemy_manager.SetPoisonToEnemy(diver, enemy);

                // The hit always carries 1 point with the POISON effect and purple element,
                // whatever the diver's attack is. The effect that follows is shown with 0 and the
                // diver's own element.
                enemy_manager.SetHitDamageStart(index, (CheckedLong)1L, eff, ELEMENT.PURPLE, ATTACK_TYPE.NORMAL);
                CreateEffectToEnemy(diver.Index, index, (CheckedLong)0L, GameFieldEffectManager.EFFECT_ID.DIVER_TO_ENEMY, diver.Element);
            }
        }
        else //単体攻撃
        {
            // The target estimate is asked for with the same purple element and 1 point as the hit
            // that follows. Its index is used without a range check.
            int index = enemy_manager.GetTargetEnemyEstimate(ELEMENT.PURPLE, (CheckedLong)1L);

            EnemyObject enemy = enemy_manager.enemy_list[index];
            enemy_manager.SetPoisonToEnemy(diver, enemy);

            enemy_manager.SetHitDamageStart(index, (CheckedLong)1L, eff, ELEMENT.PURPLE, ATTACK_TYPE.NORMAL);
            CreateEffectToEnemy(diver.Index, index, (CheckedLong)0L, GameFieldEffectManager.EFFECT_ID.DIVER_TO_ENEMY, diver.Element);
        }
    }

    /// ライントレイルを低フレーム用に設定、低パフォーマンス端末ではoffにする
    void SetLineLowFrame()
    {
        // Frames per second from the last frame time: 0.125 s gives 8 fps, under 10, so gem
        // animation is switched off. 0.05 s gives 20 fps, so it is switched back on. A zero
        // _deltaTime gives infinity, which also switches it on.
        float frame = 1.0f / _deltaTime;
        if (frame < 10.0f)
        {
            Shader.EnableKeyword("NO_GEM_ANIMATION");
        }
        else
        {
            Shader.DisableKeyword("NO_GEM_ANIMATION");
        }
    }

    // 盤面ブレさせる
    public void RumblingField(float time, float delay)
    {
        // The grid and the 2D gem layer get the same time and delay so they shake together. Both
        // objects need a RumblingGameObject component, or GetComponent returns null and the call
        // throws.
        bgGrid.GetComponent<RumblingGameObject>().Rumbling(time, delay);
        SingletonMonoBehaviour<GameFieldGemManager>.Instance.gem2D.GetComponent<RumblingGameObject>().Rumbling(time, delay);
    }

    /// <summary>
    /// フィールド下部演出調整
    /// </summary>
    /// <param name="contentHeight"></param>
    private void AdjustFieldEffect(int contentHeight)
    {
        // Only y is replaced; the panel's current x and z are kept.
        float x = SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft.transform.localPosition.x;
        float z = SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft.transform.localPosition.z;

        // Thresholds are tested from highest down, so the first match wins. For example, 1340
        // fails 1385, passes 1330 and gives y = -96. Below 1280 the panel is left where it is.
        if (contentHeight >= 1385)
        {
            SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft.transform.localPosition = new Vector3(x, -124, z);
        }
        else if (contentHeight >= 1330)
        {
            SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft.transform.localPosition = new Vector3(x, -96, z);
        }
        else if (contentHeight >= 1315)
        {
            SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft.transform.localPosition = new Vector3(x, -90, z);
        }
        else if (contentHeight >= 1280)
        {
            SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft.transform.localPosition = new Vector3(x, -72, z);
        }
    }

    #region コールバック
    /// <summary>
    /// ゲームイベントコールバック
    /// </summary>
    public class GameFieldEvent
    {
        public int delayCount;
        public int param;
        public bool seqStop;
        public GAME_STATUS eventEvaluateState;
        /// <summary>
        /// The callback takes a single int, as declared by callbackEvent.
        /// </summary>
        public callbackEvent callBack;
    }

    public delegate void callbackEvent(int param);
    #endregion

    /// <summary>
    /// Reads the current stage id on every call, so as a predicate it always compares against
    /// whichever stage is selected now. The OnSet and OnEnemyAttack variants below do the same
    /// comparison.
    /// </summary>
    private static bool IsSelectedStage(int x)
    {
        return x == SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.stageId;
    }

    /// <summary>
    /// Passes this field object to the skill, which performs the heal. The OnSet and OnDCShop
    /// variants do the same.
    /// </summary>
    private void HealBySkill(HealTurn skill)
    {
        skill.Heal(this);
    }

    /// <summary>
    /// All three shuffle handlers end the same way. They return to BLOCK_CHECK_TO_INPUT and release
    /// whatever the enemy attack manager has bound.
    /// </summary>
    private void shuffle_blockMake()
    {
        GameStatus = GAME_STATUS.BLOCK_CHECK_TO_INPUT;
        enemy_atk_manager.UnbindObject();
    }

    private void shuffle_delete()
    {
        GameStatus = GAME_STATUS.BLOCK_CHECK_TO_INPUT;
        enemy_atk_manager.UnbindObject();
    }

    private void shuffle_def_rate()
    {
        GameStatus = GAME_STATUS.BLOCK_CHECK_TO_INPUT;
        enemy_atk_manager.UnbindObject();
    }

    private static bool IsSelectedStageOnSet(int x)
    {
        return x == SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.stageId;
    }

    private static void UpdateAtkUpSkillIcon(AtkUpCanUseSkill skill)
    {
        skill.UpdateSkillIcon();
    }

    /// <summary>
    /// Empty body for places that need a callback but have nothing to do.
    /// </summary>
    private static void InvokeNothing()
    {
    }

    private static void ApplyFieldChange(FieldChange s)
    {
        s.FieldChangeSkill();
    }

    private static void ApplyComboRate(ComboRate s)
    {
        s.Combo();
    }

    private static ELEMENT GetBlockElement(BlockObject x)
    {
        return x.element;
    }

    /// <summary>
    /// Looks up the void field by the block's grid coordinates, not its screen position.
    /// </summary>
    private bool IsBlockOnVoidField(BlockObject b)
    {
        return enemy_atk_manager.IsVoidField(b.GetX(), b.GetY());
    }

    private void HealBySkillOnSet(HealTurn skill)
    {
        skill.Heal(this);
    }

    private static bool IsSelectedStageOnEnemyAttack(int x)
    {
        return x == SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.stageId;
    }

    private static void PlayButtonSysOK()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
    }

    /// <summary>
    /// A stage number of zero or below is forced to 1, an unlock_stg event is queued and
    /// toMenuScreen is cleared before the common game-over reporting runs.
    /// </summary>
    private void GameOverExit()
    {
        if (SaveData.SelectStageNo <= 0)
        {
            SaveData.SelectStageNo = 1;

            SingletonMonoBehaviour<EventManager>.Instance.Request("unlock_stg", 1, 0);

            //チュートリアルから来た場合は自動遷移をやめるようにしておく
            //（ここで切り替えれば強制的に切り替わるようにできる）
            SingletonMonoBehaviour<GlobalParamObject>.Instance.toMenuScreen = 0;
        }

        // The Tapjoy event is sent only while analytics are enabled. The Adjust event below is
        // sent in every case.
        if (SCAPI_Analystycs.enable)
        {
            //TapjoyUnityのみ
            Tapjoy.TrackEvent("Play", "GameOver", 1);
        }

        AdjustSDKManager.TrackEvent_GameOverPuzzle((StageType)SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType);

        // Exit is requested before the state becomes END_WAIT, so END_WAIT is what the state
        // machine sees afterwards.
        SingletonMonoBehaviour<GameSystem>.Instance.Exit();
        GameStatus = GAME_STATUS.END_WAIT;
    }

    private void CheckGoddessAttack()
    {
        // The state is set first, so the early return for no living enemies still leaves it at
        // BLOCK_CHECK. That return also skips the countdown refresh below.
        GameStatus = GAME_STATUS.BLOCK_CHECK;

        //女神の攻撃があるかどうか
        if (goddessManager.addAttackReq)
        {
            //敵がいない場合は行動しない
            if (!enemy_manager.CheckEnemyAlive())
            {
                return;
            }

            enemy_manager.GetTargetEnemyEstimateBegin();    //行動対象の敵取得をまとめて行ってしまう
            AttackEnemyGoddess(goddessManager.goddessSkill.GetAttackElement(), goddessManager.goddessSkill.GetAttackPoint());
        }

        if (!goddessManager.goddessSkill.IsSkillDiverStatus())
        {
            //表示を戻してしまう（ターン数の変更があったため）
            GoddessCountdown();
        }
    }

    /// <summary>
    /// Refreshes the wait message, moves on to ENEMY_ATK_END and then refreshes the countdown. The
    /// next method does the same but moves on to ENEMY_WAVE_START_WAIT.
    /// </summary>
    private void GoddessAttackEnd()
    {
        if (!goddessManager.goddessSkill.IsSkillDiverStatus())
        {
        }

        goddessManager.UpdateWaitMessage();

        GameStatus = GAME_STATUS.ENEMY_ATK_END;

        GoddessCountdown();
    }

    private void GoddessAttackAfterEnemyStart()
    {
        if (!goddessManager.goddessSkill.IsSkillDiverStatus())
        {
        }

        goddessManager.UpdateWaitMessage();

        GameStatus = GAME_STATUS.ENEMY_WAVE_START_WAIT;

        GoddessCountdown();
    }

    private static void UpdateAtkUpSkillIconOnSet(AtkUpCanUseSkill skill)
    {
        skill.UpdateSkillIcon();
    }

    private void OpenDisableContinuePopup()
    {
        // The state stays unchanged while the popup is open. It becomes LOSE only when the popup
        // calls back.
        uiManager.OpenPopupDisableContinue(() =>
        {
            GameStatus = GAME_STATUS.LOSE;
        });
    }

    private void OpenCantDeleteGemPopup()
    {
        uiManager.OpenPopupCantDeleteGem(() =>
        {
            GameStatus = GAME_STATUS.LOSE;
        });
    }

    private void OpenTurnOverPopup()
    {
        uiManager.OpenPopupTurnOver(() =>
        {
            // Unlike the other two popups, closing this one also plays the OK sound before losing.
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            GameStatus = GAME_STATUS.LOSE;
        });
    }

    private void ReturnToContinueConfirm()
    {
        GameStatus = GAME_STATUS.CONTINUE_YN_ST;
    }

    private void SelectContinueMode()
    {
        // BuyDrop goes to the shop intro. Any other mode goes to the item reconfirm step.
        GameStatus = (uiManager.selectedMode == GameFieldUIManager.ContinueMode.BuyDrop) ? GAME_STATUS.CONTINUE_DCSHOP_ST : GAME_STATUS.CONTINUE_RECONFIRM_ST;
    }

    private void ReturnToGiveUpConfirm()
    {
        GameStatus = GAME_STATUS.GIVE_UP_YN_ST;
    }

    private void ReturnToLose()
    {
        GameStatus = GAME_STATUS.LOSE;
    }

    private void ReturnToContinueConfirmFromProcess()
    {
        GameStatus = GAME_STATUS.CONTINUE_YN_ST;
    }

    private void RequestContinueServerCheck()
    {
        // The state is set to the server-check wait before any request is issued.
        GameStatus = GAME_STATUS.CONTINUE_YN_SERVER_CHECK;

        switch (uiManager.selectedMode)
        {
            case GameFieldUIManager.ContinueMode.UseItem:
                SaveData.ItemInfo info = SaveData.FindItem(1004);

                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.ITEM_USE, info.ID, 1);
                // The local item count is reduced right after the request is sent; this method
                // does not wait for a reply.
                SaveData.SubItem(1004, 1);
                break;

            case GameFieldUIManager.ContinueMode.UseDrop:
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SHOP_CONTINUE);
                // ↑の中で購入ポップ表示
                SaveData.SubDC(1);
                break;
        }
        // Save runs for every mode, including ones that match neither case and send no request.
        SaveData.Save();
    }

    private void ReturnToContinueConfirmFromRePopup()
    {
        GameStatus = GAME_STATUS.CONTINUE_YN_ST;
    }

    private void CloseDCShopPopup(int index, int param)
    {
        // index and param are not used. The shop popup is closed by setting its "switch" bool to
        // false.
        SetNextState(GAME_STATUS.CONTINUE_YN_ST, 30, GAME_STATUS.WAIT_POPUP);
        MenuUtil.SetBool(popup_dcshop, null, "switch", false);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
    }

    private void HealBySkillOnDCShop(HealTurn skill)
    {
        skill.Heal(this);
    }
}

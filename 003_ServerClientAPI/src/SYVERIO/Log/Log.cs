/*
 * Records a play session as plain serializable data. PlayLog keeps one DiverInfo per diver plus a
 * growing list of Turn records, and AddTurn creates a new Turn only while TurnAddPermission is
 * true. Each new Turn immediately snapshots the wave label, board blocks, selected blocks and
 * diver and enemy HP and attack from the GameFieldObject and GameSystem singletons, so both must
 * exist when AddTurn runs. Later calls on the returned Turn append damage, set heal and skill use,
 * and add enemy info. The remaining classes are field-only containers for that data.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

namespace SYVERIO.Log
{
    [Serializable]
    public class PlayLog
    {
        public List<Turn>       turnLog = new List<Turn>();     //ターン毎に呼ばれた攻撃処理が実行された時の状態
        public List<DiverInfo>  diverInfo = new List<DiverInfo>();        //各ダイバーの情報
        public string           scoreLog;

        /// <summary>
        /// Private and without SerializeField, so Unity's serializer leaves it out of the saved
        /// log; it only gates AddTurn at runtime.
        /// </summary>
        bool turnAddPermission;

        public bool TurnAddPermission
        {
            get { return turnAddPermission; }
            set { turnAddPermission = value; }
        }

        /// <summary>
        /// Returns the turn that callers should write results into.
        /// </summary>
        public Turn AddTurn()
        {
            // While adding is not permitted, the last turn is reused instead, or null if no turn
            // exists yet.
            if (!turnAddPermission)
                return turnLog.LastOrDefault();

            Turn t = new Turn();
            // The count is taken before Add, so the first turn gets number 1, the second 2, and so
            // on.
            t.SetTurnStartData(turnLog.Count);
            turnLog.Add(t);
            return t;
        }

        /// <summary>
        /// Appends rather than replaces, so a second call with the same divers adds duplicate
        /// entries.
        /// </summary>
        public void SetDiverInfo(List<DiverObject> divers)
        {
            foreach (DiverObject d in divers)
            {
                DiverInfo info = new DiverInfo();
                info.diverID = d.DiverID;
				info.diverType = d.DiverType;
                info.element = d.Element;
                info.elementSub = d.ElementSub;
                info.leaderSkillID = d.LeaderSkillID;
                info.level = d.Level;
                // Keeps only the skill IDs, in the same order as the diver's OverdiveSkill list.
                info.overdiveSkillID = d.OverdiveSkill.Select(o => o.skill_id).ToList();
                info.raceType = d.raceType;
                info.skillName = d.skill.SkillName;

                diverInfo.Add(info); 
            }

        }
    }

    [Serializable]
    public class DiverInfo
    {
        public int diverID;
        public DiverObject.DIVER_TYPE diverType;
        public ELEMENT element;
        public ELEMENT elementSub;
        public int leaderSkillID;
        public List<int> overdiveSkillID = new List<int>();
        public int level;
        public int raceType;
        public string skillName;
    }

    [Serializable]
    public class EnemyInfo
    {
        public int    enemyID;
        public int    guid;     //試練など、敵が同じ場合区別する
        public int    hp;
        public ELEMENT element;
        public bool   isBoss;
    }

    [Serializable]
    public class Turn
    {
        public int                 turn;
        public FieldState          fieldStateBeforeInput = new FieldState();    //ボード入力前のボードの情報
        public DiverAction         diverAction = new DiverAction();        //ダイバーが実行したアクション
        public EnemyAction         enemyAction = new EnemyAction();        //エネミーが実行したアクション
        public List<EnemyInfo>     enemyInfo = new List<EnemyInfo>();        //各エネミーの情報
        public DiverState          diverStateBeforeInput = new DiverState();    //ボード入力前の各ダイバーの情報
        public EnemyState          enemyStateBeforeInput = new EnemyState();      //ボード入力前の各エネミーの情報
        public string              wave;

        public void SetTurnStartData(int turnCount)
        {
            GameFieldObject field = SingletonMonoBehaviour<GameFieldObject>.Instance;

            // Converts the zero-based count passed by AddTurn into a one-based turn number.
            turn = turnCount + 1;

            // WaveSets is indexed by EnemyWaveCount, while the displayed number below uses
            // EnemyWaveCountDisp, so the two counters can differ.
            bool isTreasureWave = SingletonMonoBehaviour<GameSystem>.Instance.mapData.WaveSets[field.enemy_manager.EnemyWaveCount].extra;
            // An extra wave is labelled "TreasureChance" instead of a number; otherwise a display
            // count of 2 becomes "3".
            wave = isTreasureWave ? "TreasureChance" : (field.enemy_manager.EnemyWaveCountDisp + 1).ToString();

            // Snapshots every field block, keeping its coordinates, before the player's input
            // changes the board.
            fieldStateBeforeInput.fieldBlockInfo = field.GemManager.fieldBlocks.WithIndex<BlockObject, BlockObject>(b=>b).Select(b=>new BlockInfo
            {
                element = b.Element.element,
                powerGem = b.Element.powerGem,
                specialPow = b.Element.specialPow,

                status = b.Element.stat,
                x = b.X,
                y = b.Y
            }).ToList();

            // Keeps the order of field.selectedBlocks, which the field comment treats as the
            // selection order.
            fieldStateBeforeInput.selectedBlocks = field.selectedBlocks.Select(b => new BlockInfo
                {
                    element    = b.element, 
                    powerGem    = b.powerGem,
                    specialPow  = b.specialPow,
                    status      = b.stat,
                    x           = b.GetX(),
                    y           = b.GetY()
                }).ToList();

            diverAction.eighteenRemainTurn	= field.GetGoddessTurnCount();

            diverStateBeforeInput.hp		= field.diverManager.diver_manager.Hitpoint;
            // One attack value per diver in GetDivers order, truncated to int.
            diverStateBeforeInput.atkPower	= field.diverManager.diver_manager.GetDivers().Select(d => (int)d.AttackPower).ToList();
            // HP and attack lists share enemy_list order, so the same index refers to the same
            // enemy in both.
            enemyStateBeforeInput.hp		= field.enemy_manager.enemy_list.Select(enemy => enemy.Hitpoint).ToList();
            enemyStateBeforeInput.atkPower	= field.enemy_manager.enemy_list.Select(enemy => enemy.BaseAttack).ToList();
        }

        /// <summary>
        /// Each call appends one entry, so the list holds one damage value per recorded attack in
        /// call order.
        /// </summary>
        public void SetDiverAttackPoint(CheckedLong damagePoint)
        {
            diverAction.damage.Add((int)(long)damagePoint);
        }

        public void SetDiverHealPoint(CheckedLong healPoint)
        {
            // Overwrites rather than accumulates, so only the last heal recorded in a turn is
            // kept.
            diverAction.heal = (long)healPoint;
        }

        public void SetEnemyAttackPoint(CheckedLong damagePoint)
        {
            enemyAction.damage.Add((int)(long)damagePoint);
        }

        public void SetDiverSkillUsed()
        {
            // Replaces the whole list with one flag per diver, in GetDivers order.
            diverAction.skillUsed = SingletonMonoBehaviour<GameFieldObject>.Instance.diverManager.diver_manager.GetDivers().Select(d => d.currentTurnInSkillUsed).ToList();
        }

        /// <summary>
        /// Appends, so calling this twice in one turn lists each enemy twice.
        /// </summary>
        public void SetEnemyInfo(List<EnemyObject> enemies)
        {
            foreach (EnemyObject enemy in enemies)
            {
                EnemyInfo info = new EnemyInfo();
                info.enemyID = enemy.EnemyID;
                // The GUID tells apart enemies that share the same enemyID.
                info.guid = enemy.GUID;
                info.hp = enemy.Hitpoint;
                info.element = enemy.Element;
                info.isBoss = enemy.isBoss();

                enemyInfo.Add(info);
            }
        }
    }
    
    [Serializable]
    public class BlockInfo
    {
        public ELEMENT              element;
        public BlockObject.BLOCK_STATUS             status;
        public int                  x;
        public int                  y;
        public int                  powerGem;
        public int                  specialPow;
    }

    [Serializable]
    public class FieldState
    {
        public List<BlockInfo>      fieldBlockInfo = new List<BlockInfo>();          //ボード入力前のフィールド上のブロックの情報
        public List<BlockInfo>      selectedBlocks = new List<BlockInfo>();        //選択したブロックの情報．選択順序は要素0から最後まで
    }

    [Serializable]
    public class DiverAction
    {
        public List<bool>           skillUsed = new List<bool>();            //スキルを使用したか
        public int                  eighteenRemainTurn;             //ダイバー18に残りターン
        public List<int>            damage = new List<int>();           //エネミーに与えたダメージ
        public long                 heal;               //回復した量
    }

    [Serializable]
    public class EnemyAction
    {
        public List<int> damage = new List<int>();             //ダイバーに与えたダメージ
    }

    [Serializable]
    public class DiverState
    {
        public int           hp;                //体力
        public List<int> atkPower = new List<int>();            //攻撃力
    }

    [Serializable]
    public class EnemyState
    {
        public List<int> hp = new List<int>();               //体力
        public List<int> atkPower = new List<int>();           //攻撃力
    }
}

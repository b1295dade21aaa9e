/*
 * Runs the night raid battle rules. While enabled, it gives created soldiers their night raid
 * skills and tower buffs, pays gold bounties for qualifying offensive deaths, adds passive gold
 * after the first turn, and builds goods and rob requests. The input and output helpers are
 * created in the constructor and follow its enable, disable and dispose calls. Soldier create and
 * death messages arrive through the world Messenger, and each death also removes the soldier from
 * the DataManager dictionary.
 */
using EVLARO;
using EVLARO.Core;
using EVLARO.Play;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Worlds.Battle.Good;
using Worlds.Battle.NightRaid;

namespace Worlds.Battle
{
    public class NightRaidPart : Part<BattleWorld>
    {
        // -------------------- 属性声明 --------------------
        private NightRaidPartInput _partInput;
        private NightRaidPartOutput _partOutput;

        /// <summary>
        /// Reseeded from DataManager.HP on every enable.
        /// </summary>
        public int OnCartGoodNum { get; set; }
        private float autoPlusGold;


        private int GoodIndex = 0;

        /// <summary>
        /// Rob appends here, giving each entry a unique ID from the static counter on RobGood.
        /// </summary>
        private List<RobGood> robQueue = new();
        private RobGood curRob;
        // -------------------- unity回调区域 --------------------
        public NightRaidPart(WorldBase worldBase) : base(worldBase)
        {
            _partInput = new NightRaidPartInput(_world);
            _partOutput = new NightRaidPartOutput(_world);
        }

        public override void Dispose()
        {
            _partInput .Dispose();
            _partOutput.Dispose();
        }
        public override void OnEnable()
        {
            base.OnEnable();

            _partInput?.OnEnable();
            _partOutput?.OnEnable();

            addListener();
            OnCartGoodNum = _world.Part<DataManager>().HP;
        }

        public override void OnDisable()
        {
            base.OnDisable();

            _partInput .OnDisable();
            _partOutput.OnDisable();

            removeListener();
        }
        private void addListener()
        {
            _world.Messenger.Add(BattleWorldMsgID.Soldier_Death, onSoldier_Death);
            _world.Messenger.Add(BattleWorldMsgID.Soldier_Create, onSoldier_Create);

            _world.Messenger.Add(BattleWorldMsgID.BuildOperate_BuildTower, onBuildOperate_BuildTower);  
        }
        private void onBuildOperate_BuildTower(object obj)
        {

        }

        private void removeListener()
        {
            _world.Messenger.Remove(BattleWorldMsgID.Soldier_Death, onSoldier_Death);
            _world.Messenger.Remove(BattleWorldMsgID.Soldier_Create, onSoldier_Create);

            _world.Messenger.Remove(BattleWorldMsgID.BuildOperate_BuildTower, onBuildOperate_BuildTower);
        }
        public override void LogicUpdate()
        {
            // Gold starts only once CurrentTurn is above 0 and is scaled by world delta time, so
            // autoPlusGold is a rate per world second.
            if(_world.Part<SoldierBuilderManager>().CurrentTurn>0)
            _world.Part<DataManager>().GoldAddition(_world.WorldDeltaTime * autoPlusGold);
        }

        /// <summary>
        /// async void, so the caller cannot await it and receives the good only through ac; if the
        /// prefab fails to load, ac is never invoked.
        /// </summary>
        public async void CreateGood(Transform prt, RobGood rob, Action<RobGood> ac)
        {
            GameObject prefab = await _world.Part<DataManager>().GetPrefab(PrefabType.GoodBase, "");

            if (prefab == null)
            {
                Debug.LogError("[CreateGood]预制体加载失败");
                return;
            }

            GameObject go = GameObject.Instantiate(prefab, prt);
            rob.Good = go.GetComponent<GoodBase>();
            // Pre-increment starts indices at 1, so the first good is named Good_1.
            rob.Good.Index = ++GoodIndex;
            go.name = $"Good_{rob.Good.Index}";
            rob.Good.Init();
            ac?.Invoke(rob);
        }

        //------------------创建和死亡调用--------------------
        private void onSoldier_Create(object obj)
        {
            SoldierBase soldier = obj as SoldierBase;

            // A hero gets the hero skill and an offensive soldier the logic skill; a soldier
            // matching both gets both.
            if (GlobalConfig.HeroConfigs.ContainsKey(soldier.Config.SoldierType))
            {
                CoroutineHelper.Start(AddNightRaidHeroSkill(soldier));
            }

            //是否在塔上
            if (soldier.IsOnTower)
            {
                // Level 4 artillery gives buff 223 and every other tower 224;
                // GuardTower.SyncDebuff removes it while a guard tower's light covers the tower.
                if (soldier.TowerBase.TowerType == TowerType.Artillery && soldier.TowerBase.TowerLevel == 4)
                {
                    soldier.buffManager.AddFromTower(soldier.TowerBase, SkillNames.None, 223);
                }
                else
                {
                    soldier.buffManager.AddFromTower(soldier.TowerBase, SkillNames.None, 224);
                }
            }

            if (soldier.Faction == Faction.Offensive)
            {
                CoroutineHelper.Start(AddNightRaidSkill(soldier));
            }

        }

        IEnumerator AddNightRaidHeroSkill(SoldierBase soldier)
        {
            // Polls each frame until the skill manager exists, because it may still be null when
            // the create message arrives.
            while (soldier.skillManager == null)
            {
                yield return null;
            }
            soldier.skillManager.Add(SkillNames.NightRaidHero,1);
        }

        IEnumerator AddNightRaidSkill(SoldierBase soldier)
        {
            while (soldier.skillManager == null)
            {
                yield return null;
            }
            soldier.skillManager.Add(SkillNames.NightRaidLogic, 1);
        }

        private void onSoldier_Death(object obj)
        {
            var dict = _world.Part<DataManager>().Soldiers;
            var soldier = obj as SoldierBase;
            // Removed for every faction before the filter below, so later lookups by SoldierIndex
            // miss this soldier.
            dict.Remove(soldier.SoldierIndex);

            if (soldier.Faction != Faction.Offensive)
                return;

            var deathInfo = soldier.GetComponent<SoldierDeathInfoComp>();
            switch (deathInfo.Type)
            {
                case DeathType.MASSACRE:
                case DeathType.COUNTERATTACK:

                    // The bounty is withheld only when the killer is still in the dictionary and
                    // is not a Defender; a killer already removed still pays.
                    if (dict.ContainsKey(deathInfo.OrinigIndex))
                    {
                        if (dict[deathInfo.OrinigIndex].Faction != Faction.Defender)
                            return;
                    }

                    float bounty = BattleWorld.GlobalConfig[BattleGlobalConfigKeys.NightRaidBounty].Single;
                    // Example: Config.Bounty 10 and a NightRaidBounty of 1.5 add 15 gold.
                    _world.Part<DataManager>().GoldAddition(soldier.Config.Bounty * bounty);
                    return;
                default:
                    break;
            }
        }


        // -------------------- 自定义方法区域 --------------------
        public RobGood Rob(SoldierBase soldier, Action<RobGood> callback)
        {
            // The request is only queued and returned; the callback is stored, not called.
            RobGood rob = new();
            rob.ID = RobGood.IncreaseID++;
            rob.FromCart = true;
            rob.Soldier = soldier;
            rob.Callback = callback;
            robQueue.Add(rob);
            return rob;
        }
    }
}

/*
 * Output side of the boss health strip. The constructor grabs the scene object named
 * "BossBloodStripPanel", and enable and disable show or hide that object and subscribe to soldier
 * messages. A created soldier with LifeLevel 10 or higher becomes the tracked boss. The death of
 * that same soldier hides the bar item. Each LogicUpdate asks the item to refresh its fill from
 * the tracked soldier's health.
 */
#undef TEST_LOG
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using EVLARO.Core;
using EVLARO.Play;
using Worlds.Battle.Soldier;

namespace Worlds.Battle
{
    public class BossBloodStripOutput : IPartOutput
    {        
        BattleWorld _world;
        private BossBloodStripComps _bbsComps;

        public BossBloodStripOutput(BattleWorld world)
        {
            _world = world;
            // GameObject.Find only returns active objects, so this panel must already exist and be
            // active when the part is built.
            _bbsComps = GameObject.Find("BossBloodStripPanel").GetComponent<BossBloodStripComps>();
        }

        public void Dispose()
        {
            // This part owns the panel and releases it, so nothing may use _bbsComps after
            // Dispose.
            Addressables.ReleaseInstance(_bbsComps.gameObject);
            _bbsComps = null;
            _world = null;
        }

        public void OnEnable()
        {
            addListener();
            _bbsComps.gameObject.SetActive(true);
        }

        public void OnDisable()
        {
            removeListener();
            _bbsComps.gameObject.SetActive(false);
        }

        #region Listener
        private void addListener()
        {
            _world.Messenger.Add(BattleWorldMsgID.Soldier_Create, onSoldier_Create);
            _world.Messenger.Add(BattleWorldMsgID.Soldier_Death, onSoldier_Death);
        }

        private void removeListener()
        {
            _world.Messenger.Remove(BattleWorldMsgID.Soldier_Create, onSoldier_Create);
            _world.Messenger.Remove(BattleWorldMsgID.Soldier_Death, onSoldier_Death);
        }

        private void onSoldier_Create(object obj)
        {
            var soldierBase = obj as SoldierBase;
            // Any later soldier at this level replaces the one shown, so the bar tracks the most
            // recently created boss-level soldier.
            if (soldierBase.Config.LifeLevel >= 10)
            {
                _bbsComps.Item.SoldierBase = soldierBase;
            }
        }
        
        private void onSoldier_Death(object obj)
        {
            var soldierBase = obj as SoldierBase;
            if (_bbsComps.Item.SoldierBase == soldierBase)
            {
                // The item is hidden through a zero scale and stays active, so ResetHP keeps
                // running on it until another soldier is assigned.
                _bbsComps.Item.transform.localScale = Vector3.zero;
            }
        }
        #endregion

        #region Update
        public void LogicUpdate()
        {
            // After Dispose clears _bbsComps, updates do nothing.
            if(_bbsComps == null) { return; }
            _bbsComps.Item.ResetHP();
        }
        #endregion
    }
}

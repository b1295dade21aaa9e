/*
 * Adds and removes HP bars in response to soldier creation and death messages. On creation it
 * picks a template parent from the soldier's faction and life level, clones that parent's first
 * child and hands the clone the soldier. It then reparents the clone under the soldier and places
 * it above the soldier's graphic. On death it destroys the soldier's child named HPShow. Dispose
 * releases the whole HP panel through Addressables.
 */
using EVLARO;
using EVLARO.Play;
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
namespace Worlds.Battle
{
    public class HPShowOutput : IPartOutput
    {
        private BattleWorld _world;
        private HPShowComps _hpComps;
        public HPShowOutput(BattleWorld world)
        {
            _world = world;
            // Relies on HPShow.Preload having created and renamed the panel before this
            // constructor runs.
            _hpComps = GameObject.Find("HPShowPanel").GetComponent<HPShowComps>();
        }

        public void Dispose()
        {
            Addressables.ReleaseInstance(_hpComps.gameObject);
            _hpComps = null;
            _world = null;
        }

        public void OnEnable()
        {
            addListener();
        }

        public void OnDisable()
        {
            removeListener();
        }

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

        private void onSoldier_Death(object obj)
        {
            // Finds the bar by the name given at creation.
            GameObject.Destroy((obj as SoldierBase).transform.Find("HPShow")?.gameObject);
        }

        private void onSoldier_Create(object obj)
        {
            var soldier = obj as SoldierBase;
            // Soldiers whose first BaseHP entry is 0 get no bar.
            if (soldier.Config.BaseHP[0] == 0) return;
            var parent = getList_T(soldier);
            Transform item = null;
            if (item == null)
            {
                // The chosen parent's first child is the template; passing false keeps the
                // template's transform values as local values under the parent.
                item = UnityEngine.Object.Instantiate(parent.GetChild(0), parent,false);
            }
            item.name = "HPShow";
            // Assigning the soldier zeroes the bar's scale, so it stays hidden until
            // HPShowComp.ResetHP sees damage.
            item.GetComponent<HPShowComp>().SoldierBase = soldier;
            // With worldPositionStays false, the bar keeps its local values and now follows the
            // soldier.
            item.SetParent(soldier.transform, false);
            item.gameObject.SetActive(true);
            Vector3 offset = soldier.Config.GraphicOffset;
            // The world position is the soldier's position plus the graphic offset, raised by the
            // graphic height plus 10; for example, a height of 40 puts the bar 50 units above the
            // offset point.
            item.position = soldier.transform.position + offset + ((soldier.Config.GraphicSize.y +10)* Vector3.up);
        }
        public void LogicUpdate()
        {
            
        }
        private Transform getList_T(SoldierBase soldierBase)
        {
            Transform parent = null;
            // Offensive soldiers use Def_Offense at life level 0, Boss at 10 or more, and Elite
            // for any other level, negatives included. Every other faction uses Def_Defense at
            // level 0 and Hero otherwise.
            if (soldierBase.Config.Faction == Faction.Offensive)
            {
                if (soldierBase.Config.LifeLevel == 0)
                {
                    parent = _hpComps.Def_Offense;
                }
                else if (soldierBase.Config.LifeLevel >= 10)
                {
                    parent = _hpComps.Boss;
                }
                else
                {
                    parent = _hpComps.Elite;
                }
            }
            else
            {
                if (soldierBase.Config.LifeLevel == 0)
                {
                    parent = _hpComps.Def_Defense;
                }
                else
                {
                    parent = _hpComps.Hero;
                }
            }
            return parent;
        }
    }
}

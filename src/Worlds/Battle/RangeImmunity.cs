/*
 * Aura that gives the skill's first buff to the body and to soldiers entering its alert area, and
 * removes it when they exit or the body dies. soldierList tracks everyone affected, including the
 * body itself. When the body is attacked while enemies are near, the buff is removed from everyone
 * and new entrants are recorded but not buffed. A coroutine started in ResetConfig checks every
 * half second and re-adds the buff to the whole list once no enemy is near.
 */
using EVLARO.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle
{
    public class RangeImmunity : SkillComp
    {
        /// <summary>
        /// The loop condition for attackOver; OnDeath clears it so the polling stops.
        /// </summary>
        private bool isForAll = true;
        /// <summary>
        /// True while the aura is on. It gates buffing in OnEnter and is what CanRun returns.
        /// </summary>
        private bool isEnter = true;
        List<SoldierBase> soldierList = new List<SoldierBase>();

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            this.Data.AutoRun = true;
            this.Data.AttackType = SkillAttackType.Summon;
            this.Data.TriggerOnNoEnemy = true;

            this.Data.Factions = new List<Faction>() { Faction.Offensive };
            isForAll = true;

            CoroutineHelper.Start(attackOver());
        }

        public override void OnAlertComponentInit()
        {
            base.OnAlertComponentInit();

            alertComponent.OnEnter = OnEnter;
            alertComponent.OnExit = OnExit;

            // The body buffs itself only once, even if this init runs again.
            if(soldierList.Contains(_body))
                return;
            
            _body.buffManager.AddFromSoldier(_body, ID, SkillConfig.BuffId[0]);
            soldierList.Add(_body);
        }

        void OnEnter(SoldierBase soldier)
        {
            if(soldierList.Contains(soldier))
                return;

            // Entrants are recorded even while the aura is off, so they are buffed when it comes
            // back on.
            if(isEnter)
            {
                soldier.buffManager.AddFromSoldier(_body, ID, SkillConfig.BuffId[0]);
            }

            soldierList.Add(soldier);
        }

        void OnExit(SoldierBase soldier)
        {
            if(!soldierList.Contains(soldier))
                return;
                
            // Removes the buff this body applied, then forgets the soldier.
            soldier.buffManager.Remove(_body);
            soldierList.Remove(soldier);
        }

        public override void OnDeath()
        {
            isForAll = false;
            base.OnDeath();

            // On death the buff is removed from every listed soldier, including the body itself.
            foreach(var soldier in soldierList)
            {
                soldier.buffManager.Remove(_body);
            }
        }

        public override void BeAttacked(BulletAttackData attackData)
        {
            base.BeAttacked(attackData);

            // Only hits taken while enemies are near switch the aura off.
            if(_body.enemyComponent.NearNum>0)
            {
                isEnter = false;

                foreach(var soldier in soldierList)
                {
                    soldier.buffManager.Remove(_body);
                }
            }
        }

        IEnumerator attackOver()
        {
            while(isForAll)
            {
                // Restores the aura for the whole list once it is off and no enemy is near.
                if(!isEnter && _body.enemyComponent.NearNum==0)
                {
                    isEnter = true;

                    foreach(var soldier in soldierList)
                    {
                        soldier.buffManager.AddFromSoldier(_body, ID, SkillConfig.BuffId[0]);
                    }
                }
                yield return new WaitForSeconds(0.5f);
            }
        }

        public override bool CanRun()
        {
            return isEnter;
        }

        public override void LogicRun()
        {
            // Running the skill only ends the life cycle.
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }
    }
}

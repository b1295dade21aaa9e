/*
 * Before each outgoing attack on a non-summoned target, rolls 1 to 100 against a growing chance
 * and broadcasts a hero experience message on success. The chance starts from the first value in a
 * global config text, halved for summoned attackers. It resets to that base when the target
 * changes or after a success, and grows by the second config value after each miss.
 */
using System;
using System.Collections.Generic;
using EVLARO;
using UnityEngine;

namespace Worlds.Battle
{
    public class HeroExpStatistics: SkillComp
    {
        /// <summary>
        /// The last counted target; a different target resets the chance.
        /// </summary>
        private SoldierBase oldSoldier;

        /// <summary>
        /// Current chance in percent. Its initial value is replaced by the configured base on the
        /// first counted attack, because oldSoldier starts null.
        /// </summary>
        private int tsp = 14;

        private List<int> heroExpLst;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.TriggerOnImprison = true;
            Data.WarnOnLoseConfig = false;
            Data.AutoRun = false;
        }

        public override void BeforeAttackOther(BulletAttackData attackData)
        {
            if (heroExpLst == null)
            {
                heroExpLst = new List<int>();
                // The config text is split on backslashes and parsed once, then cached: part 0 is
                // the base chance and part 1 is the step added after a miss.
                var expConfig = BattleWorld.GlobalConfig[BattleGlobalConfigKeys.HeroExpStatistics].Text.Split('\\');
                if (_body.IsSummonSoldier)
                    heroExpLst.Add(int.Parse(expConfig[0])/2);
                else
                    heroExpLst.Add(int.Parse(expConfig[0]));
                heroExpLst.Add(int.Parse(expConfig[1]));
                
            }
            
            // Hits on summoned targets neither roll nor change the chance or the remembered
            // target.
            if(attackData.Target.IsSummonSoldier)
            {
                return;
            }
            int random = UnityEngine.Random.Range(1, 101);
            if (oldSoldier == null || attackData.Target != oldSoldier)
            {
                oldSoldier = attackData.Target;
                tsp = heroExpLst[0];  // 攻击目标切换重置tsp
            }
            
            // Example with base 14 and step 10: the first roll succeeds on 1 to 14. After a miss
            // the chance is 24; after a success it returns to 14.
            if (tsp >= random)
            {
                _world.Messenger.Broadcast(BattleWorldMsgID.Hero_ExpStatistics, null);
                tsp = heroExpLst[0];
            }
            else
            {
                tsp += heroExpLst[1];
            }
        }
    }
}

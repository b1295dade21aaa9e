/*
 * Injured buff that, after its damage step, may broadcast Hero_ExpStatistics. On its first Attack
 * it reads a base chance and an increment from the HeroExpStatistics text, split on backslash.
 * Each roll is 1 to 100, because Random.Range's int maximum is exclusive. With base 20 and step
 * 10, a roll of 50 fails and raises the chance to 30; a roll of 25 then succeeds, broadcasts and
 * resets it to 20.
 */
using System;
using System.Collections.Generic;

namespace Worlds.Battle
{
    public class Injured : BuffBase
    {
        private List<int> heroExpLst;
        private BattleWorld _world;
        private int chance;
        public override void Attack()
        {
            
            if(heroExpLst == null)
            {
                _world = EVLARO.Play.WorldBase.Current as BattleWorld;

                heroExpLst = new List<int>();
                var strArray = BattleWorld.GlobalConfig[BattleGlobalConfigKeys.HeroExpStatistics].Text.Split('\\');
                heroExpLst.Add(int.Parse(strArray[0]));
                heroExpLst.Add(int.Parse(strArray[1]));
                chance = heroExpLst[0];
            }
            base.Attack();
            // This runs even when base.Attack returned early for a dead soldier.
            ComputeHeroExp();
        }

        private void ComputeHeroExp()
        {
            // Summoned soldiers never roll or change the chance.
            if (soldier.IsSummonSoldier)
            {
                return;
            }
            var rNum = UnityEngine.Random.Range(1, 101);
            if (chance >= rNum)
            {
                _world.Messenger.Broadcast(BattleWorldMsgID.Hero_ExpStatistics, null);
                chance = heroExpLst[0];
            }
            else
            {
                chance += heroExpLst[1];
            }
        }
    }
}

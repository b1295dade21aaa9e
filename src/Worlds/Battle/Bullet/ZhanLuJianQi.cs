/*
 * Sword projectile that on attack either kills the target outright or deals Damage1 with fixed
 * flags, then destroys itself and rolls for hero experience. Instant death applies only when
 * GetKilled is set and the target's life level is below 5; otherwise, and in all non-kill attacks,
 * normal skill damage is dealt.
 */
using UnityEngine;

namespace Worlds.Battle.Bullet
{
    public class ZhanLuJianQi : BulletFX
    {
        public override void LogicStart()
        {
            base.LogicStart();
        }
        public override void Attack()
        {
            if(AttackData.GetKilled == true)
            {
                if(AttackData.Target.Config.LifeLevel < 5)
                {
                    AttackData.Target.OnDeath(AttackData);
                 }
                else
                {
                    AttackData?.SkillAttack(AttackData.SkillConfig.Damage1, true, false, true);
                }
            }
            else
            {
                AttackData?.SkillAttack(AttackData.SkillConfig.Damage1, true, false, true);
            }
                gameObject.SetActive(true);
            StartCoroutine(Destory(true));
            ComputeHeroExp();
            
        }
        
        /// <summary>
        /// Summoned targets never count. A roll of 1–100 broadcasts Hero_ExpStatistics when it is
        /// at most the rate, the first backslash-separated config field; e.g. rate 30 succeeds on
        /// rolls 1 to 30.
        /// </summary>
        private void ComputeHeroExp(){
        
        var strs = BattleWorld.GlobalConfig[BattleGlobalConfigKeys.HeroExpStatistics].Text.Split('\\');
        int rate = int.Parse(strs[0]);//击中概率
        if (AttackData.Target != null && AttackData.Target.IsSummonSoldier)
        {
            return;
        }
        
        int min = 1;
        int max = 101;
        
        int rand = UnityEngine.Random.Range(min,max);
        
        if(rate < rand){    
            rate += int.Parse(strs[1]);
            return;
        }
        
        _world.Messenger.Broadcast(BattleWorldMsgID.Hero_ExpStatistics);
        
        rate = int.Parse(strs[0]);
  
        }
    }
}

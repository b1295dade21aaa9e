/*
 * On each attack the soldier makes, a PRDRandom roll at the level's probability can trigger a
 * special hit. On success, it replaces the hit's damage with Damage1, adds Damage2 to the
 * soldier's own HP and broadcasts PoJiaYiJi with the soldier's position.
 */
using EVLARO.Core;

namespace Worlds.Battle
{
    //萝马-破甲 攻击增加伤害（新-伤害划分）
    public class LuoMaPoJia : SkillComp
    {
        private PRDRandom PRDRandom = new PRDRandom();
        private float _probability;


        public override void ResetConfig(SoldierBase body, BattleWorld world,
            SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AutoRun = false;
        }

        public override void OnLevelChange()
        {
            base.OnLevelChange();
            // The probability is read once per level change, not on each attack.
            _probability = SkillConfig.Probability;
            if (Level < 2)
            {
                AudioManagerSource.I.PlayAsync($"VO_Skill{(int) ID}_01");
            }
        }

        public override void BeforeAttackOther(BulletAttackData attackData)
        {
            if (PRDRandom.MathRandom(_probability))
            {
                _body.HP += SkillConfig.Damage2;
                // Overwrites Hurt rather than adding to it.
                attackData.Hurt = SkillConfig.Damage1;
                _world.Messenger.Broadcast(BattleWorldMsgID.PoJiaYiJi, _body.transform.position);
            }
        }
    }
}

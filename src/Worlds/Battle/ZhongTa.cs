/*
 * Runs a summon-type skill that chains its Ready, Charge, Cast and Finish animations through Next
 * coroutines. At Cast it takes each soldier the alert component lists as a target and creates a
 * straight-line bullet attack toward it. It adds the skill's buffs to each soldier for which
 * attack data was created.
 */
using EVLARO.Core;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Worlds.Battle
{
    public class ZhongTa : DirectedSkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.Summon; // 攻击类型
        }

        public override void LogicRun()
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge));
        }

        private void Charge(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Charge, Cast));
        }

        private void Cast(SoldierAnimState state)
        {
            foreach (var soldier in _world.Part<DataManager>().GetSoldiers(alertComponent?.Targets))
            {
                var atker = CreateBulletAttackData(BallisticType.Beline, soldier);
                // A soldier whose attack data comes back null gets neither a bullet attack nor the
                // buffs.
                if (atker != null)
                {
                    AddBuffFromSoldier(soldier);
                }
            }

            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, Finish));
        }

        private void Finish(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Finish, null));
        }
    }
}

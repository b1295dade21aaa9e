/*
 * Ranged skill that applies its first configured buff to the soldier on level change. On each run
 * it spawns back and front effects at the soldier and repeatedly deals Damage1 to the alert
 * component's targets. The animation chain Ready, Charge, Cast, Finish runs at the same time as
 * the damage coroutine, which LogicRun starts right after the first animation.
 */
using EVLARO.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Worlds.Battle.Bullet;

namespace Worlds.Battle
{
    public class JunHuo : DirectedSkillComp
    {
        public GameObject Effect_Back;//背景特效
        public GameObject Effect_Front;//前景特效

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarSkill;
        }

        public override void OnLevelChange()
        {
            base.OnLevelChange();
            if (SkillConfig.BuffId.Count == 0)
            {
                return;
            }
            // Only the first buff ID is applied; an empty list adds nothing.
            _body.buffManager.AddFromTower(_body.TowerBase, ID, SkillConfig.BuffId[0]);
        }

        public override void OnAlertComponentInit()
        {
            base.OnAlertComponentInit();
            // Keeps the alert area centred on the soldier.
            alertComponent.transform.position = _body.transform.position;
        }

        public override void LogicRun()
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Ready, Charge);

            StartCoroutine(attack());
            MonoSingleton<AudioManagerSource>.I.PlayAsync($"SFX_Skill{(int)ID}_01");
        }

        private IEnumerator attack()
        {
            GameObject backEffect = GameObjectHelper.Copy(Effect_Back, _body.transform);
            backEffect.GetComponent<BulletDayNight>().Init();
            backEffect.transform.position = _body.SpineController.transform.position;
            // Index 0 places the back effect before its siblings under the soldier.
            backEffect.transform.SetSiblingIndex(0);

            GameObject effect = GameObjectHelper.Copy(Effect_Front, _body.transform);
            effect.GetComponent<BulletDayNight>().Init();
            effect.transform.position = _body.SpineController.transform.position;

            int attackCount = SkillConfig.CallNum[0];
            float delay = SkillConfig.CallInterval[0];
            // Example: CallNum[0] of 4 and CallInterval[0] of 0.5 give four damage rounds, each
            // followed by a 0.5 second wait.
            for (int i = 0; i < attackCount; i++)
            {
                // Targets is read again each round, so soldiers that enter or leave the alert area
                // between rounds are included or dropped.
                var sIDs = alertComponent.Targets;
                foreach (int item in sIDs)
                {
                    Dictionary<int, SoldierBase> soldiers = _world.Part<DataManager>().Soldiers;
                    // IDs no longer in the data manager, and dead soldiers, are skipped.
                    if (soldiers.ContainsKey(item))
                    {
                        if (soldiers[item] != null && !soldiers[item].IsDeath)
                        {
                            _attackData.Target = soldiers[item];
                            _attackData.SkillAttack(SkillConfig.Damage1, false, false, false);
                        }
                    }
                }

                yield return new WaitForSeconds(delay);
            }
        }

        private void Charge(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Charge, Cast);
        }

        private void Cast(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Cast, Finish);
        }

        private void Finish(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Finish, null);
        }
    }
}

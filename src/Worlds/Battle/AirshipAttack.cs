/*
 * Runs an airborne unit's ranged throw attack. ResetConfig marks it as a far common attack that
 * may fire while moving, and IsActive also refuses it whenever the body is busy with a near
 * attack. LogicRun hooks the frame-event handler and plays the throw animation at the body's
 * far-attack speed. On the Attack frame it picks a random living soldier from the alert area's
 * targets and fires a straight-line bullet at a randomly offset point. By a talent-configured
 * chance it fires a second shot 0.1 s later, and the end of the animation finishes the skill's
 * lifecycle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EVLARO.Core;
namespace Worlds.Battle
{
    public class AirshipAttack : SkillComp
    {

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarCommonAttack;
            Data.TriggerOnMove = true;
        }
        /// <summary>
        /// False while the enemy component reports a near attack, so the ranged attack yields to
        /// melee.
        /// </summary>
        bool active
        {
            get
            {
                if (_body.enemyComponent.IsInNearAttack)
                {
                    return false;
                }
                return true;
            }
        }

        public override void OnAlertComponentInit()
        {
            base.OnAlertComponentInit();
            // Centres the detection area on the spine controller's position.
            alertComponent.transform.position = _body.SpineController.transform.position;
        }

        public override bool IsActive()
        {
            if (!base.IsActive())
            {
                return false;
            }
            return active;
        }

        public override void LogicRun()
        {
            // The handler must be set before Play so the Attack frame of this animation reaches
            // onFrameEvent. It replaces any handler assigned earlier.
            _body.SpineController.OnFrameEvent = onFrameEvent;
            _body.SpineController.Play(SoldierAnimState.AttackThrow, ID, Level, onAnimPlayEnd, false, _body.FarAttackSpeed);
        }

        private void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            if (obj == SpineAnimFrameEventName.Attack)
            {
                AudioManagerSource.I.PlayAsync("SFX_Skill217_01");

                // 查找范围内的有效目标
                List<SoldierBase> enemyList = new List<SoldierBase>();
                var SoldierIDToSoldier = _world.Part<DataManager>().Soldiers;
                // Keeps only ids still found in the soldier table whose soldier is non-null and
                // not dead, so targets removed or killed after entering the area are skipped.
                foreach (var id1 in alertComponent.Targets)
                {
                    if (SoldierIDToSoldier.ContainsKey(id1) && SoldierIDToSoldier[id1] != null
                        && !SoldierIDToSoldier[id1].IsDeath)
                    {
                        enemyList.Add(SoldierIDToSoldier[id1]);
                    }
                }

                // If no target is picked, nothing is fired and no double shot is rolled.
                var enemy = enemyList.Random();
                if (enemy == null)
                {
                    // 没目标
                    return;
                }
                // 创建子弹
                SetAttackData(BallisticType.Beline);
                if (_attackData == null)
                {
                    return;
                }
                _attackData.Target = enemy;
                _attackData.PredictPos = enemy.transform.position;
                // Integer Random.Range excludes its maximum, so each axis is offset by -120 to 119
                // units around the target.
                _attackData.PosOffset = new Vector3(Random.Range(-120, 120), Random.Range(-120, 120), 0);
                _attackData.CreateBullet();

                // For example, ArtilleryDouble 0.3 gives a 30% chance of the second shot.
                if (Random.Range(0f, 1f) < _world.BattleTalentConfig.ArtilleryDouble)
                {
                    StartCoroutine(doubleShoot(enemy));
                }
            }
        }

        /// <summary>
        /// Reuses the same _attackData. After the 0.1 s wait it re-reads the enemy's position and
        /// rolls a fresh offset, so the second bullet aims where the enemy is now.
        /// </summary>
        private IEnumerator doubleShoot(SoldierBase enemy)
        {
            yield return new WaitForSeconds(0.1f);
            _attackData.Target = enemy;
            _attackData.PredictPos = enemy.transform.position;
            _attackData.PosOffset = new Vector3(Random.Range(-120, 120), Random.Range(-120, 120), 0);
            _attackData.CreateBullet();
        }

        private void onAnimPlayEnd()
        {
            // Ends the skill's lifecycle once the throw animation has finished playing.
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }
    }

}

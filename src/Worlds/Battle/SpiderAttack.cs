/*
 * Ranged common attack drawn as a beam. LogicRun plays the throw animation at the body's far
 * attack speed and sets up TargetPoint attack data. The Attack frame event starts attack(), which
 * stretches a beam from the arrow start point to the target, deals the hit two frames later, and
 * swaps the beam for an explosion. The end of the animation finishes the lifecycle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EVLARO.Core;
using PelneVik;
using Worlds.Battle.Bullet;

namespace Worlds.Battle
{
    /// <summary>
    /// 蟹蛛射击
    /// </summary>
    public class SpiderAttack : SkillComp
    {
        /// <summary>
        /// 投射弹
        /// </summary>
        public GameObject Prefab;
        public GameObject PrefabExplode;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarCommonAttack;

            Data.TriggerOnMove = true;
        }

        /// <summary>
        /// The attack is blocked while the body is locked in near combat or is climbing down.
        /// </summary>
        private bool active
        {
            get
            {
                if (_body.enemyComponent.IsInNearAttack)
                {
                    return false;
                }
                if (_body.MovingType == MovingType.Climb_DOWN)
                {
                    return false;
                }

                return true;
            }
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
            _body.SpineController.OnFrameEvent = onFrameEvent;
            _body.SpineController.Play(SoldierAnimState.AttackThrow, ID, Level, onAnimPlayEnd, false,
                _body.FarAttackSpeed);

            // attack() reads the target from the attack data set here.
            SetAttackData(BallisticType.TargetPoint);

          
            //播放语音
            AudioManagerSource.I.PlayAsync("SFX_Skill232_01");

        }

        void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            if (obj == SpineAnimFrameEventName.Attack)
            {
                CoroutineHelper.Start(attack());
            }
        }

        IEnumerator attack()
        {
            // The target and its position are captured once, so the beam and the explosion use
            // where the target was when the frame event fired.
            SoldierBase target = _attackData.Target;
            if (target == null)
            {
                yield break;
            }

            Vector3 endPoint = target.GetAttackedPos();
            Vector3 startPoint = _body.GetArrowStartPos();
            RectTransform bullet = GameObjectHelper.Copy(Prefab, _world.Terrain.transform).transform.AsRT();

            bullet.GetComponent<BulletDayNight>().Init();

            // The beam is centred between the two points, points its up axis along the line, and
            // takes the line's length as its height. Example: from (0,0) to (0,300) it sits at
            // (0,150) with a height of 300.
            bullet.position = Vector3.Lerp(startPoint, endPoint, 0.5f);
            bullet.up = (endPoint - startPoint).normalized;

            var newsd = bullet.sizeDelta;
            newsd.y = Vector3.Distance(startPoint, endPoint);
            bullet.sizeDelta = newsd;

            // Two frame yields let the beam be shown before the damage is applied and the beam is
            // destroyed.
            yield return null;
            yield return null;

            _attackData.GeneralAttack();

            Destroy(bullet.gameObject);

            GameObject explode = GameObjectHelper.Copy(PrefabExplode, _world.Terrain.transform);
            explode.GetComponent<BulletDayNight>().Init();
            explode.transform.position = endPoint;
        }

        private void onAnimPlayEnd()
        {
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }
    }
}

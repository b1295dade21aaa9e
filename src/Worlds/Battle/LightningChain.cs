/*
 * Casts a chain-lightning skill: the body plays Ready, Cast and Finish in turn, and the Cast
 * animation's SkillAttack frame event strikes the target area. On that event, a beam effect is
 * stretched from the body's arrow start towards the target for half a second of world time. Every
 * soldier of the skill's factions and moving types inside an ellipse of DamageRange around the
 * target gets the skill's buff and Damage1. Nothing happens on the event if the target is gone or
 * dead.
 */
using System.Collections;
using EVLARO.Core;

namespace Worlds.Battle
{
    /// <summary>
    /// 闪电链
    /// </summary>
    public class LightningChain : DirectedSkillComp
    {
        public UnityEngine.GameObject Prefab;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);

            Data.TriggerOnMove = true;
            Data.AttackType = SkillAttackType.FarSkill;
        }


        public override void LogicRun()
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Cast, false, false));
        }

        private void Cast(SoldierAnimState state)
        {
            SetAttackData(BallisticType.None);

            // The frame handler is hooked from here only when the target is alive at Cast time.
            if (_attackData.Target != null && !_attackData.Target.IsDeath)
            {
                _body.SpineController.OnFrameEvent = onFrameEvent;
            }

            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, Finish, false, false));
        }

        private void Finish(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Finish, null, false, false));
        }

        void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            if (obj == SpineAnimFrameEventName.SkillAttack)
            {
                if (_attackData.Target == null || _attackData.Target.IsDeath)
                {
                    return;
                }

                CoroutineHelper.Start(playLineAnim());

                Faction[] aleardFactions = Data.Factions.ToArray();
                MovingType[] movingTypes = SkillConfig.MovingTypes.ToArray();
                SoldierBase[] soldiers = AttackCompute.OverlapEllipseSoldier(SkillConfig.DamageRange, _attackData.Target.GetAttackedPos(), aleardFactions, movingTypes).ToArray();

                foreach (var item in soldiers)
                {
                    // Soldiers standing on a tower, and those whose first BaseHP entry is 0,
                    // receive neither buff nor damage.
                    if (item.IsOnTower || item.Config.BaseHP[0] == 0)
                    {
                        continue;
                    }

                    AddBuffFromSoldier(item);

                    // CreateBulletAttackData can return null; the soldier then keeps the buff but
                    // takes no damage.
                    var newAtk = CreateBulletAttackData(BallisticType.None, item, 0, true, false);

                    if (newAtk != null)
                    {
                        newAtk.SkillAttack(SkillConfig.Damage1, false, false);
                    }
                }
            }
        }

        IEnumerator playLineAnim()
        {
            UnityEngine.Debug.Log("[FG]闪电链 技能");
            // curPos stays fixed for the whole beam, so only the far end follows the target.
            var startPos = _attackData.GetTargetAttackedPos();

            var curPos = _body.GetArrowStartPos();

            //生成线子弹开始
            float time = 0.5f;
            var endTime = _world.WorldTime + time;
            var rect = global::EVLARO.Core.TransformHelper.AsRT(UnityEngine.GameObject.Instantiate<UnityEngine.GameObject>(this.Prefab, _world.Terrain.transform).transform);
            rect.position = curPos;
            rect.GetComponent<Bullet.BulletDayNight>().Init();

            //生成线子弹结束

            float dis = UnityEngine.Vector3.Distance(rect.position, startPos);

            var v2 = rect.sizeDelta;

            // The beam's width is set to the distance and its right axis is aimed at the target;
            // for example, a target 300 away gives sizeDelta.x 300.
            v2.x = dis;

            rect.sizeDelta = v2;

            rect.right = UnityEngine.Vector3.Normalize(startPos - curPos);

            Bullet.BulletFX bulletFX = rect.gameObject.GetComponent<Bullet.BulletFX>();

            bulletFX.AttackData = _attackData;

            bulletFX.BoomFX();

            // Each frame, the width and direction are recomputed towards the moving target. The
            // loop ends early when the target dies or vanishes, and the beam is destroyed either
            // way.
            while (_world.WorldTime < endTime)
            {
                yield return null;
                if (_attackData.Target == null || _attackData.Target.IsDeath)
                {
                    break;
                }

                dis = UnityEngine.Vector3.Distance(rect.position, _attackData.GetTargetAttackedPos());

                v2 = rect.sizeDelta;

                v2.x = dis;

                rect.sizeDelta = v2;

                rect.right = UnityEngine.Vector3.Normalize(_attackData.GetTargetAttackedPos() - curPos);
            }

            UnityEngine.Object.Destroy(rect.gameObject);
        }
    }
}

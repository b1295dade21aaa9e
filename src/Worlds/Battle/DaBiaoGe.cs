/*
 * Ranged directed skill that fires a Beline bullet aimed at a fixed point rather than at a
 * soldier. After Ready and Charge, Cast subscribes to the Spine frame event. The first SkillAttack
 * event unsubscribes, builds fresh attack data and spawns the bullet from the SkillAttack bone. It
 * then clears the bullet's target and sets its predicted position, placing a shadow at that point.
 * FindEnemy picks targets from a list sorted by end point.
 */
using System.Collections.Generic;
using Spine;
using UnityEngine;
using EVLARO.Core;

namespace Worlds.Battle
{
    /// <summary>
    /// 狙击
    /// </summary>
    public class DaBiaoGe : DirectedSkillComp
    {
        public GameObject Shadow;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarSkill;
            Data.TriggerOnMove = true;
            SetAttackData(BallisticType.Beline);
        }

        public override void OnAlertComponentInit()
        {
            base.OnAlertComponentInit();
            // The alert area is moved onto the body's position once the alert component exists.
            alertComponent.transform.position = _body.transform.position;
        }

        public override void LogicRun()
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Ready, Charge);
        }

        //预备动画完成
        void Charge(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Charge, Cast);
        }

        //抬起动画完成
        void Cast(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Cast, Finish);
            // The handler is added with += and removed inside itself, so each cast fires one
            // bullet no matter how many frame events follow.
            _body.SpineController.OnFrameEvent += OnFrameEvent;
        }

        void OnFrameEvent(SpineAnimFrameEventName name, SkillNames names)
        {
            if (name != SpineAnimFrameEventName.SkillAttack)
            {
                return;
            }
            _body.SpineController.OnFrameEvent -= OnFrameEvent;

            //记录坐标
            Vector3 pos = _body.transform.position;

            SetAttackData(BallisticType.Beline);
            // PredictPos is the body's position when the bullet is created; Target is cleared
            // right afterwards.
            _attackData.PredictPos = pos;
            _attackData.CreateBullet(null, false, null, false);
            _attackData.Target = null;

            //垂直坐标和子弹一致
            pos.x = _attackData.Bullet.transform.position.x;
            // The second PredictPos takes the bullet's x with the body's y and z. The bullet is
            // rotated to -180 on z, and the shadow is placed at this same point.
            _attackData.PredictPos = pos;
            _attackData.Bullet.transform.eulerAngles = new Vector3(0, 0, -180);

            //创建影子
            var zidan = _attackData.Bullet.GetComponent<Bullet.DaBiaoGe>();
            zidan.Shadow = GameObjectHelper.Copy(Shadow, _world.Terrain.transform);
            zidan.Shadow.transform.position = pos;
        }

        //技能完成
        void Finish(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Finish);
        }

        public override Vector3 StartPos(BulletAttackData atkData)
        {
            bool hasBone = false;
            // hasBone is ignored, and the returned position is used whether or not the bone
            // exists.
            return _body.GetBoneNodePos("SkillAttack", ref hasBone);
        }

        public override SoldierBase FindEnemy()
        {
            SoldierBase target = null;

            var list = new List<DistanceSoldier>();
            if (_body.Faction == Faction.Offensive)
            {
                // The offensive side uses RangeSoldiers' default second argument, while other
                // sides pass false. The first entry of the sorted list becomes the target, or null
                // when the list is empty.
                list = RangeSoldiers(SoldierSortType.EndPoint);
            }
            else
            {
                list = RangeSoldiers(SoldierSortType.EndPoint, false);
            }
            if (list.Count > 0)
            {
                target = list[0].soldier;
            }
            return target;
        }

        public override bool SetAttackData(BallisticType ballisticType = BallisticType.None)
        {
            // This rebuilds _attackData on every call and always reports success.
            _attackData = CreateBulletAttackData(ballisticType);
            return true;
        }
    }
}

/*
 * Runs a far skill that chains ready, charge and cast. On the cast's SkillAttack frame it draws a
 * LinePrefab beam from the body to the target, or to LastAttackPos when there is none, and plays
 * the beam's effect. After 0.1 seconds it removes the beam and places a "ZhenLongPaiJu" bullet at
 * the end point, along with two explosion effects lasting KeepTime. Only defenders pick an enemy,
 * taking the first soldier of the range list.
 */
using EVLARO.Core;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Worlds.Battle.Bullet;

namespace Worlds.Battle
{
    public class ZhenLongPaiJu : DirectedSkillComp
    {
        public GameObject LinePrefab;
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarSkill;
        }
        public override void OnLevelChange()
        {
            base.OnLevelChange();         
        }
        public override void LogicRun()
        {
            base.LogicRun();         
            StartCoroutine(base.Next(SoldierAnimState.DirectedSkill_Ready, Charge));
        }

        void Charge(SoldierAnimState state)
        {
            StartCoroutine(base.Next(SoldierAnimState.DirectedSkill_Charge, Cast));
        }
       

        void Cast(SoldierAnimState state)
        {
            AudioManagerSource.I.PlayAsync($"VO_Skill{(int)ID}_1"); 
            AudioManagerSource.I.PlayAsync($"SFX_Skill1097_01");
            _body.SpineController.OnFrameEvent = onFrameEvent;
            StartCoroutine(base.Next(SoldierAnimState.DirectedSkill_Cast, onAnimPlayEnd));
        }
       
        void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            if (obj == SpineAnimFrameEventName.SkillAttack) {
                CoroutineHelper.Start(playLineAnim());
                // skillCasted is set at once, although the beam's bullet only appears 0.1 seconds
                // later.
                skillCasted = true;
            }
        }
       
     
        public override Vector3 StartPos(BulletAttackData atkData)
        {
            if (atkData.BallisticType == BallisticType.TargetPoint)
                return base.StartPos(atkData);
            return  _body.transform.position;
        }

        public override bool SetAttackData(BallisticType ballisticType = BallisticType.None)
        {          
            // With no Target this returns false and leaves the previous _attackData, which
            // BulletMoveEnd may then reuse.
            if (Target == null)
                return false;

            _attackData = CreateBulletAttackData(ballisticType);
            return true;
        }
        void BulletMoveEnd(Vector3 EndPos)
        {
            Vector3 BulletPos = Vector3.zero;
            BulletPos = EndPos;
            SetAttackData(BallisticType.TargetPoint);
            SkillConfig.BulletName = "ZhenLongPaiJu";
            // Null only if no attack data was ever created. CreateBullet can also leave Bullet
            // null, which the next check catches.
            if(_attackData==null)
                return;
            _attackData.CreateBullet(null, false, null, true);
            if (_attackData.Bullet == null)
                return;
            _attackData.Bullet.transform.position = EndPos;

            ShowFX(BulletPos);
        }
        void ShowFX(Vector3 EndPos)
        {
            Vector3 BulletPos = Vector3.zero;
            BulletPos = EndPos;
            Vector3 Target = Vector3.zero;
            PlayFXRota(PrefabType.Bullet, "ZhenLongPaiJu_Explode", BulletPos, Target, SkillConfig.KeepTime);
            PlayFXRota(PrefabType.Bullet, "ZhenLongPaiJu_Explode_2", BulletPos, Target, SkillConfig.KeepTime);

        }
        IEnumerator playLineAnim()
        {
            
            Vector3 endPos;
            if (Target == null)
            {
                // Falls back to LastAttackPos so the beam still has an end when the target is
                // gone.
                endPos = LastAttackPos;
            }
            else
            {
                endPos = Target.transform.position;
            }
            var startPos = _body.transform.position;

            var rect = GameObject.Instantiate(LinePrefab, _world.Terrain.transform).transform.AsRT();
            rect.position = startPos;
            rect.GetComponent<BulletDayNight>().Init();
            var distance = Vector3.Distance(rect.position,endPos);
            var size = rect.sizeDelta;

            // Stretches the beam's width to the distance and points its right axis at the end.
            // Example: from (0,0,0) to (300,400,0) gives width 500 and direction (0.6,0.8,0).
            size.x = distance;
            rect.sizeDelta = size;
            rect.right = Vector3.Normalize(endPos - startPos);
            var fx = rect.gameObject.GetComponent<BulletFX>();
            // Gets _attackData as it stands now. The new attack data is created only later, in
            // BulletMoveEnd.
            fx.AttackData = _attackData;
            fx.BoomFX();
            yield return new WaitForSeconds(0.1f);
            GameObject.Destroy(rect.gameObject);
            BulletMoveEnd(endPos);
        }
        void onAnimPlayEnd(SoldierAnimState obj)
        {
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }
        public override SoldierBase FindEnemy()
        {
            SoldierBase target = null;
            // Only defenders get a target: the first entry of RangeSoldiers sorted by
            // SelfDistance. Other factions and an empty list return null.
            if(_body.Faction==Faction.Defender)
            {
                var list = RangeSoldiers(SoldierSortType.SelfDistance, false);
                if (list.Count > 0)
                {
                    target = list[0].soldier;
                }
            }
            return target;
        }
    }
}

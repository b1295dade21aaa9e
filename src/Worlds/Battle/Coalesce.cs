/*
 * Skill that sends the body to a specific kind of dead soldier, absorbs it and changes form. The
 * alert component reports special soldiers entering its area; the first matching dead one is
 * stored, a buff is added, and the body is forced to walk to its position. On arrival the corpse
 * is hidden and isCan is cleared, which makes CanRun true so the Ready, Charge, Cast and Finish
 * animations can run. The SkillAttack frame event during Finish deforms the body, moves its HP
 * bar, resumes the path captured earlier and removes the buff.
 */
using System.Collections;
using System.Collections.Generic;
using EVLARO.Core;
using UnityEngine;

namespace Worlds.Battle
{
    /// <summary>
    /// 聚合
    /// </summary>
    public class Coalesce : DirectedSkillComp
    {
        List<SoldierBase> soldiers = new List<SoldierBase>();
        private List<Vector3> terrainPath;
        private Vector3 tarPos;
        /// <summary>
        /// isAdd lets only the first matching soldier start the merge. isCan stays true until the
        /// body reaches that soldier, and CanRun returns its inverse.
        /// </summary>
        private bool isAdd = true;
        private bool isCan = true;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AutoRun = true;
            Data.AttackType = SkillAttackType.Summon;
            Data.TriggerOnMove = true;
            Data.TriggerOnNoEnemy = true;
        }

        public override void OnAlertComponentInit()
        {
            if (alertComponent == null)
            {
                return;
            }
            // AlertTower is turned on here, and OnEnter receives soldiers through
            // OnSpecialSoldierEnter.
            alertComponent.AlertTower = true;
            alertComponent.OnSpecialSoldierEnter = OnEnter;
        }

        void OnEnter(SoldierBase soldier)
        {
            if (soldier == null || _body.IsDeath)
            {
                return;
            }
            // This accepts only the one soldier type, only when already dead, and only once. Its
            // collider is disabled, the body's current TerrainPath is saved for later, and the
            // corpse's position becomes the walk target.
            if (soldier.Config.SoldierType == "守墓埃及士兵" && soldier.IsDeath && isAdd)
            {
                soldiers.Add(soldier);
                soldier.GetComponent<CircleCollider2D>().enabled = false;
                terrainPath = _body.TerrainPath;
                tarPos = soldiers[0].transform.position;
                CoroutineHelper.Start(MoveOver());
                isAdd = false;
            }
        }


        public override bool CanRun()
        {
            return !isCan;
        }
        public override void LogicRun()
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge));
        }

        /// <summary>
        /// 播放聆听动画
        /// </summary>
        public void Charge(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Charge, Cast));
        }

        /// <summary>
        /// 移动
        /// </summary>
        /// <returns></returns>
        IEnumerator MoveOver()
        {
            _body.buffManager.AddFromSoldier(_body, ID, 274);

            _body.moveComponent.ForciblyMove(tarPos);
            // The _body != null check uses Unity's destroyed-object test, so the loop ends if the
            // body is destroyed while walking.
            while (_body != null && !VectorHelper.Approximately(_body.transform.position, tarPos))
            {
                yield return null;
            }

            if (_body != null)
            {
                // If the corpse object is gone by arrival, the body itself dies with Coalesce as
                // the cause instead of transforming.
                if (soldiers[0] != null)
                {
                    soldiers[0].gameObject.SetActive(false);
                    isCan = false;
                }
                else
                {
                    _body.OnDeath(0, DeathType.OtherKill, SkillNames.Coalesce);
                }
            }
        }

        void Cast(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, Finish));

        }

        void Finish(SoldierAnimState state)
        {
            _body.SpineController.OnFrameEvent = onFrameEvent;
            PlayAnima(SoldierAnimState.DirectedSkill_Finish);
        }

        void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            if (obj == SpineAnimFrameEventName.SkillAttack)
            {
                //得到形态配置
                _body.Deformation(SkillConfig.GetCallConfig(0).Call);
                //战士血条位置播放
                SoldierConfig config = GlobalConfig.SoldierConfigs[SkillConfig.Call[0]];
                Vector3 size = config.GraphicOffset;
                var hp = _body._hpShowComp.transform;
                // The HP bar goes above the new form: the body position plus the called config's
                // GraphicOffset, plus its GraphicSize.y plus 10 upward. For example, offset
                // (0,20,0) and height 80 put it 110 units above the body.
                hp.position = _body.transform.position + size + ((config.GraphicSize.y + 10f) * Vector3.up);
                //设置移动轨迹
                _body.moveComponent.State = MovingState.PathMove;
                _body.moveComponent.IsMoveToEnd = false;
                // Path movement resumes on the saved path from the index FindPathIndex returns for
                // the merge point, with IsMoveToEnd off.
                _body.moveComponent.curPathIdx = SoldierBase.FindPathIndex(terrainPath, tarPos);
                _body.TerrainPath = terrainPath;
                //结束buff3
                _body.buffManager.Remove(274);
            }
        }
    }

}

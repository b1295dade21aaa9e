/*
 * Drives a tower's throwing attack. Each run first picks a target and a landing point, then plays
 * the throw animation sped up to fit the attack interval. When the animation raises its Attack
 * frame event, the skill fires a parabolic bullet. Target choice takes the first soldier of the
 * range list sorted by end point, except in night raid scenes, where the first soldier moving in
 * reverse wins. The chosen landing point is kept in LastAttackPos, which the two-argument
 * GetEndPos falls back on when the target has died before the shot lands.
 */
using System.Collections;
using System.Collections.Generic;
using EVLARO.Core;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Serialization;
using Worlds.GameMap;

namespace Worlds.Battle
{
    public class Artillery5Attack : SkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            // Set after base.ResetConfig, so this is the attack type left in Data once setup
            // finishes.
            Data.AttackType = SkillAttackType.FarCommonAttack;
        }

        //攻击后有持续时间，额外时间拉伸动画到指定时间
        private float laterTime = 1.5f;

        /// <summary>
        /// Stops early when CheckEnemy finds no landing point, since CheckEnemy has already stopped
        /// the skill; otherwise it plays the sound and the throw, then queues the idle loop.
        /// </summary>
        public override void LogicRun()
        {
            if (!CheckEnemy())
            { 
                return;
            }
            
            // The sound key is built from the skill's numeric ID, so each skill ID needs a
            // matching SFX_Skill<id>_01 clip.
            MonoSingleton<AudioManagerSource>.I.PlayAsync($"SFX_Skill{(int)ID}_01");
            var trackEntry = _body.TowerBase.MainSpine.AnimationState.SetAnimation(0, "AttackThrow1_S", false);
            float rate = 1f;
            float t = _body.FarAttackSpeed;
            // The throw is only ever sped up, never slowed. A 2 s clip with a FarAttackSpeed of
            // 1.25 gets rate 1.6 and ends in 1.25 s, while a clip already shorter than the
            // interval keeps rate 1.
            if (trackEntry.Animation.Duration > t)
            {
                rate = trackEntry.Animation.Duration / t;
            }
            trackEntry.TimeScale = rate;//之前动画的播放速度是固定的，我就提高动画速度到了攻速大于动画播放时间内，让动画正常播放
            
            // Queues the looping Normal animation on track 0 with no delay, so the tower returns
            // to idle as soon as the throw ends.
            _body.TowerBase.MainSpine.AnimationState.AddAnimation(0, "Normal", true, 0.0f);
            // The handler is swapped in before Play, so the Attack event raised by this throw
            // reaches onFrameEvent.
            _body.SpineController.OnFrameEvent = onFrameEvent;
            _body.SpineController.Play(SoldierAnimState.AttackThrow, ID, Level, OnAnimPlayEnd, false,
                _body.FarAttackSpeed);//之前的攻速是写死的，配置大于动画长度，会有很长时间的暂停感，我修改为读取配置的攻速。
        }

        /// <summary>
        /// Reacts only to the Attack event: it builds _attackData with a parabolic ballistic and
        /// fires one bullet with ReFindEnemy set.
        /// </summary>
        void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            if (obj != SpineAnimFrameEventName.Attack)
            {
                return;
            }
            SetAttackData(BallisticType.Parabola);
            _attackData.CreateBullet(ReFindEnemy: true);

            // Rolls for a second shot. With ArtilleryDouble 0.25, about one attack in four also
            // starts doubleShoot; a value of 0 never doubles and a value above 1 always does.
            if (Random.Range(0f, 1f) < _world.BattleTalentConfig.ArtilleryDouble)
            {
                StartCoroutine(doubleShoot());
            }
        }

        IEnumerator doubleShoot()
        {
            // The second bullet reuses the same _attackData 0.1 s later, so anything that rewrites
            // _attackData in between also changes that shot.
            yield return new WaitForSeconds(0.1f);
            _attackData.CreateBullet(ReFindEnemy: true);
        }
        //这一次的攻击完成
        void OnAnimPlayEnd()
        {
            // Runs as the completion callback handed to Play in LogicRun, so the finish is
            // reported once per throw.
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
            _body.TowerBase.MainSpine.AnimationState.TimeScale = 1f;//攻击完成之后，把播放倍速 归1,另一个地方没有保存原速度，所以，当时速度是1 。
        }
        
        /// <summary>
        /// 计算投掷点
        /// </summary>
        /// <returns></returns>
        public override Vector3 GetEndPos(SoldierBase tar, ref float moveTime, out float gravity)
        {
            // gravity is an out parameter and must be assigned on every path; the live-target
            // branch overwrites it through the base call.
            gravity = 0;
            // With a live target, the base result is offset back by the target's attacked local
            // position. A null or dead target falls through to the point saved by CheckEnemy.
            if (tar != null && !tar.IsDeath)
            {
                return (base.GetEndPos(tar, ref moveTime, out gravity)-tar.GetAttackedLocalPos()); 
            }
            else
            {
                //这个时候目标waittimes*攻速比较位置，返回结束坐标
                float distance = (_body.GetArrowStartPos() - LastAttackPos).magnitude / _body.FarAttackRange;
                // Flight time runs from BullentTime.x at zero distance to BullentTime.y at full
                // range, so at 0.5 it is their midpoint.
                moveTime = Mathf.Lerp(SkillConfig.BullentTime.x,
                    SkillConfig.BullentTime.y, distance);
                // Negating both ends and the result gives the same value as lerping Gravity.x to
                // Gravity.y directly. For example, x = 10 and y = 20 at 0.5 gives -(-15) = 15.
                gravity = -Mathf.Lerp(-SkillConfig.Gravity.x,
                    -SkillConfig.Gravity.y, distance);
                // The bullet data is aimed at the point saved when the throw began.
                _attackData.PredictPos = LastAttackPos;
                return _attackData.PredictPos;
            }
        }


        /// <summary>
        /// 开始抛物线坐标
        /// </summary>
        /// <param name="atkData"></param>
        /// <returns></returns>
        public override Vector3 StartPos(BulletAttackData atkData)
        {
            SkeletonGraphic _skeGraph = _body.TowerBase.MainSpine;
            // The parabola starts at the Arrows bone: the bone point from SpineHelper is added to
            // the spine graphic's world position.
            return (SpineHelper.GetBonePoint(_skeGraph.Skeleton, "Arrows") + _skeGraph.transform.position);
        }

        
        /// <summary>
        /// Picks the target, computes its landing point one attack interval ahead, and stores both
        /// for the frame event and for GetEndPos.
        /// </summary>
        public bool CheckEnemy()
        {
            //投掷时间
            laterTime = _body.FarAttackSpeed;
            float bulletTime = 0f;//默认为0.0,可根据不同情况修改
            float gravity = 0f;
            //寻找目标，找最外面的怪
            Target = FindEnemy(laterTime);
            // Calls the base four-argument GetEndPos with laterTime as the lead time, not this
            // class's two-argument override.
            var lastAttackPos = base.GetEndPos(Target, ref bulletTime, out gravity, laterTime);

            // A zero vector from the base is taken to mean there is nothing to throw at; the skill
            // stops without playing any animation.
            if (lastAttackPos == Vector3.zero)
            {
                StopSkill(false);
                return false;
            }

            //根据攻速以及 还有耗时
            LastAttackPos = lastAttackPos;
            _attackData.Target = Target;
            return true;
        }


        /// <summary>
        /// 向外优先攻击技能
        /// </summary>
        /// <param name="waitTime"></param>
        /// <returns></returns>
        public override SoldierBase FindEnemy(float waitTime)
        {
            // Returns the first soldier of the range list sorted by end point, or null when the
            // list is empty; in night raid scenes a soldier moving in reverse is preferred.
            // RangeSoldiers gets true for an offensive body and false otherwise. The chosen
            // soldier's landing point is also stored in LastAttackPos.
            SoldierBase target = null;
            List<DistanceSoldier> list = new List<DistanceSoldier>();
            if (_body.Faction == Faction.Offensive)
            {
                //我方东西
                list = RangeSoldiers(SoldierSortType.EndPoint, true);
            }
            else
            {
                //敌方家伙
                list = RangeSoldiers(SoldierSortType.EndPoint, false);
            }

            if (list.Count > 0)
            {
                //必须要备份最新数据，不然查找列表发生变化时报错
                List<DistanceSoldier> tempSoldiers = new List<DistanceSoldier>();
                list.ForEach(s => tempSoldiers.Add(s));
                float bulletTime = 0f;//默认为0.0,可根据不同情况修改
                float gravity = 0f;
                DistanceSoldier temp = null;
                Vector3 lastAttackPos = Vector3.zero;

                //夜袭模式中的城池反击不要优先顺序
                if (_world.SceneConfig.SceneMode == SceneMode.NightRaid)
                {
                    // Night raid scan: stops at the first soldier whose moveComponent is reversed.
                    // If none is reversed, temp stays null and the general pick below runs.
                    for (int i = 0; i < tempSoldiers.Count; i++)
                    {
                        var distanceSoldier = tempSoldiers[i];
                        lastAttackPos = GetEndPos(distanceSoldier.soldier, ref bulletTime, out gravity, laterTime);
                        if (distanceSoldier.soldier.moveComponent.IsReverse)
                        {
                            temp = distanceSoldier;
                            target = temp.soldier;
                            LastAttackPos = lastAttackPos;
                            break;
                        }
                    }

                }

                if (temp == null)
                {
                    // The loop breaks on its first pass, so this takes tempSoldiers[0].
                    foreach (var soldier in tempSoldiers)
                    {
                        lastAttackPos = GetEndPos(soldier.soldier, ref bulletTime, out gravity, laterTime);
                        temp = soldier;
                        target = temp.soldier;
                        LastAttackPos = lastAttackPos;
                        break;
                    }
                }

                if (temp == null)
                {
                    return null;
                }
            }

            // An empty range list skips the block and returns the initial null.
            return target;
        }

        /// <summary>
        /// 向外优先攻击技能
        /// </summary>
        /// <returns></returns>
        public override SoldierBase FindEnemy()
        {
            // Same selection as the overload above, but calls GetEndPos without a lead time and
            // leaves LastAttackPos unchanged.
            SoldierBase target = null;
            List<DistanceSoldier> list = new List<DistanceSoldier>();
            if (_body.Faction == Faction.Offensive)
            {
                //我方东西
                list = RangeSoldiers(SoldierSortType.EndPoint, true);
            }
            else
            {
                //敌方家伙
                list = RangeSoldiers(SoldierSortType.EndPoint, false);
            }

            if (list.Count > 0)
            {
                //必须要备份最新数据，不然查找列表发生变化时报错
                List<DistanceSoldier> tempSoldiers = new List<DistanceSoldier>();
                list.ForEach(s => tempSoldiers.Add(s));
                float bulletTime = 0f;//默认为0.0,可根据不同情况修改
                float gravity = 0f;
                DistanceSoldier temp = null;
                Vector3 lastAttackPos = Vector3.zero;

                //夜袭模式中的城池反击不要优先顺序
                if (_world.SceneConfig.SceneMode == SceneMode.NightRaid)
                {
                    for (int i = 0; i < tempSoldiers.Count; i++)
                    {
                        var distanceSoldier = tempSoldiers[i];
                        lastAttackPos = GetEndPos(distanceSoldier.soldier, ref bulletTime, out gravity);
                        if (distanceSoldier.soldier.moveComponent.IsReverse)
                        {
                            temp = distanceSoldier;
                            target = temp.soldier;
                            break;
                        }
                    }

                }

                if (temp == null)
                {
                    foreach (var soldier in tempSoldiers)
                    {
                        lastAttackPos = GetEndPos(soldier.soldier, ref bulletTime, out gravity);
                        temp = soldier;
                        target = temp.soldier;
                        break;
                    }
                }

                if (temp == null)
                {
                    return null;
                }
            }

            return target;
        }
    }
}

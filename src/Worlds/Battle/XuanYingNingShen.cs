/*
 * Player-cast skill that moves the soldier to the chosen point and, for SkillConfig.KeepTime
 * seconds, fires parabolic bullets at its alert targets before returning it to where it stood. The
 * steps run in order through coroutines and Spine completion callbacks: PlayerSkillCast prepares,
 * WaitToCast jumps, Anima_End starts firing, EndSkill returns, and OnAnimPlayEnd restores. The
 * melee defender skill stays disabled from the cast until the final animation ends. A bullet
 * borrows QianKunYiZhi's config whenever that skill's cooldown is ready, which restarts that
 * cooldown.
 */
using Spine;
using EVLARO.Core;
using Spine.Unity;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Worlds.Battle
{
    /// <summary>
    /// 【幻影凝神】
    /// 移动到指定位置，持续x秒对警戒范围内敌人发射暗金标（曳斩冷却完毕时触发曳斩）
    /// </summary>
    public class XuanYingNingShen : SkillComp
    {
        /// <summary>
        /// The cast point the soldier jumps to; bullets start 20 units above it.
        /// </summary>
        private Vector3 _startPoint;
        /// <summary>
        /// The soldier's position at cast time, restored in EndSkill.
        /// </summary>
        private Vector3 _endPoint;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarSkill;
            // A last run at -10000 makes the skill count as long past its last use at the start.
            LastRunAt = -10000;
            _world.Messenger.Add(BattleWorldMsgID.SoldierBuilder_Start, onSoldierBuilder_Start, MessengerDispatchOrder.Before);
        }


        public override void OnLevelChange()
        {
            base.OnLevelChange();
        }


        private void onSoldierBuilder_Start(object obj)
        {
            // For example, Downcount 5 with weight 2 moves LastRunAt back 10, shortening the
            // remaining cooldown.
            LastRunAt -= _world.Part<SoldierBuilderManager>().Downcount *
                         BattleWorld.GlobalConfig[BattleGlobalConfigKeys.PlayerSkill_Meteorite_CD_Weight].Single;
        }


        private void OnDestroy()
        {
            _world.Messenger.Remove(BattleWorldMsgID.SoldierBuilder_Start, onSoldierBuilder_Start);
        }

        public override Vector3 StartPos(BulletAttackData atkData)
        {
            return _startPoint + new Vector3(0,20,0);
        }

        public override void PlayerSkillCast(Vector3 point)
        {
            // Clears callbacks left by earlier animations so they cannot fire during this skill's
            // sequence.
            _body.SpineController.OnFrameEvent = null;
            _body.SpineController.OnPlayEnd = null;

            base.PlayerSkillCast(point);
            _body.enemyComponent?.RemoveRidicule(true);
            // The melee defender skill loses its target and stays deactivated until OnAnimPlayEnd.
            _body.skillManager.Get(SkillNames.MeleeAttack_Defender).Target = null;
            _body.skillManager.Get(SkillNames.MeleeAttack_Defender).gameObject.SetActive(false);
            // Forcing a move to the current position halts walking in place.
            _body.moveComponent.ForciblyMove(_body.transform.position);
            TriggerSoldierLifeCycle(SoldierLifeCycle.None);
            skillCasted = true;
            _startPoint = point;
            // Saved after ForciblyMove, so the return point is where the soldier stood at the
            // cast.
            _endPoint = _body.transform.position;
            _body.skillManager.CurrentSkill = this;
            _body.SpineController.Graphic.AnimationState.SetAnimation(0, "1086/1086_1", false);
            MonoSingleton<AudioManagerSource>.I.PlayAsync("VO_Skill1086_1");
            StartCoroutine(WaitToCast());
        }

        private System.Collections.IEnumerator WaitToCast()
        {
            // The 0.7 s wait lets the opening 1086_1 animation play before the jump.
            yield return new WaitForSeconds(0.7f);
            _body.transform.position = _startPoint;
            _body.moveComponent.Stop("已经到达终点"); 
            _body.SpineController.Graphic.AnimationState.SetAnimation(0, "1086/1086_2", false).Complete += Anima_End;
            yield return null;
            // Completion is reported one frame after the jump, before any firing starts.
            playerSkillCastCastComplete();
        }

        private void Anima_End(Spine.TrackEntry trackEntry)
        {
            _body.SpineController.Graphic.AnimationState.SetAnimation(0, "1086/1086_3", true);
            StartCoroutine(SkillAttack());
        }

        private System.Collections.IEnumerator SkillAttack()
        {
            float time = SkillConfig.KeepTime;
            float startTime = _world.WorldTime;
            // Starting 0.4 s in the past makes the first volley fire about 0.1 s in and the rest
            // every 0.5 s. For example, KeepTime 3 gives volleys near 0.1, 0.6, 1.1, 1.6, 2.1 and
            // 2.6, six in all.
            float skillTime = _world.WorldTime - 0.4f;
            while (_world.WorldTime - startTime < time)
            {
                if (_world.WorldTime - skillTime >= 0.5f)
                {
                    skillTime = _world.WorldTime;
                    var sodiers = _world.Part<DataManager>().Soldiers;
                    // Death ends the coroutine at once, so the 1086_4 animation and the return
                    // steps below do not run.
                    if (_body.IsDeath)
                    {
                        yield break;
                    }

                    MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_Skill1086_01");
                    for (int i = 0; i < alertComponent.Targets.Count; i++)
                    {
                        // Targets are looked up in Soldiers; entries that are missing, null or
                        // dead are passed over.
                        if (sodiers.ContainsKey(alertComponent.Targets[i]) && sodiers[alertComponent.Targets[i]] != null && !sodiers[alertComponent.Targets[i]].IsDeath)
                        {
                            var template = _body.skillManager.Get(SkillNames.QianKunYiZhi);
                            BulletAttackData bulletAttack = CreateBulletAttackData(BallisticType.Parabola, sodiers[alertComponent.Targets[i]], 0, true, false);
                            // Every bullet names this skill as its component, while Skill,
                            // SkillConfig and Power below vary.
                            bulletAttack.SkillComp = _body.skillManager.Get(SkillNames.XuanYingNingShen);
                            // Only the first target reached while QianKunYiZhi is cooled gets its
                            // config, because setting LastRunAt restarts that cooldown for the
                            // rest. Power adds Damage1 to both ends of the range; for example,
                            // (10, 20) with Damage1 30 becomes (40, 50).
                            if (template != null && template.IsCdCool)
                            {
                                bulletAttack.Skill = SkillNames.QianKunYiZhi;
                                bulletAttack.SkillConfig = _body.skillManager.Get(SkillNames.QianKunYiZhi).SkillConfig;
                                bulletAttack.Power = _body.FarAttackPhysicsPower + new Vector2(bulletAttack.SkillConfig.Damage1, bulletAttack.SkillConfig.Damage1);
                                template.LastRunAt = _world.WorldTime;
                            }
                            else
                            {
                                bulletAttack.Skill = SkillNames.AttackThrowJin;
                                bulletAttack.SkillConfig = _body.skillManager.Get(SkillNames.AttackThrowJin).SkillConfig;
                                bulletAttack.Power = _body.FarAttackPhysicsPower;
                            }
                            bulletAttack.CreateBullet(null, false, null, false);
                            MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_Skill230_01");
                        }
                    }
                }

                yield return null;
            }
            _body.SpineController.Graphic.AnimationState.SetAnimation(0, "1086/1086_4", false);
            StartCoroutine(EndSkill());

        }

        private System.Collections.IEnumerator EndSkill()
        {
            // The 0.5 s wait lets 1086_4 play before the soldier jumps back to _endPoint.
            yield return new WaitForSeconds(0.5f);
            _body.transform.position = _endPoint;
            _body.SpineController.Graphic.AnimationState.SetAnimation(0, "1086/1086_5", false).Complete += OnAnimPlayEnd;
        }

        private void OnAnimPlayEnd(Spine.TrackEntry trackEntry)
        {
            skillCasted = false;
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
            // Re-enables the melee defender skill that was disabled at the cast.
            _body.skillManager.Get(SkillNames.MeleeAttack_Defender).gameObject.SetActive(true);
            _body.enemyComponent?.RemoveRidicule(true);
        }
    }
}

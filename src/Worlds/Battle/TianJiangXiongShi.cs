/*
 * A player-cast skill in which the soldier leaps to a chosen point and strikes it. PlayerSkillCast
 * records the point, takes the soldier out of its normal behaviour and starts a Ready, Charge,
 * Cast chain. Charge hides the health bar and any shield visual found in the scene. Cast teleports
 * the soldier with its collider off and turns SkillAttack frame events into a bullet whose origin
 * is the chosen point, supplied by StartPos. Finish and OnAnimPlayEnd undo those changes in turn
 * and report the cast complete, while each troop-deployment message moves LastRunAt further back.
 */
using EVLARO.Core;
using System;
using System.Collections;
using UnityEngine;
using Worlds.Battle.Bullet;

namespace Worlds.Battle
{
    /// <summary>
    /// 105 天降雄狮
    /// </summary>
    public class TianJiangXiongShi : DirectedSkillComp
    {
        Vector3 _startPoint;
        private GameObject hud = null;

        /// <summary>
        /// 重设配置
        /// </summary>
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarSkill;
            Data.Order = 10;
            // Starting LastRunAt far in the past places the last run long before the battle
            // begins.
            LastRunAt = -10000f;
            // The handler is removed in OnDestroy. Keep the add and remove paired so the messenger
            // never calls a destroyed component.
            _world.Messenger.Add(BattleWorldMsgID.SoldierBuilder_Start, onSoldierBuilder_Start, 10);
        }

        public override void OnLevelChange()
        {
            base.OnLevelChange();
        }

        /// <summary>
        /// 士兵开始部署
        /// </summary>
        private void onSoldierBuilder_Start(object obj)
        {
            // Each deployment moves LastRunAt earlier by Downcount times the configured weight.
            // For example, Downcount 5 with weight 2 moves it back by 10.
            LastRunAt -= _world.Part<SoldierBuilderManager>().Downcount * BattleWorld.GlobalConfig[BattleGlobalConfigKeys.PlayerSkill_Meteorite_CD_Weight].Single;
        }

        private void OnDestroy()
        {
            _world.Messenger.Remove(BattleWorldMsgID.SoldierBuilder_Start, onSoldierBuilder_Start);
        }

        public override Vector3 StartPos(BulletAttackData atkData)
        {
            return _startPoint;
        }

        private void Charge(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Charge, Cast);

            // The shield is looked up by scene object name. If none is found, hud stays null and
            // the later SetActive calls are skipped.
            hud = GameObject.Find("HuDun(Clone)")?.GetComponent<BulletDayNight>().Current.gameObject;
            //隐藏
            CoroutineHelper.Start(hideHudun());
        }

        private IEnumerator hideHudun()
        {
            // The shield and health bar are hidden 1.2 seconds of Unity time into the Charge
            // stage, not at its start.
            yield return new WaitForSeconds(1.2f);
            hud?.SetActive(false);
            _body._hpShowComp?.gameObject.SetActive(false);
        }

        private void Cast(SoldierAnimState state)
        {
            //SFX_Skill1105_02
            MonoSingleton<AudioManagerSource>.I.PlayAsync($"SFX_Skill{(int)ID}_02");

            // The collider stays disabled while the soldier sits at the target point and is turned
            // back on in Finish.
            _body.GetComponent<CircleCollider2D>().enabled = false;
            _body.transform.position = _startPoint;
            _body.moveComponent.Stop("已经到达终点", false);
            // This handler plays the _03 sound on every frame event whatever its name, but only
            // SkillAttack creates the bullet.
            _body.SpineController.OnFrameEvent = onFrameEvent;
            PlayAnima(SoldierAnimState.DirectedSkill_Cast, Finish);
        }

        private void onFrameEvent(SpineAnimFrameEventName obj,SkillNames id)
        {
            //SFX_Skill1105_03
            MonoSingleton<AudioManagerSource>.I.PlayAsync($"SFX_Skill{(int)ID}_03");

            if (obj == SpineAnimFrameEventName.SkillAttack)
            {
                var attackData = CreateBulletAttackData(BallisticType.None, null, 0);
                if (attackData == null)
                {
                    return;
                }
                // The bullet's target is the caster itself, and its origin comes from StartPos as
                // the chosen point.
                attackData.Target = _body;
                attackData.CreateBullet();
            }
        }

        /// <summary>
        /// 触发释放
        /// </summary>
        public override void PlayerSkillCast(Vector3 point)
        {
            // Leftover animation callbacks are cleared first so a previous skill's handlers cannot
            // fire during this cast.
            _body.SpineController.OnFrameEvent = null;
            _body.SpineController.OnPlayEnd = null;

            base.PlayerSkillCast(point);
            _body.enemyComponent?.RemoveRidicule(true);
            // The melee skill loses its target and is hidden for the whole cast; Finish turns it
            // back on.
            _body.skillManager.Get(SkillNames.MeleeAttack_Defender).Target = null;
            _body.skillManager.Get(SkillNames.MeleeAttack_Defender).gameObject.SetActive(false);
            TriggerSoldierLifeCycle(SoldierLifeCycle.None);
            skillCasted = true;
            _startPoint = point;
            _body.skillManager.CurrentSkill = this;

            //VO_Skill1105_1
            MonoSingleton<AudioManagerSource>.I.PlayAsync("VO_Skill1105_1");

            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge));

            //SFX_Skill1105_01
            MonoSingleton<AudioManagerSource>.I.PlayAsync($"SFX_Skill{(int)ID}_01");
        }

        private void Finish(SoldierAnimState state)
        {
            _body?._hpShowComp?.gameObject.SetActive(true);
            //恢复区域光环、护盾
            hud?.SetActive(true);
            _body.GetComponent<CircleCollider2D>().enabled = true;
            _body.skillManager.Get(SkillNames.MeleeAttack_Defender).gameObject.SetActive(true);
            // The Finish animation is played directly through SpineController so that its end
            // calls OnAnimPlayEnd.
            _body.SpineController.Play(SoldierAnimState.DirectedSkill_Finish, ID, Level, OnAnimPlayEnd);
        }

        private void OnAnimPlayEnd()
        {
            skillCasted = false;

            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
            // ForciblyMove is given the soldier's current position, which is the point Cast
            // teleported it to.
            _body.moveComponent.ForciblyMove(_body.transform.position);
            playerSkillCastCastComplete();
        }
    }
}

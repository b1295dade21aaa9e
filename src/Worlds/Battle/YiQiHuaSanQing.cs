/*
 * A player-cast summon skill that moves the hero and spawns copies of it. PlayerSkillCast plays
 * the cast animation, waits 0.2 seconds, places the body at the chosen point and plays Finish_S.
 * When that ends, the body goes through Ready, Charge and Cast; Cast summons CallNum[0] hidden
 * soldiers at BeBorn bones, carrying the hero's HP and power. A frame event of the final animation
 * shows them and drives each for CallAlive seconds before killing it, and LastRunAt is pulled back
 * whenever the soldier builder starts.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine;
using EVLARO.Core;
using System.Collections;
using System;

namespace Worlds.Battle
{
    /// <summary>
    /// 一气化三清
    /// </summary>
    public class YiQiHuaSanQing : DirectedSkillComp
    {
        /// <summary>
        /// Holds the summoned copies between Cast and the frame event; they stay inactive until
        /// then, and the list is emptied once they are shown.
        /// </summary>
        List<GameObject> fenshen = new List<GameObject>();

        Vector3 _startPoint;

        CallConfig callConfig;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.Summon;
            Data.TriggerOnNoEnemy = true;

            LastRunAt = -10000;

            _world.Messenger.Add(BattleWorldMsgID.SoldierBuilder_Start, onSoldierBuilder_Start,10);
        }

        public override void OnLevelChange()
        {
            base.OnLevelChange();
            // mercenary reads CallAlive from this, so a level change must come before any copies
            // expire.
            callConfig = SkillConfig.GetCallConfig(0);
        }

        void onSoldierBuilder_Start(object obj)
        {
            // Each builder start moves LastRunAt back by Downcount times the weight; for example,
            // Downcount 5 and weight 2 subtract 10.
            LastRunAt -= _world.Part<SoldierBuilderManager>().Downcount * BattleWorld.GlobalConfig[BattleGlobalConfigKeys.PlayerSkill_Meteorite_CD_Weight].Single;
        }

        private void OnDestroy()
        {
            _world.Messenger.Remove(BattleWorldMsgID.SoldierBuilder_Start, onSoldierBuilder_Start);
        }

        public override Vector3 StartPos(BulletAttackData atkData)
        {
            // Returns the player's cast point for any attack data.
            return _startPoint;
        }

        private void Charge(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Charge, Cast, false);
        }

        private void Cast(SoldierAnimState state)
        {
            for (int i = 0; i < SkillConfig.CallNum[0]; ++i)
            {
                bool isFind = false;

                // Copy i uses bone BeBorn{i + 3}, so CallNum 2 uses BeBorn3 and BeBorn4.
                var pos = _body.GetBoneNodePos($"BeBorn{i + 3}", ref isFind);

                onCallMercenary(SkillConfig.Call[0], pos);
            }

            PlayAnima(SoldierAnimState.DirectedSkill_Cast, Finish, false);
            // This runs right after the Cast animation starts, not when it ends.
            playerSkillCastCastComplete();
        }

        public override void PlayerSkillCast(Vector3 point)
        {
            base.PlayerSkillCast(point);
            TriggerSoldierLifeCycle(SoldierLifeCycle.None);
            skillCasted = true;
            _startPoint = point;
            _body.skillManager.CurrentSkill = this;
            EVLARO.Core.MonoSingleton<EVLARO.Core.AudioManagerSource>.I.PlayAsync("SFX_Skill1080_01");
            _body.SpineController.Graphic.AnimationState.SetAnimation(0, "1049_1/Cast_S", false);
            StartCoroutine(WaitToCast());
        }
        IEnumerator WaitToCast()
        {
            yield return new WaitForSeconds(0.2f);
            _body.transform.position = _startPoint;
            _body.SpineController.Graphic.AnimationState.SetAnimation(0, "1049_1/Finish_S", false).Complete += Anima_End;
        }

        void onFrameEvent(SpineAnimFrameEventName arg1, SkillNames arg2)
        {
            // Any frame event kind is accepted, as long as the skill id's name is YiQiHuaSanQing.
            if (arg2.ToString() == "YiQiHuaSanQing")
            {
                for (int i = 0; i < fenshen.Count; i++)
                {
                    fenshen[i].gameObject.SetActive(true);

                    CoroutineHelper.Start(mercenary(fenshen[i].GetComponent<SoldierBase>()));
                }

                fenshen.Clear();
            }
        }

        void Anima_Complete(TrackEntry trackEntry)
        {
            _body.transform.position = _startPoint;

            _body.SpineController.Graphic.AnimationState.SetAnimation(0, "1049_1/Finish_S", false).Complete += Anima_End;
        }

        void Anima_End(TrackEntry trackEntry)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge, false, false));
        }

        void onCallMercenary(string soldierType, Vector3 pos)
        {
            if (!GlobalConfig.SoldierConfigs.ContainsKey(soldierType))
            {
                Debug.LogError("找不到怪物配置, soldierID:" + soldierType);
                return;
            }

            SummonSoldier summonSoldier = new SummonSoldier
            {
                pos = pos - new Vector3(0, 75, 0),
                Call = soldierType,
                CallNum = 1,
                TerrainPath = new List<Vector3> { pos - new Vector3(0, 75, 0) },
                CurPathIdx = 0
            };

            List<SoldierBase> soldierBases = Summon(summonSoldier);

            if (soldierBases.Count <= 0)
            {
                return;
            }


            SoldierBase soldierBase = soldierBases[0];
            // A XiaoZiBao skill on the copy takes this skill's level.
            SkillComp xzbSkill = soldierBase.skillManager.Skills.Find(s => s.ID == SkillNames.XiaoZiBao);
            if (xzbSkill != null)
            {
                xzbSkill.Level = Level;
            }
            // Copies take the hero's BaseHP and power values, and start at the first BaseHP entry.
            soldierBase.Config.BaseHP = _body.Config.BaseHP;
            soldierBase.Config.NearPower = _body.Config.NearPower;
            soldierBase.Config.FarPower = _body.Config.FarPower;
            soldierBase.HP = soldierBase.Config.BaseHP[0];
            soldierBase.buffManager.AddFromTalent(225);
            soldierBase.moveComponent?.SwitchMovingType(TerrainType.道路);

            fenshen.Add(soldierBase.gameObject);

            soldierBase.gameObject.SetActive(false);
        }

        IEnumerator mercenary(SoldierBase soldier)
        {
            var time = callConfig.CallAlive;

            var startTime = _world.WorldTime;
            // LogicUpdate is skipped on frames where GamePause is set; the loop ends once
            // CallAlive seconds of world time have passed.
            while (_world.WorldTime - startTime < time)
            {
                if (!_world.GamePause)
                {
                    soldier.LogicUpdate();
                }
                yield return null;
            }

            if (!soldier.IsDeath)
            {
                // A copy still alive at expiry is killed as OtherKill, credited to XiaoZiBao.
                soldier.OnDeath(0, DeathType.OtherKill, SkillNames.XiaoZiBao);
            }
        }

        private void Finish(SoldierAnimState state)
        {
            _body.SpineController.OnFrameEvent = onFrameEvent;
            _body.SpineController.Play(SoldierAnimState.DirectedSkill_Finish, ID, Level, OnAnimPlayEnd, false);
        }

        private void OnAnimPlayEnd()
        {
            // skillCasted is cleared only after the final animation ends.
            skillCasted = false;
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }
    }
}

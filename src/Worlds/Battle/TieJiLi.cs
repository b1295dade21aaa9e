/*
 * A king skill that throws caltrops at the current target's predicted position. A throw effect
 * plays for AnimTime, then a capsule-shaped BuffAddArea applies the configured buffs to walking
 * offensive soldiers for KeepTime before being destroyed. The whole sequence runs in a detached
 * coroutine, so the skill itself is stopped as soon as it starts.
 */
using EVLARO.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelneVik;

namespace Worlds.Battle
{
    /// <summary>
    /// 114 扔铁蒺藜-国王技能
    /// </summary>
    public class TieJiLi : DirectedSkillComp
    {
        [Header("锁定的塔防prefab")]
        public GameObject Prefab;

        [Header("范围减速prefab")]
        public GameObject BuffArea;

        /// <summary>
        /// How long the throw effect lasts, in seconds; it is also how far ahead the landing point
        /// is predicted.
        /// </summary>
        public float AnimTime;

        /// <summary>
        /// 重设配置
        /// </summary>
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);

            Data.AttackType = SkillAttackType.FarSkill;
        }

        public override void OnLevelChange()
        {
            base.OnLevelChange();
        }

        /// <summary>
        /// 开始释放技能
        /// </summary>
        public override void LogicRun()
        {
            //触发技能
            CoroutineHelper.Start(callSkill());

            // StopSkill runs right after the coroutine starts, and the throw and slow area carry
            // on regardless.
            StopSkill();
        }

        IEnumerator callSkill()
        {
            Debug.Log($"[FG] 扔铁蒺藜");
            // The target is captured once, and if there is none, nothing happens.
            var target = Target;
            if (target == null) yield break;

            //SFX_Skill2104_01
            MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_Skill2104_01");

            // The landing point is predicted AnimTime ahead, which matches the length of the throw
            // effect.
            Vector3 pos = GetPredictPos(AnimTime, target);

            var anim = Prefab.Copy(_world.Terrain.transform);
            anim.transform.position = pos;
            yield return new WaitForSeconds(AnimTime);
            Destroy(anim);

            var area = BuffArea.Copy(_world.Terrain.transform).GetComponent<CapsuleCollider2D>();
            var comp = area.GetComponent<BuffAddArea>();
            comp.BuffIds = SkillConfig.BuffId.ToArray();
            comp.Factions = new Faction[] { Faction.Offensive };
            comp.FromSoldier = _body;
            comp.FromSoldierSkill = SkillConfig.ID;
            comp.NoLife = false;
            comp.MovingType = new MovingType[] { MovingType.Walk };
            comp.transform.position = pos;

            float Range = SkillConfig.DamageRange;
            // The area is 2 × DamageRange wide and that width divided by W_H high. For example,
            // DamageRange 3 and W_H 2 give an area 6 wide and 3 high.
            Vector2 size = new Vector2(Range * 2, Range * 2 / EllipseCollider2D.W_H);//宽高比
            area.size = size;
            yield return new WaitForSeconds(SkillConfig.KeepTime);
            Destroy(area.gameObject);
        }
    }
}

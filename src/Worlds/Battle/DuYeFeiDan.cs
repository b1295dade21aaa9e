/*
 * Skill for a climbing body that rains poison shots onto random road points. It works through the
 * ShangQiang skill on the same body: it drives that skill's graphic, uses its SkillRun flag as a
 * lock and listens to its Spine events. Update polls CanRun and the cooldown every frame and casts
 * directly. The cast plays a spit animation, records the cast time and launches a coroutine that
 * fires CallNum[0] shots. Each shot shows a short bullet effect, deals one burst of Damage1, then
 * deals Damage2 once a second for KeepTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EVLARO.Core;
using Spine;
using UnityEngine;

namespace Worlds.Battle
{
    /// <summary>
    /// 毒液飞弹
    /// </summary>
    public class DuYeFeiDan : DirectedSkillComp
    {
        public GameObject BulletPrefab;   //子弹
        public GameObject AreaPrefab;    //区域

        private ShangQiang _shangQiang;

        private bool _cast;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);

            Data.AutoRun = true;
            Data.AttackType = SkillAttackType.Summon;
            Data.Order = 11;
            Data.TriggerOnNoEnemy = true;
            Data.TriggerOnMove = true;

            // ShangQiang must already be in the body's skill list when ResetConfig runs, since its
            // graphic is used right away.
            _shangQiang = (ShangQiang)body.skillManager.Skills.Find(s => s.ID == SkillNames.ShangQiang);
            _shangQiang.ShangQiangGraphic.AnimationState.Event += onEvent;
        }

        public override bool CanRun()
        {
            // Casting requires ShangQiang to be idle, MovingType to be Climb_DOWN and ShangQiang
            // to be in its Climb state. castSkill sets SkillRun, so this stays false until the
            // SkillAttack event clears it.
            return !_shangQiang.SkillRun && _body.MovingType == MovingType.Climb_DOWN && _shangQiang.State == ShangQiang.ShangQiangState.Climb;
        }

        private void Update()
        {
            if (!CanRun() || !IsCdCool)
            {
                return;
            }

            castSkill();
        }

        void castSkill()
        {
            _cast = true;
            _shangQiang.SkillRun = true;
            LastRunAt = _world.WorldTime;
            _shangQiang.ShangQiangGraphic.AnimationState.SetAnimation(0, "General/HaiJie", false);
            // HaiJie plays once, and Climb_B is queued to loop after it.
            _shangQiang.ShangQiangGraphic.AnimationState.AddAnimation(0, "General/Climb_B", true, 0f);
            Debug.Log("[FG] 毒液飞弹");
            CoroutineHelper.Start(call_DuYe());
        }

        void onEvent(TrackEntry trackEntry, Spine.Event e)
        {
            // Spine events are matched by comparing the event's string form with the enum name.
            if (e.ToString() == SpineAnimFrameEventName.SkillAttack.ToString())
            {
                _shangQiang.SkillRun = false;
                _cast = false;
            }
        }

        IEnumerator call_DuYe()
        {
            int attackCount = SkillConfig.CallNum[0];
            float delay = SkillConfig.CallInterval[0];
            for (int i = 0; i < attackCount; i++)
            {
                //查找随机地形点，直到符合技能释放的地形类型
                bool inRoad = false;
                Vector3 p = Vector3.zero;
                // Points are drawn from RandomTerrainPoint until a raycast at the point hits a
                // collider whose ITerrainType reports 道路.
                do
                {
                    p = AttackCompute.RandomTerrainPoint(Vector3.zero, 4000, SkillConfig.ThrSkillTag);

                    //检查是不是“道路”
                    RaycastHit2D[] hits = Physics2D.RaycastAll(p, Vector2.zero);
                    inRoad = Array.Exists(hits,
                        h => h.collider.GetComponent<ITerrainType>()?.GetTerrainType() == TerrainType.道路);
                }
                while (!inRoad);

                // The delay comes before each shot, so the first one also waits. For example, 3
                // shots with CallInterval 0.5 start at about 0.5, 1.0 and 1.5 s.
                yield return new WaitForSeconds(delay);
                CoroutineHelper.Start(duYe_move(p));
            }
        }

        IEnumerator duYe_move(Vector3 point)
        {
            MonoSingleton<AudioManagerSource>.I.PlayAsync($"SFX_Skill{(int)ID}_01");

            //子弹
            GameObject bulletObj = GameObjectHelper.Copy(BulletPrefab, _world.Terrain.transform);
            bulletObj.transform.position = point;

            //子弹动画时间
            float bullectTime = 0.5f;
            yield return new WaitForSeconds(bullectTime);
            Destroy(bulletObj);

            //秒杀伤害
            attack(point, SkillConfig.DamageRange, SkillConfig.Damage1);

            //区域
            GameObject areaObj = GameObjectHelper.Copy(AreaPrefab, _world.Terrain.transform);
            areaObj.transform.position = point;
            float keepTime = SkillConfig.KeepTime;
            float endTime = _world.WorldTime + keepTime;
            // The area ticks once a second while world time is below KeepTime past the burst. The
            // first Damage2 tick happens in the same frame as the Damage1 burst.
            while (_world.WorldTime < endTime)
            {
                attack(point, SkillConfig.DamageRange, SkillConfig.Damage2);
                yield return new WaitForSeconds(1);
            }
            Destroy(areaObj);
        }

        /// <summary>
        /// 伤害
        /// </summary>
        /// <param name="point">中点</param>
        /// <param name="range">距离</param>
        /// <param name="damage">伤害值</param>
        void attack(Vector3 point, float range, float damage)
        {
            Faction[] factions = _body.Config.AlertFactions;
            MovingType[] movings = SkillConfig.MovingTypes.ToArray();
            // This uses the same ellipse-shaped capsule as elsewhere. A soldier with several
            // colliders is added only once because of the Contains check.
            Collider2D[] colliders = Physics2D.OverlapCapsuleAll(point, new Vector2(2 * range, 2 * range / EllipseCollider2D.W_H), CapsuleDirection2D.Horizontal, 0);
            var list = new List<SoldierBase>();
            for (int i = 0; i < colliders.Length; i++)
            {
                SoldierBase soldier = colliders[i].GetComponent<SoldierBase>();
                if (soldier != null && !soldier.IsDeath && !soldier.NoLife && Array.Exists(factions, f => f == soldier.Faction) && Array.Exists(movings, a => a == soldier.MovingType) && !list.Contains(soldier))
                {
                    list.Add(soldier);
                }
            }

            // One attack data object is built and reused, with Target swapped before each
            // SkillAttack.
            SetAttackData();
            foreach (var soldier in list)
            {
                _attackData.Target = soldier;
                if (soldier.Config.LifeLevel < 5)
                {
                    _attackData.SkillAttack(damage);
                }
                else
                {
                    _attackData.SkillAttack(damage);
                }
            }
        }
    }
}

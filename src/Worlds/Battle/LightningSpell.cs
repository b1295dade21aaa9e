/*
 * Chains lightning from the caster through nearby enemies. Once the tower behaviour allows it,
 * LogicRun steps through the ready, charge, cast and finish animations using callbacks. Cast
 * strikes Target with a first line and starts RangeSoldier, which hops to the next enemy not yet
 * hit, up to SkillConfig.ProNum times. The first strike and each hop spawn a stretched line
 * through playLineAnim, which deals the damage and destroys the line after playtime of world time.
 * useOver and LastAttackPos are shared between these coroutines, so a soldier is struck once per
 * cast and a hop that finds nobody still has a point to aim at.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EVLARO.Core;
using UnityEngine;
using Worlds.Battle.Bullet;

namespace Worlds.Battle
{
    //羅馬-險山 閃電術【主動技能】
    public class LightningSpell : PartSkillComp
    {
        /// <summary>
        /// Seconds of world time that each line object stays before it is destroyed.
        /// </summary>
        [Header("播放时长")] public float playtime = 0.25f;
        /// <summary>
        /// Pause before each hop's line is spawned.
        /// </summary>
        [Header("等待时间（寻找下一个目标）")] public float waittime = 0.2f;
        public GameObject LinePrefab;
        /// <summary>
        /// Soldiers already struck in the current cast; Cast replaces it, then RangeSoldier checks
        /// it and adds to it.
        /// </summary>
        List<SoldierBase> useOver = new List<SoldierBase>();

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarSkill;
        }

        public override void OnLevelChange()
        {
            base.OnLevelChange();
            // Runs only at level 1, and only for a soldier attached to a tower that is not itself
            // a tower part; it creates the tower part named from the first call config and plays
            // its appearance animations.
            if (Level == 1 && !_body.IsTowerPart &&
                _body.TowerBase != null)
            {
                CreateTowerPart(SkillConfig.GetCallConfig(0).Call + "塔部件", false,
                    TowerChildRenderOrder.Buff_Bottom);
                _body.SpineController.Graphic.AnimationState.SetAnimation(0, "General/ShowBuddha", false);
                Part.SpineController.Graphic.AnimationState.SetAnimation(0, "Create", false);
                Part.SpineController.Graphic.AnimationState.AddAnimation(0, "Standby", true, 0);
                // WaitPart sets the part to sibling index 1 again after 0.5 s.
                CoroutineHelper.Start(WaitPart());
            }

            Part?.transform.SetSiblingIndex(1);
        }

        IEnumerator WaitPart()
        {
            yield return new WaitForSeconds(0.5f);
            Part?.transform.SetSiblingIndex(1);
        }

        public override bool CanRun()
        {
            // The skill can only run on a tower whose behaviour is a CasterTower4Behaviour; any
            // other tower, or no tower, returns false.
            var tower = _body.TowerBase?.TowerBehaviour as CasterTower4Behaviour;
            if (tower == null)
            {
                return false;
            }

            return tower.CanStartLightningSpell();
        }

        public override void LogicRun()
        {
            // Each animation's end callback starts the next one: Ready, Charge, Cast, Finish.
            PlayAnima(SoldierAnimState.DirectedSkill_Ready, Charge);
        }

        void Charge(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Charge, Cast);
        }

        void Cast(SoldierAnimState state)
        {
            SetAttackData(BallisticType.None);
            // A fresh list per cast, so soldiers hit by an earlier cast can be chained again.
            useOver = new List<SoldierBase>();
            AudioManagerSource.I.PlayAsync($"SFX_Skill{(int) ID}_01");
            // First line, from the arrow start point to Target, at full damage (mult 0).
            CoroutineHelper.Start(playLineAnim(_attackData, _body.GetArrowStartPos()));
            useOver.Add(Target);
            // The chain runs as a coroutine alongside the cast animation; Target is already in
            // useOver, so the first hop skips it.
            CoroutineHelper.Start(RangeSoldier());

            PlayAnima(SoldierAnimState.DirectedSkill_Cast, Finish);
        }

        IEnumerator RangeSoldier()
        {
            SoldierBase startSoldier = Target;
            SoldierBase endSoldier = null;
            // Each pass is one hop from startSoldier; the loop stops early when the search area
            // holds no living enemy.
            for (int i = 0; i < SkillConfig.ProNum; i++)
            {
                // When the previous hop found nobody, startSoldier is null and the search centres
                // on LastAttackPos instead.
                var pos = startSoldier == null ? LastAttackPos : startSoldier.transform.position;
                var attacedPos = startSoldier == null ? LastAttackPos : startSoldier.GetAttackedPos();
                endSoldier = null;
                List<SoldierBase> soldiers = new List<SoldierBase>();
                Faction[] factions = {Faction.Offensive};
                MovingType[] movingTypes = SkillConfig.MovingTypes.ToArray();

                // A capsule of width 2 × DamageRange, with its height divided by
                // EllipseCollider2D.W_H; for example, DamageRange 3 and W_H 2 give a 6 × 3 search
                // area.
                foreach (var collider2D in Physics2D.OverlapCapsuleAll(pos,
                    new Vector2(2 * SkillConfig.DamageRange, 2 * SkillConfig.DamageRange / EllipseCollider2D.W_H),
                    CapsuleDirection2D.Horizontal, 0))
                {
                    var soldier = collider2D.GetComponent<SoldierBase>();
                    // Keeps living soldiers of the Offensive faction whose moving type is listed
                    // in the skill config.
                    if (soldier != null && !soldier.IsDeath
                                        && Array.Exists(factions, f => f == soldier.Faction)
                                        && Array.Exists(movingTypes, a => a == soldier.MovingType))
                    {
                        soldiers.Add(soldier);
                    }
                }



                if (soldiers.Count <= 0)
                {
                    break;
                }

                // Orders candidates by distance from this component's own position, truncated to
                // whole units, so soldiers within the same one-unit band compare equal.
                soldiers.Sort((l, r) =>
                    (int) (transform.position - l.transform.position).magnitude -
                    (int) (transform.position - r.transform.position).magnitude);


                foreach (var s in soldiers)
                {
                    // Takes the first candidate not yet struck and not carrying an Invisible buff;
                    // if every candidate is excluded, endSoldier stays null.
                    if (!useOver.Contains(s) && !s.buffManager.HaveBuff(BuffType.Invisible))
                    {
                        pos = s.transform.position;
                        LastAttackPos = s.GetAttackedPos();
                        endSoldier = s;
                        break;
                    }
                }

                // attacedPos was taken before this wait, so the line starts where the previous
                // soldier stood when the search ran.
                yield return new WaitForSeconds(waittime);
                BulletAttackData soldierAttackData = new BulletAttackData()
                {
                    SkillComp = this,
                    Origin = startSoldier,
                    Target = endSoldier,
                    BallisticType = BallisticType.TargetPoint,
                    Power = Power
                };

                // i is passed as the damage step, so hop 0 deals full damage, hop 1 deals 75% and
                // hop 2 deals 50% of Damage1.
                CoroutineHelper.Start(playLineAnim(soldierAttackData, attacedPos,i));
                // A null endSoldier is added too, and the next hop then starts from LastAttackPos.
                useOver.Add(endSoldier);
                startSoldier = endSoldier;
            }
        }

        IEnumerator playLineAnim(BulletAttackData attackData, Vector3 startPos, int mult = 0)
        {           
            // Without a target, the line ends at LastAttackPos.
            Vector3 endPos = LastAttackPos;
            if (attackData.Target != null)
            {
                endPos = attackData.Target.GetAttackedPos();
            }




            float endTime = _world.WorldTime + playtime;

            RectTransform rect = GameObject.Instantiate(LinePrefab, _world.Terrain.transform).transform.AsRT();
            rect.GetComponent<BulletDayNight>().Init();

            rect.position = startPos;

            // The prefab's width is set to the start-to-end distance and its right axis is turned
            // toward the end point, so it spans the two points.
            float dis = Vector3.Distance(rect.position, endPos);

            var vec2 = rect.sizeDelta;
            vec2.x = dis;

            rect.sizeDelta = vec2;

            rect.right = Vector3.Normalize(endPos - startPos);

            // Damage is applied as soon as the line appears; the wait below only controls how long
            // the line is shown.
            attackData.SkillAttack(SkillConfig.Damage1 * (1 - mult * 0.25f));

            var fx = rect.gameObject.GetComponent<BulletFX>();
            fx.AttackData = attackData;
            fx.BoomFX();
            // Compares against _world.WorldTime rather than Unity's clock, so the display time
            // follows the battle world's time.
            while (_world.WorldTime < endTime)
            {
                yield return null;
            }

            GameObject.Destroy(rect.gameObject);
        }



        void Finish(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Finish);
        }
    }
}

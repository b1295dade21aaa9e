/*
 * Directed skill that opens a portal under the target and temporarily removes nearby offensive
 * soldiers from the field. The cast walks through the Ready, Charge, Cast and Finish animations,
 * each started from the previous one's completion. Cast builds the attack data and hooks the Spine
 * frame event only when the target is alive. The SkillAttack frame event launches a coroutine that
 * spawns portal effects and collects soldiers in an ellipse around the target. Each soldier is
 * hidden when its own effect ends, and later the soldiers are brought back one at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EVLARO.Core;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Worlds.Battle
{
    /// <summary>
    /// 传送镇
    /// </summary>
    public class ChuanSongZhen : DirectedSkillComp
    {
        public GameObject cszPrefab;
        public GameObject cszPrefab_buff2;
        public GameObject cszPrefab_buff3;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarSkill;
            // The voice line plays only while Level is below 2.
            if (Level < 2)
            {
                MonoSingleton<AudioManagerSource>.I.PlayAsync($"VO_Skill{(int)ID}_01");
            }
        }

        public override void LogicRun()
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge));
        }

        //预备动画完成
        void Charge(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Charge, Cast));
        }

        //抬起动画完成
        void Cast(SoldierAnimState state)
        {
            SetAttackData();
            // Without a living target no frame event handler is installed, so the portal never
            // opens, but the animation chain still runs on to Finish.
            if (_attackData.Target != null && !_attackData.Target.IsDeath)
            {
                _body.SpineController.OnFrameEvent = onFrameEvent;
            }

            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, Finish));
        }

        void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            if (obj == SpineAnimFrameEventName.SkillAttack)
            {
                CoroutineHelper.Start(randomSoldier());
            }

            // This sound plays on every frame event, not only on SkillAttack.
            MonoSingleton<AudioManagerSource>.I.PlayAsync($"SFX_Skill{(int)ID}_01");
        }

        IEnumerator randomSoldier()
        {
            GameObject csz = Instantiate(cszPrefab, _world.Terrain.transform);
            // A fixed sibling index of 10 sets the portal's place among the terrain's children.
            csz.transform.SetSiblingIndex(10);
            csz.transform.localPosition = _attackData.GetTargetAttackedPos();
            csz.GetComponent<Worlds.Battle.Bullet.BulletDayNight>().Init();
            // Init is called before Current is read. Each effect object destroys itself when the
            // FX on its BulletDayNight's Current object finishes playing.
            csz.GetComponent<Worlds.Battle.Bullet.BulletDayNight>().Current.GetComponent<FX>().PlayEndAction = () =>
            {
                Destroy(csz);
            };
            GameObject cszbuff3 = Instantiate(cszPrefab_buff3, _world.Terrain.transform);
            cszbuff3.transform.localPosition = _attackData.GetTargetAttackedPos();
            cszbuff3.GetComponent<Worlds.Battle.Bullet.BulletDayNight>().Init();
            cszbuff3.GetComponent<Worlds.Battle.Bullet.BulletDayNight>().Current.GetComponent<FX>().PlayEndAction = () =>
            {
                Destroy(cszbuff3);
            };

            List<SoldierBase> enemys = new List<SoldierBase>();
            var factions = new Faction[] { Faction.Offensive };
            var movings = SkillConfig.MovingTypes.ToArray();
            // The capsule is 2 × DamageRange wide, and its height is divided by
            // EllipseCollider2D.W_H, which approximates an ellipse. For example, DamageRange 100
            // gives a shape 200 wide and 200 / W_H high.
            Collider2D[] colliders = Physics2D.OverlapCapsuleAll(_attackData.Target.transform.position, new Vector2(2 * SkillConfig.DamageRange, 2 * SkillConfig.DamageRange / EllipseCollider2D.W_H), CapsuleDirection2D.Horizontal, 0);
            for (int i = 0; i < colliders.Length; i++)
            {
                SoldierBase soldier = colliders[i].GetComponent<SoldierBase>();
                // A soldier is kept only if it is living, belongs to the offensive faction, has a
                // moving type listed in the skill config, and has a LifeLevel below 10.
                if (soldier != null && !soldier.IsDeath && Array.Exists(factions, f => f == soldier.Faction) && Array.Exists(movings, a => a == soldier.MovingType) && soldier.Config.LifeLevel < 10)
                {
                    //排除吸附的怪物
                    enemys.Add(soldier);
                }
            }
            foreach (var item in enemys)
            {
                GameObject cszbuff2 = Instantiate(cszPrefab_buff2, item.transform);
                bool have = false;
                // The effect is parented to the soldier, so the bone position minus the soldier's
                // LocalPos gives the offset inside it. Without a Buff2 bone, the soldier's own
                // localPosition is used instead.
                var buffPos = item.GetBoneNodePos("Buff2", ref have) - item.LocalPos;
                cszbuff2.transform.localPosition = have ? buffPos : item.transform.localPosition;
                cszbuff2.GetComponent<Worlds.Battle.Bullet.BulletDayNight>().Init();
                cszbuff2.GetComponent<Worlds.Battle.Bullet.BulletDayNight>().Current.GetComponent<FX>().PlayEndAction = () =>
                {
                    // Hiding happens only when this soldier's own effect ends, independent of the
                    // timer below.
                    item.gameObject.SetActive(false);
                    item.enemyComponent?.RemoveRidicule(true);
                    Destroy(cszbuff2);
                    //暗夜袭击夜晚隐藏
                    if (LightHelper.IsNight(_world.Terrain.LightType))
                    {
                        // At night the soldier's NightRaidLogic skill gets ShowGood(false). nr
                        // stays null when the soldier has no skill with that ID.
                        NightRaidLogic nr = (NightRaidLogic)item.skillManager.Skills.Find(k => k.ID == SkillNames.NightRaidLogic);
                        nr?.ShowGood(false);
                    }
                };
            }
            // After one second the soldiers are restored in list order, two seconds apart. With
            // three soldiers, they reappear about 1 s, 3 s and 5 s after the portal opens.
            yield return new WaitForSeconds(1);
            foreach (var element in enemys)
            {
                // Movement is reset before the soldier is reactivated, and at night ShowGood(true)
                // reverses the earlier hide.
                element.moveComponent.ResetStartMove();
                element.gameObject.SetActive(true);
                //暗夜袭击夜晚隐藏
                if (LightHelper.IsNight(_world.Terrain.LightType))
                {
                    NightRaidLogic nr = (NightRaidLogic)element.skillManager.Skills.Find(k => k.ID == SkillNames.NightRaidLogic);
                    nr?.ShowGood(true);
                }
                yield return new WaitForSeconds(2);
            }
        }

        //技能完成
        void Finish(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Finish));
        }
    }
}

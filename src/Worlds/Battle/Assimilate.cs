/*
 * A summon-type skill that may trigger while moving or with no enemy, but only when the data
 * manager reports soldiers matching the alert component's special targets. A run releases any
 * soldier held from the previous run, then grabs the nearest live match. It disables that
 * soldier's collider and movement, passes it to Ridicule, and attaches a control effect. During
 * the chain the held soldier is killed and an orb flies from it to the body. On the SkillAttack
 * frame event, the body heals by a share of its max HP and gains or strengthens a buff.
 */
using System.Collections;
using EVLARO.Core;
using UnityEngine;
using Worlds.Battle.Bullet;

namespace Worlds.Battle
{
    public class Assimilate : DirectedSkillComp
    {
        private bool isCan = true;
        private SoldierBase curSoldiers;
        /// <summary>
        /// Orb travel speed in units per second for Move; at 600, an orb 300 units away arrives in
        /// about half a second.
        /// </summary>
        private float speed = 600;
        
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AutoRun = true;
            Data.AttackType = SkillAttackType.Summon;
            Data.TriggerOnMove = true;
            Data.TriggerOnNoEnemy = true;
        }

        /// <summary>
        /// Filled by CanRun and read by the following LogicRun, so LogicRun relies on CanRun having
        /// run first.
        /// </summary>
        System.Collections.Generic.List<SoldierBase> alerts;

        public override bool CanRun()
        {
            if (!isCan)
            {
                return false;
            }
           
            alerts = _world.Part<DataManager>().GetSoldiers(alertComponent.SpecialTargets, false);
            return alerts.Count > 0;
        }

        public override void LogicRun()
        {
            // Releases a soldier held from a previous run: it restores the collider and movement,
            // then kills the soldier.
            if (curSoldiers != null)
            {
                curSoldiers.GetComponent<CircleCollider2D>().enabled = true;
                curSoldiers.moveComponent.enabled = true;
                curSoldiers?.OnDeath(0, DeathType.None, SkillNames.Assimilate);
            }
            // Sorts nearest first by distance truncated to whole units, so soldiers 10.2 and 10.8
            // units away compare as equal.
            alerts.Sort((l, r) => { return (int)(transform.position - l.transform.position).magnitude - (int)(transform.position - r.transform.position).magnitude; });
            foreach (var item in alerts)
            {
                if (item == null || item.IsDeath)
                {
                    continue;
                }
                else
                {
                    curSoldiers = item;
                    // The held soldier loses its collider and movement and plays Fly until it is
                    // killed.
                    item.GetComponent<CircleCollider2D>().enabled = false;
                    _body.enemyComponent.Ridicule(curSoldiers);
                    curSoldiers.moveComponent.enabled = false;
                    curSoldiers.SpineController.Play(SoldierAnimState.Fly,null,true);
                    // The effect is loaded synchronously through WaitForCompletion, parented to
                    // the held soldier, and placed at its attacked local position.
                    GameObject mObj = UnityEngine.AddressableAssets.Addressables
                                                  .InstantiateAsync("Battle/FX/Buff/ShengJiaChong_KongZhi.prefab",item.transform).WaitForCompletion();
                    mObj.transform.localPosition = curSoldiers.GetAttackedLocalPos();
                    var beeBgObj = mObj.GetComponent<BulletDayNight>();
                    if (beeBgObj == null)
                    {
                        // Without a BulletDayNight component the effect is left uninitialised;
                        // either way, the loop stops after the first live soldier.
                        break;
                    }
                    beeBgObj.Init();
                    break;
                }
            }
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge, false, false));
        }

        public void Charge(SoldierAnimState state)
        {
            // The held soldier dies as Charge begins. Move and Delayedprocess then start through
            // CoroutineHelper rather than this component.
            curSoldiers.OnDeath(0, DeathType.None, SkillNames.Assimilate);
            CoroutineHelper.Start(Move());
            CoroutineHelper.Start(Delayedprocess());
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Charge, Cast, false, false));
        }

        void Cast(SoldierAnimState state)
        {
            _body.SpineController.OnFrameEvent = onFrameEvent;
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, Finish, false, false));
        }

        IEnumerator Move()
        {
            var pos = _body.SpineController.GetBoneWorldPos("BeBorn") + new Vector3(0f, 30, 0f);
            GameObject beeObj = UnityEngine.AddressableAssets.Addressables.InstantiateAsync("OrbitPart/Assimilate.prefab", _world.Terrain.transform).WaitForCompletion();
            // The orb starts at the held soldier's hit point; with no soldier held, it starts at
            // the destination and the loop below ends at once.
            beeObj.transform.position = curSoldiers != null ? curSoldiers.GetAttackedPos() : pos;
            var beeBgObj = beeObj.GetComponent<BulletDayNight>();
            if (beeBgObj != null)
            {
                beeBgObj.Init();
            }
            // Moves the orb up to speed × deltaTime per frame toward a point 30 units above the
            // BeBorn bone, then destroys it on arrival.
            while (!VectorHelper.Approximately(beeObj.transform.position, pos))
            {
                beeObj.transform.position = Vector3.MoveTowards(beeObj.transform.position, pos, speed * Time.deltaTime);
                yield return null;
            }
            Destroy(beeObj);
        }

        IEnumerator Delayedprocess()
        {
            // Runs the same release as LogicRun one second after Charge.
            yield return new WaitForSeconds(1f);
            if (curSoldiers != null)
            {
                curSoldiers.GetComponent<CircleCollider2D>().enabled = true;
                curSoldiers.moveComponent.enabled = true;
                curSoldiers?.OnDeath(0, DeathType.None, SkillNames.Assimilate);
            }
        }

        void Finish(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Finish, null, false);
            _body.moveComponent.State = MovingState.PathMove;
            isCan = true;
        }

        void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            if (obj != SpineAnimFrameEventName.SkillAttack)
            {
                return;
            }
            // Heal and buff both target the body itself; the heal is MaxHP times Probability, e.g.
            // 2000 × 0.1 = 200.
            _attackData.Target = _body;
            //治疗
            _attackData.Cure(_body.MaxHP * SkillConfig.Probability);
            //加buff
            int buffId = SkillConfig.BuffId[0];
            BuffBase buff = _body.buffManager.GetBuffBase(buffId);
            if (buff == null)
            {
                // The first cast adds the buff and spends one Value2 charge.
                buff = _body.buffManager.AddFromSoldier(_body, SkillNames.Assimilate, buffId);
                if (buff != null && buff.BuffId != null)
                {
                    buff.BuffId.Value2--;
                }
            }
            else
            {
                if (buff.BuffId.Value2 > 0)
                {
                    //修改BUFF的回复力
                    var cure = 3 - buff.BuffId.Value2;
                    // Rescales Value1 from cure parts to cure + 1 parts. With Value2 at 2, cure is
                    // 1 and Value1 30 becomes 60; with Value2 at 1, cure is 2 and 60 becomes 90.
                    var t = buff.BuffId.Value1 / cure;
                    cure++;

                    buff.BuffId.Value1 = t * cure;
                    buff.BuffId.Value2--;
                }

                // Syncs the buff from the body on every repeat cast, including once no charges
                // remain.
                _body.buffManager.SyncFromSoldier(_body, SkillNames.Assimilate, buffId);
            }
        }

        public override void OnDeath()
        {
            base.OnDeath();
            // Releases a still-held soldier when the owner dies.
            if (curSoldiers != null)
            {
                curSoldiers.GetComponent<CircleCollider2D>().enabled = true;
                curSoldiers.moveComponent.enabled = true;
                curSoldiers?.OnDeath(0, DeathType.None, SkillNames.Assimilate);
            }
        }
    }
}

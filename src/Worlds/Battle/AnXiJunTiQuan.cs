/*
 * Runs a multi-strike skill. A ready, charge and cast animation chain comes first. Then it gathers
 * eligible soldiers in an elliptical area around the aimed point, hides the caster, and moves a
 * spawned clone from soldier to soldier, dealing damage at each. Cast stores the aim point in
 * targetPos, and PlayJunti reads it only after the cast clip completes, so the area is fixed at
 * cast time even if the target moves afterwards. The caster's collider, body graphics, health bar
 * and one object found by name are hidden for the whole sequence and restored together when
 * striking ends.
 */
using System;
using UnityEngine;

namespace Worlds.Battle
{
    public class AnXiJunTiQuan : DirectedSkillComp
    {
        /// <summary>
        /// Prefab for the clone shown beside each struck soldier. It is instantiated at most once
        /// per run and destroyed when striking ends.
        /// </summary>
        public GameObject gFenshenPrefab;
        
        /// <summary>
        /// Centre of the search area, written in Cast and read later in PlayJunti.
        /// </summary>
        private Vector3 targetPos;
        
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarSkill;
            Data.Order = 20;
        }

        /// <summary>
        /// Plays the voice line, then starts the animation chain: Next is given the ready state and
        /// Charge as the method to continue with, and Charge hands on to Cast the same way.
        /// </summary>
        public override void LogicRun()
        {
            EVLARO.Core.MonoSingleton<EVLARO.Core.AudioManagerSource>.I.PlayAsync("VO_Skill1103_1");
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge));
        }
        
        private void Charge(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Charge, Cast));
        }

        private void Cast(SoldierAnimState state)
        {
            // Flagged as soon as the cast step is reached, before any soldier has been struck.
            skillCasted = true;
            EVLARO.Core.MonoSingleton<EVLARO.Core.AudioManagerSource>.I.PlayAsync(string.Format("SFX_Skill{0}_01", (int) ID));
            // With no current target, the area is centred on the caster itself.
            targetPos = Target != null ? Target.GetAttackedPos() : _body.transform.position;
            // The cast clip is played directly on track 0 rather than through Next. Its Complete
            // event is what starts the strikes, so striking waits for the whole clip.
            _body.SpineController.Graphic.AnimationState.
                SetAnimation(0,$"1104_{Level}/Cast_S", false).Complete += Anima_End;
        }
        
        private void Anima_End(Spine.TrackEntry trackEntry)
        {
            EVLARO.Core.CoroutineHelper.Start(PlayJunti());
        }

        System.Collections.IEnumerator PlayJunti()
        {
            // The capsule is 2×DamageRange wide and 2×DamageRange/W_H high. For example,
            // DamageRange 60 with W_H 2 gives a 120 by 60 area centred on targetPos.
            var solder = Physics2D.OverlapCapsuleAll(targetPos, new Vector2(2*SkillConfig.DamageRange, 2*SkillConfig.DamageRange/ EllipseCollider2D.W_H), CapsuleDirection2D.Horizontal, 0);
            var sts = new System.Collections.Generic.List<SoldierBase>();
            foreach (var so in solder)
            {
                var sbase = so.GetComponent<SoldierBase>();
                if (sbase != null && !sbase.IsDeath)
                {
                    if(sbase != _body)
                    {
                        // A soldier qualifies only if it is alive, is not the caster, and both its
                        // faction and its moving type appear in the skill's allowed lists.
                        if(Array.Exists(data.Factions.ToArray(), f => f == sbase.Faction))
                        {
                            if(Array.Exists(data.MovingTypes.ToArray(), a => a == sbase.MovingType))
                            {
                                sts.Add(sbase);
                            }
                        }
                    }
                }
            }

            // When no one qualifies, the skill finishes at once, before anything is hidden, so
            // nothing needs restoring.
            if (sts.Count <= 0)
            {
                    StartCoroutine(Next(SoldierAnimState.DirectedSkill_Finish));
                    yield break;
            }
            
            // Clears the caster's melee target and hides its collider, body and health bar while
            // the clone does the striking.
            _body.enemyComponent.NearAttackEnemy = null;
            
            _body.GetComponent<CircleCollider2D>().enabled = false;
            _body.SpineController.transform.parent.gameObject.SetActive(false);
            _body._hpShowComp?.gameObject.SetActive(false);
            
            // Looks up an object by name and hides its current child. hdc stays null when no such
            // object exists, and the restore step checks for that.
            var hdc = GameObject.Find("HuDun(Clone)")?.
                GetComponent<Worlds.Battle.Bullet.BulletDayNight>().Current.gameObject;
            hdc?.SetActive(false);
            int k = 0;
            GameObject  fenshen =null;
            EVLARO.Core.MonoSingleton<EVLARO.Core.AudioManagerSource>.I.PlayLoopSound(string
                .Format("SFX_Skill{0}_02", (int) ID));
            // Each pass either strikes one live soldier or drops one dead one. k counts strikes
            // only, and the check at the bottom ends the loop.
            while (k >= 0)
            {
                // Cycles through the list. With 3 soldiers, strikes k = 0..7 land on indices
                // 0,1,2,0,1,2,0,1.
                int m = 0;
                if (sts.Count > k)
                {
                    m = k;
                }
                else
                {
                    m = k % sts.Count;
                }
                if (!sts[m].IsDeath)
                {
                    // Buff 128 is held on the target only during the 0.45 s wait before the hit
                    // lands.
                    sts[m].buffManager.AddFromSoldier(_body, ID,128);
                    // The clone is created once, inactive, and its facing comes from the first
                    // struck soldier's flip. Later strikes reuse it without turning it.
                    if (fenshen == null)
                    {
                        fenshen = GameObject.Instantiate(
                            gFenshenPrefab, _world.Terrain.transform);
                        fenshen.SetActive(false);
                        fenshen.GetComponent<Worlds.Battle.Bullet.BulletDayNight>().Init();
                        fenshen.transform.localEulerAngles = new Vector3(0, sts[m].SpineController.CurrentAnimFlip ? 0 : 180, 0);
                    }
                    fenshen.SetActive(true);
                    // Placed 15 units below the struck soldier's position.
                    fenshen.transform.position = sts[m].transform.position+new Vector3(0, -15, 0);
                    // Random.Range with integer bounds excludes the upper bound, so FenShen_1,
                    // FenShen_2 or FenShen_3 plays.
                    fenshen.GetComponent<Worlds.Battle.Bullet.BulletDayNight>().Current.GetComponent<Animator>().Play(string.Format("FenShen_{0}",UnityEngine.Random.Range(1, 4)));
                    yield return new WaitForSeconds(0.45f);
                    sts[m].buffManager.Remove(128);
                    var attackData = new BulletAttackData();
                    attackData.Target = sts[m];
                    attackData.Skill = ID;
                    attackData.NightDamageReduction = false;
                    // Damage uses Damage1 with night damage reduction switched off. The config's
                    // first buff is applied right after.
                    attackData.SkillAttack(SkillConfig.Damage1);
                    sts[m].buffManager.AddFromSoldier(_body, ID, SkillConfig.BuffId[0]);
                    int z = k;
                    k = z+1;
                }
                else
                {
                    // A dead soldier is dropped without advancing k, so the same k then indexes
                    // the next soldier in the shortened list.
                    sts.Remove(sts[m]);
                }

                // Stops after 8 strikes or when every soldier has died. For example, 2 soldiers
                // still take 8 strikes in turn, 4 each, about 0.45 s apart. Everything hidden
                // earlier is restored, the loop sound is stopped and the clone is destroyed.
                if (sts.Count == 0 || k >= 8)
                {
                    EVLARO.Core.MonoSingleton<EVLARO.Core.AudioManagerSource>.I.StopLoopSound();
                    _body.SpineController.transform.parent.gameObject.SetActive(true);
                    _body.GetComponent<CircleCollider2D>().enabled = true;
                    _body._hpShowComp?.gameObject.SetActive(true);
                    hdc?.SetActive(true);
                    this.StartCoroutine(Next(SoldierAnimState.DirectedSkill_Finish));
                    GameObject.Destroy(fenshen);
                    yield break;
                }
                
            }
            
        }
        
    }
}

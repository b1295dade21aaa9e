/*
 * Summon-type skill that puts a shield on its own soldier and absorbs incoming damage until the
 * shield's HP is spent. The animation chain Ready, Charge, Cast, Finish runs through Next. The
 * SkillAttack frame event creates or re-shows the shield and resets its HP to SkillConfig.Life.
 * BeAttacked drains that HP and hides the shield through DisAway when it breaks. If the cooldown
 * is longer than KeepTime, Destory also hides the shield after KeepTime of world time.
 */
using EVLARO.Core;
using System;
using System.Collections;
using UnityEngine;
using Worlds.Battle.Bullet;

namespace Worlds.Battle
{
    public class JunHunHuTi : DirectedSkillComp
    {
        public GameObject huDunPrefab = null;

        private GameObject huDun = null;

        /// <summary>
        /// Replaced by SkillConfig.Life on each cast, so 800 applies only until the first cast.
        /// </summary>
        private float huDunHp = 800;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.Summon;
            Data.TriggerOnNoEnemy = true;
        }

        public override void LogicRun()
        {
            MonoSingleton<AudioManagerSource>.I.PlayAsync("VO_Skill1101_1");
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge));
        }

        private void Charge(SoldierAnimState state)
        {
            MonoSingleton<AudioManagerSource>.I.PlayAsync($"SFX_Skill{(int)ID}_01");
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Charge, Cast));
        }

        private void Cast(SoldierAnimState state)
        {
            _body.SpineController.OnFrameEvent = this.onFrameEvent;
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, Finish));
        }

        private void Finish(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Finish, null));
        }

        private void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            if (obj == SpineAnimFrameEventName.SkillAttack)
            {
                skillCasted = false;
                BulletAttackData attackData = CreateBulletAttackData(BallisticType.None);
                // Without attack data, no shield is created or refreshed.
                if (attackData == null) return;
                attackData.Target = _body;
                huDunHp = SkillConfig.Life;
                if (huDun == null)
                {
                    // Created once and parented to the soldier; later casts reuse it.
                    huDun = UnityEngine.Object.Instantiate(huDunPrefab, _body.transform);
                    Spine.Unity.BoneFollowerGraphic boneFollowerGraphic = huDun.GetComponent<Spine.Unity.BoneFollowerGraphic>();
                    boneFollowerGraphic.skeletonGraphic = _body.SpineController.Graphic;
                    boneFollowerGraphic.boneName = "Huduen";
                    // The shield tracks the bone's position but ignores its rotation and the
                    // skeleton flip.
                    boneFollowerGraphic.followBoneRotation = false;
                    boneFollowerGraphic.followSkeletonFlip = false;
                    huDun.GetComponent<BulletDayNight>()?.Init();
                }
                else
                {
                    huDun.SetActive(true);
                    huDun.GetComponent<BulletDayNight>()?.Current.GetComponent<Animator>().Play("HuDun_1");
                }

                // When Cd is no longer than KeepTime, no timed removal starts and the shield stays
                // up until broken.
                if (SkillConfig.Cd > SkillConfig.KeepTime)
                {
                    CoroutineHelper.Start(Destory());
                }
            }
        }

        private IEnumerator Destory()
        {
            float delay = SkillConfig.KeepTime;
            float startTime = _world.WorldTime;
            // Waits on world time rather than real time.
            while (_world.WorldTime - startTime < delay)
                yield return null;
            if (huDun == null)
            {
                yield break;
            }
            CoroutineHelper.Start(DisAway());
        }

        public override void BeAttacked(BulletAttackData attackData)
        {
            // Damage passes through unchanged while no shield is shown.
            if (huDun == null || !huDun.activeSelf)
                return;
            if (attackData.Hurt > huDunHp)
            {
                // Example with 800 HP: a 900 hit is fully absorbed and breaks the shield; a 1500
                // hit breaks it and 700 gets through; a 300 hit leaves 500 HP.
                if (attackData.Hurt <= 1000)
                {
                    attackData.Hurt = 0;
                }
                else
                    attackData.Hurt -= huDunHp;
                huDunHp = 0;
                CoroutineHelper.Start(DisAway());
            }
            else
            {
                huDunHp -= attackData.Hurt;
                attackData.Hurt = 0;
            }
        }

        private IEnumerator DisAway()
        {
            huDun.GetComponent<BulletDayNight>()?.Current.GetComponent<Animator>().Play("HuDun_2");
            // The break animation gets 0.3 seconds before the shield is hidden.
            yield return new WaitForSeconds(0.3f);
            huDun.SetActive(false);
        }

        private void OnDisable()
        {
            if (huDun != null)
            {
                UnityEngine.Object.Destroy(huDun);
            }
        }
    }
}

/*
 * One hit of the MoTuiGui skill. It rolls a damage tier, shows the matching variant under both the
 * day and night visuals, and moves to the skill's HurtBulletPos. It then parents itself to the
 * target and, after 0.3 seconds, deals the rolled damage once. Without a target it deals nothing
 * and removes itself after 3 seconds.
 */
using System.Collections;
using EVLARO.Core;
using UnityEngine;

namespace Worlds.Battle.Bullet
{
    public class MoTuiGuiAttack : BulletFX
    {
        private float Hurt = 0;
        public override void LogicStart()
        {
            GetHurt();
            var skillComp = (Worlds.Battle.MoTuiGui)AttackData.SkillComp;
            transform.position = skillComp.HurtBulletPos;
            StartCoroutine(WaitHurt());
        }
        void GetHurt()
        {
            // Integer Random.Range excludes its upper bound, so rate is 0 to 5 and picks one of
            // the variants under child 1 of Day and Night.
            int rate = UnityEngine.Random.Range(0, 6);
            var bulletData = GetComponent<BulletDayNight>();
            bulletData.Init();
            // 隐藏Day和Night中的子物体
            for (int i = 0; i < bulletData.Day.GetChild(1).childCount; i++)
            {
                bulletData.Day.GetChild(1).GetChild(i).gameObject.SetActive(false);
            }
            for (int i = 0; i < bulletData.Night.GetChild(1).childCount; i++)
            {
                bulletData.Night.GetChild(1).GetChild(i).gameObject.SetActive(false);
            }
            // 根据rate设置Day和Night中的子物体的active状态
            bulletData.Day.GetChild(1).GetChild(rate).gameObject.SetActive(true);
            bulletData.Night.GetChild(1).GetChild(rate).gameObject.SetActive(true);
            // Damage rises with the tier: Damage1 10 and rate 2 give 30.
            Hurt = AttackData.SkillConfig.Damage1 * (1 + rate);
        }
        IEnumerator WaitHurt()
        {
            if (AttackData.Target == null)
            {
                yield return new WaitForSeconds(3);
                Destroy(gameObject);
                yield break;
            }
            // Parenting keeps the effect moving with the target during the delay and afterwards.
            transform.SetParent(AttackData.Target.transform);
            yield return new WaitForSeconds(0.3f);
            new BulletAttackData
            {
                Skill = SkillNames.MoTuiGui,
                SkillComp = AttackData.SkillComp,
                Origin = AttackData.Origin,
                Target = AttackData.Target
            }.SkillAttack(Hurt);
            yield return new WaitForSeconds(3);
            Destroy(this.gameObject);
        }
    }
}

/*
 * Resolves the landing of this bullet. It runs the base attack and then the on-hit extras of any
 * of three skills the attacker owns, and it colours blood by the target through the FX creation
 * callback. LogicStart must come first to capture the colour and install ShowBlood. The miss type
 * and Hit flag decide the outcome everywhere: a miss applies nothing, draws no blood, and is
 * reported to the attacker's skill manager when the bullet is destroyed.
 */
using System.Collections;
using UnityEngine;
using EVLARO.Core;

namespace Worlds.Battle.Bullet
{
    public class QianKunYiZhi : BulletFX
    {
        /// <summary>
        /// Captured from the target's config at launch; it stays null when either the target or the
        /// config is null.
        /// </summary>
        string BloodColor;
        public override void LogicStart()
        {
            base.LogicStart();
            BloodColor = AttackData.Target?.Config?.BloodColor;
            // Set after base.LogicStart, so each FX created afterwards triggers ShowBlood.
            OnFXCreate = ShowBlood;
        }
        /// <summary>
        /// Each gate logs and returns: a non-normal miss type, a bullet that did not hit, a missing
        /// or dead target, or an FX without BulletBlood. Only when all pass is blood shown.
        /// </summary>
        void ShowBlood(FX fx)
        {
            if (AttackData.AttackTargetMissType != AttackTargetMissType.Normal)
            {
                Debug.Log("[Blood]!weatherHit");
                return;
            }
            if (!Hit)
            {
                //如果子弹被拦下了
                Debug.Log("[Blood]!Hit");
                return;
            }
            if (AttackData.Target == null || AttackData.Target.IsDeath) //如果战技攻击无法命中目标
            {
                Debug.Log("[Blood]AttackData.Target == null || AttackData.Target.IsDeath");
                return;
            }
            BulletBlood blood = fx.GetComponent<BulletBlood>();
            if (blood == null)
            {
                Debug.LogError("[Blood]BulletBlood == null");
                return;
            }
            blood.Show(BloodColor, AttackData.Target);
        }
        bool CheckSuiJiaAnJin()
        {
            SkillComp skill = AttackData.Origin.skillManager.Get(SkillNames.SuiJiaAnJin);
            if (skill != null)
            {
                return true;
            }
            return false;
        }
        bool CheckShengCaiYouDao()
        {
            SkillComp skill = AttackData.Origin.skillManager.Get(SkillNames.ShengCaiYouDao);
            if (skill != null)
            {
                return true;
            }
            return false;
        }
        bool CheckWeiFuBuRen()
        {
            SkillComp skill = AttackData.Origin.skillManager.Get(SkillNames.WeiFuBuRen);
            if (skill != null)
            {
                return true;
            }
            return false;
        }
        public override void Attack()
        {
            // Any non-normal miss type skips base.Attack and all extras and starts destruction
            // with fadeIn true.
            if (AttackData.AttackTargetMissType != AttackTargetMissType.Normal)
            {
                //如果没有命中目标，销毁自己
                StartCoroutine(Destory(true));
                return;
            }
            base.Attack();
            if (AttackData.Origin != null)
            {
                SoldierBase target = AttackData.Target;
                if (target != null)
                {
                    if (CheckSuiJiaAnJin())
                    {
                        // Uses only the first buff id of the SuiJiaAnJin config, adding a fresh
                        // buff or stacking the existing one.
                        int BuffId = AttackData.Origin.skillManager.Get(SkillNames.SuiJiaAnJin).SkillConfig.BuffId[0];
                        BuffBase buff = target.buffManager.GetBuffBase(BuffId);
                        if (buff == null)
                        {
                            buff = target.buffManager.AddFromSoldier(AttackData.Origin, SkillNames.SuiJiaAnJin, BuffId);
                            if (buff != null && buff.BuffId != null)
                            {
                                // A new buff immediately spends one count of Value2.
                                buff.BuffId.Value2 -= 1;
                            }
                        }
                        else
                        {
                            if (buff.BuffId.Value2 > 0)
                            {
                                // Value1 is treated as 30 - Value2 equal shares and grows by one
                                // share. Example: Value1 12 with Value2 26 gives n 4, per 3, a new
                                // Value1 of 15, and Value2 becomes 25. At Value2 0 it only syncs.
                                float n = 30 - buff.BuffId.Value2;
                                float per = buff.BuffId.Value1 / n;
                                n = n + 1;
                                buff.BuffId.Value1 = per * n;
                                buff.BuffId.Value2 -= 1;
                            }
                            buff = target.buffManager.SyncFromSoldier(AttackData.Origin, SkillNames.SuiJiaAnJin, BuffId);
                        }
                    }
                    if (CheckShengCaiYouDao())
                    {
                        ShengCaiYouDao skill = AttackData.Origin.skillManager.Get(SkillNames.ShengCaiYouDao) as ShengCaiYouDao;
                        skill.GetProBabilityGold(target);
                    }
                    if (CheckWeiFuBuRen())
                    {
                        WeiFuBuRen skill = AttackData.Origin.skillManager.Get(SkillNames.WeiFuBuRen) as WeiFuBuRen;
                        skill.AddSoldierBuffs(target);
                    }
                }
            }
        }

        /// <summary>
        /// Reports Weather for a non-normal miss type or PreditMiss for an unhit bullet, then runs
        /// the base destruction. A normal hit reports nothing.
        /// </summary>
        public override IEnumerator Destory(bool fadeIn)
        {
            if (AttackData.AttackTargetMissType != AttackTargetMissType.Normal)
            {
                AttackData.Origin.skillManager.AttackOtherMiss(AttackData, AttackTargetMissType.Weather);
            }
            else if (!Hit)
            {
                AttackData.Origin.skillManager.AttackOtherMiss(AttackData, AttackTargetMissType.PreditMiss);
            }
            yield return base.Destory(fadeIn);
        }
    }
}

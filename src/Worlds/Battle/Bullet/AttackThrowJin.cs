/*
 * Handles the hit of a thrown bullet. When it lands, it runs the base attack and then applies the
 * on-hit extras of three skills the attacker may own. It also draws blood in the target's colour
 * through the FX creation callback. LogicStart must run first, because it captures the colour and
 * installs ShowBlood. The miss type and the Hit flag gate Attack, ShowBlood and Destory alike, so
 * a missed shot gets no effects and no blood, and the miss is reported to the attacker's skill
 * manager on destruction.
 */
using System.Collections;
using UnityEngine;
using EVLARO.Core;

namespace Worlds.Battle.Bullet
{
    public class AttackThrowJin : BulletFX
    {
        /// <summary>
        /// Read from the target's config at launch; it stays null when the target or its config is
        /// null.
        /// </summary>
        string BloodColor;
        public override void LogicStart()
        {
            base.LogicStart();
            BloodColor = AttackData.Target?.Config?.BloodColor;
            // Installed after base.LogicStart, so ShowBlood runs for each FX the base creates from
            // then on.
            OnFXCreate = ShowBlood;
        }
        /// <summary>
        /// Shows blood only when four gates pass in order: the miss type is normal, the bullet
        /// really hit, the target exists and is alive, and the FX has a BulletBlood component. Each
        /// failed gate logs and returns.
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
            // A non-normal miss type skips base.Attack and every on-hit effect, and goes straight
            // to destruction with fadeIn true.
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
                        // Only the first buff id of the SuiJiaAnJin config is used: the target
                        // either gets a fresh buff or has its existing one stacked.
                        int BuffId = AttackData.Origin.skillManager.Get(SkillNames.SuiJiaAnJin).SkillConfig.BuffId[0];
                        BuffBase buff = target.buffManager.GetBuffBase(BuffId);
                        if (buff == null)
                        {
                            buff = target.buffManager.AddFromSoldier(AttackData.Origin, SkillNames.SuiJiaAnJin, BuffId);
                            if (buff != null && buff.BuffId != null)
                            {
                                // A freshly added buff uses up one count of Value2 at once.
                                buff.BuffId.Value2 -= 1;
                            }
                        }
                        else
                        {
                            if (buff.BuffId.Value2 > 0)
                            {
                                // Value1 is split into n = 30 - Value2 equal shares and one share
                                // is added. Example: Value1 10 with Value2 28 gives n 2, per 5, a
                                // new Value1 of 15, and Value2 falls to 27. Once Value2 reaches 0,
                                // the value stops growing but is still synced.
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
        /// Before the base destruction, reports Weather when the miss type is not normal, or
        /// PreditMiss when it was normal but Hit is false. A normal hit reports nothing.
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

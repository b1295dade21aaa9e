/*
 * Carries one attack from attacker to target and records its result. Setting Origin copies the
 * attacker's crit and hit flags. Setting Target copies the target's dodge and invincibility and
 * works out resistance from SkillConfig, so SkillComp or SkillConfig must be set before Target.
 * GeneralAttack rolls damage from Power, while SkillAttack takes a given amount. Both hand the
 * result to Target.BeAttacked and then check for a kill. CreateBullet spawns a projectile prefab
 * and gives it this object to carry to the target.
 */
using EVLARO.Core;
using System;
using UnityEngine;
using UnityEngine.Events;
using EVLARO.Play;
using UnityEngine.AddressableAssets;

namespace Worlds.Battle
{
    [Serializable]
    public class BulletAttackData
    {
        /// <summary>
        /// Taken from WorldBase.Current at construction, so an instance made outside a battle world
        /// holds null here and CreateBullet refuses to run.
        /// </summary>
        public BattleWorld World { get; private set; }

        //临时
        private SoldierBase origin;
        public SoldierBase Origin
        {
            get
            {
                return origin;
            }
            set
            {
                origin = value;
                // The values are copied now, so later changes to the attacker's Crit or AttackHit
                // do not reach this attack.
                if (origin != null)
                {
                    Crit = origin.Crit;
                    AttackHit = origin.AttackHit;
                }
            }
        }
        //临时
        public bool TagetIsFly;
        public bool ResistanceImmunity;
        public Vector3 PosOffset;

        [SerializeField]
        private SoldierBase target;
        public SoldierBase Target
        {
            get
            {
                return target;
            }
            set
            {
                target = value;
                if (target != null)
                {
                    // Dodge is copied only for physical skills. With no SkillConfig yet, or
                    // another damage type, dodge keeps its earlier value, false on a new instance.
                    if (SkillConfig != null && SkillConfig.DamageType == DamageType.Physics)
                    {
                        dodge = target.Dodge;
                    }
                    
                    invincible = target.Invincible;
                    // Resistance is worked out once here, with the SkillConfig of the moment.
                    // Changing SkillConfig later does not update it until Target is set again.
                    resistance = GetResistance();
                }
            }
        }
        public TowerBase TargetTower;

        //炮弹的弹道
        private BallisticType ballisticType;
        public BallisticType BallisticType
        {
            get
            {
                return ballisticType;
            }
            set
            {
                ballisticType = value;
            }
        }
        public Vector3 PredictPos { get; set; }
        public Vector3 StartPos { get; set; }

        public Action<BulletAttackData, GameObject> OnMoveEnd; //被闪避时办公桌不会调
        public float MoveTime; // 旋转的总时间
        private SkillComp skillComp;
        public float Gravity;
        public Vector2 Power;

        [Header("本次攻击，技能触发的攻击力加成 （百分比）")]
        public float PowerAddPercent; // 技能等级增加，天赋增加

        public SkillComp SkillComp
        {
            get
            {
                return skillComp;
            }
            set
            {
                skillComp = value;
                // The SkillComp must be non-null, and both SkillConfig and Skill are overwritten
                // from it.
                SkillConfig = skillComp.SkillConfig;
                Skill = skillComp.ID;
            }
        }

        public SkillConfig SkillConfig { get; set; }
        public SkillNames Skill { get; set; }
        [SerializeField]
        private float hurt;
        public float Hurt
        {
            get
            {
                return hurt;
            }
            set
            {
                hurt = value;
            }
        }
        [SerializeField]
        [Header("是否闪避")]
        private bool dodge;
        public bool Dodge
        {
            get
            {
                return dodge;
            }
        }

        [SerializeField]
        [Header("是否无敌")]
        private bool invincible;
        public bool Invincible
        {
            get
            {
                return invincible;
            }
        }
        [SerializeField]
        [Header("是否暴击")]
        private bool crit;

        public bool Crit
        {
            get
            {
                return crit;
            }
            private set
            {
                crit = value;
            }
        }

        private bool killed;

        //造成伤害（包括即死）
        public bool GetKilled
        {
            get
            {
                return killed;
            }
        }
        [SerializeField]
        [Header("抗性值")]
        private float resistance;

        public float Resistance
        {
            get
            {
                return resistance;
            }
        }
        [SerializeField]
        [Header("是减少命中")]
        private bool attackHit;

        public bool AttackHit
        {
            get
            {
                return attackHit;
            }
            private set
            {
                attackHit = value;
            }
        }


        /// <summary>
        /// Set to false whenever an attack is blocked.
        /// </summary>
        public bool NextCal = true; // 下个目标计算
        public Bullet.BulletBase Bullet;
        public BuffId BuffId;

        public BulletAttackData()
        {
            World = WorldBase.Current as BattleWorld;
        }

        public bool NightDamageReduction;
        public AttackTargetMissType AttackTargetMissType;

        private float GetResistance()
        {
            // Real damage and missing config or target give no resistance.
            if (SkillConfig == null) return 0;
            if (Target == null) return 0;
            if (SkillConfig.DamageType == DamageType.Real) return 0;
           
            //兵营抗魔免疫
            if (Target.TowerBase!=null&& Target.TowerBase.TowerType == TowerType.Barracks)
            {
                // Against a barracks tower with the Xiaofuning talent on, magic damage is resisted
                // by the physical armor value.
                if (World.BattleTalentConfig.Xiaofuning && SkillConfig.DamageType == DamageType.Magic)
                {
                    return Target.PhysicsArmor;
                }
            }
            
            //物理类, 抗性计算
            if (SkillConfig.DamageType == DamageType.Physics && Target.Config.ResistanceType == ResistanceType.Physics)
            {
                return Target.PhysicsArmor;
            }
            //魔法类, 抗性计算
            if (SkillConfig.DamageType == DamageType.Magic && Target.Config.ResistanceType == ResistanceType.Magic)
            {
                return Target.MagicArmor;
            }
            return 0;
        }


        //检查是否能攻击
        private bool CanAttack(bool checkOrigin = true)
        {
            // SkillAttack passes false here unless asked, so skill and area damage can land
            // without a living origin. GeneralAttack always checks the origin.
            if (checkOrigin)
            {
                if (Origin == null || Origin.IsDeath) return false;
            }
            //检查目标是否死亡
            if (Target == null || Target.IsDeath) return false;

            //不能打免疫击杀的目标
            if (Target.buffManager.HaveBuff(BuffType.KillImmunity)) return false;

            return true;
        }

        public void GeneralAttack()
        {
            if (Target == null) return;
            string msg = "";
            bool canAttack = true;
            // Checks run in this order, and the first failure decides the reason. Only dodge and
            // reduced hit report a miss to the origin's skill manager, and those two branches need
            // Origin to be non-null.
            if (!CanAttack()) { canAttack = false; msg = "不能攻击"; }
            else if (Invincible) { canAttack = false; msg = "目标无敌"; }
            else if (Dodge) { canAttack = false; msg = "目标闪避"; Origin.skillManager.AttackOtherMiss(this, AttackTargetMissType.TargetDodge); }
            else if (AttackHit) { canAttack = false; msg = "目标减少命中"; Origin.skillManager.AttackOtherMiss(this, AttackTargetMissType.PassiveMiss); }
            string attackDetail = string.Format("[{0}攻击{1}], 技能ID:{2}, 技能等级:{3}", Origin?.SoldierIndex, Target?.SoldierIndex, SkillConfig?.ID, SkillConfig?.Level);
            if (!canAttack)
            {
                Hurt = 0;
                NextCal = false;
                Debug.Log(attackDetail + ", 不造成伤害, 原因:" + msg);
                return;
            }
            // The hero bonus below is added after Compute, so resistance and vulnerability do not
            // scale it.
            Hurt = Compute();

            if (GlobalConfig.HeroConfigs.ContainsKey(Origin.Config.SoldierType))
            {
                Vector3 BanshenShengjian = World.BattleTalentConfig.Hero_BanShenShengJian;
                
                // Vector layout: x is the chance, y is the fraction of the target's MaxHP, z is
                // the cap. With (0.1, 0.05, 200), a 10% roll adds 50 against MaxHP 1000, and 200
                // rather than 250 against MaxHP 5000.
                if(BanshenShengjian.x > UnityEngine.Random.Range(0f,1f))
                {
                    Hurt += Mathf.Clamp(BanshenShengjian.y * Target.MaxHP, 0 ,BanshenShengjian.z);
                    Debug.Log("[FG] 半神圣剑");
                }

                var heroTalents = World.BattleTalentConfig.HeroAttackBuff;
                if (heroTalents != null)
                {
                    foreach (var talentID in heroTalents)
                    {
                        // Hero talent buffs are added to the target before the damage check, so
                        // they land even when Hurt turns out to be zero.
                        Target.buffManager.AddFromSoldier(Origin, SkillNames.MeleeAttack_Defender, talentID);
                    }
                }
            }

            // A zero or negative result returns before BeAttacked, so the target gets no hit event
            // and no death check runs.
            if (Hurt <= 0)
            {
                Debug.Log(attackDetail + $", 不造成伤害, 伤害值:{Hurt}");
                return;
            }

            // Crit on a normal attack is ×1.5 and is applied after Compute, so 20 becomes 30 even
            // after CeilToInt.
            if (Crit)
                Hurt *= 1.5f;

            Origin.skillManager.BeforeAttackOther(this);

            Target.BeAttacked(this);

            AttackEnd();
        }

        public void SkillAttack(float damage, bool ignoreDoge = false, bool triggerCrit = false, bool checkOrigin = false)
        {
            if (Target == null)
            {
                Debug.LogWarning("攻击目标对象为空");
                return;
            }

            //检查是否可以攻击
            if (CanAttack(checkOrigin) == false || Invincible || (ignoreDoge == false && Dodge))
            {
                Hurt = 0;
                NextCal = false;
            }
            else
            {
                Hurt = damage;
                // Crit here doubles damage, and only when the caller asks for it.
                if (triggerCrit && Crit)
                    Hurt *= 2;
            }

            if (Target.Vulnerable > 0)
            {
                // Vulnerability is applied here on top of the given damage. A base of 100 with
                // crit and Vulnerable 0.2 gives 100 × 2 × 1.2 = 240.
                Hurt *= 1f + Target.Vulnerable;
            }

            Target.BeAttacked(this);

            AttackEnd();
        }

        /// <summary>
        /// Reuses Hurt as the heal amount and runs none of the attack checks. Target must be
        /// non-null.
        /// </summary>
        public void Cure(float value)
        {
            Hurt = value;
            Target.Cure(this);
        }

        private void AttackEnd()
        {
            // Death is handled only when HP is exactly 0. Both the origin's on-kill hook and the
            // target's OnDeath receive this data.
            if (Target.HP == 0)
            {
                Origin?.skillManager.OnAttackOtherDeath(this);
                Target.OnDeath(this);
            }
        }

        private bool IsGeneralAttack
        {
            get
            {
                if (SkillConfig != null)
                {
                    if (SkillConfig.DamageType == DamageType.Physics || SkillConfig.DamageType == DamageType.Magic)
                        return true;
                }
                return false;
            }
        }

        private int Compute()
        {
            float damage;
            if (IsGeneralAttack)
            {
                // Equal bounds give a fixed value. Offensive attackers roll the full range.
                // Everyone else rolls the upper half, so (10, 20) gives 15 to 20. Unequal bounds
                // need Origin to be non-null.
                if (Power.x == Power.y)
                    damage = Power.x;
                else if (Origin.Faction == Faction.Offensive)
                    damage = UnityEngine.Random.Range(Power.x, Power.y);
                else
                    damage = UnityEngine.Random.Range((Power.x + Power.y) / 2, Power.y);
                if (!ResistanceImmunity)
                    damage *= 1f - Mathf.Clamp01(Resistance);
            }
            else
            {
                damage = Power.x;
            }

            //因技能等级，增加的伤害百分比
            if (PowerAddPercent > 0)
            {
                // PowerAddPercent multiplies the damage directly, so 1.2 gives ×1.2. Zero or
                // negative values leave damage unchanged.
                damage = damage * PowerAddPercent;
            }

            //易伤计算
            if (Target.Vulnerable > 0f)
            {
                damage *= 1f + Target.Vulnerable;
            }

            // Rounded up, so the earlier 12.6 with Vulnerable 0.5 becomes 18.9 and then 19.
            return Mathf.CeilToInt(damage);
        }

        public void CreateBullet(Transform prt = null, bool IsKill = false, string bulletName = null, bool ReFindEnemy = true)
        {
            if (SkillConfig == null) return;
            if (World == null)
            {
                Debug.Log("[CreateBullet]创建失败,World == null");
                return;
            }

            GameObject bulletPrefab = null;
            try
            {
                // Loads synchronously by address "OrbitPart/<name>.prefab", using bulletName if
                // given and SkillConfig.BulletName otherwise. The bullet is parented to prt or to
                // the battle terrain. A failed load is logged and leads to the null check below.
                bulletPrefab = Addressables.InstantiateAsync($"OrbitPart/{(bulletName == null ? SkillConfig.BulletName : bulletName)}.prefab", prt == null ? World.Terrain.transform : prt).WaitForCompletion();
            }
            catch (Exception ex)
            {
                Debug.LogError($"[CreateBullet]子弹预制体[{SkillConfig.BulletName}]初始失败, {ex}");
            }

            if (bulletPrefab == null)
            {
                Debug.Log("[CreateBullet]创建失败,BulletName:" + SkillConfig.BulletName + ".");
                return;
            }
            setBulletName(bulletPrefab);
            Bullet = bulletPrefab.GetComponent<Bullet.BulletBase>();
            if (Bullet == null)
            {
                Debug.Log("[CreateBullet]Bullet == null");
                return;
            }
            if (!ReFindEnemy)
            {
                // This can only turn re-finding off. Passing true leaves the prefab's own setting.
                Bullet.ReFindEnemy = false;
            }
            //如果直接击杀, 通过是非关联性子弹
            killed = IsKill;
            Bullet.prtTransform = prt;
            // AttackData must be assigned before LogicStart so the bullet starts with this
            // attack's data.
            Bullet.AttackData = this;
            Bullet.LogicStart();
        }

        private void setBulletName(GameObject bulletObj)
        {
            if (Origin != null)
            {
                switch (Origin.Faction)
                {
                    case Faction.Offensive:
                        // The prefix marks the attacker's faction. The shared BullteIndex counter
                        // goes up for each named bullet, except in the default faction case, where
                        // the name and counter stay unchanged.
                        bulletObj.name = $"➳_{Skill}_{Origin?.SoldierIndex}_{OrbitPartOutput.BullteIndex++}";
                        break;
                    case Faction.Defender:
                    case Faction.Other:
                        bulletObj.name = $"➸_{Skill}_{Origin?.SoldierIndex}_{OrbitPartOutput.BullteIndex++}";
                        break;
                    default:
                        break;
                }
            }
            else
            {
                bulletObj.name = $"➴_{Skill}_{-1}_{OrbitPartOutput.BullteIndex++}";
            }
        }

        /// <summary>
        /// 目标是否在警戒区(不在返回自动锁定距离)
        /// </summary>
        public bool TargetInAlertArea
        {
            get
            {
                if (SkillComp == null)
                {
                    return false;
                }
                if (SkillComp.alertComponent == null)
                {
                    return false;
                }

                if (Target == null || Target.IsDeath)
                    return false;

                // Delegates to the skill's alert component. Missing components or a dead target
                // count as out of range.
                return SkillComp.alertComponent.InRange(Target);
            }
        }

        public void ReFindEnemy()
        {
            if (SkillComp == null) return;
            var e = SkillComp.FindEnemy();
            // The new enemy is written to both the skill and this attack. Going through the Target
            // setter recomputes dodge, invincibility and resistance, unless FindEnemy returns
            // null, which keeps the old values.
            SkillComp.Target = e;
            Target = e;
        }

        //子弹飞行中获取单位的位置
        public Vector3 GetTargetAttackedPos()
        {
            if (Target != null && !Target.IsDeath)
            {
                return Target.GetAttackedPos();
            }
            // Once the target is gone or dead, the bullet flies toward the last predicted point
            // plus PosOffset.
            return PredictPos + PosOffset;
        }

        public Vector3 GetTargetPos()
        {
            if (Target != null && !Target.IsDeath)
            {
                return Target.LocalPos;
            }
            return PredictPos + PosOffset;
        }

        public void RandPreditPosOnMiss()
        {
            // Pulls PredictPos back toward StartPos by a random amount between min(10, d) and
            // min(30, d), where d is the distance between them. At d = 50 this is 10 to 30, at d =
            // 20 it is 10 to 20, and at d = 5 it is exactly 5, which lands on StartPos. If the two
            // points are equal, the direction is zero and nothing moves.
            Vector3 curTargetPos = PredictPos;
			var dir = (curTargetPos - StartPos).normalized;
			var curAttackDistance = (curTargetPos - StartPos).magnitude;
			var min = Mathf.Min(10, curAttackDistance);
			var max = Mathf.Min(30, curAttackDistance);
			var random = UnityEngine.Random.Range(min, max);
			PredictPos -= dir * random;
        }
    }
}

/*
 * Keeps the list of buffs on one soldier and runs each started buff every frame while the
 * soldier's world exists and is not paused. The add paths share a gate: nothing is added when the
 * soldier is dead, when the config id is unknown, or when a Dizziness buff targets a soldier whose
 * LifeLevel is 10 or more. All but AddFromTalent2 and AddFromNight also refuse while a DotDebuff
 * is present. CreateBuff appends each new buff and calls OnBuffChange, which raises refresh flags
 * on the soldier; every Remove overload ends in Remove(BuffBase), so the same flags are raised on
 * removal. The query methods sum values or look buffs up by type or id.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Worlds.Battle
{
    public class BuffManager : MonoBehaviour
    {
        /// <summary>
        /// Owner of this manager; GetBuffConfig, the Dizziness gate and OnBuffChange all read or
        /// set its state, so it must be assigned before any add call.
        /// </summary>
        public SoldierBase soldier;
        /// <summary>
        /// Kept in insertion order, so every Find-based lookup below returns the earliest-added
        /// match.
        /// </summary>
        [SerializeField, Header("buff列表")]
        private List<BuffBase> buffList = new List<BuffBase>();

        private void Update ()
        {
            // Without a world, or while the game is paused, no buff runs this frame.
            if (null == soldier.World || soldier.World.GamePause)
            {
                return;
            }

            for (int i = 0; i < buffList.Count; i++)
            {
                BuffBase b = buffList[i];
                // Buffs whose startAt is still exactly 0 are skipped but stay in the list.
                if (b.startAt == 0f)
                {
                    continue;
                }
                b.TryRun();
            }
        }

        public BuffBase AddFromSoldier(SoldierBase fromSoldier, SkillNames skillId, int id)
        {
            // A DotDebuff on the soldier blocks every buff from this path, including another
            // DotDebuff.
            if (HaveBuff(BuffType.DotDebuff))
            {
                return null;
            }

            BuffId buffId = GetBuffConfig(id);
            if (null == buffId)
            {
                return null;
            }
            // Soldiers with LifeLevel 10 or higher ignore Dizziness: LifeLevel 10 rejects it, 9
            // accepts it.
            if (buffId.Type == BuffType.Dizziness && soldier.Config.LifeLevel >=10)
            {
                return null;
            }

            //删除同类buff
            List<BuffBase> buffBases = buffList.FindAll(s => s.BuffId.ID == buffId.ID && 
                null != s.fromSoldier && s.fromSoldier.SoldierIndex == fromSoldier.SoldierIndex && s.skillId == skillId);
            // Matches on the same config ID, the same source SoldierIndex and the same skill, so
            // one soldier and skill keep at most one copy; buffs with that ID from towers or
            // talents are untouched.
            foreach(BuffBase b in buffBases)
            {
                Remove(b);
            }

            // CreateBuff has already listed the buff and called OnBuffChange before the source and
            // skill are set here; Init runs only after both are assigned.
            BuffBase buff = CreateBuff(buffId);
            buff.fromSoldier = fromSoldier;
            buff.skillId = skillId;
            buff.Init();
            return buff;
        }

        /// <summary>
        /// Unlike AddFromSoldier, a matching buff is re-initialised in place and keeps its list
        /// position; a new one is created only when none matches.
        /// </summary>
        public BuffBase SyncFromSoldier(SoldierBase fromSoldier, SkillNames skillId, int id)
        {
            if (HaveBuff(BuffType.DotDebuff))
            {
                return null;
            }

            BuffId buffId = GetBuffConfig(id);
            if (null == buffId)
            {
                return null;
            }
            if (buffId.Type == BuffType.Dizziness && soldier.Config.LifeLevel >= 10)
            {
                return null;
            }

            BuffBase buff = buffList.Find(s => s.BuffId.ID == buffId.ID && null != s.fromSoldier && s.fromSoldier.SoldierIndex == fromSoldier.SoldierIndex && s.skillId == skillId);
            if (null == buff)
            {
                buff = CreateBuff(buffId);
                buff.fromSoldier = fromSoldier;
                buff.skillId = skillId;
            }
            // A reused buff goes through Init again without OnBuffChange, so no refresh flag is
            // raised for it.
            buff.Init();
            return buff;
        }

        /// <summary>
        /// Same gates as AddFromSoldier, but old copies are found by buff Type rather than config
        /// ID: a tower's new buff removes any buff of the same type that this tower gave with the
        /// same skill, even one with a different ID.
        /// </summary>
        public BuffBase AddFromTower(TowerBase fromTower, SkillNames skillId, int id)
        {
            if (HaveBuff(BuffType.DotDebuff))
            {
                return null;
            }

            BuffId buffId = GetBuffConfig(id);
            if (null == buffId)
            {
                return null;
            }
            if (buffId.Type == BuffType.Dizziness && soldier.Config.LifeLevel >= 10)
            {
                return null;
            }

            //删除同类buff
            List<BuffBase> buffBases = buffList.FindAll(s => s.BuffId.Type == buffId.Type && 
                null != s.fromTower && s.fromTower.TowerIndex == fromTower.TowerIndex && s.skillId == skillId);
            foreach (BuffBase b in buffBases)
            {
                Remove(b);
            }

            BuffBase buff = CreateBuff(buffId);
            buff.fromTower = fromTower;
            buff.skillId = skillId;
            buff.Init();
            return buff;
        }

        /// <summary>
        /// Talent buffs are keyed only by config ID and the FromTalent flag, so a repeated call
        /// re-initialises the existing talent buff instead of stacking another.
        /// </summary>
        public BuffBase AddFromTalent(int id)
        {
            if (HaveBuff(BuffType.DotDebuff))
            {
                return null;
            }
            // An id of 0 returns null before the config lookup, so no missing-config error is
            // logged for it.
            if (id == 0)
            {
                return null;
            }
            BuffId buffId = GetBuffConfig(id);
            if (null == buffId)
            {
                return null;
            }
            if (buffId.Type == BuffType.Dizziness && soldier.Config.LifeLevel >= 10)
            {
                return null;
            }

            BuffBase buff = buffList.Find(s => s.BuffId.ID == buffId.ID && s.FromTalent);
            if (null == buff)
            {
                buff = CreateBuff(buffId);
                buff.FromTalent = true;
            }
            buff.Init();
            return buff;
        }

        /// <summary>
        /// Has no DotDebuff gate and no reuse: each call appends a new talent buff, so repeated
        /// calls stack copies with the same ID.
        /// </summary>
        public BuffBase AddFromTalent2(int id)
        {
            if (id == 0)
            {
                return null;
            }
            BuffId buffId = GetBuffConfig(id);
            if (null == buffId)
            {
                return null;
            }
            if (buffId.Type == BuffType.Dizziness && soldier.Config.LifeLevel >=10)
            {
                return null;
            }

            BuffBase buff = CreateBuff(buffId);
            buff.FromTalent = true;
            buff.Init();
            return buff;
        }

        /// <summary>
        /// Skips the DotDebuff gate and reuses any buff with the same config ID, whatever its
        /// source.
        /// </summary>
        public BuffBase AddFromNight(int id)
        {
            if (id == 0)
            {
                return null;
            }
            BuffId buffId = GetBuffConfig(id);
            if (null == buffId)
            {
                return null;
            }
            if (buffId.Type == BuffType.Dizziness && soldier.Config.LifeLevel >=10)
            {
                return null;
            }

            BuffBase buff = buffList.Find(s => s.BuffId.ID == buffId.ID);
            if (null == buff)
            {
                buff = CreateBuff(buffId);
            }
            buff.Init();
            return buff;
        }

        /// <summary>
        /// Only BuffType.Injured gets the Injured subclass; every other type uses BuffBase.
        /// </summary>
        private BuffBase CreateBuff(BuffId buffId)
        {
            BuffBase buff = null;
            if (buffId.Type == BuffType.Injured)
            {
                buff = new Injured();
            }
            else
            {
                buff = new BuffBase();
            }
            if (null == buff)
            {
                return null;
            }

            buff.manager = this;
            buff.BuffId = buffId;

            buffList.Add(buff);
            OnBuffChange(buff);
            
            return buff;
        }

        // 获取buff配置
        private BuffId GetBuffConfig(int id)
        {
            // A dead soldier gets no config, so no add path gives it a buff, and nothing is
            // logged.
            if (soldier.IsDeath)
            {
                return null;
            }
            if (!GlobalConfig.BuffIds.ContainsKey(id))
            {
                Debug.LogError(string.Format("[AddFromSoldier]Buff的配置丢失, id:{0}", id));
                return null;
            }

            return GlobalConfig.BuffIds[id].Clone() as BuffId;
        }

        /// <summary>
        /// Called on both add and removal; types not listed here do nothing.
        /// </summary>
        private void OnBuffChange(BuffBase buff, bool IsRemove = false)
        {
            BuffType type = buff.BuffId.Type;
            // 攻击范围改变
            if (type == BuffType.AttackRange || type == BuffType.AttackRange2)
            {
                // skillManager may be null, hence the null-conditional call.
                soldier.skillManager?.OnAttakRangeChange();
            }
            // 移动速度改变
            else if (type == BuffType.Velocity_Plus || type == BuffType.Velocity_Subtract)
            {
                soldier.RefreshMoveVelocity = true;
            }
            // 禁锢改变
            else if (type == BuffType.Imprison)
            {
                soldier.RefreshIsImprison = true;
            }
            // 眩晕改变
            else if (type == BuffType.Dizziness)
            {
                soldier.RefreshIsDizz = true;
            }
            else if (type == BuffType.Invisible)
            {
                // Only removing an Invisible buff turns the soldier's CircleCollider2D off and on
                // again, which makes Unity register the collider anew with physics.
                if (IsRemove)
                {
                    CircleCollider2D c2d = soldier.gameObject.GetComponent<CircleCollider2D>();
                    c2d.enabled = false;
                    c2d.enabled = true;
                }
            }
        }

        /// <summary>
        /// Every other Remove overload ends here: the buff leaves the list, its obj is destroyed
        /// and OnBuffChange runs with IsRemove true.
        /// </summary>
        public void Remove(BuffBase buff)
        {
            buffList.Remove(buff);
            UnityEngine.Object.Destroy(buff.obj);
            OnBuffChange(buff, true);
            buff = null;
        }

        public void Remove(int id)
        {
            // Removes only the earliest buff with this config ID; later ones stay.
            BuffBase buff = buffList.Find(b => b.BuffId.ID == id);
            if (null == buff)
            {
                return;
            }

            Remove(buff);
        }

        public void Remove(BuffType buffType)
        {
            // Walks backwards because Remove shrinks the list; a forward loop would skip the
            // element after each removal.
            for (int i = buffList.Count - 1; i >= 0; i--)
            {
                BuffBase buff = buffList[i];
                if (buff.BuffId.Type == buffType)
                {
                    Remove(buff);
                }
            }
        }

        public void Remove(SoldierBase fromSoldier)
        {
            for (int i = buffList.Count - 1; i >= 0; i--)
            {
                BuffBase buff = buffList[i];
                // Compares by SoldierIndex rather than by reference; buffs with no source soldier
                // are skipped. The loop runs backwards for the same reason as above.
                if (null != buff.fromSoldier && buff.fromSoldier.SoldierIndex == fromSoldier.SoldierIndex)
                {
                    Remove(buff);
                }
            }
        }

        public void Remove(TowerBase fromTower)
        {
            for (int i = buffList.Count - 1; i >= 0; i--)
            {
                BuffBase buff = buffList[i];
                if (null != buff.fromTower && buff.fromTower.TowerIndex == fromTower.TowerIndex)
                {
                    Remove(buff);
                }
            }
        }

        public float BuffIncrease(BuffType buffType)
        {
            float increase = 0f;
            // Sums Value1 over all buffs of the type, and returns 0 when there are none; for
            // example two matching buffs with Value1 5 and 3 give 8.
            buffList.ForEach(b => { if (b.BuffId.Type == buffType) increase += b.BuffId.Value1; });
            return increase;
        }

        public Vector2 BuffIncrease2(BuffType buffType)
        {
            Vector2 increase = Vector2.zero;
            // Value1 and Value2 are summed separately into x and y; the result is the zero vector
            // when nothing matches.
            buffList.ForEach(b => { if (b.BuffId.Type == buffType) { increase.x += b.BuffId.Value1; increase.y += b.BuffId.Value2; } });
            return increase;
        }

        public bool HaveBuff(BuffType buffType)
        {
            return null != buffList.Find(b => b.BuffId.Type == buffType);
        }

        public bool HaveBuffId(int id)
        {
            return null != buffList.Find(b => b.BuffId.ID == id);
        }

        public BuffBase GetBuffBase(int buffId)
        {
            // Returns null when no buff has this id.
            return buffList.Find(b => b.BuffId.ID == buffId);
        }
    }
}

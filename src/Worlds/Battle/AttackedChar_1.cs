/*
 * Turns combat events into battle messenger broadcasts that carry a world position. It reports
 * kills by archer and caster towers, with two caster soldier types given their own messages. It
 * also reports damaging hits from barracks towers and misses against live targets. Critical hits
 * are reported too, split between the Archer1Attack skill and every other skill. It does not auto
 * run and works only through these hooks.
 */
using UnityEngine;
//【統一全局音效】攻城塔类技能
namespace Worlds.Battle {
    public class AttackedChar_1 : SkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            // Lets the hooks fire while imprisoned and silences the missing-config warning.
            Data.TriggerOnImprison = true;
            Data.WarnOnLoseConfig = false;
            Data.AutoRun = false;
        }
        //攻击其他人死亡
        public override void OnAttackOtherDeath(BulletAttackData attackData)
        {
            OnTowerAttackOtherDeath(attackData);
        }

        void OnTowerAttackOtherDeath(BulletAttackData attackData)
        {
            // Only kills whose origin belongs to a tower are reported; tower types other than
            // archer and caster broadcast nothing.
            if (attackData.Origin == null || attackData.Origin.TowerBase == null)
            {
                return;
            }

            TowerType towerType = attackData.Origin.TowerBase.TowerType;
            // Reads the dead target's position, so Target must still be set when this hook runs.
            Vector3 pos = attackData.Target.transform.position;
            switch (towerType)
            {
                case TowerType.Archer:
                    _world.Messenger.Broadcast(BattleWorldMsgID.ArcherTowerKill, pos);
                    break;
                case TowerType.Caster:
                    // Caster kills compare the origin's SoldierType against two exact strings; any
                    // other caster sends CasterTowerKill.
                    string SoldierType = attackData.Origin.Config.SoldierType;
                    if (SoldierType == "终南天师")
                    {
                        _world.Messenger.Broadcast(BattleWorldMsgID.ZhongNanTianShi, pos);
                    }
                    else if (SoldierType == "大魔导师")
                    {
                        _world.Messenger.Broadcast(BattleWorldMsgID.DaMoDaoShi, pos);
                    }
                    else
                    {
                        _world.Messenger.Broadcast(BattleWorldMsgID.CasterTowerKill, pos);
                    }
                    break;

            }
        }

        public override void BeforeAttackOther(BulletAttackData attackData)
        {
            // Ignores hits with no positive hurt and origins without a tower.
            if (attackData.Hurt <= 0f)
            {
                return;
            }

            if (attackData.Origin == null || attackData.Origin.TowerBase == null)
            {
                return;
            }

            if (attackData.Origin.TowerBase.TowerType == TowerType.Barracks)
            {
                // Barracks messages use the attacker's spine position, not the target's.
                _world.Messenger.Broadcast(BattleWorldMsgID.BarracksTowerAttack, attackData.Origin.SpineController.transform.position);
            }
        }

        public override void AttackOtherMiss(BulletAttackData attackData, AttackTargetMissType type)
        {
            // Misses against a null or dead target send no message.
            if(attackData.Target==null || attackData.Target.IsDeath)
            {
                return;
            }
            _world.Messenger.Broadcast(BattleWorldMsgID.AttackOtherMiss, attackData.Target.transform.position);
        }

        #region 被其他人攻击
        public override void BeAttacked(BulletAttackData attackData)
        {
            Crit(attackData);
        }

        void Crit(BulletAttackData attackData)
        {
            //暴击
            if (!attackData.Crit)
            {
                return;
            }
            // Only crits reach here; Archer1Attack crits get ArcherCrit and every other skill
            // shares OtherCrit.
            if (attackData.Skill == SkillNames.Archer1Attack)
            {
                _world.Messenger.Broadcast(BattleWorldMsgID.ArcherCrit, attackData.Target.transform.position);
            }
            else
            {
                _world.Messenger.Broadcast(BattleWorldMsgID.OtherCrit, attackData.Target.transform.position);
            }
        }
        #endregion
    }
}

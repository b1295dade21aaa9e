/*
 * Rewinds the owner's HP when it falls low, using a rolling history of HP kept once per whole
 * second. OnLevelChange makes the buffer SkillConfig.Damage2 entries long and fills it with MaxHP.
 * Update then shifts the buffer left once per whole second of world time and appends the current
 * HP. As a result, _hpRecord[0] holds the HP from about Damage2 seconds earlier. CanRun fires when
 * the HP fraction is in (0, Damage1], and LogicRun restores that oldest value and stops at once.
 */
using System;
using EVLARO.Core;
using UnityEngine;

namespace Worlds.Battle
{
    public class Hero_YueGuangBaoHe : SkillComp
    {
        float[] _hpRecord;
        int _lastSecond;
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.TriggerOnNoEnemy = true;
            Data.AttackType = SkillAttackType.Summon;
            Data.TriggerOnMove = true;
        }

        public override void OnLevelChange()
        {
            base.OnLevelChange();

            // Damage2 is used as the number of seconds of history; a value of 3 gives three slots.
            _hpRecord = new float[NumberHelper.ToInt32(SkillConfig.Damage2)];
            for (int i = 0; i < _hpRecord.Length; i++)
            {
                _hpRecord[i] = _body.MaxHP;
                _lastSecond = (int)_world.WorldTime;
            }
        }

        void Update()
        {
            if (_hpRecord == null || _hpRecord.Length == 0)
                return;
            int currentSecond = (int)_world.WorldTime;
            if (currentSecond == _lastSecond)
                return;
            _lastSecond = currentSecond;
            // The shift drops the oldest entry, so [a, b, c] becomes [b, c, HP].
            Array.Copy(_hpRecord, 1, _hpRecord, 0, _hpRecord.Length - 1);
            _hpRecord[_hpRecord.Length - 1] = _body.HP;
        }

        public override bool CanRun()
        {
            // For example, MaxHP 1000, HP 200 and Damage1 0.3 give 0.2, which is within range and
            // runs. HP 0 is excluded, so a dead body does not rewind.
            float hpPercent = _body.HP / _body.MaxHP;
            if (hpPercent > 0 && hpPercent <= SkillConfig.Damage1)
                return true;
            return false;
        }

        public override void LogicRun()
        {
            base.LogicRun();
            // This reads the oldest slot and needs OnLevelChange to have built a non-empty buffer.
            _body.HP = _hpRecord[0];
            StopSkill(false);
        }

        public override void BeAttacked(BulletAttackData attackData)
        {
            base.BeAttacked(attackData);
        }
    }
}

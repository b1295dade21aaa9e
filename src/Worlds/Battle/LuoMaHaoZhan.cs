/*
 * Gives the soldier the config's buffs while its HP is below half of MaxHP. CanRun lets the skill
 * start once HP drops below that line. LogicRun applies the buffs and plays the directed-skill
 * animation chain, and the checkHPVal coroutine removes the buffs when HP climbs back. _buffSet
 * and _oldBuffIds record whether buffs are on and which ids to remove, so OnDisable and
 * OnLevelChange can clean them up or swap them.
 */
using System.Collections;
using System.Collections.Generic;
using EVLARO.Core;
using UnityEngine;
using Image = UnityEngine.UI.Image;

namespace Worlds.Battle
{
    //萝马 - 浩瀚领军 自动BUFF
    public class LuoMaHaoZhan : DirectedSkillComp
    {
        /// <summary>
        /// Fraction of MaxHP below which the buffs apply.
        /// </summary>
        public const float THRESHOLD = 0.5f;
        private List<int> _oldBuffIds = new List<int>();
        private bool _buffSet;

        public override void ResetConfig(SoldierBase body, BattleWorld world,
            SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AutoRun = true;
            Data.AttackType = SkillAttackType.Summon;
            Data.Order = 10;
            Data.TriggerOnNoEnemy = true;
        }

        public override bool CanRun()
        {
            var threshold = _body.MaxHP * THRESHOLD;
            // Example: MaxHP 1000 gives a threshold of 500, so HP 480 starts the skill as long as
            // no buff is active.
            return !_buffSet && _body.HP < threshold;
        }

        void addBuff()
        {
            var threshold = _body.MaxHP * THRESHOLD;
            _buffSet = true;
            // _buffSet is set before the coroutine starts, so CanRun returns false while the buffs
            // are on.
            StartCoroutine(checkHPVal(threshold));
        }

        IEnumerator checkHPVal(float threshold)
        {
            // Keeps the ids that were added, and these are the ids removed later.
            _oldBuffIds = SkillConfig.BuffId;
            foreach (var id in _oldBuffIds)
            {
                var buff = _body.buffManager.AddFromTower(_body.TowerBase, ID, id);
                // Buffs with a visual object have it moved under the soldier at sibling index 0.
                if (buff.obj)
                {
                    buff.obj.transform.parent = _body.transform;
                    buff.obj.transform.SetSiblingIndex(0);
                }
            }

            // The threshold was fixed when the buffs were added, so a later MaxHP change does not
            // move it; HP is polled once per frame.
            while (_body.HP < threshold)
            {
                yield return null;
            }

            foreach (var id in _oldBuffIds)
            {
                _body.buffManager.Remove(id);
            }

            _buffSet = false;
        }

        void OnDisable()
        {
            // Removes buffs that are still on when the component is disabled.
            if (_buffSet)
            {
                foreach (var id in _oldBuffIds)
                {
                    _body.buffManager.Remove(id);
                }
            }
        }

        public override void OnLevelChange()
        {
            base.OnLevelChange();
            // Active buffs are replaced by the new level's list; the new ones are added without
            // moving their objects.
            if (_buffSet)
            {
                foreach (var id in _oldBuffIds)
                {
                    _body.buffManager.Remove(id);
                }

                _oldBuffIds = SkillConfig.BuffId;
                foreach (var id in _oldBuffIds)
                {
                    _body.buffManager.AddFromTower(_body.TowerBase, ID, id);
                }
            }
            else
            {
                var threshold = _body.MaxHP * THRESHOLD;
                // If HP is already below half at the level change, the buffs apply directly,
                // without the animation chain.
                if (_body.HP < threshold)
                {
                    addBuff();
                }
            }

            if (Level < 2)
            {
                AudioManagerSource.I.PlayAsync($"VO_Skill{(int) ID}_01");
            }
        }


        public override void LogicRun()
        {
            addBuff();

            PlayAnima(SoldierAnimState.DirectedSkill_Ready, Charge);
        }

        void Charge(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Charge, Cast);
        }

        void Cast(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Cast, Finish);
        }

        void Finish(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Finish);
        }
    }
}

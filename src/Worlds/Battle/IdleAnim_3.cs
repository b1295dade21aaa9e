/*
 * Makes soldiers standing on a tower top pace back and forth while they are idle and no skill of
 * theirs has alert targets. LogicRun does nothing; Update keeps Idle_2 playing and moves the
 * soldier within a band that starts at the tower's x minus half of _space. Soldiers on the same
 * tower share one timer in the static moveDict, keyed by TowerIndex. Only the soldier at index 0
 * in TopSoldiers advances the timer, and the soldier at index 1 reads it shifted by _space. ScaleX
 * and Rotate follow the PingPong direction.
 */
using System.Collections.Generic;
using EVLARO.Core;
using UnityEngine;

namespace Worlds.Battle
{
    public class IdleAnim_3 : SkillComp
    {
        private int _towerIndex;
        private int _index;
        private float _towerX;
        private float _speed = 25;//每秒移动速度
        private float _space = 100;

        /// <summary>
        /// This dictionary is static and shared by every instance. Destroying any soldier of a
        /// tower removes its entry, and idleMove then re-adds it at 0, which restarts that tower's
        /// pacing.
        /// </summary>
        private static Dictionary<int, float> moveDict = new Dictionary<int, float>();
        public override bool IsActive()
        {
            if (_body.SpineController == null) return false;
            var list = new List<SoldierAnimState>()
            {
                SoldierAnimState.Idle,
                SoldierAnimState.Idle_1,
                SoldierAnimState.Idle_2,
                SoldierAnimState.IdleRemote,
            };
            int enemyCount = 0;
            // Alert targets are summed over all of the owner's skills, and skills without an alert
            // component are skipped.
            foreach (var item in _body.skillManager.Skills)
            {
                if(item.alertComponent != null)
                enemyCount += item.alertComponent.Targets.Count;
            }

            return list.Contains(_body.SpineController.CurrentAnimState) && enemyCount == 0;
        }

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.WarnOnLoseConfig = false;
            Data.AttackType = SkillAttackType.Idle;
            Data.TriggerOnNoEnemy = true;
            Data.OccupyQueue = false;
            initMoveConfig();
        }

        void initMoveConfig() 
        {
            // A soldier that is not in TopSoldiers gets -1, so it neither advances the timer nor
            // takes the _space shift.
            _index = _body.TowerBase.TopSoldiers.IndexOf(_body);
            _towerIndex = _body.TowerBase.TowerIndex;
            // For example, a tower at x 500 with _space 100 gives a band that starts at 450.
            _towerX = _body.TowerBase.transform.position.x - _space / 2;

            if (moveDict.ContainsKey(_towerIndex))
                return;
            moveDict.Add(_towerIndex, 0);

        }

        public override void OnLevelChange()
        {
            ResetCd();
        }
        public override void LogicRun()
        {
        }

        private void Update()
        {
            if (!IsActive()) return;
            if (_body.SpineController.CurrentAnimState != SoldierAnimState.Idle_2)
                _body.SpineController.Play(SoldierAnimState.Idle_2, OnPlayEnd, true);
            idleMove();
        }

        void idleMove() 
        {
            if (!moveDict.ContainsKey(_towerIndex))
                moveDict.Add(_towerIndex, 0);
            if (_index == 0)
            {
                // The timer advances by world delta time only while the index 0 soldier is active,
                // so the partner stands still otherwise.
                moveDict[_towerIndex] += _world.WorldDeltaTime;
            }
            // For example, a timer of 2 seconds at speed 25 gives 50 units, and the index 1
            // soldier adds 100 to get 150.
            var _d = moveDict[_towerIndex] * _speed;

            _d += _index == 1 ? _space : 0;
            var position = _body.transform.position;
            (bool ping, float result)  = MathHelper.PingPong(_space, _d);

            position.x = _towerX + result;

            // The ping direction faces 270 with the skeleton mirrored; the other direction faces
            // 90 with the skeleton unmirrored.
            _body.Rotate = (ping ? 270 : 90);
            _body.SpineController.Graphic.Skeleton.ScaleX = ping ? -1 : 1;
            _body.transform.position = position;

        }
        void OnPlayEnd()
        {
            ResetCd();
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }

        void ResetCd()
        {
            Data.AutoRefreshCd = false;
            LastRunAt = _world.WorldTime;
            // Cd 0 lets the skill be ready again as soon as it finishes.
            Data.Cd = 0;
        }

        public override void OnSkillStop(SkillComp comp)
        {
            ResetCd();
        }

        private void OnDestroy()
        {
            moveDict.Remove(_towerIndex);
        }
    }
}

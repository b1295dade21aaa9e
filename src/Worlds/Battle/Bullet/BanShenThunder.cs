/*
 * Bullet aimed at a tower that may only attack a tower above level 0. On impact, it cancels any
 * open build operation, hides the build panel, resets the tower to the level-0 base config from
 * TowerManage and calls the tower's sell handler before tearing itself down.
 */
using UnityEngine;
using Object = UnityEngine.Object;

namespace Worlds.Battle.Bullet
{
    public class BanShenThunder : BulletFX
    {
        public override bool AllowAttack()
        {
            return AttackData.TargetTower != null && AttackData.TargetTower.TowerLevel > 0;
        }

        /// <summary>
        /// 攻击
        /// </summary>
        public override void Attack()
        {
            TowerBase towerBase = AttackData.TargetTower;
            if (towerBase == null)
            {
                Debug.LogError($"??????");
                return;
            }
            var towerConfig = _world.Part<TowerManage>()[TowerType.Base, 0];
            towerBase.TowerBehaviour.OnCancelOperate?.Invoke();
            _world.Messenger.Broadcast(BattleWorldMsgID.BuildOperate_HidePanel, null);
            towerBase.ResetConfig(towerConfig, 0);
            towerBase.TowerBehaviour.OnSell();
            StartCoroutine(Destory(true));
        }
    }
}

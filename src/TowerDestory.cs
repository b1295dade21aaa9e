/*
 * At start, a base-type tower has its pending operation cancelled and the build panel hidden. It
 * is then reset to a base config and sold; other tower types are left alone.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using Worlds.Battle;
[TaskCategory("Worlds.Battle/Common")]
public class TowerDestory : Action
{
    BattleWorld _world;
    public TowerBase tower;
    public override void OnStart()
    {
        _world = EVLARO.Play.WorldBase.Current as BattleWorld;
        if (TowerTypeHelper.BaseTower(tower.TowerType))
        {
            // The config is the TowerManage entry for TowerType.Base at index 0.
            TowerConfig towerConfig = _world.Part<TowerManage>()[TowerType.Base, 0];
            tower.TowerBehaviour.OnCancelOperate?.Invoke();
            _world.Messenger.Broadcast(BattleWorldMsgID.BuildOperate_HidePanel, null);
            tower.ResetConfig(towerConfig, 0);
            tower.TowerBehaviour.OnSell();
        }
    }
}

/*
 * Tutorial hint for the first soldier dispatch: it subscribes to SoldierBuilder_Start on the
 * current BattleWorld and destroys its own GameObject the first time that message arrives,
 * unsubscribing again in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Worlds.Battle
{
    public class Guide_FirstDispatch : MonoBehaviour
    {
        private BattleWorld _world;

        private void Awake()
        {
            _world = EVLARO.Play.WorldBase.Current as BattleWorld;
            _world.Messenger.Add(BattleWorldMsgID.SoldierBuilder_Start, onSoldierBuilder_Start);
        }

        private void OnDestroy()
        {
            _world?.Messenger.Remove(BattleWorldMsgID.SoldierBuilder_Start, onSoldierBuilder_Start);
        }

        private void onSoldierBuilder_Start(object obj)
        {
            Destroy(gameObject);
        }
    }
}

/*
 * Tutorial hint for the first tower build. It listens on the current BattleWorld's Messenger for
 * three build messages, registering them in Awake and removing them in OnDestroy. It plays its
 * "hide" trigger while the build panel is open and its "show" trigger when the panel closes. It
 * destroys itself once a tower other than a Mercenary one is built.
 */
using UnityEngine;

namespace Worlds.Battle
{
    public class Guide_FirstBuild : MonoBehaviour
    {
        public Animator Animator;

        private BattleWorld _world;

        private void Awake()
        {
            // Assumes the current world is a BattleWorld; the as-cast gives null otherwise, and
            // the Add calls below would then throw.
            _world = EVLARO.Play.WorldBase.Current as BattleWorld;
            _world.Messenger.Add(BattleWorldMsgID.BuildOperate_ShowPanel, onBuildOperate_ShowPanel);
            _world.Messenger.Add(BattleWorldMsgID.BuildOperate_HidePanel, onBuildOperate_HidePanel);
            _world.Messenger.Add(BattleWorldMsgID.BuildOperate_BuildTower, onBuildOperate_BuildTower);
        }

        private void OnDestroy()
        {
            _world?.Messenger.Remove(BattleWorldMsgID.BuildOperate_ShowPanel, onBuildOperate_ShowPanel);
            _world?.Messenger.Remove(BattleWorldMsgID.BuildOperate_HidePanel, onBuildOperate_HidePanel);
            _world?.Messenger.Remove(BattleWorldMsgID.BuildOperate_BuildTower, onBuildOperate_BuildTower);
        }

        private void onBuildOperate_BuildTower(object obj)
        {
            // A Mercenary tower leaves the hint in place, and any other built tower ends it. The
            // message payload is read as a TowerBase.
            if ((obj as TowerBase).TowerType == TowerType.Mercenary)
            {
                return;
            }
            Destroy(gameObject);
        }

        private void onBuildOperate_HidePanel(object obj)
        {
            Animator.SetTrigger("show");
        }

        private void onBuildOperate_ShowPanel(object obj)
        {
            Animator.SetTrigger("hide");
        }
    }
}

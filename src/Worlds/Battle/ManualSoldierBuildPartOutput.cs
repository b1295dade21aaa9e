/*
 * Output half of the manual spawn part. On construction it finds the panel by name and makes the
 * loop controls non-interactable, so looping stays unavailable until the input half enables it on
 * the first soldier click. Its listener hooks and LogicUpdate do nothing.
 */
using EVLARO.Play;
using UnityEngine;

namespace Worlds.Battle
{
	public class ManualSoldierBuildPartOutput : IPartOutput
	{
        private BattleWorld _world;
        private ManualSoldierBuildPartPanelComps _comps;
        public ManualSoldierBuildPartOutput(BattleWorld world)
        {
            this._world = world;
            _comps = GameObject.Find("ManualSoldierBuildPartPanel").GetComponent<ManualSoldierBuildPartPanelComps>();
            this._comps.LoopGroup.interactable = false;
        }

        public void Dispose()
        {
            _world = null;
        }
        public void OnEnable()
        {
            this.addListener();
        }
        public void OnDisable()
        {
            this.removeListener();
        }

        private void addListener()
        {

        }
        private void removeListener()
        {

        }

        public void LogicUpdate()
        {
        }
    }
}

/*
 * Shows the boss health bar. Preload instantiates the panel, names it, points its canvas at the
 * main camera, then creates the output half and after it the input half. Enable, disable and
 * logic-update calls are forwarded with null checks, so calling them before Preload does nothing
 * to the halves. Only the output half receives logic updates.
 */
using EVLARO.Play;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Worlds.Battle
{
	/// <summary>
	/// Boss health bar part; its halves are built in Preload, so calling Dispose before Preload
	/// throws.
	/// </summary>
	public class BossBloodStrip : Part<BattleWorld>
	{
		private BossBloodStripInput _partInput;
		private BossBloodStripOutput _partOutput;
        public BossBloodStrip(WorldBase worldBase) : base(worldBase) { }

        public override void Dispose()
        {
            _partInput.Dispose();
            _partOutput.Dispose();
        }

        public override void OnEnable()
        {
            base.OnEnable();
            _partInput?.OnEnable();
            _partOutput?.OnEnable();
            addListener();
        }
        public override void OnDisable()
        {
            base.OnDisable();
            _partInput?.OnDisable();
            _partOutput?.OnDisable();
            removeListener();
        }

        private void addListener()
        {

        }
        private void removeListener()
        {

        }
        /// <summary>
        /// Forwards only to the output half; the input half gets no logic update.
        /// </summary>
        public override void LogicUpdate()
        {
            base.LogicUpdate();
            _partOutput?.LogicUpdate();
        }

        public async Task<GameObject> Preload()
        {
            Task<GameObject> task =
                Addressables.InstantiateAsync("Worlds/Battle/BossBloodStrip/Panel").Task;

            GameObject panel = await task;
            panel.name = "BossBloodStripPanel";
            // The canvas renders with the main camera found when Preload runs.
            panel.GetComponent<Canvas>().worldCamera = Camera.main;

            // The halves are created only after the panel exists and has its name.
            _partOutput = new BossBloodStripOutput(_world);
            _partInput = new BossBloodStripInput(_world);

            // Awaiting the finished task again returns the same panel instance.
            return await task;
        }
    }
}

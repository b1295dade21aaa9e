/*
 * Owns the position-operation panel and its input and output handlers. The constructor starts
 * instantiating the panel prefab asynchronously, and the handlers are created only once it
 * arrives. Until then Dispose, OnEnable, OnDisable and LogicUpdate skip the handlers through null
 * checks. CurrentConfig is written by the output handler when a panel is shown and read by both
 * handlers.
 */
using EVLARO.Play;

using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Worlds.Battle
{
	public class PositionOperate : Part<BattleWorld>
	{
		private PositionOperateInput _partInput;
		private PositionOperateOutput _partOutput;

		public PositionOperateConfig CurrentConfig;

		public PositionOperate(WorldBase worldBase) : base(worldBase)
		{
			loadPanel();
		}

		public override void Dispose()
		{
			// These fields stay null until loadPanel finishes.
			_partInput?.Dispose();
			_partOutput?.Dispose();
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

		public override void LogicUpdate()
		{
			_partInput?.LogicUpdate();
			_partOutput?.LogicUpdate();
		}

		private async void loadPanel()
		{
			GameObject panel = await Addressables.InstantiateAsync("Worlds/Battle/PositionOperate/Panel").Task;
			// PositionOperateOutput's constructor finds the panel by this exact name, so the
			// rename must come first.
			panel.name = "PositionOperatePanel";

			panel.GetComponent<Canvas>().worldCamera = Camera.main;

			panel.SetActive(true);

			_partOutput = new PositionOperateOutput(_world);
			_partInput = new PositionOperateInput(_world);
			// If the part was enabled while the panel loaded, OnEnable ran with null handlers, so
			// the handlers are enabled here instead.
			if (Enabled)
			{
				_partInput.OnEnable();
				_partOutput.OnEnable();
			}
		}
	}
}

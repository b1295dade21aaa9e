/*
 * Owns the popup-text feature of a battle. Preload loads the config text into AttackCharConfigs
 * and instantiates the popup panel, while the input and output halves created in the constructor
 * follow the part's enable, disable and dispose calls. Preload has to finish before OnEnable,
 * because the output half finds the panel by the name Preload gives it and reads AttackCharConfigs
 * whenever a message arrives.
 */
using EVLARO.Play;
using System.Threading.Tasks;
using UnityEngine.AddressableAssets;
using UnityEngine;
using System.Collections.Generic;

namespace Worlds.Battle
{
	public class AttackCharPart : Part<BattleWorld>
	{
		private AttackCharPartInput _partInput;
		private AttackCharPartOutput _partOutput;
		/// <summary>
		/// Null until Preload has parsed the config text.
		/// </summary>
		public Dictionary<BattleWorldMsgID,AttackCharConfig> AttackCharConfigs { get; private set; }
		public AttackCharPart(WorldBase worldBase) : base(worldBase) 
		{
			_partInput = new AttackCharPartInput(_world);
			_partOutput = new AttackCharPartOutput(_world);
		}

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
			_partInput.OnDisable();
			_partOutput.OnDisable();
			removeListener();
		}

		private void addListener()
		{
				
		}
		private void removeListener()
		{

		}

		public async Task<TextAsset> Preload()
		{
			Task<TextAsset> task = Addressables.LoadAssetAsync<TextAsset>("Worlds/Battle/AttackCharPart/AttackCharConfigs").Task;
			//加载配置
			TextAsset attackAsset = await task;
			AttackCharConfigs = AttackCharConfig.ToDict(attackAsset.text);
			//加载弹出面板
			GameObject panel = await Addressables.InstantiateAsync("Worlds/Battle/AttackCharPart/AttackCharPartPanel").Task;
			// This name is what AttackCharPartOutput.OnEnable searches for with GameObject.Find.
			panel.name = "AttackCharPartPanel";
			panel.GetComponent<Canvas>().worldCamera = Camera.main;
			// Awaiting the already finished load task again returns the same TextAsset without
			// loading it a second time.
			return await task;
		}
	}
}

/*
 * Battle part that owns a Spine animation input/output pair and passes every lifecycle call on to
 * both. Preload loads the animation-name redirect table and the shared soldier Spine prefab from
 * Addressables.
 */
using EVLARO.Play;
using Spine.Unity;
using UnityEngine;

using System;
using System.Threading.Tasks;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace Worlds.Battle
{
    public class SpineAnimPart: Part<BattleWorld>
    {
        SpineAnimPartInput   _partInput;
        SpineAnimPartOutput  _partOutput;
        
        public SpineAnimNameRedirect[] AnimNameRedirects { get; private set; }
        public GameObject              SoldierSpinePrefab { get; private set; }
        
        public float SpineAnimTime(string soldierID, string animName)
        {
            string asset = GlobalConfig.SoldierConfigs[soldierID].SpineAnimAsset;
            return 0f;
        }

        /// <summary>
        /// Both halves are built at once with the world, so they exist before any OnEnable call.
        /// </summary>
        public SpineAnimPart(EVLARO.Play.WorldBase worldBase): base(worldBase)
        {
            _partInput = new SpineAnimPartInput(_world);
            _partOutput = new SpineAnimPartOutput(_world);
        }
        public override void Dispose()
        {
            _partInput.Dispose();
            _partOutput.Dispose();
        }
        /// <summary>
        /// Base is enabled first, then input, then output; OnDisable keeps the same order.
        /// </summary>
        public override void OnEnable()
        {
            base.OnEnable();
            _partInput.OnEnable();
            _partOutput.OnEnable();
            addListener();
        }
        public override void OnDisable()
        {
            base.OnDisable();
            _partInput.OnDisable();
            _partOutput.OnDisable();
            removeListener();
        }
        void addListener()
        {
        }
        void removeListener()
        {
        }
        public override void LogicUpdate()
        {
            _partInput.LogicUpdate();
            _partOutput.LogicUpdate();
        }      
		
        /// <summary>
        /// AnimNameRedirects and SoldierSpinePrefab stay null until this finishes, so callers must
        /// await it before reading them. The redirect text is parsed before the prefab load starts,
        /// and the returned value is the same prefab as the property, since awaiting a finished
        /// task again gives the same result.
        /// </summary>
        public async Task<GameObject> Preload()
        {
			TextAsset a = await Addressables.LoadAssetAsync<TextAsset>("Worlds/Battle/SpineAnimPart/AnimNameRedirects").Task;
			AnimNameRedirects = SpineAnimNameRedirect.ToArray(a.text);
			Task<GameObject> task = Addressables.LoadAssetAsync<GameObject>("Worlds/Battle/SpineAnimPart/SoldierSpinePrefab").Task;
			SoldierSpinePrefab = await task;
			return await task;
		}
    }
}

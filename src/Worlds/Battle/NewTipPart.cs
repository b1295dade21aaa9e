/*
 * Battle part that runs the pre-battle intro sequence and hosts the new-tip panel. The constructor
 * starts loadStarTip only when at least one step applies: a cartoon on a non-restart, a new tower
 * tip, or the night guide. Preload instantiates the tip panel and, when a cartoon applies, the
 * cartoon prefab with its animators disabled. The coroutine waits for the cartoon, starts it once
 * the loading screen is hidden, then shows each later step in turn, each time waiting until its
 * object is gone. It ends by broadcasting GameReadyComplete.
 */
using EVLARO.Core;
using EVLARO.Play;
using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Worlds.GameMap;

namespace Worlds.Battle
{
	public class NewTipPart : Part<BattleWorld>
    {
        private NewTipPartInput _partInput;
        private NewTipPartOutput _partOutput;


        public NewTipPart(WorldBase worldBase) : base(worldBase)
        {
            // These are the same three conditions that loadStarTip checks one by one, so both
            // places must change together.
            if ((_world.IsRestart == false && string.IsNullOrEmpty(_world.SceneConfig.Cartoon) == false)
                || string.IsNullOrEmpty(this._world.SceneConfig.NewTowerTip) == false
                || (GameRecordDatas.RecordDatas.Records[this._world.RecordDataIndex].GuideNight && this._world.SceneConfig.SceneMode == SceneMode.NightRaid))
            {
                CoroutineHelper.Start(this.loadStarTip());
            }
        }
        public override void Dispose()
        {
            this._partInput.Dispose();
            this._partOutput.Dispose();
        }

        public override void OnEnable()
        {
            base.OnEnable();
            this._partInput?.OnEnable();
            this._partOutput?.OnEnable();
            this.addListener();
        }

        public override void OnDisable()
        {
            base.OnDisable();
            this._partInput.OnDisable();
            this._partOutput.OnDisable();
            this.removeListener();
        }

        private void addListener()
        {
        }
        private void removeListener()
        {
        }

        public async Task<GameObject> Preload()
        {
            var task = Addressables.InstantiateAsync("Worlds/GameMap/NewTipPart/NewTipPartPanel",
                parent: null,
                instantiateInWorldSpace: false, trackHandle: true).Task;
            var panel = await task;
            panel.name = "NewTipPartPanel";
            panel.SetActive(true);


            // Animators are disabled so the cartoon does not play until loadStarTip re-enables
            // them after the loading screen is hidden.
            if (_world.IsRestart == false && string.IsNullOrEmpty(this._world.SceneConfig.Cartoon) == false)
            {
               

                var cartoonTask = Addressables.InstantiateAsync($"Worlds/Battle/NewTipPart/Prefab/{_world.SceneConfig.Cartoon}.prefab",
                parent: null,
                instantiateInWorldSpace: false, trackHandle: true).Task;
                var cartoon = await cartoonTask;
                // loadStarTip polls for this exact name with GameObject.Find.
                cartoon.name = "CartoonPanel";
                foreach (var animator in cartoon.GetComponentsInChildren<Animator>())
                {
                    animator.enabled = false;
                }

            }



            panel.SetActive(true);

            this._partOutput = new NewTipPartOutput(this._world);
            this._partInput = new NewTipPartInput(this._world);
            return await task;
        }


        private IEnumerator loadStarTip()
        {
            if (_world.IsRestart == false && string.IsNullOrEmpty(this._world.SceneConfig.Cartoon) == false)
            {
                string panelName = "CartoonPanel";
				// Polls every frame because the coroutine is started from the constructor and can
				// run before Preload has created the cartoon.
				while (GameObject.Find(panelName) == null)
				{
                    yield return null;
				}

                GameObject cartoon = GameObject.Find(panelName);
                while (SceneLoading.I.gameObject.activeSelf)
                {
                    yield return null;
                }
                foreach (var animator in cartoon.GetComponentsInChildren<Animator>())
                {
                    animator.enabled = true;
                }

                // The cartoon counts as finished once no object named CartoonPanel can be found.
                while (GameObject.Find(panelName) != null)
                {
                    yield return null;
                }
            }

            string newPanel = this._world.SceneConfig.NewTowerTip;
            if (string.IsNullOrEmpty(newPanel) == false)
            {

                AsyncOperationHandle<GameObject> loader = Addressables.InstantiateAsync($"Worlds/Battle/NewTipPart/Prefab/{newPanel}.prefab",
                    parent: null,
                    instantiateInWorldSpace: false, trackHandle: true);
                yield return loader;
                // Renamed to the config value so the loop below can detect when the tip object is
                // destroyed.
                loader.Result.name = newPanel;
                while (GameObject.Find(newPanel) != null)
                {
                    yield return null;
                }
            }


            // The night guide shows only when the save record at RecordDataIndex has GuideNight
            // set and the scene mode is NightRaid.
            bool guideNight = GameRecordDatas.RecordDatas.Records[this._world.RecordDataIndex].GuideNight;
            if (guideNight && this._world.SceneConfig.SceneMode == SceneMode.NightRaid)
            {
                AsyncOperationHandle<GameObject> loader = Addressables.InstantiateAsync($"GuidePanel/Guide_Night.prefab",
   parent: null,
   instantiateInWorldSpace: false, trackHandle: true);
                yield return loader;
                loader.Result.name = "Guide_Night";
                while (GameObject.Find("Guide_Night") != null)
                {
                    yield return null;
                }
            }

            // Sent only after every applicable step has been shown and closed.
            _world.Messenger.Broadcast(BattleWorldMsgID.GameReadyComplete,null);
        }
    }
}

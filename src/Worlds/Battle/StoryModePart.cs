/*
 * Runs scripted story sequences in a battle. When the scene counts as a guide, each child of the
 * terrain's story root is an IStoryModeStart trigger and is initialised in the constructor. A
 * trigger later calls PlayStroyMode with its own transform, and that transform's children are
 * played one after another as IStoryModeItem steps while the player-facing parts are switched off.
 * Preload creates the panel and the input and output handlers. It must run before OnDisable or
 * Dispose, which use those handlers without null checks.
 */
using EVLARO.Play;
using EVLARO.Core;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Worlds.Battle
{
    public class StoryModePart : Part<BattleWorld>
    {
        /// <summary>
        /// True only when the terrain has a story root and the current save record has no entry for
        /// this scene ID with HP above zero.
        /// </summary>
        public bool IsGuide
        {
            get
            {
                if (_world.Terrain.StoryModeRoot == null)
                {
                    return false;
                }

                if (Worlds.GameMap.GameRecordDatas.RecordDatas.Records[_world.RecordDataIndex].MapSceneDatas.Exists(msd => { return msd.SceneID == _world.SceneConfig.SceneID && msd.HP > 0; }))
                {
                    return false;
                }

                return true;
            }
        }
        /// <summary>
        /// False only in a guide whose story root holds a StoryModeHeroUnlockComp, counting
        /// inactive ones, because that step creates the hero later by message.
        /// </summary>
        public bool CanInitHero
        {
            get
            {
                bool can = true;
                if (IsGuide)
                {
                    if (_world.Terrain.StoryModeRoot != null && _world.Terrain.StoryModeRoot.GetComponentInChildren<StoryModeHeroUnlockComp>(true) != null)
                    {
                        can = false;
                    }
                }
                return can;
            }
        }
        public StoryModePanelComps Comps;

        StoryModePartInput _partInput;
        StoryModePartOutput _partOutput;
        public StoryModePart(WorldBase worldBase) : base(worldBase)
        {
            // Triggers are set up at construction, so the terrain and save record must be ready by
            // then.
            initGuide();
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

        void addListener()
        {
        }

        void removeListener()
        {
        }

        public void PlayStroyMode(Transform t)
        {
            CoroutineHelper.Start(playStroyMode(t));
        }

        /// <summary>
        /// Each step is activated so its OnEnable starts it, then yielded until it finishes, then
        /// deactivated so its OnDisable runs before the next step.
        /// </summary>
        IEnumerator playStroyMode(Transform root)
        {
            DisableOperate();

            foreach (Transform child in root)
            {
                IStoryModeItem item = child.GetComponent<IStoryModeItem>();
                child.gameObject.SetActive(true);
                yield return item;
                child.gameObject.SetActive(false);
            }

            // Parts are switched back on only after the last step.
            EnableOperate();
        }

        public void EnableOperate()
        {
            foreach (PartBase part in getPartlist())
            {
                part.OnEnable();
            }
        }

        public void DisableOperate()
        {
            foreach (PartBase part in getPartlist())
            {
                part.OnDisable();
            }
        }

        /// <summary>
        /// Built fresh on each call. Hero and NightRaidPart are included only when the world has
        /// them.
        /// </summary>
        List<PartBase> getPartlist()
        {
            List<PartBase> partlist = new List<PartBase>();
            partlist.Add(_world.Part<PositionOperate>());
            partlist.Add(_world.Part<BuildOperate>());
            partlist.Add(_world.Part<SoldierInfoPart>());
            partlist.Add(_world.Part<TowerManage>());
            partlist.Add(_world.Part<NewTipPart>());

            if (_world.ContainsPart<Hero>())
            {
                partlist.Add(_world.Part<Hero>());
            }

            if (_world.ContainsPart<NightRaidPart>())
            {
                partlist.Add(_world.Part<NightRaidPart>());
            }

            partlist.Add(_world.Part<SoldierBuilderManager>());

            partlist.Add(_world.Part<Setting>());

            partlist.Add(_world.Part<MainPanel>());

            partlist.Add(_world.Part<PlayerSkillPart>());

            partlist.Add(_world.Part<BossBloodStrip>());

            return partlist;
        }

        public async Task<GameObject> Preload()
        {
            // The panel is named and activated before the output handler is built.
            // StoryModePartOutput finds it with GameObject.Find by that name, which only finds
            // active objects.
            var task = Addressables.InstantiateAsync("Worlds/Battle/StoryModePanel").Task;
            GameObject go = await task;

            go.name = "StoryModePanel";
            go.GetComponent<Canvas>().worldCamera = Camera.main;
            go.SetActive(true);

            _partOutput = new StoryModePartOutput(_world);
            _partInput = new StoryModePartInput(_world);

            Comps = go.GetComponent<StoryModePanelComps>();

            // Awaiting the finished task again returns the same instance.
            return await task;
        }

        void initGuide()
        {
            if (!IsGuide)
            {
                return;
            }
            foreach (Transform item in _world.Terrain.StoryModeRoot)
            {
                // Every direct child of the story root needs an IStoryModeStart component.
                item.GetComponent<IStoryModeStart>().Init(_world);
            }
        }
    }
}

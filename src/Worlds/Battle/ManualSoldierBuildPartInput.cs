/*
 * Binds the manual spawn panel's controls to ManualSoldierBuildPart. Path buttons choose a path
 * and open the soldier panel. Soldier buttons spawn one soldier at once and remember its config.
 * The loop button toggles repeated spawning of that remembered config, which LogicUpdate does at
 * most once per _delay seconds of Time.time. The delay comes from the panel's input field, read at
 * construction and again whenever editing ends.
 */
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.Events;

namespace Worlds.Battle
{
	public class ManualSoldierBuildPartInput : IPartInput
    {
        private BattleWorld _world;
        private ManualSoldierBuildPartPanelComps _comps;
        /// <summary>
        /// Config of the last soldier clicked; while it is null the loop spawns nothing.
        /// </summary>
        private SoldierConfig _selectConfig;
        private bool _loopBuild;
        /// <summary>
        /// Time.time of the last looped spawn, starting at 0, so the first looped spawn can happen
        /// on the first update once Time.time is at least _delay.
        /// </summary>
        private float _lastBuildTime;
        private float _delay;


        public ManualSoldierBuildPartInput(BattleWorld world)
        {
            this._world = world;
            _comps = GameObject.Find("ManualSoldierBuildPartPanel").GetComponent<ManualSoldierBuildPartPanelComps>();
            // The initial value is parsed from the field's current text; the 0.2 minimum is
            // applied only by later edits through onEndEditLoopBuild.
            _delay = ScriptTextHelper.Parse_float(this._comps.LoopDelayInput.text);
        }

        public void Dispose()
        {
            _world = null;
        }

        public void OnEnable()
        {
            addListener();
            resetSoldierList();
        }
        public void OnDisable()
        {
            removeListener();
        }


        private void addListener()
        {
            // Binds one path item per child of the terrain's OffensivePaths; the index i given to
            // each item is the one later used to index the builder's paths.
            int pathsCount = this._world.Terrain.OffensivePaths.childCount;
            TransformHelper.Foreach<ManualSoldierBuild.PathItem>(this._comps.PathList,
                pathsCount,
                (i, comp) =>
                {
                 comp.Init(i);
                 // The lambda captures i, so each button reports its own path index.
                 comp.Btn.onClick.AddListener(()=> { this.onClickPathItem(i); });

                });
            this._comps.BackBtn.onClick.AddListener(onClickBack);
            this._comps.LoopBuild.onClick.AddListener(onClickLoopBuild);
            this._comps.LoopDelayInput.onEndEdit.AddListener(this.onEndEditLoopBuild);

        }

        private void removeListener()
        {
            int pathsCount = this._world.Terrain.OffensivePaths.childCount;
            TransformHelper.Foreach<ManualSoldierBuild.PathItem>(this._comps.PathList,
                pathsCount,
                (i, comp) =>
                {
                    // All listeners are removed because the per-item lambdas added in addListener
                    // cannot be removed by reference.
                    comp.Btn.onClick.RemoveAllListeners();

                });
            this._comps.BackBtn.onClick.RemoveListener(onClickBack);
            this._comps.LoopBuild.onClick.RemoveListener(onClickLoopBuild);
            this._comps.LoopDelayInput.onEndEdit.RemoveListener(this.onEndEditLoopBuild);
        }

        /// <summary>
        /// Unparseable text or a value under 0.2 resets the delay to 1 and writes 1 back to the
        /// field. For example, "0.1" becomes 1, while "0.5" is kept as 0.5.
        /// </summary>
        private void onEndEditLoopBuild(string arg0)
        {
            float delay = 1f;
            bool canChange = float.TryParse(arg0, out delay);
            if (canChange == false || delay < 0.2f)
            {
                delay = 1f;
                this._comps.LoopDelayInput.text = delay.ToString();
            }
            this._delay = delay;
        }

        public void LogicUpdate()
        {
            if (_loopBuild == false || _selectConfig == null) {
                return;
            }
            // Example: with _delay 1 and the last spawn at 10.0, nothing spawns until Time.time
            // reaches 11.0.
            if (this._lastBuildTime + this._delay > Time.time) {
                return;
            }

            this._lastBuildTime = Time.time;
            // Goes through the part, so a looped spawn uses whatever PathID is current at that
            // moment.
            _world.Part<ManualSoldierBuildPart>().OnClickSoldierItem(_selectConfig);
        }

        private void onClickBack()
        {
            this._comps.SoldierPanel.SetActive(false);
        }

        private void onClickLoopBuild()
        {
            // Flips the loop state and swaps the button label to match the new state.
            _loopBuild =!_loopBuild;
            if (_loopBuild)
            {
                _comps.LoopBuildText.text = "循环出兵-关闭";
            }
            else
            {
                _comps.LoopBuildText.text = "循环出兵-启动";

            }

        }

        private void onClickPathItem(int i)
        {
            _world.Part<ManualSoldierBuildPart>().OnClickPathItem(i);
            _comps.SoldierPanel.SetActive(true);

        }


        private void resetSoldierList()
        {
            var soldierList = _world.Part<ManualSoldierBuildPart>().SoldierList;
            TransformHelper.Foreach<ManualSoldierBuild.SoldierListItem, string>(this._comps.SoldierList, soldierList,
                 (comp, data) =>
                 {
                     // The lookup by key succeeds because SoldierList was built from this
                     // dictionary's keys.
                     var soldierConfig = GlobalConfig.SoldierConfigs[data];
                     comp.Name.text = data;
                     AddressablesHelper.SetSpritePath(comp.Icon, $"ArtResources/Icons/{soldierConfig.Icon}.png");
                     // Items persist and this method runs on every OnEnable, so existing listeners
                     // are cleared before adding; otherwise handlers would stack up.
                     comp.Btn.onClick.RemoveAllListeners();
                     comp.Btn.onClick.AddListener(() =>
                     {
                         this.onClickSoldierItem(soldierConfig);

                     });

                 }
                 );
        }

        private void onClickSoldierItem(SoldierConfig soldierConfig)
        {
            // Enables the loop controls, which the output half disabled at construction, and makes
            // this config the one the loop repeats.
            _comps.LoopGroup.interactable = true;
            _selectConfig = soldierConfig;
            _world.Part<ManualSoldierBuildPart>().OnClickSoldierItem(soldierConfig);
        }
    }
}

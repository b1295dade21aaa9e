/*
 * Refreshes HUD readouts on each logic tick: HP, gold, turn counter, debug line and the build
 * button's interactable state. The constructor fills the player skill list from global config and
 * sizes Forward to match it. The data and builder parts are fetched on enable and dropped on
 * disable. LogicUpdate does nothing until the data part is present and the builder has configs.
 */
using EVLARO;
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Worlds.GameMap;

namespace Worlds.Battle
{
    public class MainPanelOutput : IPartOutput
    {
        private BattleWorld _world;
        private MainPanelComps _comps;
        private DataManager _dataManager;
        private SoldierBuilderManager _soldierBuildManager;

        public MainPanelOutput(BattleWorld world)
        {
            _world = world;
            _comps = GameObject.Find("MainPanel").GetComponent<MainPanelComps>();
            initPlayerSkillList();

            // This runs before MainPanelInput attaches its slider listener, so setting the value
            // here does not write back to Time.timeScale.
            _comps.TimeSpeed.value = Time.timeScale;
        }

        public void Dispose()
        {
            // This releases the same MainPanel object that MainPanelInput also uses.
            Addressables.ReleaseInstance(_comps.gameObject);
            _comps = null;
            _world = null;
        }

        public void OnEnable()
        {
            addListener();

            _dataManager = _world.Part<DataManager>();
            _soldierBuildManager = _world.Part<SoldierBuilderManager>();
            onShow();
        }

        public void OnDisable()
        {
            removeListener();

            _dataManager = null;
            _soldierBuildManager = null;
            onHide();
        }

        private void addListener()
        {
        }

        private void removeListener()
        {
        }

        private void onHide()
        {
            _comps.Panel.gameObject.SetActive(false);
        }

        private void onShow()
        {
            _comps.Panel.gameObject.SetActive(true);
        }

        private void StartBuildCheck()
        {
            if (_soldierBuildManager.SoldierBuildConfigs != null)
            {
                // Because this runs every tick, the button becomes usable again whenever
                // CanDispatch turns true.
                _comps.SoldierBuildStart.interactable = _soldierBuildManager.CanDispatch;
            }
        }

        public void LogicUpdate()
        {
            // _dataManager is null while disabled, and SoldierBuildConfigs is null until the
            // builder is set up.
            if (_dataManager == null || _soldierBuildManager.SoldierBuildConfigs == null) return;
            StartBuildCheck();

            // Negative HP is shown as 0.
            _comps.HP.text = Mathf.Clamp(_dataManager.HP, 0, int.MaxValue).ToString();
            _comps.Gold.text = _dataManager.Gold.ToInt32().ToString();
            _comps.Turn.text = $"{_soldierBuildManager.CurrentTurn}/{_soldierBuildManager.TurnCount} {35.ToString().ToCL()}";

            updateDebugInfo();
        }

        private void updateDebugInfo()
        {
            var mode = GameRecordData.GetSceneModeName(_world.SceneConfig.SceneMode).ToCL();
            var diff = GameRecordData.GetDiffiucltyName(GameRecordDatas.RecordDatas.Records[_world.RecordDataIndex].Difficulty).ToCL();

            var curentTurn = _soldierBuildManager.SoldierCreateIdx;
            var curentTurnCount = _soldierBuildManager.SoldierBuildConfigs.Count;
            // The debug line shows mode, difficulty, dispatched builder entries out of the total,
            // and deaths out of soldiers created.
            _comps.DebugInfo.text = $"{mode} {diff} 出兵:{curentTurn}/{curentTurnCount} 死亡数:{_dataManager.SoldierDeathCount}/{_dataManager.SoldierCreatedCount}";
        }

        private void initPlayerSkillList()
        {
            _comps.PlayerSkillList.Foreach(GlobalConfig.PlayerSkillListConfigs, (PlayerSkillItemComp comp, PlayerSkillListConfig data) => { comp.Init(data); });
            var hRT = _comps.PlayerSkillList.GetComponent<HorizontalLayoutGroup>();
            // Layout groups and content size fitters normally update later in the frame; forcing
            // them here makes sizeDelta final, so Forward copies the real width.
            hRT.CalculateLayoutInputHorizontal();
            hRT.SetLayoutHorizontal();
            _comps.PlayerSkillList.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
            UnityEngine.Debug.Log(_comps.PlayerSkillList.sizeDelta);
            _comps.Forward.sizeDelta = _comps.PlayerSkillList.sizeDelta;
        }

        public void BuffChange(Weather weather)
        {
            _comps.weatherBuff.OnChange(weather);
        }
    }
}

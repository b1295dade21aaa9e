/*
 * Drives the map panel. On enable it walks every child of MapsNode by index and looks up, for that
 * order, the scene records and battle configs of the four modes. It then shows or hides each map
 * node along with its stars, flags and red-point markers. When a newly unlocked level is recorded,
 * a coroutine replays the reveal: it hides the previous node's stars, waits, clears the unlock
 * record and saves, then shows the stars and red points one at a time before revealing the new
 * node. The map scroll position lives in a static field; it is captured when a game mode is joined
 * and restored in the constructor, so it carries over to the next MapOutput instance.
 */
using EVLARO.Core;
using EVLARO.Play;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.GameMap
{
    public class MapOutput : IPartOutput
    {
        private GameMapWorld _world;
        private MapPanelComps _panelComps;
        /// <summary>
        /// Delay between reveal steps, copied once from the panel's timer; later changes to that
        /// timer don't affect this instance.
        /// </summary>
        private float mtr;
        /// <summary>
        /// Orders of nodes that have a default-mode record; only its count is read, to require more
        /// than one visible node before the reveal plays.
        /// </summary>
        private List<int> aniIndexs = new List<int>();
        /// <summary>
        /// Handle to the running reveal so Dispose can stop it.
        /// </summary>
        private Coroutine coroutine;
        private MainPanelComps _mainPanelComps;

        public MapOutput(GameMapWorld world)
        {
            _world = world;
            _panelComps = GameObject.Find("MapPanel").GetComponent<MapPanelComps>();

            mtr = _panelComps.timer;

            // The tip is shown only while MapData.Star is zero.
            _panelComps.FirstSceneTip.SetActive(_world.MapData.Star == 0);
            _panelComps.TestSceneBtn.gameObject.SetActive(false);
            // Restores the position saved at the last GameModeSelect_Join; before any join it is
            // the default Vector2 of (0, 0).
            _panelComps.MapRect.anchoredPosition = oldMapMovePos;
        }
        public void Dispose()
        {
            // Stops the reveal so it doesn't keep toggling panel objects or reading _world after
            // it is cleared below.
            if (coroutine != null)
                CoroutineHelper.Stop(coroutine);

            _world = null;
        }
        public void OnEnable()
        {
            addListener();
            resetAllMapData();
        }
        public void OnDisable()
        {
            removeListener();
        }

        private void addListener()
        {
            _world.Messenger.Add(GameMapWorldMsgID.GameModeSelect_Join, onGameModeSelect_Join, 10);
        }
        private void removeListener()
        {
            _world.Messenger.Remove(GameMapWorldMsgID.GameModeSelect_Join, onGameModeSelect_Join);
        }

        public void LogicUpdate()
        {
        }

        /// <summary>
        /// Static, so the value is shared by every MapOutput and outlives the instance that stored
        /// it.
        /// </summary>
        private static Vector2 oldMapMovePos;
        private void onGameModeSelect_Join(object obj)
        {
            // Saves the current scroll position so the next MapOutput constructor can put the map
            // back where it was.
            oldMapMovePos = _panelComps.MapRect.anchoredPosition;
        }
        private void resetAllMapData()
        {
            List<MapSceneData> mapDatas = _world.MapData.MapSceneDatas;
            // The child index doubles as the scene order: node n displays the records and configs
            // whose order is n.
            for (int order = 0; order < _panelComps.MapsNode.childCount; order++)
            {
                MapSceneData def = mapDatas.Find(msd => msd.Order == order && msd.Mode == SceneMode.Default);
                MapSceneData hero = mapDatas.Find(msd => msd.Order == order && msd.Mode == SceneMode.Hero);
                MapSceneData steel = mapDatas.Find(msd => msd.Order == order && msd.Mode == SceneMode.Steel);
                MapSceneData nightRaid = mapDatas.Find(msd => msd.Order == order && msd.Mode == SceneMode.NightRaid);
                var bscDef = GlobalConfig.BattleSceneConfigs.Find(bsc => bsc.SceneOrder == order && bsc.SceneMode == SceneMode.Default);
                var bscHero = GlobalConfig.BattleSceneConfigs.Find(bsc => bsc.SceneOrder == order && bsc.SceneMode == SceneMode.Hero);
                var bscSteel = GlobalConfig.BattleSceneConfigs.Find(bsc => bsc.SceneOrder == order && bsc.SceneMode == SceneMode.Steel);
                var bscNightRaid = GlobalConfig.BattleSceneConfigs.Find(bsc => bsc.SceneOrder == order && bsc.SceneMode == SceneMode.NightRaid);

                // A mode's level is the record's HP, or 0 when the record is missing, its config
                // is missing or the config is disabled; e.g. a hero record with HP 3 whose config
                // has Enable false gives HeroLevel 0, so flag2 stays hidden.
                var defLevel = def == null || bscDef == null || !bscDef.Enable ? 0 : def.HP;
                var HeroLevel = hero == null || bscHero == null || !bscHero.Enable ? 0 : hero.HP;
                var steelLevel = steel == null || bscSteel == null || !bscSteel.Enable ? 0 : steel.HP;
                var nightRaidLevel = nightRaid == null || bscNightRaid == null || !bscNightRaid.Enable ? 0 : nightRaid.HP;

                Transform item_T = _panelComps.MapsNode.GetChild(order);
                // Only a default-mode record makes a node visible; records of the other modes
                // alone leave it hidden.
                item_T.gameObject.SetActive(def != null);
                if (def != null)
                {
                    aniIndexs.Add(order);
                    var star = GameRecordData.GetStar(GlobalConfig.BattleSceneConfigs, def);
                    item_T.Find("star1").gameObject.SetActive(star > 0);
                    item_T.Find("star2").gameObject.SetActive(star > 1);
                    item_T.Find("star3").gameObject.SetActive(star > 2);

                    // flag0 shows when the default level is 0, and flag1 when it is positive but
                    // steel is 0; flags 2–4 follow their own modes, so default 2, steel 0 and hero
                    // 1 show flag1 and flag2.
                    item_T.Find("flag0").gameObject.SetActive(defLevel == 0);
                    item_T.Find("flag1").gameObject.SetActive(defLevel > 0 && steelLevel == 0);
                    item_T.Find("flag2").gameObject.SetActive(HeroLevel > 0);
                    item_T.Find("flag3").gameObject.SetActive(steelLevel > 0);
                    item_T.Find("flag4").gameObject.SetActive(nightRaidLevel > 0);

                    for (int i = 0; i < item_T.Find("redPoint").childCount; i++)
                    {
                        // Red points are only switched on here, when the node has at least one
                        // star; they are never switched off in this pass.
                        if (star > 0) item_T.Find("redPoint").GetChild(i).gameObject.SetActive(true);
                    }
                }
            }
            // Besides more than one visible node, a positive NewUnlockSceneLevel is required.
            if (aniIndexs.Count > 1 && _world.MapData.NewUnlockSceneLevel > 0 && _world.MapData.NewUnlockSceneLevel != 18) //第 18 关不播放
                coroutine = CoroutineHelper.Start(PlayAni());
        }
        private IEnumerator PlayAni()
        {
            // NewUnlockSceneLevel is used directly as a child index: that node is hidden as the
            // new one, and the node at one less has its stars replayed; e.g. 3 hides node 3 and
            // replays node 2, so the value must be at least 1 and below the child count.
            int curOrder = _world.MapData.NewUnlockSceneLevel;
            _panelComps.MapsNode.GetChild(curOrder).gameObject.SetActive(false);
            Transform item_T = _panelComps.MapsNode.GetChild(curOrder - 1);
            item_T.Find("star1").gameObject.SetActive(false);
            item_T.Find("star2").gameObject.SetActive(false);
            item_T.Find("star3").gameObject.SetActive(false);
            for (int i = 0; i < item_T.Find("redPoint").childCount; i++)
            {
                item_T.Find("redPoint").GetChild(i).gameObject.SetActive(false);
            }
            yield return new WaitForSeconds(2f);
            // Clearing and saving before the replay means an interrupted reveal won't play again
            // next time.
            _world.MapData.NewUnlockSceneLevel = 0;
            GameRecordDatas.Save();//清掉新解锁等级
            // MainPanel is looked up on first use and cached for later reveals.
            if (_mainPanelComps == null) _mainPanelComps = GameObject.Find("MainPanel").GetComponent<MainPanelComps>();
            _mainPanelComps.mainPanelAnim.HidePanelAnim();

            List<MapSceneData> mapDatas = _world.MapData.MapSceneDatas;
            int order = curOrder - 1;

            var def = mapDatas.Find(msd => msd.Order == order && msd.Mode == SceneMode.Default);
            if (def != null)
            {
                item_T = _panelComps.MapsNode.GetChild(order);
                var star = GameRecordData.GetStar(GlobalConfig.BattleSceneConfigs, def);

                // Each star and each red point waits mtr first; with timer 0.5 and two red points
                // that is five waits, 2.5 s after the initial 2 s pause.
                yield return new WaitForSeconds(mtr);
                item_T.Find("star1").gameObject.SetActive(star > 0);
                yield return new WaitForSeconds(mtr);
                item_T.Find("star2").gameObject.SetActive(star > 1);
                yield return new WaitForSeconds(mtr);
                item_T.Find("star3").gameObject.SetActive(star > 2);
                for (int i = 0; i < item_T.Find("redPoint").childCount; i++)
                {
                    yield return new WaitForSeconds(mtr);
                    item_T.Find("redPoint").GetChild(i).gameObject.SetActive(true);
                }


                item_T = _panelComps.MapsNode.GetChild(curOrder);
                // def is non-null inside this block, so the new node is always activated, showing
                // flag0 alone as an unplayed level.
                item_T.gameObject.SetActive(def != null);
                item_T.Find("flag0").gameObject.SetActive(true);
                item_T.Find("flag1").gameObject.SetActive(false);
                item_T.Find("flag2").gameObject.SetActive(false);
                item_T.Find("flag3").gameObject.SetActive(false);
                item_T.Find("flag4").gameObject.SetActive(false);
            }
            // When no default record exists for the previous order, the main panel reappears right
            // after the 2 s pause, with no star replay.
            _mainPanelComps.mainPanelAnim.ShowPanelAnim();
            aniIndexs = new List<int>();
        }
    }

}

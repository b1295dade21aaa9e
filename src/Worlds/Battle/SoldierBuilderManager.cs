/*
 * Schedules enemy soldier spawns for a battle world. Preload must run first: it reads the scene's
 * spawn CSV, expands its rows through groups2List into single-soldier entries sorted by StartTime,
 * shows the panel and creates the input and output helpers that OnEnable, LogicUpdate and Dispose
 * rely on. The constructor reads the offensive paths, moves their start points off-screen and
 * hides paths on hidden roads. Each LogicUpdate spawns the entries whose StartTime has passed,
 * measured from FristCreateTime, and broadcasts turn changes and turn ends. A SoldierBuilder_Start
 * message either starts the schedule or pulls the next wave forward, paying gold for the skipped
 * time.
 */
using System.Collections.Generic;
using UnityEngine;
using PelneVik;
using EVLARO.Play;
using EVLARO.Core;
using System.IO;
using System.Threading.Tasks;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Worlds.Battle
{
    public class SoldierBuilderManager : Part<BattleWorld>
    {
        /// <summary>出兵配置</summary>
        public List<SoldierBuildConfig> SoldierBuildConfigs { get; private set; }
        /// <summary>士兵基类</summary>
        public GameObject SoldierBasePrefab { get; private set; }

        /// <summary>
        /// World time that counts as time zero of the spawn schedule. While it is 0 the schedule
        /// has not started and SoldierBuildLoop does nothing. Starting sets it to the current world
        /// time, calling a wave early subtracts Downcount from it, and resuming after a pause adds
        /// the paused span.
        /// </summary>
        public float FristCreateTime;
        /// <summary>
        /// TurnID of the most recently spawned entry, and 0 until the first entry has spawned.
        /// </summary>
        public int CurrentTurn { get; set; }
        public int TurnCount
        {
            get
            {
                // An empty schedule reports 999. Otherwise this is the TurnID of the last entry in
                // StartTime order.
                if (SoldierBuildConfigs.Count == 0) { return 999; }
                return SoldierBuildConfigs[SoldierBuildConfigs.Count - 1].TurnID;
            }
        }
        /// <summary>
        /// Index of the next entry to spawn, so entries below it have already been handled.
        /// </summary>
        public int SoldierCreateIdx;
        public bool BuildEnd { get { return SoldierCreateIdx >= SoldierBuildConfigs.Count; } }
        /// <summary>
        /// A wave can be called early only while running, before the first wave is called, or once
        /// the next spawn belongs to a wave that has not begun.
        /// </summary>
        public bool CanDispatch
        {
            get
            {
                if (!Enabled) { return false; }
                // No entry has spawned yet, so a call is allowed only if the schedule has not been
                // started.
                if (CurrentTurn == 0) { return FristCreateTime == 0; }
                if (SoldierCreateIdx >= SoldierBuildConfigs.Count) { return false; }
                // The next entry still belongs to the running wave, so there is no later wave to
                // pull forward.
                if (CurrentTurn == SoldierBuildConfigs[SoldierCreateIdx].TurnID) { return false; }
                // The next entry must still be due now or later. Example: 30 s elapsed and the
                // next StartTime is 40, so the call is allowed.
                return SoldierBuildConfigs[SoldierCreateIdx].StartTime >= _world.WorldTime - FristCreateTime;
            }
        }
        public float Downcount
        {
            get
            {
                // Seconds until the next entry spawns, and 0 once all have spawned. Example:
                // StartTime 40, WorldTime 130, FristCreateTime 100 gives 40 - 30 = 10. Before the
                // start FristCreateTime is 0, so this counts from world time zero and can be
                // negative.
                var rDowncount = 0f;
                if (SoldierCreateIdx < SoldierBuildConfigs.Count)
                {
                    rDowncount = SoldierBuildConfigs[SoldierCreateIdx].StartTime - (_world.WorldTime - FristCreateTime);
                }
                return rDowncount;
            }
        }
        public float MaxDowncount
        {
            get
            {
                // Length of the gap before the next entry. At index 0 this is its StartTime,
                // otherwise the distance from the previous entry. Example: starts at 20 and 35
                // give 15.
                if (SoldierCreateIdx == 0) { return SoldierBuildConfigs[SoldierCreateIdx].StartTime; }
                else if (SoldierCreateIdx < SoldierBuildConfigs.Count)
                {
                    return SoldierBuildConfigs[SoldierCreateIdx].StartTime - SoldierBuildConfigs[SoldierCreateIdx - 1].StartTime;
                }
                else return 0;
            }
        }
        /// <summary>
        /// Gold granted by the most recent SoldierBuilder_Start.
        /// </summary>
        public float StartBuildBounty { get; private set; }
        /// <summary>发兵跑扣的金币</summary>
        public List<SendTroopsData> SendTroopsDatas = new List<SendTroopsData>();

        /// <summary>
        /// Spawn position for each path index. resetPathStartPoints moves these off-screen.
        /// </summary>
        public Vector3[] PathStartPoints;

        /// <summary>
        /// Local point lists of the CurvyPaths, indexed by the number in each child name
        /// "path{i}_".
        /// </summary>
        public List<Vector3>[] Paths;

        /// <summary>
        /// Built lazily by GetReversePath.
        /// </summary>
        public List<Vector3>[] ReversePaths;
        private CurvyPath[] _paths;

        private Transform _terrain;

        private SoldierBuilderManagerInput _partInput;
        private SoldierBuilderManagerOutput _partOutput;


        public SoldierBuilderManager(WorldBase worldBase) : base(worldBase)
        {
            Transform pathParent = _world.Terrain.OffensivePaths;
            _paths = new CurvyPath[pathParent.childCount];
            PathStartPoints = new Vector3[pathParent.childCount];
            Paths = new List<Vector3>[pathParent.childCount];

            // Slot i takes the child whose name starts with "path{i}_". "path1_" is not a prefix
            // of "path10_x", so those names do not collide. A slot with no matching child stays
            // null, and if several children match, the last one wins.
            for (int i = 0; i < pathParent.childCount; i++)
            {
                string pathName = $"path{i}_";
                foreach (Transform item in pathParent)
                {
                    if (item.name.IndexOf(pathName) == 0)
                    {
                        _paths[i] = item.GetComponent<CurvyPath>();
                        Paths[i] = _paths[i].GetLocalPath();
                    }
                }
            }

            _terrain = _world.Terrain.transform;

            // Both calls read Paths and _paths, so they must come after the loop above.
            resetPathStartPoints();
            initHidePath();
        }

        public override void Dispose()
        {
            _partInput.Dispose();
            _partOutput.Dispose();
        }
        private float _disableTime;
        public override void OnEnable()
        {
            // Only resuming a schedule that has started, while currently disabled, shifts the time
            // origin. Example: disabled at 200 and enabled at 230 adds 30, so Downcount is
            // unchanged. This runs before base.OnEnable, which changes Enabled.
            if (CurrentTurn != 0 && !Enabled)
            {
                FristCreateTime += _world.WorldTime - _disableTime;//看广告暂停后，波次恢复
            }

            base.OnEnable();
            _partInput.OnEnable();
            _partOutput.OnEnable();
            addListener();
        }

        public override void OnDisable()
        {
            // Records the pause time only on a real enabled-to-disabled change, before
            // base.OnDisable clears Enabled. A repeated disable therefore does not overwrite the
            // time.
            if (Enabled)
            {
                _disableTime = _world.WorldTime;
            }

            base.OnDisable();
            _partInput.OnDisable();
            _partOutput.OnDisable();
            removeListener();
        }

        private void addListener()
        {
            _world.Messenger.Add(BattleWorldMsgID.SoldierBuilder_Start, onSoldierBuilder_Start, 0);
            _world.Messenger.Add(BattleWorldMsgID.GameReadyComplete, onGameReadyComplete, 10);
        }


        private void removeListener()
        {
            _world.Messenger.Remove(BattleWorldMsgID.SoldierBuilder_Start, onSoldierBuilder_Start);
            _world.Messenger.Remove(BattleWorldMsgID.GameReadyComplete, onGameReadyComplete);
        }

        private void onGameReadyComplete(object obj)
        {
            // Builds the troop preview for the first wave, starting at entry 0.
            resetSendTroopsDatas(0);
        }

        public override void LogicUpdate()
        {
            _partInput.LogicUpdate();
            _partOutput.LogicUpdate();

            SoldierBuildLoop();
        }
        private void SoldierBuildLoop()
        {
            if (_world.GameOver) { return; }
            if (FristCreateTime == 0) { return; }
            // Stops quietly when the schedule is unloaded or finished.
            if (SoldierBuildConfigs == null || SoldierCreateIdx >= SoldierBuildConfigs.Count) { return; }
            float WorldTime = _world.WorldTime - FristCreateTime;
            // The loop can spawn several entries in one tick, for example entries with equal
            // StartTime or after a long frame.
            while (SoldierCreateIdx < SoldierBuildConfigs.Count && WorldTime >= SoldierBuildConfigs[SoldierCreateIdx].StartTime)
            {
                // An unknown SoldierID is logged and not spawned. The index still advances and the
                // wave bookkeeping still runs.
                if (GlobalConfig.SoldierConfigs.ContainsKey(SoldierBuildConfigs[SoldierCreateIdx].SoldierID))
                {
                    createSoldier(SoldierBuildConfigs[SoldierCreateIdx]);
                }
                else
                {
                    Debug.LogError(string.Format("出兵.找不到士兵配置:{0} 表:{1} index={2}", SoldierBuildConfigs[SoldierCreateIdx].SoldierID, _world.SceneConfig.SceneMapID, SoldierCreateIdx));
                }

                if (CurrentTurn != SoldierBuildConfigs[SoldierCreateIdx].TurnID)
                {
                    CurrentTurn = SoldierBuildConfigs[SoldierCreateIdx].TurnID;
                    _world.Messenger.Broadcast(BattleWorldMsgID.SoldierBuildTurnChanged, CurrentTurn);
                }
                // The next entry belongs to another wave, so the current wave has finished.
                // Listeners hear the turn end, and the preview is rebuilt for the wave starting at
                // the next index.
                if (SoldierCreateIdx + 1 < SoldierBuildConfigs.Count && CurrentTurn != SoldierBuildConfigs[SoldierCreateIdx + 1].TurnID)
                {
                    _world.Messenger.Broadcast(BattleWorldMsgID.SoldierBuildTurnEnd, CurrentTurn);
                    resetSendTroopsDatas(SoldierCreateIdx + 1);
                }
                SoldierCreateIdx++;
            }
        }
        private void onSoldierBuilder_Start(object obj)
        {
            //波次提前 提前波次金币
            int goldAddition = Mathf.CeilToInt(Downcount * BattleWorld.GlobalConfig[BattleGlobalConfigKeys.DispatchBounty].Single);
            // The bounty is clamped to zero because Downcount can be negative. It is then scaled
            // by the talent bonus and truncated. Example: Downcount 10 and rate 1.5 give 15, and a
            // talent value of 0.2 gives (int)18.0 = 18.
            goldAddition = goldAddition >= 0 ? goldAddition : 0;
            goldAddition = (int)(goldAddition * (1f + _world.BattleTalentConfig.DispatchBounty));
            StartBuildBounty = goldAddition;
            _world.Part<DataManager>().GoldAddition(goldAddition);

            if (CurrentTurn > 0)
            {
                // Passes the part of the gap already waited. Example: a gap of 15 with 10 left
                // passes 5.
                _world.Part<ScorePart>().Dispatch(MaxDowncount - Downcount);
            }

            if (CurrentTurn == 0)
            {
                FristCreateTime = _world.WorldTime;
            }
            else
            {
                // Moving time zero back by the remaining countdown makes the next entry due at
                // once, so it spawns on the next LogicUpdate.
                FristCreateTime -= Downcount;
            }
        }

        private void createSoldier(SoldierBuildConfig soldierConfig)
        {
            // Only the first path ID is used. groups2List always builds one-element arrays.
            int pathId = soldierConfig.PathIDs[0];
            if (pathId >= Paths.Length)
            {
                Debug.LogError($"找不到路径 pathId:{pathId} soldierType:{soldierConfig.SoldierID}");
                return;
            }
            // SoldierBuildLoop checks this key before calling.
            SoldierConfig sConfig = GlobalConfig.SoldierConfigs[soldierConfig.SoldierID];
            SoldierBase soldier = SoldierBase.Create(_terrain);
            soldier.TerrainPath = Paths[pathId];
            soldier.PathID = pathId;
            soldier.RoadID = GetRoadID(pathId);
            soldier.LocalPos = PathStartPoints[pathId];
            soldier.ResetConfig(sConfig, true);
            _world.Messenger.Broadcast(BattleWorldMsgID.Soldier_Create, soldier);
        }
        
        public async Task<GameObject> Preload()
        {
            //士兵出兵
            TextAsset txt = await Addressables.LoadAssetAsync<TextAsset>($"Worlds/Battle/SoldierBuildConfigs/{_world.SceneConfig.SceneMapID}.csv").Task;
            // Expansion reads the scene map ID from the world, so it must run after the scene
            // config is set.
            SoldierBuildConfigs = groups2List(SoldierBuildConfig.ToArray(txt.text));

            var task = view();
            GameObject go = await task;
            // SoldierBuilderManagerInput finds the panel with GameObject.Find by this exact name.
            // GameObject.Find only returns active objects, so renaming and activating must come
            // before _partInput is created.
            go.name = "SoldierBuilderManagerPanel";
            go.GetComponent<Canvas>().worldCamera = Camera.main;
            go.SetActive(true);
            
            _partOutput = new SoldierBuilderManagerOutput(_world);
            _partInput = new SoldierBuilderManagerInput(_world);

            GameObject soldierBasePrefab = await Addressables.LoadAssetAsync<GameObject>("Worlds/Battle/SoldierConfigs/SoldierBase").Task;
            SoldierBasePrefab = soldierBasePrefab;
            
            // The task has already completed, so this returns the same panel instance.
            return await task;
            
            async Task<GameObject> view()
            {
                return await Addressables.InstantiateAsync($"Worlds/Battle/SoldierBuilderManager/SoldierBuilderManagerPanel").Task;
            }
        }

        private List<SoldierBuildConfig> gameData2List(GameData gameData)
        {
            List<SoldierBuildConfig> list = new List<SoldierBuildConfig>();
            float deltaDelay = 0;
            //WaveTimes 波次容器
            foreach (WaveTime waveTime in gameData.waveTimes)
            {
                int turnId = waveTime.Id + 1;
                float idDelay = 0;
                //crosses 出兵系
                foreach (var cross in waveTime.Crosses)
                {
                    //lines 路径数
                    foreach (var line in cross.Value.lines)
                    {
                        //UnitItems 路径上的时间列表
                        foreach (var item in line.Value.UnitItems)
                        {
                            ItemData itemData = item.Value;
                            string iconId = itemData.IconId;
                            int linesId = itemData.LinesId;
                            float markId = itemData.MarksId;
                            if (itemData.IsRandom)
                            {
                                linesId = itemData.RandomLines.Random();
                            }
                            SoldierBuildConfig soldier = new SoldierBuildConfig()
                            {
                                SoldierID = iconId,
                                StartTime = deltaDelay + markId,
                                PathIDs = new int[] { linesId },
                                TurnID = turnId
                            };
                            list.Add(soldier);

                            if (idDelay < markId)
                            {
                                idDelay = markId;
                            }
                        }
                    }
                }
                deltaDelay += idDelay;
                deltaDelay += gameData.WaveWaitTime;
            }
            list.Sort((l, r) => l.StartTime == r.StartTime ? 0 : l.StartTime > r.StartTime ? 1 : -1);
            return list;
        }

        private void resetSendTroopsDatas(int index)
        {
            // An empty schedule returns without calling NewTurn.
            if (SoldierBuildConfigs.Count == 0)
            {
                return;
            }
            // Collects the run of consecutive entries from index that share its TurnID. index must
            // be inside the list, and both callers keep it so.
            int turn = SoldierBuildConfigs[index].TurnID;
            SendTroopsDatas.Clear();
            for (int i = index; i < SoldierBuildConfigs.Count; i++)
            {
                if (SoldierBuildConfigs[i].TurnID != turn)
                {
                    break;
                }
                string soldierType = SoldierBuildConfigs[i].SoldierID;
                int pathId = SoldierBuildConfigs[i].PathIDs[0];
                if (pathId >= _paths.Length)
                {
                    Debug.LogError($"找不到路径 pathId={pathId}");
                    continue;
                }
                // Paths deactivated by initHidePath are left out of the preview.
                if (!_paths[pathId].gameObject.activeSelf)
                {
                    continue;
                }
                int mainPathId = mainPathID(pathId);
                // Entries are grouped by their road's main path and counted per soldier type.
                SendTroopsData sendTroops = SendTroopsDatas.Find(std => std.PathID == mainPathId);
                if (sendTroops == null)
                {
                    sendTroops = new SendTroopsData() { PathID = mainPathId };
                    SendTroopsDatas.Add(sendTroops);
                }

                if (sendTroops.Soldiers.ContainsKey(soldierType))
                {
                    sendTroops.Soldiers[soldierType]++;
                }
                else
                {
                    sendTroops.Soldiers.Add(soldierType, 1);
                }
            }
            _partOutput.NewTurn();
        }

        private int mainPathID(int pathID)
        {
            // Expects names of the form "path{i}_{road}". Every path whose name contains "_{road}"
            // is collected, and the middle one is returned. Example: indices [3,4,5] give 4, and
            // [3,4] gives 4, since Count / 2 is 1.
            int roadId = int.Parse(_paths[pathID].name.Replace(string.Format("path{0}_", pathID), ""));
            List<int> list = new List<int>();
            for (int i = 0; i < _paths.Length; i++)
            {
                if (_paths[i].name.Contains(string.Format("_{0}", roadId)))
                {
                    list.Add(i);
                }
            }
            return list[list.Count / 2];
        }

        /// <summary>
        /// 判断某个点是否在长方形内
        /// </summary>
        /// <param name="rect">长方形，x,y为左下角坐标，z，w为右上角坐标，不考虑旋转</param>
        /// <param name="point">坐标</param>
        /// <returns></returns>
        private bool pointInRect(Vector4 rect, Vector3 point)
        {
            // Bounds are inclusive, so a point exactly on an edge counts as inside.
            if (point.x < rect.x || point.x > rect.z || point.y < rect.y || point.y > rect.w)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 重设路径起始点
        /// </summary>
        private void resetPathStartPoints()
        {
            //屏幕区域
            Vector3 terrainCenter = _world.Terrain.transform.position;

            Vector4 screenRect = new Vector4();
            // Visible area of the orthographic camera. Example: size 5 on 1920x1080 gives height
            // 10 and width about 17.78. Subtracting the terrain position converts it to
            // terrain-local coordinates.
            float height = Camera.main.orthographicSize * 2;
            float with = height * Screen.width / Screen.height;
            screenRect.x = -with / 2 - terrainCenter.x;
            screenRect.y = -height / 2 - terrainCenter.y;
            screenRect.z = with / 2 - terrainCenter.x;
            screenRect.w = height / 2 - terrainCenter.y;

            // Corners: p1 top-right, p2 bottom-right, p3 bottom-left, p4 top-left.
            Vector3 p1 = new Vector3(screenRect.z, screenRect.w,0);
            Vector3 p2 = new Vector3(screenRect.z, screenRect.y, 0);
            Vector3 p3 = new Vector3(screenRect.x, screenRect.y, 0);
            Vector3 p4 = new Vector3(screenRect.x, screenRect.w, 0);

            //调整路径起点到屏幕外
            for (int i = 0; i < Paths.Length; i++)
            {
                var path = Paths[i];
                var startPos = path[0];
                // A start beyond a corner diagonally is logged but still processed below.
                if ( (startPos.x >= p1.x && startPos.y >= p1.y )||
                    ( startPos.x >= p2.x && startPos.y <= p2.y) ||
                    ( startPos.x <= p3.x && startPos.y <= p3.y) ||
                    (startPos.x <= p4.x && startPos.y >= p4.y) ) 
                {
                    Debug.LogError($"path{i} 起点位置错误");
                }
                
                Vector3 dir = Vector3.zero;
                // Starts inside the screen are kept. For a start outside, the crossing with the
                // edge it lies beyond is found, checking right, left, top, then bottom. The point
                // is then moved 150 units back along the first segment's direction, so soldiers
                // enter from off-screen.
                if (!pointInRect(screenRect, startPos))
                {
                    dir = (path[1] - path[0]).normalized;
                    float length = 150;//距离，取到多少才认为获取的数据是否准确；
                    if (startPos.x > screenRect.z)
                    {
                        startPos = getPathIntersectPoint(path, p1, p2) - dir * length;
                    }
                    else if (startPos.x < screenRect.x)
                    {
                        startPos = getPathIntersectPoint(path, p3, p4) - dir * length;
                    }
                    else if (startPos.y > screenRect.w)
                    {
                        startPos = getPathIntersectPoint(path, p1, p4) - dir * length; 
                    }
                    else
                    {
                        startPos = getPathIntersectPoint(path, p3, p2) - dir * length;
                    }
                }
                PathStartPoints[i] = startPos;
            }
        }

        /// <summary>
        /// 获取路径与线段的交点
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="p1">线段端点</param>
        /// <param name="p2">线段端点</param>
        /// <returns></returns>
        private Vector3 getPathIntersectPoint(List<Vector3> path,Vector3 p1,Vector3 p2)
        {
            Vector3 result = Vector3.zero;
            //计算直线与屏幕直线交号的交点
            for (int i = 1; i < path.Count; i++)
            {
                // Segments are scanned from the path start, so the first crossing along the path
                // is used.
                if (VectorHelper.TryGetIntersectPoint(path[i], path[i - 1], p1, p2, out result ))
                {
                    break;
                }
            }

            return result;
        }

        private List<SoldierBuildConfig> groups2List(SoldierBuildConfig[] groups)
        {
            List<SoldierBuildConfig> list = new List<SoldierBuildConfig>();
            float deltaDelay = 0;
            foreach (var item in groups)
            {
                // A TurnID of -1 marks a separator row. Entries so far are sorted by whole-second
                // StartTime, and later rows are offset by this row's Delay plus the latest start.
                // Example: last start 42.5 and Delay 10 give an offset of 52.5.
                if (item.TurnID == -1)
                {
                    list.Sort((l, r) => (int)l.StartTime - (int)r.StartTime);
                    deltaDelay = item.Delay + list[list.Count - 1].StartTime;
                    continue;
                }
                // Spawns Count soldiers one at a time, Delay apart, each on a random listed path.
                if (item.Mode == 1)//生成模式1：随机当前波进入的路口
                {
                    float currTime = deltaDelay + item.StartTime;
                    int count = item.Count;
                    int _lastPathID = -1;
                    int lastPathCount = 0;
                    for (int i = 0; i < count; i++)
                    {
                        SoldierBuildConfig sConfig = new SoldierBuildConfig()
                        {
                            TurnID = item.TurnID,
                            SoldierID = item.SoldierID,
                            StartTime = currTime,
                        };
                        int pathId = 0;
                        // With more than two paths, a path is redrawn if it would be picked a
                        // third time in a row. Example: 2, 2, then 2 again brings the count to 3
                        // and forces a redraw. The tracking carries over between soldiers of the
                        // row.
                        do
                        {
                            pathId = item.PathIDs[Random.Range(0, item.PathIDs.Length)];
                            if (pathId == _lastPathID)
                            {
                                lastPathCount++;
                            }
                            else
                            {
                                lastPathCount = 1;
                            }
                            _lastPathID = pathId;
                        } while (item.PathIDs.Length > 2 && lastPathCount > 2);

                        sConfig.PathIDs = new int[] { pathId };
                        list.Add(sConfig);

                        currTime += item.Delay;
                    }
                }
                else if (item.Mode == 2)//生成模式2：随机数量与随机路口（尽量同时出兵，剩余再延迟出兵） 
                {
                    float currTime = deltaDelay + item.StartTime;
                    int count = item.Count;
                    int pathLen = item.PathIDs.Length;

                    if (pathLen > 3)
                    {
                        Debug.LogWarning($"表:{_world.SceneConfig.SceneMapID} {item.SoldierID} 路径数大于{3}");
                        continue;
                    }
                    float pw1 = BattleWorld.GlobalConfig[BattleGlobalConfigKeys.SoldierBuild_PathCount_1_Weight].Single;
                    float pw2 = BattleWorld.GlobalConfig[BattleGlobalConfigKeys.SoldierBuild_PathCount_2_Weight].Single;
                    float pw3 = BattleWorld.GlobalConfig[BattleGlobalConfigKeys.SoldierBuild_PathCount_3_Weight].Single;
                    // Each group picks a size from 1 to min(remaining, paths), weighted by
                    // pw1..pw3. The group spawns at one time on distinct paths, and the next group
                    // follows Delay later. Example: Count 5 on 3 paths could give 3 then 2. Rows
                    // with more than 3 paths are skipped.
                    while (count > 0)
                    {
                        // The params array is rebuilt on every call, so randomID's in-place
                        // changes do not alter pw1..pw3.
                        int cnt = randomID(Mathf.Min(count, pathLen), pw1, pw2, pw3) + 1;
                        count -= cnt;
                        List<int> lines = new List<int>();
                        for (int i = 0; i < cnt; i++)
                        {
                            int pathId = 0;
                            do
                            {
                                pathId = item.PathIDs[Random.Range(0, pathLen)];
                            } while (lines.Contains(pathId));
                            lines.Add(pathId);
                            SoldierBuildConfig sConfig = new SoldierBuildConfig()
                            {
                                TurnID = item.TurnID,
                                SoldierID = item.SoldierID,
                                StartTime = currTime,
                                PathIDs = new int[] { pathId }
                            };
                            list.Add(sConfig);
                        }
                        currTime += item.Delay;
                    }
                }
                else if (item.Mode == 3)//生成模式3：随机数量与随机路口（尽量固定路口）
                {
                    float currTime = deltaDelay + item.StartTime;
                    int count = item.Count;
                    int pathLen = item.PathIDs.Length;
                    if (pathLen > 3)
                    {
                        Debug.LogWarning($"表:{_world.SceneConfig.SceneMapID} {item.SoldierID} 路径数大于{3}");
                        continue;
                    }
                    // With a weight of 0 for a group of one, a lone soldier happens only when
                    // min(remaining, paths) is 1. Otherwise groups have two or three soldiers.
                    float pw1 = 0;
                    float pw2 = BattleWorld.GlobalConfig[BattleGlobalConfigKeys.SoldierBuild2_PathCount_2_Weight].Single;
                    float pw3 = BattleWorld.GlobalConfig[BattleGlobalConfigKeys.SoldierBuild2_PathCount_3_Weight].Single;
                    while (count > 0)
                    {
                        int cnt = randomID(Mathf.Min(count, pathLen), pw1, pw2, pw3) + 1;
                        count -= cnt;
                        List<int> lines = new List<int>();
                        for (int i = 0; i < cnt; i++)
                        {
                            int pathId = 0;
                            do
                            {
                                pathId = item.PathIDs[Random.Range(0, pathLen)];
                            } while (lines.Contains(pathId));
                            lines.Add(pathId);
                            SoldierBuildConfig sConfig = new SoldierBuildConfig()
                            {
                                TurnID = item.TurnID,
                                SoldierID = item.SoldierID,
                                StartTime = currTime,
                                PathIDs = new int[] { pathId }
                            };
                            list.Add(sConfig);
                        }
                        currTime += item.Delay;
                    }
                }
            }
            // Row modes other than 1, 2 and 3 add no entries. The whole list ends up sorted by
            // StartTime.
            list.Sort((l, r) => l.StartTime == r.StartTime ? 0 : l.StartTime > r.StartTime ? 1 : -1);
            return list;
        }

        /// <summary>根据权重随机随机ID</summary>
        /// <param name="length">权重列表的个数</param>
        /// <param name="weightList">权重列表</param>
        /// <returns>权重列表ID</returns>
        private static int randomID(int length, params float[] weightList)
        {
            // Turns the first length weights into running totals in place, draws in [0, total],
            // and returns the first index whose total is above the draw. Example: weights 1, 2, 3
            // become 1, 3, 6, and a draw of 2.5 gives 1. Weights past length are ignored.
            int rdmID = 0;
            float total = 0;
            for (int i = 0; i < length; i++)
            {
                total += weightList[i];
                weightList[i] = total;
            }
            float rdmRange = UnityEngine.Random.Range(0, total);
            for (int i = 0; i < length; i++)
            {
                if (rdmRange < weightList[i])
                {
                    rdmID = i;
                    break;
                }
            }
            return rdmID;
        }
        /// <summary>
        /// 获取路线ID
        /// </summary>
        /// <param name="pathID"></param>
        /// <returns></returns>
        public int GetRoadID(int pathID)
        {
            // The road ID is the number after the last underscore. Example: "path3_2" gives 2.
            var name = _paths[pathID].name;
            //获取最后一组数字的开始索引
            var idx =  name.LastIndexOf('_') + 1;
            //数字长度
            var len= name.Length - idx;
            //转化为数字
            return int.Parse(name.Substring(idx, len));
        }

        private void initHidePath()
        {
            foreach (var item in _world.Terrain.HideRoads)
            {
                for (int i = 0; i < _paths.Length; i++)
                {
                    // Hidden paths stay in Paths and _paths. Only their GameObjects are
                    // deactivated.
                    if (GetRoadID(i) == item.RoadID)
                        _paths[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 根据路径ID获取反向路径
        /// </summary>
        /// <param name="pathID"></param>
        /// <returns></returns>
        public List<Vector3> GetReversePath(int pathID)
        {
            List<Vector3> path = new List<Vector3>();
            if (Paths == null)
            {
                Paths = new List<Vector3>[0];
            }
            // An index past the end gets a fresh empty list.
            if (Paths.Length <= pathID)
            {
                return path;
            }
            if (ReversePaths == null)
            {
                ReversePaths = new List<Vector3>[Paths.Length];
                for (int i = 0; i < Paths.Length; i++)
                {
                    try
                    {
                        ReversePaths[i] = new List<Vector3>();
                    }
                    catch (System.Exception e)
                    {

                        Debug.LogError(e);
                    }
                }
            }
            try
            {
                // On first request a slot is filled with a reversed copy of the forward path and
                // cached. Later calls return that same list instance.
                if (0 == ReversePaths[pathID].Count)
                {
                    Paths[pathID].ForEach(p => { path.Add(p); });
                    path.Reverse();

                    ReversePaths[pathID] = path;
                }
            }
            catch (System.Exception e)
            {

                Debug.Log(e);
            }

            return ReversePaths[pathID];
        }

        /// <summary>
        /// 根据路点查找所在的Path
        /// </summary>
        /// <param name="point"></param>
        /// <returns>路径编号,路径,坐标index,路径</returns>
        public (int pathID, int pathIndex, int xyIndex, List<Vector3> path) FindPathByPoint(Vector3 point)
        {
            int pathIdx = -1;
            int xyIdx = -1;
            List<Vector3> RoadList = null;
            float minDis = float.MaxValue;
            for (int i = 0; i < Paths.Length; i++)
            {
                float curDis = float.MaxValue;
                int curIdx = 0;
                // Finds each path's nearest point, then keeps the overall nearest. On ties the
                // earlier path and point win.
                for (int j = 0; j < Paths[i].Count; j++)
                {
                    var dis = (Paths[i][j] - point).magnitude;
                    if (dis < curDis)
                    {
                        curDis = dis;
                        curIdx = j;
                    }
                }
                if (curDis < minDis)
                {
                    minDis = curDis;
                    pathIdx = i;
                    xyIdx = curIdx;
                }
            }
            RoadList = Paths[pathIdx];
            return (GetRoadID(pathIdx), pathIdx, xyIdx, RoadList);
        }

    }
}

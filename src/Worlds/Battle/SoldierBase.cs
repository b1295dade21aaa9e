/*
 * Runs one battle unit as a Unity component: it sets the unit up from a SoldierConfig, works out
 * its combat stats from the config plus buff totals, takes damage and healing, and plays out its
 * death. ResetConfig is the entry point and must follow Create. It stores the world and config,
 * sizes and layers the object, builds the buff manager, loads the Spine model through Init, and
 * then adds the move, enemy and skill components. Every HP change goes through the HP setter,
 * which scales gains, clamps to the range from 0 to MaxHP and refreshes the health bar. OnDeath
 * runs at most once per unit, because it is guarded by IsDeath. It records a SoldierDeathInfoComp,
 * broadcasts the death, and picks the animation, sound, bloodstain and body removal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using EVLARO.Core;
using EVLARO.Core.SpineAnimationCtrl;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using Worlds.Battle.Soldier;

using Random = UnityEngine.Random;

namespace Worlds.Battle
{
    
    /// <summary>
    /// Other battle code reads and writes many of the public fields below directly, so a new
    /// instance is not usable until ResetConfig has filled in _world, Config and the components.
    /// </summary>
    public class SoldierBase : MonoBehaviour, IFaction, ISoldierAttackDefense, ILogicUpdate
    {
        private List<SkillComp> _skillComps = new List<SkillComp>();
 
        private BattleWorld _world;


        /// <summary>
        /// World-space waypoints: PathLineEndSpace measures them against transform.position, and
        /// initRotate faces the unit along the first leg.
        /// </summary>
        public List<Vector3> TerrainPath = new List<Vector3>();

        /// <summary>
        /// Shared counter that Awake increments. Each new instance takes the value from before the
        /// increment as its SoldierIndex, so the first soldier created gets 0, the next 1, and so
        /// on.
        /// </summary>
        public static int SoldierCreateID = 0;
        // 士兵标签
        public int SoldierIndex = 0;
        /// <summary>
        /// Written only through the Faction property, so the GameObject layer stays in step with
        /// it.
        /// </summary>
        [SerializeField]
        private Faction _faction;
        /// <summary>
        /// Terrain types whose triggers this soldier currently overlaps. Each type appears at most
        /// once, and the last entry is the most recently entered; OnTriggerExit2D falls back to
        /// that entry.
        /// </summary>
        private List<TerrainType> _stayTerrains = new List<TerrainType>();

        // 移动类型
        private MovingType _movingType;
        // 士兵配置
        public SoldierConfig Config;
        [SerializeField]
        [Header("动画状态")]
        private SoldierAnimState _animState;
        [SerializeField]
        [Header("朝向")]
        private float roate;
        public Transform SpineRoot;
        // 路线
        public int PathID;
        public int RoadID;
        [SerializeField]
        [Header("终点偏移")] 
        private Vector3 moveEndOffset;

        // 血条
        public HPShowComp _hpShowComp;
        // 是否被使用
        public bool isBeUse = false;
        /// <summary>
        /// Its radius comes from ColliderRadius. MovingType and resetSoldierCollider switch it off
        /// and on again so that terrain trigger overlaps are reported afresh.
        /// </summary>
        public CircleCollider2D circleCollider2D;

        public BattleRenderHeight battleRenderHeight;
        /// <summary>
        /// The private setter also assigns the GameObject layer through
        /// Layers.SoldierFaction2Level, so faction and layer cannot drift apart.
        /// </summary>
        public Faction Faction
        {
            get => _faction;
            private set
            {
                _faction = value;
                gameObject.layer = Layers.SoldierFaction2Level(_faction);
            }
        }
        /// <summary>
        /// Assigning the current value does nothing. Any other value briefly disables and
        /// re-enables the collider before it is stored; OnTriggerExit2D ignores exits that arrive
        /// while the collider is disabled.
        /// </summary>
        public MovingType MovingType { 
            get => _movingType;
            set
            {
                if (_movingType == value)
                {
                    return;
                }
                circleCollider2D.enabled = false;
                circleCollider2D.enabled = true;
                _movingType = value;
            }
        }
        public BattleWorld World => _world;
        
        public SoldierAnimState AnimState { 
            get => _animState;
            set => _animState = value;
        }
        public float Rotate{ 
            get => roate; 
            set => roate = value;
        }

        public Vector3 LocalPos
        {
            get => transform.localPosition;
            set => transform.localPosition = value;
        }

        /// <summary>
        /// The world position shifted by the configured GraphicOffset.
        /// </summary>
        public Vector3 AttackPos
        {
            get
            {
                Vector3 offset = Config.GraphicOffset;
                return transform.position + offset;
            }
        }
        // Spine控制器
        public SpineAnimator SpineController { get; set; }

        /// <summary>
        /// Forwards MoveComponent.CurPathIdx. It needs moveComponent, which InitComponents adds
        /// only to soldiers that are not on a tower.
        /// </summary>
        public int PathLineIndex => moveComponent.CurPathIdx;

        /// <summary>
        /// OnRestMoveEndOffset runs before the field changes, so the component still sees the old
        /// offset during that call.
        /// </summary>
        public Vector3 MoveEndOffset
        {
            get => moveEndOffset;
            set
            {
                moveComponent?.OnRestMoveEndOffset();
                moveEndOffset = value;
            }
        }
        // 移动组件
        public MoveComponent moveComponent { get; private set; }
        // 技能组件
        public SkillManager skillManager { get; private set; }
        // 敌人组件
        public EnemyComponent enemyComponent { get; private set; }
        // Buff管理器
        public BuffManager buffManager { get; private set; }
        /// <summary>
        /// Maps an enemy's SoldierIndex to the attack-position bone number picked for it by
        /// GetEnemyAttackPos. Nothing in this class removes entries, so an enemy keeps its slot.
        /// </summary>
        private Dictionary<int, int> attackPosDic = new Dictionary<int, int>();
        private float LastRecoveryHPAt = 0;

        [Header("是否自动运行技能逻辑")]
        public bool AutoSkillLogicRun = true;

        [Header("是否自动警戒")] public bool AutoAlert = true;
        
        [SerializeField] private SoldierBase currentEnemy;
        [SerializeField] [Header("是否死亡")]
        private bool isDeath = false;
        /// <summary>
        /// Cleared at the start of ResetConfig and set again at the end of Init, but only when
        /// playIdleAnima is true.
        /// </summary>
        public bool AriseFinish = false;
        /// <summary>
        /// World time of the most recent BeAttacked call; InBattle stays true for 5 world-time
        /// units after it.
        /// </summary>
        public float lastComputeAttackAt = 0;
        [SerializeField] [Header("是否在战斗中")] 
        private bool inBattle = false;
        public bool IsSilence = false;
        [Header("隶属的塔")]
        public TowerBase TowerBase;
        [Header("是否在塔上")]
        public bool IsOnTower;
        [Header("集体警戒的敌人")]
        public List<int> GroupAlertEnemy;
        /// <summary>
        /// Tower parts skip the render-height setup in ResetConfig.
        /// </summary>
        public bool IsTowerPart = false;
        public SkillComp TowerPartBuildSkill;
        public bool IsSummonSoldier;
        /// <summary>
        /// Gives each instance a distinct index as soon as Unity creates it, before ResetConfig
        /// runs.
        /// </summary>
        private void Awake()
        {
            SoldierIndex = SoldierCreateID++;
        }

        /// <summary>
        /// Reads _world, which ResetConfig assigns before it activates the object. Unity stops
        /// coroutines when the object is deactivated, so each enable starts exactly one live
        /// RecoveryHP loop.
        /// </summary>
        private void OnEnable()
        {
            LastRecoveryHPAt = _world.WorldTime;
            StartCoroutine(RecoveryHP());
        }
        
        /// <summary>
        /// The order of steps matters. _world must be set first, because Init, MaxHP and the render
        /// order read it. InitBuffManager runs before Init so that talent buffs and ResetHP see a
        /// buff manager. InitComponents runs last so the skill manager starts with the final config
        /// and model.
        /// </summary>
        internal void ResetConfig(SoldierConfig soldierConfig, bool playIdleAnima = true)
        {
            // With playIdleAnima false, AriseFinish keeps its current value through the whole
            // reset.
            if (playIdleAnima)
            {
                AriseFinish = false;
            }
            _world = WorldBase.Current as BattleWorld;
            Config = soldierConfig;
            // Sizes the RectTransform to the configured graphic size.
            transform.AsRT().sizeDelta = Config.GraphicSize;
            if (circleCollider2D != null)
            {
                circleCollider2D.radius = ColliderRadius(Config);
            }

            // A soldier whose move area covers every terrain type gets the SoldierTower render
            // type; any other soldier gets SoldierFloor. The terrain renderer then re-sorts it.
            if (IsTowerPart == false &&  battleRenderHeight != null)
            {
                battleRenderHeight.RenderType = TerrainTypeHelper.Everything(Config.MoveArea) ? RenderType.SoldierTower : RenderType.SoldierFloor;
                World.Terrain.TerrainRender.ResetRenderOrder(battleRenderHeight);
            }

            // Activating the object fires OnEnable, which starts HP recovery, so this must come
            // after _world is assigned.
            gameObject.SetActive(true);
            resetName();
            
            // A soldier counts as on its tower only when that tower lists it in TopSoldiers;
            // having a TowerBase is not enough.
            if (TowerBase == null)
            {
                IsOnTower = false;
            }
            else
            {
                IsOnTower = TowerBase.TopSoldiers.Contains(this);
            }
            // Goes through the property, so the layer is updated as well.
            Faction = soldierConfig.Faction;
            InitBuffManager();
            Init(soldierConfig, playIdleAnima);
            InitComponents();
        }

        /// <summary>
        /// Swaps the config and refills HP to the new MaxHP. It does not reload the model, the
        /// components or the name.
        /// </summary>
        public void OnLevelChange(SoldierConfig soldierConfig, bool playIdleAnima = true)
        {
            Config = soldierConfig;
            ResetHP();
        }

        /// <summary>
        /// Destroys any previous model first, so reconfiguring, for example through Deformation,
        /// never leaves two Spine models under one soldier.
        /// </summary>
        private void Init(SoldierConfig soldierConfig, bool playIdleAnima = true)
        {
            if (SpineRoot != null)
            {
                Destroy(SpineRoot.gameObject);
            }
            string assetName = Config.SpineAnimAsset;
            // In NightRaid scenes, the two listed Spine assets are replaced by their "_Night"
            // variants; every other asset keeps its configured name.
            if (_world.SceneConfig.SceneMode == Worlds.GameMap.SceneMode.NightRaid)
            {
                if (Config.SpineAnimAsset == "User_TD_C_4_01" || Config.SpineAnimAsset == "User_TD_M_4_01_4")
                {
                    assetName = Config.SpineAnimAsset + "_Night";
                }
            }

            if (Config.SpineAnimAsset == "User_TD_C_4_01" && _world.SceneConfig.SceneMode == Worlds.GameMap.SceneMode.NightRaid)
            {
                assetName = "User_TD_C_4_01_Night";
            }

            // The prefab is created under this transform. Each early return below skips the talent
            // buff, ResetHP and the collider reset, so HP keeps whatever value it had before.
            GameObject spinePrefab = World.Part<DataManager>().InstantiateSpinePrefab2(assetName,transform);
            if (spinePrefab == null)
            {
                Debug.LogError("找不到Spine预制体," + Config.SpineAnimAsset);
                return;
            }
            SpineRoot = spinePrefab.transform;
            // Hides the prefab's "Image" child so that only the Spine node is drawn.
            SpineRoot.Find("Image")?.gameObject?.SetActive(false);
            var spineNode = SpineRoot.Find("spine");
            if (spineNode == null)
            {
                Debug.LogError("找不到Spine预制中的spine节点");
                return;
            }
            
            SpineController = spineNode.GetComponent<SpineAnimator>();
            if (SpineController == null)
            {
                Debug.LogError("Spine预制中的spine节点没有SpineController组件");
                return;
            }

            if (buffManager == null)
            {
                initRotate();
            }
            
            SpineController.Init(this, playIdleAnima);
            // Talent buffs depend on the owning tower's type and level. They are applied before
            // ResetHP, so any HP buff they add is already part of MaxHP.
            if (TowerBase != null)
            {
                World.BattleTalentConfig.SoldierAddTalentBuff(this, TowerBase.TowerType, TowerBase.TowerLevel);
            }
            // Refills HP after all buffs are in place; the HP setter clamps the result to MaxHP.
            ResetHP();
            
            if(playIdleAnima)
            {
                AriseFinish = true;
            }
            
            // Turns the collider off for one frame, so terrain overlaps are picked up again at the
            // new size.
            StartCoroutine(resetSoldierCollider());
        }


        /// <summary>
        /// Names have the form prefix__type_index_Body, where the prefix symbol depends on the
        /// faction. A faction outside the three listed keeps its current name.
        /// </summary>
        private void resetName()
        {
            switch (Config.Faction)
            {
                case Faction.Offensive:
                    name = $"♘__{Config.SoldierType}_{SoldierIndex}_Body";
                    break;
                case Faction.Defender:
                    name = $"♞__{Config.SoldierType}_{SoldierIndex}_Body";
                    break;
                case Faction.Other:
                    name = $"☯__{Config.SoldierType}_{SoldierIndex}_Body";
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Faces the soldier along the first leg of TerrainPath. A null path or one with fewer than
        /// two points fails the check, and the rotation is set to 90.
        /// </summary>
        private void initRotate()
        {
            if (TerrainPath?.Count >= 2)
            {
                Rotate = SpineAnimUtil.V2R(Vector3.Normalize(TerrainPath[1] - TerrainPath[0]));
                return;
            }
      
            Rotate = 90;
        }
        
        /// <summary>
        /// Combines the allowed MoveArea terrain types into the nav agent's mask. Soldiers without
        /// a PolyNavAgent, such as those on towers, are left untouched.
        /// </summary>
        private void resetTerrainType(TerrainType[] terrainTypes)
        {
            var polyNavAgent = GetComponent<PolyNavAgent>();
            if (polyNavAgent != null)
            {
                polyNavAgent.terrainType = TerrainTypeHelper.Combine(terrainTypes);
            }
        }

        /// <summary>
        /// Each component is added once and reused on later reconfigurations. MoveComponent and
        /// PolyNavAgent are added only when the soldier is not on a tower, and only if no
        /// MoveComponent exists yet.
        /// </summary>
        private void InitComponents()
        {
            if (IsOnTower == false)
            {
                if (moveComponent == null)
                {
                    moveComponent = gameObject.AddComponent<MoveComponent>();
                    moveComponent.Soldier = this;
                    gameObject.AddComponent<PolyNavAgent>();
                }
            }

            resetTerrainType(Config.MoveArea);
            if (enemyComponent == null)
            {
                enemyComponent = gameObject.AddComponent<EnemyComponent>();
                enemyComponent.soldier = this;
            }

            if (skillManager == null)
            {
                skillManager = gameObject.AddComponent<SkillManager>();
            }

            skillManager.soldier = this;
            // skillManager.Init runs on every reconfiguration, so the skills follow the current
            // Config.
            skillManager.Init();

            // Keeps the Buffs child as the last sibling, after the newly created Spine model.
            buffManager.transform.SetAsLastSibling();
        }

        /// <summary>
        /// Creates a child object named "Buffs" at the local origin the first time, and on later
        /// calls only re-links it to this soldier.
        /// </summary>
        private void InitBuffManager()
        {
            if (buffManager == null)
            {
                GameObject buffParentGo = new GameObject();
                buffParentGo.transform.SetParent(transform);
                buffParentGo.transform.localPosition = Vector3.zero;
                buffParentGo.name = "Buffs";
                buffManager = buffParentGo.AddComponent<BuffManager>();
            }

            buffManager.soldier = this;
        }

        private void createTalentBuff(string soldierID)
        {
            int index = SoldierIndex;
        }

        /// <summary>
        /// Instantiates the shared soldier prefab under the given parent. The result has no config,
        /// world or components until ResetConfig is called.
        /// </summary>
        public static SoldierBase Create(Transform parent)
        {
            GameObject prefab = (WorldBase.Current as BattleWorld).Part<SoldierBuilderManager>().SoldierBasePrefab;
            GameObject gameObj = Instantiate(prefab, parent);
            return gameObj.GetComponent<SoldierBase>();
        }


        /// <summary>
        /// The one-frame gap between disabling and enabling the collider lets the physics engine
        /// drop the old contacts before it reports the overlaps again.
        /// </summary>
        private IEnumerator resetSoldierCollider()
        {
            circleCollider2D.enabled = false;
            yield return null;
            circleCollider2D.enabled = true;
        }
        
        public void LogicUpdate()
        {
   
        }
     
        /// <summary>
        /// Dead soldiers keep their HP. Otherwise HP is set to MaxHP through the setter, which
        /// clamps it so it cannot go above MaxHP.
        /// </summary>
        private void ResetHP()
        {
            if (IsDeath)
            {
                return;
            }

            int difficulty = Worlds.GameMap.GameRecordDatas.RecordDatas.Records[_world.RecordDataIndex].Difficulty;
            HP = MaxHP;
        }

        /// <summary>
        /// Ticks once per second of scaled time until IsDeath is set. The flat rate is
        /// AttackHPRecovery in battle and HPRecovery outside it, and HPRecovery2 adds a fraction of
        /// MaxHP. Example: out of battle with HPRecovery 2, HPRecovery2 0.01 and MaxHP 200, each
        /// tick heals 2 + 2 = 4. A total of zero or less is skipped, so this loop never deals
        /// damage.
        /// </summary>
        private IEnumerator RecoveryHP()
        {
            while (!IsDeath)
            {
                yield return new WaitForSeconds(1);
                float recoveryValue = 0;
                if (InBattle)
                {
                    recoveryValue = AttackHPRecovery;
                }
                else
                {
                    recoveryValue = HPRecovery;
                }
                recoveryValue += HPRecovery2 * MaxHP;
                if (recoveryValue > 0)
                {
                    HP += recoveryValue;
                }
            }
        }

        /// <summary>
        /// Remaining distance to the path end: the distance from the current position to the
        /// current waypoint, plus every leg after it. A PathLineIndex of -1 starts the sum at
        /// waypoint 0, measured from the current position like the current waypoint.
        /// </summary>
        public float PathLineEndSpace
        {
            get
            {
                float space = 0;
                // Example: path (0,0), (10,0), (10,10) with PathLineIndex 1 and position (4,0)
                // gives 6 to waypoint 1 plus 10 for the last leg, 16 in all.
                for (int i = PathLineIndex == -1 ? 0 : PathLineIndex; i < TerrainPath.Count; i++)
                {
                    if (i == PathLineIndex || i == 0)
                    {
                        space += (transform.position - TerrainPath[i]).magnitude;
                        continue;
                    }
                    space += (this.TerrainPath[i] - this.TerrainPath[i-1]).magnitude;
                }
                return space;

            }
        }

        /// <summary>
        /// Walks the path from pathIdx at a constant velocity, spending time leg by leg, and stops
        /// partway along the first leg that cannot be finished. The last waypoint is shifted by
        /// moveEndOffset. If time runs past the end, the result is that shifted end point. pathIdx
        /// must be a valid index, because path[idx] is read before any check. Example: startPos
        /// (0,0), path[idx] (3,0), then (3,4), velocity 1, time 5: the first leg uses 3, leaving 2,
        /// and the result is (3,2).
        /// </summary>
        public static Vector3 GetPredictPos(float time, float velocity, Vector3 startPos, int pathIdx, List<Vector3> path, Vector3 moveEndOffset = default)
        {
            int idx = pathIdx;
            Vector3 endPos = Vector3.zero;
            Vector3 curPos = startPos;
            do
            {
                endPos = path[idx];
                if(path.Count == idx+1)
                {
                    endPos = endPos + moveEndOffset;
                }
                float estimateTime = (endPos - curPos).magnitude / velocity;
                if(estimateTime < time)
                {
                    time -= estimateTime;
                }
                else
                {
                    // A time of 0, or a velocity of 0, lands here with a zero-length step, so the
                    // current position is returned.
                    endPos = curPos + (endPos - curPos).normalized * time * velocity;
                    time = 0;
                }
                curPos = endPos;
                ++idx;
            }
            while (idx < path.Count && time > 0);

            return endPos;
        }

        /// <summary>
        /// Returns the nearest waypoint, at or after pathIdx, that pos has not yet passed. A
        /// waypoint counts as not passed when the direction from pos to it agrees with the leg that
        /// leaves it. The final waypoint is judged by distance alone. distBase is re-read from the
        /// updated pathIdx, so the comparison is a running minimum. Example: path (0,0), (10,0),
        /// (20,0), pos (12,0), pathIdx 0: the first two waypoints lie behind pos and are skipped,
        /// and the last one, at 8 against 12, wins, giving 2.
        /// </summary>
        public static int FindPathIndex(List<Vector3> path, Vector3 pos, int pathIdx = 0)
        {
            // Already at the last waypoint, so there is nothing ahead to search.
            if (pathIdx == path.Count - 1)
            {
                return pathIdx;
            }

            for (int i = pathIdx; i < path.Count; i++)
            {
                float distTarget = (path[i] - pos).magnitude;
                float distBase = (path[pathIdx] - pos).magnitude;
                if (i + 1 == path.Count)
                {
                    if (distTarget < distBase)
                    {
                        pathIdx = i;
                    }
                    continue;
                }

                Vector3 targetDir = (path[i] - pos).normalized;
                Vector3 baseDir = (path[i + 1] - path[i]).normalized;
                if (Vector3.Dot(targetDir, baseDir) > 0)
                {
                    if (distTarget < distBase)
                    {
                        pathIdx = i;
                    }
                }
            }

            return pathIdx;
        }
        
        /// <summary>
        /// World position of the Spine bone named "Arrows".
        /// </summary>
        public Vector3 GetArrowStartPos() // 获取射出箭的起始位置
        {
            return SpineController.GetBoneWorldPos("Arrows");
        }

        public Vector3 GetAttackedLocalPos() // 获取被攻击的点
        {
            var fp = GetAttackedPos();
            return fp - LocalPos;
        }

        /// <summary>
        /// World position of the Spine bone named "Hit".
        /// </summary>
        public Vector3 GetAttackedPos() // 获取被攻击的点
        {
            return SpineController.GetBoneWorldPos("Hit");
        }

        /// <summary>
        /// The Spine controller sets have to report whether the bone was found.
        /// </summary>
        public Vector3 GetBoneNodePos(string node, ref bool have)
        {
            return SpineController.GetBoneWorldPos(node, ref have);
        }

        /// <summary>
        /// A skill the soldier lacks is added at the given level, and the method returns there. An
        /// existing skill only has its Level overwritten.
        /// </summary>
        public void StrengthenSkill(SkillNames skillName, int strengthen)
        {
            SkillComp skillComp = skillManager.Get(skillName);
            if (skillComp == null)
            {
                skillComp = skillManager.Add(skillName, strengthen);
                return;
            }
            if (skillComp == null)
            {
                Debug.LogError($"[StrengthenSkill]技能不存在，且创建失败.skillName:{skillName}");
                return;
            }
            skillComp.Level = strengthen;
        }
        
        /// <summary>
        /// The SelectAperture is added on first use, so selecting works on soldiers whose prefab
        /// has none.
        /// </summary>
        public void OnSelect()
        {
            SelectAperture apt = gameObject.GetComponent<SelectAperture>();
            if (apt == null)
            {
                apt = gameObject.AddComponent<SelectAperture>();
            }
            apt.Show(this);
        }
        /// <summary>
        /// It also adds a SelectAperture when none exists, so hiding works even if the soldier was
        /// never selected.
        /// </summary>
        public void UnSelect()
        {
            SelectAperture apt = gameObject.GetComponent<SelectAperture>();
            if (apt == null)
            {
                apt = gameObject.AddComponent<SelectAperture>();
            }

            apt.Hide();
        }
        
        /// <summary>
        /// Removing the type before adding it keeps each type in the list once and moves it to the
        /// end, marking it as the latest one entered. The move component then switches to that
        /// terrain's moving type.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D other)
        {
            var c = other.GetComponent<ITerrainType>();
            if (c != null)
            {
                TerrainType terrain = c.GetTerrainType();  
                _stayTerrains.Remove(terrain);
                _stayTerrains.Add(terrain);   
                moveComponent?.SwitchMovingType(terrain);
            }
        }

        /// <summary>
        /// When a terrain is left, the most recently entered terrain still overlapped takes over.
        /// With none left, the type falls back to TerrainType.道路. Example: enter A, then B, then
        /// leave B, and A applies; leave A as well, and 道路 applies.
        /// </summary>
        private void OnTriggerExit2D(Collider2D other)
        {
            // Exits reported while the collider is switched off by the MovingType setter or
            // resetSoldierCollider are ignored, so the toggle does not drop terrains.
            if (circleCollider2D.enabled == false)
            {
                return;
            }
            var c = other.GetComponent<ITerrainType>();
            if (c != null)
            {
                TerrainType terrain = c.GetTerrainType();
                _stayTerrains.Remove(terrain);
                if (_stayTerrains.Count > 0)
                {
                    terrain = _stayTerrains[_stayTerrains.Count - 1];
                }
                else
                {
                    terrain = TerrainType.道路;
                }

                moveComponent?.SwitchMovingType(terrain);
            }
        }

        /// <summary>
        /// Returns 1 for every config.
        /// </summary>
        public static float ColliderRadius(SoldierConfig config)
        {
            return 1;
        }
        #region 属性

        public SoldierBase CurrentEnemy
        {
            get => currentEnemy;
            set => currentEnemy = value;
        }

        /// <summary>
        /// Depends on the current skill: no skill means ranged. It needs skillManager, which
        /// InitComponents creates.
        /// </summary>
        public bool IsMelee
        {
            get
            {
                var skill = skillManager.CurrentSkill;
                if (skill == null)
                {
                    return false;
                }
                return skill.Data.IsNearAttack;
            }
        }

        public bool IsForciblyMove => moveComponent != null && moveComponent.State == MovingState.ForceMove;

        public bool IsDeath { get => isDeath; set => isDeath = value; }

        /// <summary>
        /// True when any enemy is near, when the current skill has a target, or when BeAttacked ran
        /// less than 5 world-time units ago. Example: hit at 10, so at 14.9 the result is true and
        /// at 15 it is false. Each read also stores the result in the serialized field, where the
        /// Inspector shows it.
        /// </summary>
        public bool InBattle
        {
            get
            {
                bool result = false;
                if (enemyComponent != null && enemyComponent.NearNum > 0)
                {
                    result = true;
                }
                else if (skillManager != null && skillManager.CurrentSkill != null &&
                         skillManager.CurrentSkill.Target != null)
                {
                    result = true;
                }
                else if(World.WorldTime - lastComputeAttackAt < 5)
                {
                    result = true;
                }
                inBattle = result;
                return inBattle;
            }
        }

        /// <summary>
        /// The group alert belongs to the owning tower, so soldiers without a tower have none.
        /// </summary>
        public GroupAlearComp GroupAlear
        {
            get
            {
                if (TowerBase == null)
                {
                    return null;
                }
                return TowerBase.GroupAlear;
            }
        }
        #endregion

        #region Skills
        /// <summary>
        /// Expects the soldier to have the skill already; skillManager.Get is dereferenced without
        /// a check.
        /// </summary>
        public void CastSkill(SkillNames skillID, int enemyID)
        {
            skillManager.Get(skillID).CastSkill(enemyID);
        }


        #endregion

        #region 攻击

        /// <summary>
        /// On the first request for an enemy, it picks a numbered AttackPosition bone from that
        /// enemy's place in enemyComponent.Enemys and caches the choice. Places above 0 are wrapped
        /// by the bone count and then shifted by one. With 3 bones, place 0 gives "1", place 4
        /// gives "2", place 3 gives "1", and a missing enemy (-1) gives "0". A bone count of 0
        /// together with a place above 0 raises a DivideByZeroException.
        /// </summary>
        public Vector3 GetEnemyAttackPos(SoldierBase enemy)
        {
            if (attackPosDic.ContainsKey(enemy.SoldierIndex) == false)
            {
                int enemyIdx = enemyComponent.Enemys.FindIndex(s => s.soldier.SoldierIndex == enemy.SoldierIndex);
                int posNum = SpineController.GetBoneNodeNum("AttackPosition");
                if (enemyIdx > 0)
                {
                    enemyIdx %= posNum;
                }

                ++enemyIdx;
                attackPosDic.Add(enemy.SoldierIndex, enemyIdx);
            }
            var posIdx = attackPosDic[enemy.SoldierIndex];

            //子弹为了保证绘制顺序放在Terrain下，所以坐标要进行转换
            return SpineController.GetBoneWorldPos(posIdx.ToString()) - _world.Terrain.transform.position;
        }
        #endregion

        #region 模块
        /// <summary>
        /// Each kind of roll has its own PRDRandom instance. Crit, AttackHit and CalWeatherHit also
        /// pass a key built from SoldierIndex.
        /// </summary>
        private PRDRandom 
            DodgeRandom = new PRDRandom(), //闪避 
            CritRandom = new PRDRandom(), //暴击
            ArcherAttackRandom = new PRDRandom(), // 弓手攻击
            HitRandom = new PRDRandom(); //命中 
        
        /// <summary>
        /// Damage is settled in order. Hurt is raised to at least 1 unless the target is
        /// invincible. Under RunEnv.PowerAdd, the attacker's faction then adjusts it. Next,
        /// skillManager.BeAttacked produces the actual damage. RangeImmunity cancels hits below its
        /// configured threshold, and negative results are floored at 0. HurtAddHp turns the damage
        /// into healing. Example: damage 20 with a HurtAddHp factor of 0.5 becomes -10, so HP rises
        /// by 10, and HPRecoverScale scales that gain in the setter.
        /// </summary>
        public void BeAttacked(BulletAttackData attackData)
        {
            if (attackData.Hurt < 1 && !Invincible)
            {
                attackData.Hurt = 1;
            }

            // In this mode, hits whose origin is Offensive or Other drop to zero, and Defender
            // hits stay as they are.
            if (RunEnv.PowerAdd && attackData.Origin != null)
            {
                if (attackData.Origin.Faction == Faction.Defender)
                {
                    attackData.Hurt *= 1;
                    
                }

                if (attackData.Origin.Faction == Faction.Offensive)
                {
                    attackData.Hurt  *= 0;
             
                }

                if (attackData.Origin.Faction == Faction.Other)
                {
                    attackData.Hurt = 0;
                    
                }
            }
            float hurt = skillManager.BeAttacked(attackData);

            if (buffManager.HaveBuff(BuffType.RangeImmunity) && hurt < GlobalConfig.BuffIds[179].Value1)
            {
                hurt = 0;
            }
            
            if (hurt < 0)
            {
                hurt = 0;
            }

            if (buffManager.HaveBuff(BuffType.HurtAddHp))
            {
                hurt = -1 * hurt * GlobalConfig.BuffIds[172].Value1;
            }
            
            HP -= hurt;

            if (RunEnv.HurtLog)
            {
                if (attackData.BuffId == null)
                {
                    Debug.Log(
                        $"[{attackData.Origin?.SoldierIndex}攻击{attackData.Target.SoldierIndex}][{attackData.Origin?.Config.Name}-{attackData.Target.Config.Name}]伤害:{attackData.Hurt} -> {hurt}, 技能ID:{attackData.SkillConfig?.ID}, 技能等级:{attackData.SkillConfig?.Level}, power:{attackData.Power},Resistance:{attackData.Resistance}");
                }
                else
                {
                    Debug.Log(
                        $"[{attackData.Origin?.SoldierIndex}攻击{attackData.Target.SoldierIndex}][{attackData.Origin?.Config.Name}-{attackData.Target.Config.Name}]buff:{attackData.BuffId.ID},伤害:{attackData.Hurt} -> {hurt}"
                    );
                }
            }

            // Marks the time of the hit, which keeps InBattle true for the next 5 world-time
            // units.
            lastComputeAttackAt = World.WorldTime;
        }

        /// <summary>
        /// Goes through the HP setter, so the heal is scaled by HPRecoverScale and capped at MaxHP.
        /// </summary>
        public void Cure(BulletAttackData attackData)
        {
            HP += attackData.Hurt;
        }

        /// <summary>
        /// 改变兵种
        /// </summary>
        /// <param name="soldierID"></param>
        public void Deformation(string soldierID)
        {
            SoldierConfig config = GlobalConfig.SoldierConfigs[soldierID];
            ResetConfig(config);
            //保留大部分Buff
            buffManager.Remove(BuffType.Velocity_Subtract);
            buffManager.Remove(BuffType.Burn);
            buffManager.Remove(BuffType.Poisoning);
            buffManager.Remove(BuffType.Dizziness);
            buffManager.Remove(BuffType.Bleed);
            // 腐蚀
            buffManager.Remove(BuffType.Corrode);
            buffManager.Remove(BuffType.Threaten);
            buffManager.Remove(BuffType.Palsy);
            //不死
            buffManager.Remove(BuffType.KillImmunity);
            //重置技能
            skillManager.Init();
            //广播事件
            _world.Messenger.Broadcast(BattleWorldMsgID.Soldier_Change, this);
        }

        /// <summary>
        /// Stays null until OnDeath, so DestroyBody and the animation-end callbacks must not run
        /// before the soldier has died.
        /// </summary>
        public SoldierDeathInfoComp DeathInfo { get; private set; }

        /// <summary>
        /// A skill with a nonzero Death value causes a no-corpse death carrying that value; any
        /// other hit is an ordinary kill. The killer index is -1 when the hit has no origin.
        /// </summary>
        public void OnDeath(BulletAttackData attackData)
        {
            if (attackData.SkillConfig != null && attackData.SkillConfig.Death != 0)
            {
                OnDeath(attackData.Origin != null ? attackData.Origin.SoldierIndex : -1, DeathType.OtherKillNoCorpse,attackData.Skill,
                    attackData.SkillConfig.Death);
                return;
            }
            OnDeath(attackData.Origin != null ? attackData.Origin.SoldierIndex : -1, DeathType.OtherKill, attackData.Skill);
        } 

        /// <summary>
        /// Runs once per soldier. It records the death, broadcasts it, and tells enemies, group
        /// alerts and skills. It then chooses a route. Sold or arrived soldiers vanish at once.
        /// No-corpse skill deaths with Config.Death 1 or 2 shatter. Soldiers whose move area covers
        /// every terrain type get their own animations. TimeEnd plays Farewell. Everyone else plays
        /// a water or land death with a lingering corpse.
        /// </summary>
        public void OnDeath(int killer, DeathType deathType = DeathType.OtherKill,SkillNames KillSkill=SkillNames.None,int skillDeath = 0)
        {
            if (IsDeath)
            {
                return;
            }

            IsDeath = true;
            DeathInfo = gameObject.AddComponent<SoldierDeathInfoComp>();
            DeathInfo.soldier = this;
            DeathInfo.Type = deathType;
            DeathInfo.OrinigIndex = killer;
            DeathInfo.KillSkill = KillSkill;

            _world.Messenger.Broadcast(BattleWorldMsgID.Soldier_Death, this);
            enemyComponent?.OnDeath();
            // Every GroupAlearComp found in the scene drops this soldier as an enemy.
            foreach (var group in FindObjectsOfType<GroupAlearComp>())
            {
                group.OnEnemyExit(this);
            }
            skillManager?.OnDeath();
            //被出售不要尸体
            if (DeathInfo.Type == DeathType.TowerSell || DeathInfo.Type == DeathType.ToEnd)
            {
                DestroyBody();
                return;
            }
            // A skillDeath of 0, or a Config.Death outside 1 and 2, falls through to the ordinary
            // death handling below.
            if (DeathInfo.Type == DeathType.OtherKillNoCorpse && DeathInfo.KillSkill!=SkillNames.None)
            {
                if(skillDeath==0)
                {
                    Debug.Log("不炸裂");
                }
                else
                {
                    switch (Config.Death)
                    {
                        case 0:
                            break;
                        case 1:
                            // With a bloodstain, the body is hidden at once and destroyed two
                            // seconds later, so the stain can spawn from the model's position;
                            // without one, it is destroyed immediately.
                            if (!string.IsNullOrEmpty(Config.Bloodstain))
                            {
                                CoroutineHelper.Start(DestroyBodyBlood());
                                CoroutineHelper.Start(bloodstain(SpineController.gameObject, Config.Bloodstain, Config.BloodColor.ToColor()));
                            }
                            else
                            {
                                DestroyBody();
                            }
                            var handle1 = Addressables.InstantiateAsync("Battle/FX/Buff/Death_Broken_02.prefab");
                            // WaitForCompletion blocks until the shatter effect has loaded, so the
                            // effect can be placed in the same frame.
                            GameObject go1 = handle1.WaitForCompletion();
                            go1.transform.SetParent(_world.Terrain.transform);
                            go1.transform.position = transform.position;
                            return;
                        case 2:
                            if (!string.IsNullOrEmpty(Config.Bloodstain))
                            {
                                CoroutineHelper.Start(DestroyBodyBlood());
                                CoroutineHelper.Start(bloodstain(SpineController.gameObject, Config.Bloodstain, Config.BloodColor.ToColor()));
                            }
                            else
                            {
                                DestroyBody();
                            }
                            var handle = Addressables.InstantiateAsync("Battle/FX/Buff/Death_Broken_01.prefab");
                            GameObject go2 = handle.WaitForCompletion();
                            go2.transform.SetParent(_world.Terrain.transform);
                            go2.transform.position = transform.position;
                            return;
                    }
                }
            }
            
                
            
            // Soldiers whose move area covers every terrain type go through this branch, which
            // never reaches the Farewell, water or corpse handling below.
            if (TerrainTypeHelper.Everything(Config.MoveArea))
            {
                if (skillManager.Get(SkillNames.JinDanZiBao) || skillManager.Get(SkillNames.XiaoZiBao))
                {
                    // With a self-destruct skill, the skill-death animation plays and AfterDeath
                    // runs when it finishes. The corpse animation follows, and at its end the
                    // Spine model is destroyed.
                    SpineController.Play(SoldierAnimState.SkillDeath,
                        () =>
                        {
                            skillManager?.AfterDeath();
                            SpineController.Play(SoldierAnimState.Deadbody, OnDeadBodyAnimPlayEnd, false);
                        },
                        false);

                    if (!string.IsNullOrEmpty(Config.Bloodstain))
                    {
                        CoroutineHelper.Start(bloodstain(SpineController.gameObject, Config.Bloodstain, Config.BloodColor.ToColor()));
                    }
                    return;
                }

                SpineController.Play(SoldierAnimState.Death, OnAnimPlayEnd, false);
            
                switch (Config.SoldierType)
                {
                    case "木鸢":
                        MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_Death_02");
                        break;
                    case "牛虻":
                        MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_Death_03");
                        break;
                    case "匈奴猎鹰":
                    case "狮鹫":
                    case "狮鹫王":
                        MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_Death_06");
                        break;
                }
                // Here the handler is added with +=, while the path below replaces all handlers
                // with =.
                SpineController.OnFrameEvent += OnFrameEvent;
                return;
            }
            if (DeathInfo.Type == DeathType.TimeEnd)
            {
                // Soldiers whose time ran out play Farewell, and the body is destroyed when it
                // ends.
                SpineController.Play(SoldierAnimState.Farewell, OnAnimPlayEnd, false);
                return;
            }
            SpineController.OnFrameEvent = OnFrameEvent;
            // A NightRaidBoom kill plays no death animation here and leaves only the bloodstain.
            if (KillSkill == SkillNames.NightRaidBoom)
            {
                if (!string.IsNullOrEmpty(Config.Bloodstain))
                {
                    CoroutineHelper.Start(bloodstain(SpineController.gameObject, Config.Bloodstain, Config.BloodColor.ToColor()));
                }

                return;
            }
            
            if (MovingType == MovingType.Swim)
            {
                // In water, AfterDeath runs after the death animation and the whole body is then
                // destroyed, with no corpse stage.
                SpineController.Play(SoldierAnimState.Death_Water,
                    () =>
                    {
                        skillManager?.AfterDeath();
                        OnAnimPlayEnd();
                    }, false);
            }
            else
            {
                // On land, the corpse animation follows the death animation. When it ends, only
                // the Spine model is destroyed; the soldier's GameObject is left as it is.
                SpineController.Play(SoldierAnimState.Death,
                    () =>
                    {
                        skillManager?.AfterDeath();
                        SpineController.Play(SoldierAnimState.Deadbody, OnDeadBodyAnimPlayEnd, false);
                    }, false);
            }

            switch (Config.SoldierType)
            {
                case "战争傀儡":
                    MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_Death_04");
                    break;
                case "一级发财神兽":
                case "二级发财神兽":
                case "三级发财神兽":
                    MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_Skill1100_02");
                    break;
                case "一级二筒小卒":
                case "二级二筒小卒":
                case "三级二筒小卒":
                    MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_Skill1096_02");
                    break;
                case "神迹石像":
                    MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_Death_07");
                    break;
                case "神使化身":
                    MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_Death_08");
                    break;
                case "小战象":
                    MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_Death_09");
                    break;
                case "异化巨熊":
                    MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_Death_10");
                    break;
                case "荒漠狼":
                case "荒漠巨狼":
                case "沙漠巨蜥":
                case "巨蜥领主":
                    MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_Death_05");
                    break;
            }

            if (!string.IsNullOrEmpty(Config.Bloodstain))
            {
                CoroutineHelper.Start(bloodstain(SpineController.gameObject, Config.Bloodstain, Config.BloodColor.ToColor()));
            }
        }

        /// <summary>
        /// Passes only the event name on to the skills; the skill argument is not used.
        /// </summary>
        private void OnFrameEvent(SpineAnimFrameEventName arg1, SkillNames arg2)
        {
            skillManager?.OnFrameEvent(arg1);
        }

        /// <summary>
        /// Marks the animation as finished and removes the whole soldier object.
        /// </summary>
        private void OnAnimPlayEnd()
        {
            DeathInfo.AnimPlayEnd = true;
            DestroyBody();
        }
        
        /// <summary>
        /// Marks the animation as finished, then lets the Spine controller remove its model through
        /// a coroutine.
        /// </summary>
        private void OnDeadBodyAnimPlayEnd()
        {
            DeathInfo.AnimPlayEnd = true;
            CoroutineHelper.Start(SpineController.DestroySpine());
        }

        /// <summary>
        /// Loads the configured stain prefab and tints it, giving up if it has no MaskableGraphic.
        /// It then places the stain under the Terrain at the soldier's sibling index and at the
        /// model root's position. The stain stays opaque for the configured show time and then
        /// fades linearly over the hide time, measured in world time. Example: with a hide time of
        /// 2 and 0.5 elapsed, alpha is 0.75.
        /// </summary>
        private IEnumerator bloodstain(GameObject spine, string assetName, Color bloodColor)
        {
            AsyncOperationHandle<GameObject> loader = Addressables.InstantiateAsync("Worlds/Battle/Soldier/Bloodstain/" + assetName + ".prefab");
            yield return loader;
            Transform bloodstain = loader.Result.transform;
            MaskableGraphic graphic = bloodstain.GetComponent<MaskableGraphic>();
            if (graphic == null)
            {
                yield break;
            }
            graphic.color = bloodColor;
            bloodstain.gameObject.SetActive(true);
            // Passing false keeps local values, so the position is assigned afterwards in world
            // space.
            bloodstain.SetParent(_world.Terrain.transform, false);
            bloodstain.SetSiblingIndex(transform.GetSiblingIndex());
            bloodstain.transform.position = spine.transform.parent.position;

            float delay = BattleWorld.GlobalConfig[BattleGlobalConfigKeys.SoldierBloodstainShowTime].Single;
            float startTime = _world.WorldTime;
            while (_world.WorldTime - startTime < delay)
            {
                yield return null;
            }
            
            float t = BattleWorld.GlobalConfig[BattleGlobalConfigKeys.SoldierBloodstainHideTime].Single;
            float s = _world.WorldTime;
            while(_world.WorldTime - s < t)
            {
                // The graphic may be destroyed while the fade runs; Unity's null check ends the
                // coroutine in that case.
                if(graphic == null)
                {
                    yield break;
                }
                Color c = graphic.color;
                c.a = (t - (_world.WorldTime - s)) / t;
                graphic.color = c;
                yield return null;
            }
            Destroy(bloodstain.gameObject);
        }

        /// <summary>
        /// Skills are told, the death info is marked, and the corpse-gone message is broadcast
        /// before Destroy, which Unity carries out at the end of the frame.
        /// </summary>
        public void DestroyBody()
        {
            skillManager?.OnCorpseDisappear();
            DeathInfo.DestroyObj = true;
            _world.Messenger.Broadcast(BattleWorldMsgID.CorpseDisappear, this);
            Destroy(gameObject);
        }
        /// <summary>
        /// Deactivates its own object first. A coroutine started on this component would halt at
        /// that point, so it has to run on another runner, as OnDeath does through CoroutineHelper.
        /// The wait is two seconds of scaled time.
        /// </summary>
        public IEnumerator DestroyBodyBlood()
        {
            gameObject.SetActive(false);
            skillManager?.OnCorpseDisappear();
            DeathInfo.DestroyObj = true;
            _world.Messenger.Broadcast(BattleWorldMsgID.CorpseDisappear, this);
            yield return new WaitForSeconds(2f);
            Destroy(gameObject);
        }
        #endregion

        #region 属性

        [Header("生命值")]
        [SerializeField]
        private float hp;


        /// <summary>
        /// Only gains are scaled by HPRecoverScale; the result is clamped between 0 and MaxHP.
        /// Example: hp 50, MaxHP 100, set to 70 with a scale of 0.5: the gain of 20 becomes 30,
        /// giving 80. Setting it to 120 with no scale gives 100. An unchanged value returns early
        /// and skips the bar refresh. Reading MaxHP here requires _world and Config.
        /// </summary>
        public float HP
        {
            get => hp;
            set
            {
                var hpAdd = (value - hp);
                if (hpAdd > 0)
                {
                    hpAdd *= 1 + BuffIncrease(BuffType.HPRecoverScale);
                }
                var nhp = Mathf.Clamp(hp + hpAdd, 0, MaxHP);
                if(hp == nhp)
                {
                    return;
                }
                hp = nhp;
                // The HPShow child is looked up lazily and cached.
                if(_hpShowComp == null)
                {
                    _hpShowComp = transform.Find("HPShow")?.GetComponent<HPShowComp>();
                }
                if(_hpShowComp != null)
                {
                    // The bar refreshes only when it is shown, or on damage, which can make it
                    // visible.
                    if(_hpShowComp.Enable || hpAdd < 0)
                    {
                        _hpShowComp?.ResetHP();
                    }
                }
            }
        }

        /// <summary>
        /// Scales the base resistance by a percentage buff that matches its type. Example:
        /// resistance 50 with Armor 0.2 gives 60. PhysicsArmor and MagicArmor combine buffs
        /// differently.
        /// </summary>
        public float Resistance
        {
            get
            {
                float result = Config.Resistance;
                if (Config.ResistanceType == ResistanceType.Physics)
                {
                    result *= (1 + BuffIncrease(BuffType.Armor));
                }
                else
                {
                    result *= (1 + BuffIncrease(BuffType.MagicResistance));
                   
                }

                return result;
            }
        }

        public PowerType PowerType
        {
            get
            {
                if (IsMelee)
                {
                    return Config.NearPowerType;
                }

                return Config.FarPowerType;
            }
        }

        /// <summary>
        /// Dodge, Crit, AttackHit and Silence make a new roll on every read, so each should be read
        /// once per attack.
        /// </summary>
        public bool Dodge => DodgeRandom.MathRandom(Config.Dodge + BuffIncrease(BuffType.Dodge));

        public float Bounty => Config.Bounty + BuffIncrease(BuffType.Bounty);

        public float Vulnerable => BuffIncrease(BuffType.Vulnerable);

        public float ArtilleryImmunity => BuffIncrease(BuffType.ArtilleryImmunity);

        public float KillImmunity => BuffIncrease(BuffType.KillImmunity);

        public bool Invincible => HaveBuff(BuffType.Invincible);

        /// <summary>
        /// Uses UnityEngine.Random directly, not a PRDRandom.
        /// </summary>
        public bool Silence => Random.Range(0f, 1f) < BuffIncrease(BuffType.Silence);

        public bool Crit => CritRandom.MathRandom(BuffIncrease(BuffType.Crit), SoldierIndex.ToString());

        // 是否是刮沙
        public bool CalWeatherHit(float probability) => ArcherAttackRandom.MathRandom(probability, SoldierIndex.ToString() + "黄沙影响下的命中");

        public bool AttackHit => HitRandom.MathRandom(BuffIncrease(BuffType.AttackHit), SoldierIndex.ToString());

        public bool RefreshMoveVelocity = true;
        public PowerType FarAttackPowerType => Config.FarPowerType;

        /// <summary>
        /// The percentage buff applies before the flat one. Example: range 100, AttackRange2 0.2
        /// and AttackRange 10 give 100 × 1.2 + 10 = 130.
        /// </summary>
        public float FarAttackRange => Config.FarAttackRange * (1 + BuffIncrease(BuffType.AttackRange2)) +
                                       BuffIncrease(BuffType.AttackRange);

        /// <summary>
        /// Zero unless the far attack is physical. Otherwise the configured vector is scaled by 1
        /// plus AttackPower2 and Threaten, and the AttackPower vector is added.
        /// </summary>
        public Vector2 FarAttackPhysicsPower
        {
            get
            {
                if (Config.FarPowerType != PowerType.Physics)
                {
                    return Vector2.zero;
                }

                return Config.FarPower * (1 + BuffIncrease(BuffType.AttackPower2 ) +
                                          BuffIncrease(BuffType.Threaten)) +
                       BuffIncrease2(BuffType.AttackPower);
            }
        }

        /// <summary>
        /// Caster-tower soldiers gain a bonus for every Caster tower on the terrain, their own
        /// included. Example: three casters with a talent factor of 0.1 multiply the power by 1.3.
        /// </summary>
        public Vector2 FarAttackMagicPower
        {
            get
            {
                Vector2 magicPower = Vector2.zero;
                if (Config.FarPowerType == PowerType.Magic)
                {
                    magicPower  = Config.FarPower * (1 + BuffIncrease(BuffType.AttackPower2) + BuffIncrease(BuffType.Threaten)) +
                           BuffIncrease2(BuffType.AttackPower);
                    if (TowerBase != null && TowerBase.TowerType == TowerType.Caster)
                    {
                        float casterPower = 0;
                        foreach (var towerBase in _world.Terrain.TowerBases)
                        {
                            if (towerBase.TowerType == TowerType.Caster)
                            {
                                casterPower++;
                            }
                        }

                        magicPower *= (1+casterPower*World.BattleTalentConfig.CasterTowerCountPower);
                    }
                }

                return magicPower;
            }
        }

        /// <summary>
        /// Works out to Config.FarAttackSpeed divided by the clamped speed factor, so it acts as an
        /// interval that shrinks as AttackSpeed grows. Example: config 2 with AttackSpeed 1 gives 2
        /// / 2 = 1. AttackSpeed -0.9 is clamped to 0.5, which gives 4.
        /// </summary>
        public float FarAttackSpeed
        {
            get
            {
                float attackSpeed = Mathf.Clamp(1 + BuffIncrease(BuffType.AttackSpeed), 0.5f, 5f) / Config.FarAttackSpeed;
                return 1 / attackSpeed;
            }
        }

        /// <summary>
        /// Uses the same buff formula as the far attack, with no damage-type check.
        /// </summary>
        public Vector2 NearAttackPower => Config.NearPower * (1 + BuffIncrease(BuffType.AttackPower2) + BuffIncrease(BuffType.Threaten)) +
                                          BuffIncrease2(BuffType.AttackPower);

        /// <summary>
        /// Computed like FarAttackSpeed, but from NearAttackSpeed.
        /// </summary>
        public float NearAttackSpeed
        {
            get
            {
                float attackSpeed = Mathf.Clamp(1 + BuffIncrease(BuffType.AttackSpeed), 0.5f, 5f) / Config.NearAttackSpeed;
                return 1 / attackSpeed;
            }
        }

        /// <summary>
        /// Zero unless the resistance type is physical. Corrode lowers the percentage factor.
        /// Example: 40 × (1 + 0.5 - 0.25) + 5 = 55.
        /// </summary>
        public float PhysicsArmor
        {
            get
            {
                if (Config.ResistanceType != ResistanceType.Physics)
                {
                    return 0;
                }

                return Config.Resistance * (1 + BuffIncrease(BuffType.Armor2) - BuffIncrease(BuffType.Corrode)) +
                       BuffIncrease(BuffType.Armor);
            }
        }

        /// <summary>
        /// Zero unless the resistance type is magic. The buff here is a flat addition to the base
        /// value.
        /// </summary>
        public float MagicArmor
        {
            get
            {
                if (Config.ResistanceType != ResistanceType.Magic)
                {
                    return 0;
                }

                return Config.Resistance + BuffIncrease(BuffType.MagicResistance);
            }
        }

        /// <summary>
        /// The base value comes from BaseHP at the current save record's difficulty, which must be
        /// a valid index. Example: base 200, HP2 0.5 and HP 20 give 200 × 1.5 + 20 = 320.
        /// </summary>
        public float MaxHP
        {
            get
            {
                int difficulty = Worlds.GameMap.GameRecordDatas.RecordDatas.Records[_world.RecordDataIndex].Difficulty;
                return Config.BaseHP[difficulty] * (1 + BuffIncrease(BuffType.HP2)) + BuffIncrease(BuffType.HP);
            }
        }

        /// <summary>
        /// Cached, and recomputed only while RefreshMoveVelocity is true, so callers must set that
        /// flag after speed buffs change. Every read clamps it at 0. Example: base 2 with +0.5 and
        /// -0.3 gives 2 × 1.2 = 2.4, and a Velocity of 0.1 makes 2.5.
        /// </summary>
        private float moveVelocity;
        public float MoveVelocity
        {
            get
            {
                if (RefreshMoveVelocity)
                {
                    moveVelocity = Config.BaseVelocity * (1 + BuffIncrease(BuffType.Velocity_Plus) -
                                                BuffIncrease(BuffType.Velocity_Subtract) -
                                                BuffIncrease(BuffType.Palsy)) + BuffIncrease(BuffType.Velocity);
                    RefreshMoveVelocity = false;
                }
                moveVelocity = Mathf.Clamp(moveVelocity, 0, float.MaxValue);
                return moveVelocity;
            }
        }

        /// <summary>
        /// The flat heal per tick outside battle; it is zero while Curse is active.
        /// </summary>
        public float HPRecovery
        {
            get
            {
                if (!HaveBuff(BuffType.Curse))
                {
                    return Config.HPRecovery + BuffIncrease(BuffType.HPRecovery);
                }

                return 0;
            }
        }

        /// <summary>
        /// Cached like MoveVelocity. Reading it needs buffManager, and also TowerBase when
        /// IsOnTower is set. The setter forces a value and stops any recompute until
        /// RefreshIsImprison is set to true again.
        /// </summary>
        public bool RefreshIsImprison = true;
        private bool isImprison;

        public bool IsImprison
        {
            get
            {
                if (RefreshIsImprison)
                {
                    if (IsOnTower && TowerBase.IsImprison)
                    {
                        isImprison = true;
                    }
                    else if (buffManager.HaveBuff(BuffType.Imprison))
                    {
                        isImprison = true;
                    }
                    else
                    {
                        isImprison = false;
                    }

                    RefreshIsImprison = false;
                }

                return isImprison;
            }
            set
            {
                RefreshIsImprison = false;
                isImprison = value;
            }
        }

        /// <summary>
        /// Cached from the Dizziness buff until RefreshIsDizz is set to true again.
        /// </summary>
        public bool RefreshIsDizz = true;
        private bool isDizz;
        public bool IsDizz
        {
            get
            {
                if (RefreshIsDizz)
                {
                    if (buffManager.HaveBuff(BuffType.Dizziness))
                    {
                        isDizz = true;
                    }
                    else
                    {
                        isDizz = false;
                    }

                    RefreshIsDizz = false;
                }

                return isDizz;
            }
        }

        [SerializeField]
        [Header("战斗内回血")]
        private float attackHPRecovery = 0;
        /// <summary>
        /// Soldiers from Barracks or Mercenary towers add the talent bonus BarracksHPHPRecovery.
        /// Curse sets the result to zero. Each read rewrites the serialized field so the Inspector
        /// shows it.
        /// </summary>
        public float AttackHPRecovery
        {
            get
            {
                attackHPRecovery = 0;
                if (!HaveBuff(BuffType.Curse) && TowerBase != null)  
                {
                    if (TowerBase.TowerType == TowerType.Barracks || TowerBase.TowerType == TowerType.Mercenary)
                    {
                        attackHPRecovery = BuffIncrease(BuffType.AttackHPRecovery) + World.BattleTalentConfig.BarracksHPHPRecovery;
                        return attackHPRecovery;
                    }
                } 
                
                if (!HaveBuff(BuffType.Curse))
                {
                    attackHPRecovery = BuffIncrease(BuffType.AttackHPRecovery);
                }

                return attackHPRecovery;
            }
        }
        
        [SerializeField]
        [Header("常态回血百分比")]
        private float attackHPRecovery2  = 0;
        /// <summary>
        /// The fraction of MaxHP that RecoveryHP adds on each tick; it is zero under Curse.
        /// </summary>
        public float HPRecovery2
        {
            get
            {
                attackHPRecovery2 = 0;
                if (!HaveBuff(BuffType.Curse) && TowerBase != null)  
                {
                    if (TowerBase.TowerType == TowerType.Barracks || TowerBase.TowerType == TowerType.Mercenary)
                    {
                        attackHPRecovery2 = BuffIncrease(BuffType.HPRecovery2) ;
                        return attackHPRecovery2;
                    }
                } 
                
                if (!HaveBuff(BuffType.Curse))
                {
                    attackHPRecovery2 = BuffIncrease(BuffType.HPRecovery2);
                }

                return attackHPRecovery2;
            }
        }

        public float SkillCD => BuffIncrease(BuffType.SkillCD);

        /// <summary>
        /// True when the first BaseHP entry is zero.
        /// </summary>
        public bool NoLife => Config.BaseHP[0] == 0;

        /// <summary>
        /// Returns 0 when there is no buff manager, so stats can be read before InitBuffManager has
        /// run.
        /// </summary>
        public float BuffIncrease(BuffType buffType)
        {
            float increase = 0;
            if (buffManager != null)
            {
                increase = buffManager.BuffIncrease(buffType);
            }

            return increase;

        }

        public bool HaveBuff(BuffType buffType)
        {
            if (buffManager == null)
            {
                return false;
            }
            return buffManager.HaveBuff(buffType);
        }

        /// <summary>
        /// Vector form, used for the AttackPower additions; it is zero without a buff manager.
        /// </summary>
        public Vector2 BuffIncrease2(BuffType buffType)
        {
            Vector2 increase = Vector2.zero;
            if (buffManager != null)
            {
                increase = buffManager.BuffIncrease2(buffType);
            }

            return increase;
        }

        /// <summary>
        /// Returns the configured far range for the id, or 0 after logging when the id is unknown.
        /// </summary>
        public static float GetSoldierAttackRange(string soldierID, Worlds.GameMap.BattleTalentConfig talentConfig)
        {
            float talentRange = 0;
            if (!GlobalConfig.SoldierConfigs.ContainsKey(soldierID))
            {
                Debug.LogError($"GlobalConfig.SoldierConfigs不包含士兵配置.soldierID:{soldierID}");
                return 0;
            }

            return GlobalConfig.SoldierConfigs[soldierID].FarAttackRange + talentRange;
        }

        /// <summary>
        /// The range change from an upgrade. Example: old 100, new 120 gives 20. Either unknown id
        /// gives 0.
        /// </summary>
        public static float GetSoldierAttackRangeSpace(string lastSoldierId, string newSoldierId)
        {
            if (!GlobalConfig.SoldierConfigs.ContainsKey(lastSoldierId))
            {
                Debug.LogError($"GlobalConfig.SoldierConfigs不包含士兵配置.soldierID:{lastSoldierId}");
                return 0;
            }

            if (!GlobalConfig.SoldierConfigs.ContainsKey(newSoldierId))
            {
                Debug.LogError($"GlobalConfig.SoldierConfigs不包含士兵配置.soldierID:{newSoldierId}");
                return 0;
            }

            SoldierConfig lastConfig = GlobalConfig.SoldierConfigs[lastSoldierId];

            return GlobalConfig.SoldierConfigs[newSoldierId].FarAttackRange - lastConfig.FarAttackRange;
        }

        #endregion

        #region 随机生成地板

        /// <summary>
        /// 随机一个道路上的点
        /// </summary>
        public async Task<RandomRoadPoint> RandomRoadPoint()
        {
            if (roadPointComp == null)
            {
                GameObject prefab = await _world.Part<DataManager>().GetPrefab(PrefabType.RandomRoadPoint);
                if (prefab == null)
                {
                    return null;
                }

                GameObject gameObj = Instantiate(prefab, SpineRoot);
                if (gameObj == null)
                {
                    return null;
                }

                roadPointComp = gameObj.GetComponent<RandomRoadPoint>();

                List<PolygonCollider2D> collider2Ds = new List<PolygonCollider2D>();
                foreach (var terrainTypeComp in FindObjectsOfType<TerrainTypeComp>())
                {
                    var comp = terrainTypeComp.GetComponent<PolygonCollider2D>();
                    if (comp == null)
                    {
                        continue;
                    }

                    if (terrainTypeComp.terrainType != TerrainTypeObj.道路)
                    {
                        continue;
                    }
                    
                    collider2Ds.Add(comp);
                }

                roadPointComp.RoadCollider = collider2Ds;
            }
            
            roadPointComp.Rotation = Rotate;
            roadPointComp.Range();
            return roadPointComp;
        }

        private RandomRoadPoint roadPointComp;

        /// <summary>
        /// The SoldierBuilderManager supplies the reversed path for PathID.
        /// </summary>
        public List<Vector3> ReverseTerrainPath()
        {
            return World.Part<SoldierBuilderManager>().GetReversePath(PathID);
        }

        #endregion
    }
}

/*
 * Represents a defender tower slot on the battle map as a UI graphic that draws no mesh but
 * receives pointer events. ResetConfig is the central step: it applies a TowerConfig, replaces the
 * behaviour object by tower type and level, calls Building, starts loading the outline and
 * restarts collider contacts. LoadTowerSpine, AddBuffEffect and loadTowerOutline add children
 * tagged with TowerChildRenderOrderComp, and each ends in SortChild, so sibling order follows
 * those tags. Pointer events show the outline and open the build panel through the world's
 * messenger, and pause messages freeze spine animation. The static Predict methods estimate
 * soldier stats from soldier configs plus talent buffs summed by GetTowerTalentValue.
 */
using System;
using EVLARO.Core;
using Spine.Unity;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Worlds.Battle.Bullet;
using Worlds.GameMap;

namespace Worlds.Battle
{
    /// <summary>
    /// The graphic exists to be a raycast target: OnPopulateMesh clears every vertex, so nothing is
    /// drawn, and the Faction property always answers Defender.
    /// </summary>
    public class TowerBase : MaskableGraphic, IFaction, IPointerClickHandler, ILogicUpdate, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Shared by all towers: each Awake copies the current value into TowerIndex and then
        /// increments it, so indexes follow creation order and nothing here resets the counter.
        /// </summary>
        public static int TowerCreateIndex = 0;
        /// <summary>
        /// Incremented at the end of every ResetConfig, so the first applied config already makes
        /// it 1.
        /// </summary>
        [HideInInspector] public int BuildCount = 0;
        public int TowerIndex = 0;
        public Landform Landform;
        public TowerType TowerType;
        public int TowerLevel = 0;
        public int Gold = 0;
        public GeneralTowerBehaviour TowerBehaviour;
        /// <summary>
        /// Recorded once in Awake from GroupAlear's world position.
        /// </summary>
        public Vector3 GroupAlearStartPoint;
        [Header("集结点")]
        public GroupAlearComp GroupAlear;
        public Image BaseImage;
        public BattleWorld _world;

        public TowerConfig Config;

        GameObject _outline;
        /// <summary>
        /// Backs IsImprison; writing the field directly, as the inspector does, skips the setter's
        /// side effects.
        /// </summary>
        [SerializeField] bool _isImprison;
        /// <summary>
        /// TowerManage.InitTowers stores a JSON round-trip copy here, so later changes to Config or
        /// to the global config entry do not reach it.
        /// </summary>
        public TowerConfig InitialConfig;
        bool isBuildOperate;

        /// <summary>
        /// The soldier lists may hold null entries; SetStrengthen, TowerDestroy and GetTowerInfo
        /// check each entry before use.
        /// </summary>
        public System.Collections.Generic.List<GuardTower> TowerNightLight = new System.Collections.Generic.List<GuardTower>();
        public System.Collections.Generic.List<SoldierBase> TopSoldiers = new System.Collections.Generic.List<SoldierBase>();
        public System.Collections.Generic.List<SoldierBase> BottomSoldiers = new System.Collections.Generic.List<SoldierBase>();
        /// <summary>
        /// Filled by LoadTowerSpine in the order of Config.Spines; the first entry is MainSpine,
        /// which GetBoneLocalPos reads bones from.
        /// </summary>
        public System.Collections.Generic.List<SkeletonGraphic> Spines = new System.Collections.Generic.List<SkeletonGraphic>();
        public System.Collections.Generic.List<TowerStrengthen> TowerStrengthens = new System.Collections.Generic.List<TowerStrengthen>();

        public Faction Faction { get { return Faction.Defender; } }
        public SkeletonGraphic MainSpine
        {
            get
            {
                if (Spines.Count <= 0) return null;
                return Spines[0];
            }
        }
        public bool IsImprison
        {
            get { return _isImprison; }
            // Setting true disables raycasting so the tower stops taking clicks, runs the
            // behaviour's cancel callback and hides the build panel; TowerBehaviour itself must be
            // non-null then, since only the callback is null-checked. Either value marks each top
            // soldier to refresh its imprison state.
            set
            {
                raycastTarget = !value;
                _isImprison = value;
                if (_isImprison)
                {
                    TowerBehaviour.OnCancelOperate?.Invoke();
                    _world.Messenger.Broadcast(BattleWorldMsgID.BuildOperate_HidePanel, null);
                }
                foreach (var soldier in TopSoldiers)
                {
                    soldier.RefreshIsImprison = true;
                }
            }
        }
        /// <summary>
        /// Config.RebirthsTime plus, for Barracks only, the talent's BarracksTowerRebirthTime; for
        /// example 10 and 2 give 12 for a barracks and 10 for any other type.
        /// </summary>
        public float RebirthsTime
        {
            get
            {
                float addTime = 0;
                if (TowerType == TowerType.Barracks)
                {
                    addTime = _world.BattleTalentConfig.BarracksTowerRebirthTime;
                }
                return Config.RebirthsTime + addTime;
            }
        }
        public bool IsBuildOperate
        {
            get { return isBuildOperate; }
            set { isBuildOperate = value; }
        }
        /// <summary>
        /// With legacy mesh generation off, Unity calls the VertexHelper overload of OnPopulateMesh
        /// below.
        /// </summary>
        protected TowerBase()
        {
            useLegacyMeshGeneration = false;
        }
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
        /// <summary>
        /// Everything after the index assignment runs only when the current world is a BattleWorld:
        /// it subscribes to pause messages, gives GroupAlear a PolyNavAgent, records its start
        /// point, adds a trigger CircleCollider2D of radius 100 on layer 15 and tags BaseImage with
        /// the Base render order.
        /// </summary>
        protected override void Awake()
        {
            TowerIndex = TowerCreateIndex++;
            _world = EVLARO.Play.WorldBase.Current as BattleWorld;
            if (_world == null) return;
            _world.Messenger.Add(BattleWorldMsgID.GamePause, onGamePause);
            _world.Messenger.Add(BattleWorldMsgID.GameUnpause, onGameUnpause);
            GroupAlear.gameObject.AddComponent<PolyNavAgent>();
            GroupAlearStartPoint = GroupAlear.transform.position;
            var collider = gameObject.AddComponent<CircleCollider2D>();
            collider.radius = 100;
            collider.isTrigger = true;
            gameObject.layer = 15;
            if (BaseImage != null)
            {
                BaseImage.gameObject.AddComponent<TowerChildRenderOrderComp>().Order = TowerChildRenderOrder.Base;
            }
            // Removes every other child placed under the tower, keeping only BaseImage and
            // GroupAlear.
            DestroyPreviewChild();
        }
        /// <summary>
        /// Removes the same two handlers Awake added, but only when Awake found a battle world,
        /// then destroys the collider Awake added.
        /// </summary>
        protected override void OnDestroy()
        {
            if (_world != null)
            {
                _world.Messenger.Remove(BattleWorldMsgID.GamePause, onGamePause);
                _world.Messenger.Remove(BattleWorldMsgID.GameUnpause, onGameUnpause);
                _world = null;
            }
            if (GetComponent<CircleCollider2D>() != null)
            {
                Destroy(GetComponent<CircleCollider2D>());
            }
        }
        void onGameUnpause(object obj)
        {
            foreach (var item in Spines)
            {
                item.timeScale = 1;
            }
        }
        /// <summary>
        /// Sets timeScale to 0 on every loaded spine; onGameUnpause sets it back to exactly 1, so
        /// any other speed a spine had is not restored.
        /// </summary>
        void onGamePause(object obj)
        {
            foreach (var item in Spines)
            {
                item.timeScale = 0;
            }
        }
        /// <summary>
        /// Works as a toggle with the build panel: the first click sets IsBuildOperate, sends
        /// ShowPanel with TowerBehaviour as payload, shows the outline and plays a sound; a later
        /// click only sends HidePanel and leaves IsBuildOperate as it is.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            // Events whose pointerId is -2 are ignored.
            if (eventData.pointerId == -2) return;
            if (IsBuildOperate)
            {
                _world.Messenger.Broadcast(BattleWorldMsgID.BuildOperate_HidePanel);
            }
            else
            {
                IsBuildOperate = true;
                _world.Messenger.Broadcast(BattleWorldMsgID.BuildOperate_ShowPanel, TowerBehaviour);
                ShowTowerOutline();
                MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_War_05");
            }
        }
        /// <summary>
        /// Applies a config in a fixed order: type and level are copied first because the name, the
        /// behaviour choice and the render order all read them, and the old behaviour is disposed
        /// before its replacement is built.
        /// </summary>
        public void ResetConfig(TowerConfig config, int strengthen = 0)
        {
            Config = config;
            TowerType = Config.TowerType;
            TowerLevel = Config.Level;
            // SetName reads _world.Terrain, so _world must already be set; InitTowers assigns it
            // before calling here.
            SetName(_world.Terrain);
            TowerBehaviour?.Dispose();
            switch (TowerType)
            {
                case TowerType.DragonInn:
                    TowerBehaviour = new YongBingTowerBehaviour(this, _world);
                    break;
                case TowerType.Archer:
                    TowerBehaviour = new ArcherTowerBehaviour(this, _world);
                    break;
                case TowerType.JiNeng:
                    TowerBehaviour = new JiNengTowerBehaviour(this, _world);
                    break;
                case TowerType.LuoMaYiFeng:
                    TowerBehaviour = new LuoMaYiFengTowerBehaviour(this, _world);
                    break;
                case TowerType.FlowerGirls:
                    TowerBehaviour = new FlowerGirlsTowerBehaviour(this, _world);
                    break;
                case TowerType.Barracks:
                case TowerType.ShuiBing:
                    TowerBehaviour = new BarracksTowerBehaviour(this, _world);
                    break;
                case TowerType.Mercenary:
                    TowerBehaviour = new MercenaryTowerBehaviour(this, _world);
                    break;
                case TowerType.QFDY:
                case TowerType.LiangGe:
                    TowerBehaviour = new NPCTowerBehaviour(this, _world);
                    break;
                default:
                    // Only the default branch looks at the level: Caster level 4 gets
                    // CasterTower4Behaviour, Artillery 5 and 4 get their own classes, and anything
                    // else, such as Caster level 3, gets GeneralTowerBehaviour.
                    if (TowerType == TowerType.Caster&&TowerLevel==4)
                    {
                        TowerBehaviour = new CasterTower4Behaviour(this, _world);
                    }
                    else if (TowerType == TowerType.Artillery && TowerLevel == 5)
                    {
                        TowerBehaviour = new ArtilleryTower5Behaviour(this, _world);
                    }
                    else if (TowerType == TowerType.Artillery && TowerLevel == 4)
                    {
                        TowerBehaviour = new ArtilleryTower4Behaviour(this, _world);
                    }
                    else
                    {
                        TowerBehaviour = new GeneralTowerBehaviour(this, _world);
                    }
                    break;
            }
            // BaseImage is visible only for the types TowerTypeHelper.LandformSkin lists.
            BaseImage?.gameObject.SetActive(TowerTypeHelper.LandformSkin(TowerType));
            TowerBehaviour.Building();
            // loadTowerOutline is async void, so this call returns before the outline prefab
            // exists and the remaining steps run first.
            loadTowerOutline();
            // Switching the collider off and on, here and for GroupAlear after its Enemys list is
            // cleared, makes the physics system take up current overlaps anew after the change.
            GetComponent<Collider2D>().enabled = false;
            GetComponent<Collider2D>().enabled = true;
            GroupAlear.Enemys.Clear();
            GroupAlear.GetComponent<Collider2D>().enabled = false;
            GroupAlear.GetComponent<Collider2D>().enabled = true;
            // Level 0 renders as Bottom and any higher level, such as 2, as Top.
            ResetBattleRanderOrder();
            BuildCount++;
        }
        public void ResetBattleRanderOrder()
        {
            GetComponent<BattleRenderHeight>().RenderType = (TowerLevel > 0 ? RenderType.Top : RenderType.Bottom);
        }
        public void SetName(TerrainComps terrainComps)
        {
            // The index is the tower's position in TowerBases, or -1 if it is not listed; Archer
            // level 2 at index 5 is named ♜__Archer2_5.
            int index = terrainComps.TowerBases.IndexOf(this);
            name = string.Format("♜__{0}{1}_{2}", Config.TowerType, Config.Level, index);
        }
        /// <summary>
        /// Config.Other is colon-separated: part 0 names the skill, part 2, when present, lists
        /// soldier types separated by apostrophes, and part 1 is not read here; for example A:B:C'D
        /// strengthens skill A for soldiers of type C or D.
        /// </summary>
        internal void SetStrengthen(BuildOperateConfig config)
        {
            var csStringSplitData = config.Other.Split(':');
            var skillID = csStringSplitData[0].ToEnum<SkillNames>();
            string[] strings = null;
            if (csStringSplitData.Length > 2)
            {
                var strings1 = csStringSplitData[2].Split('\'');
                strings = strings1;
            }
            Debug.Log(string.Format("强化特殊技能:{0}", skillID));
            var towerStrengthen = TowerStrengthens.Find(s => skillID == s.SkillName);
            // The per-skill level is capped at Price.Length - 1; with four prices it rises by one
            // per call up to 3 and then stays there, and with one price it stays 0.
            var maxStrengthen = config.Price.Length - 1;
            // A skill seen for the first time gets a new entry at 0 before the increment.
            if (towerStrengthen == null)
            {
                towerStrengthen = new TowerStrengthen { SkillName = skillID, };
                TowerStrengthens.Add(towerStrengthen);
            }
            towerStrengthen.Strengthen = Mathf.Clamp(towerStrengthen.Strengthen + 1, 0, maxStrengthen);
            // Without a soldier type list the level is only recorded; soldiers in both lists whose
            // type matches get StrengthenSkill with the new level.
            if (strings != null)
            {
                foreach (var soldier in TopSoldiers)
                {
                    if (soldier != null && Array.Exists(strings, s => s == soldier.Config.SoldierType))
                    {
                        soldier.StrengthenSkill(skillID, towerStrengthen.Strengthen);
                    }
                }
                foreach (var soldier in BottomSoldiers)
                {
                    if (soldier != null && Array.Exists(strings, s => s == soldier.Config.SoldierType))
                    {
                        soldier.StrengthenSkill(skillID, towerStrengthen.Strengthen);
                    }
                }
            }
        }
        /// <summary>
        /// Skills never strengthened report 0.
        /// </summary>
        public int GetStrengthen(SkillNames skillName)
        {
            var towerStrengthen = TowerStrengthens.Find(s => skillName == s.SkillName);
            if (towerStrengthen == null) return 0;
            return towerStrengthen.Strengthen;
        }
        /// <summary>
        /// TowerManage.LogicUpdate calls this for every tower on each logic tick; without a
        /// behaviour it does nothing.
        /// </summary>
        public void LogicUpdate()
        {
            TowerBehaviour?.LogicUpdate();
        }
        /// <summary>
        /// Reports each non-null soldier in both lists as dead with DeathType.TimeEnd and this
        /// tower's index; the lists themselves are not cleared here.
        /// </summary>
        public void TowerDestroy()
        {
            foreach (var item in TopSoldiers)
            {
                item?.OnDeath(TowerIndex, DeathType.TimeEnd, SkillNames.None, 0);
            }
            foreach (var item in BottomSoldiers)
            {
                item?.OnDeath(TowerIndex, DeathType.TimeEnd, SkillNames.None, 0);
            }
        }
        /// <summary>
        /// Every GetTowerInfo call fills and returns this same instance, so a caller's reference
        /// changes on the next call, and when no soldier exists the soldier fields keep their
        /// earlier values.
        /// </summary>
        TowerInfo _towerInfo = new TowerInfo();
        public TowerInfo GetTowerInfo()
        {
            // Stats come from the first non-null top soldier, else the first non-null bottom
            // soldier.
            var soldierBase = TopSoldiers.Find(s => s != null);
            if (soldierBase == null)
            {
                soldierBase = BottomSoldiers.Find(s => s != null);
            }
            if (soldierBase != null)
            {
                _towerInfo.Armor = soldierBase.Config.ResistanceType == ResistanceType.Physics ? soldierBase.PhysicsArmor : soldierBase.MagicArmor;
                _towerInfo.ArmorType = soldierBase.Config.ResistanceType;
                var record = GameRecordDatas.RecordDatas.Records[_world.RecordDataIndex];
                // Base HP is taken at the difficulty of the save record the world points to.
                _towerInfo.BaseHP = soldierBase.Config.BaseHP[record.Difficulty];
                _towerInfo.CD = RebirthsTime;
                _towerInfo.HP = soldierBase.MaxHP;
                // A zero NearPower.x means a ranged soldier; then a zero FarAttackMagicPower.x
                // selects physical power, else magic. For example near (0,0) and magic (0,0) yield
                // FarAttackPhysicsPower, while near (5,8) yields NearAttackPower.
                _towerInfo.Power = soldierBase.Config.NearPower.x == 0 ? soldierBase.FarAttackMagicPower.x == 0 ? soldierBase.FarAttackPhysicsPower : soldierBase.FarAttackMagicPower : soldierBase.NearAttackPower;
                _towerInfo.PowerType = soldierBase.PowerType;
                _towerInfo.Range = soldierBase.FarAttackRange;
                // Speed follows the same test on NearAttackSpeed.
                _towerInfo.Speed = soldierBase.Config.NearAttackSpeed == 0 ? soldierBase.FarAttackSpeed : soldierBase.NearAttackSpeed;
            }
            // Group move towers show the behaviour's MovingRange instead, even when they have no
            // soldier.
            if (TowerTypeHelper.GroupMoveTower(TowerType))
            {
                _towerInfo.Range = TowerBehaviour.MovingRange;
            }
            _towerInfo.Summary = Config.Summary;
            return _towerInfo;
        }
        /// <summary>
        /// The bone point plus the spine's local position gives a point in the tower's local space,
        /// as long as the spine prefab root sits at the tower's origin where LoadTowerSpine places
        /// it; without an enabled MainSpine the result is Vector3.zero.
        /// </summary>
        public Vector3 GetBoneLocalPos(string boneName)
        {
            if (MainSpine == null || !MainSpine.enabled)
            {
                return Vector3.zero;
            }
            return SpineHelper.GetBonePoint(MainSpine.Skeleton, boneName) + MainSpine.transform.localPosition;
        }
        public void ShowTowerOutline()
        {
            _outline?.SetActive(true);
        }
        public void HideTowerOutline()
        {
            // While the build panel is open the outline stays visible after the pointer leaves.
            if (IsBuildOperate) return;
            _outline?.SetActive(false);
        }
        /// <summary>
        /// Destroys the previous outline first, then instantiates the configured one through
        /// Addressables under the tower; SortChild runs whether or not an outline was loaded.
        /// </summary>
        private async void loadTowerOutline()
        {
            Destroy(_outline);
            _outline = null;
            if (Config.Outline != null)
            {
                string assetName;
                if (TowerTypeHelper.LandformSkin(TowerType))
                {
                    // Landform-skinned types pick by Landform, a Landform value of 1 selecting
                    // Outline[0] and 2 selecting Outline[1]; other types always use Outline[0].
                    assetName = Config.Outline[(int)Landform - 1];
                }
                else
                {
                    assetName = Config.Outline[0];
                }
                _outline = await Addressables.InstantiateAsync("Worlds/Battle/TowerManage/TowerOutline/" + assetName + ".prefab", transform).Task;
                _outline.transform.position = transform.position;
                _outline.name = assetName;
                // The outline starts hidden; ShowTowerOutline and OnPointerEnter reveal it.
                _outline.SetActive(false);
                _outline.GetComponent<BulletDayNight>()?.Init();
                _outline.AddComponent<TowerChildRenderOrderComp>().Order = TowerChildRenderOrder.Outline;
            }
            SortChild();
        }
        /// <summary>
        /// Hovering shows the outline and plays a sound; leaving hides it under HideTowerOutline's
        /// rule.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            ShowTowerOutline();
            MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_War_04");
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            HideTowerOutline();
        }

        /// <summary>
        /// Both effects are parented to the tower at the bone named Buff plus the enum's name,
        /// effect1 tagged Buff_Bottom and effect2 Buff_Top, and SortChild then places them among
        /// the other tagged children.
        /// </summary>
        public void AddBuffEffect(BoneNode buffNode, GameObject effect1, GameObject effect2)
        {
            var pos = GetBoneLocalPos("Buff" + buffNode);
            // Passing false keeps the effects' local transform values, so the positions set next
            // are relative to the tower.
            effect1.transform.SetParent(transform, false);
            effect2.transform.SetParent(transform, false);
            effect1.transform.localPosition = pos;
            effect2.transform.localPosition = pos;
            effect1.AddComponent<TowerChildRenderOrderComp>().Order = TowerChildRenderOrder.Buff_Bottom;
            effect2.AddComponent<TowerChildRenderOrderComp>().Order = TowerChildRenderOrder.Buff_Top;
            effect1.GetComponent<BulletDayNight>()?.Init();
            effect2.GetComponent<BulletDayNight>()?.Init();
            SortChild();
        }
        /// <summary>
        /// Each spine is awaited in turn, so Spines keeps the order of Config.Spines, and the
        /// callback runs only after all are loaded and sorted. The night variant check reads
        /// TowerBehaviour, so ResetConfig must already have set it.
        /// </summary>
        internal async void LoadTowerSpine(Action ac)
        {
            // Existing spines are removed by destroying their parent, the prefab root this method
            // instantiated.
            foreach (var item in Spines)
            {
                Destroy(item.transform.parent.gameObject);
            }
            Spines.Clear();
            if (Config.Spines != null)
            {
                // Spines take render orders from 2 (Spine0) upward, one per entry; for example, a
                // third spine lands on 4 (Spine2).
                var index = 2;
                foreach (var spineName in Config.Spines)
                {
                    var tsname = spineName;
                    // In NightRaid mode only towers with ArtilleryTower4Behaviour or
                    // CasterTower4Behaviour load the name with _Night appended.
                    if (_world.SceneConfig.SceneMode == SceneMode.NightRaid)
                    {
                        if (TowerBehaviour is ArtilleryTower4Behaviour || TowerBehaviour is CasterTower4Behaviour)
                        {
                            tsname = spineName + "_Night";
                        }
                    }
                    var go = await _world.Part<DataManager>().InstantiateSpinePrefab(tsname, transform);
                    // The SkeletonGraphic sits on the prefab's first child; its raycast is turned
                    // off so it does not take pointer events meant for the tower.
                    var skeletonGraphic1 = go.transform.GetChild(0).GetComponent<SkeletonGraphic>();
                    Spines.Add(skeletonGraphic1);
                    skeletonGraphic1.raycastTarget = false;
                    go.transform.localPosition = Vector3.zero;
                    go.AddComponent<TowerChildRenderOrderComp>().Order = (TowerChildRenderOrder)index;
                    index++;
                }
            }
            SortChild();
            ac?.Invoke();
        }
        /// <summary>
        /// Orders only direct children carrying TowerChildRenderOrderComp: they are sorted by
        /// ascending Order and given sibling indexes 0 to n-1, so untagged children end up after
        /// them and, in UI drawing, higher orders are drawn over lower ones.
        /// </summary>
        public void SortChild()
        {
            var childs= new System.Collections.Generic.List<TowerChildRenderOrderComp>();
            foreach (Transform item in transform)
            {
                var comp=item.GetComponent<TowerChildRenderOrderComp>();
                if (comp != null)
                {
                    childs.Add(comp);
                }
            }
            // For example orders 5 and 2 give the order-2 child index 0; equal orders have no
            // fixed relative position because List.Sort is not stable.
            childs.Sort((l, r) => l.Order - r.Order);
            var count = childs.Count;
            for (int i = 0; i < count; i++)
            {
                childs[i].transform.SetSiblingIndex(i);
            }
        }
        /// <summary>
        /// Destroys every child except BaseImage and GroupAlear; a null BaseImage or GroupAlear
        /// spares no child. Unity's Destroy is deferred, so the loop's indexes stay valid.
        /// </summary>
        public void DestroyPreviewChild()
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                var child = transform.GetChild(i);
                if (child != BaseImage?.transform)
                {
                    if (child != GroupAlear?.transform)
                    {
                        Destroy(child.gameObject);
                    }
                }
            }
        }
        /// <summary>
        /// Sums talent buffs of one BuffType for the four base tower types; any other type returns
        /// zero. Each row of the chosen table is indexed by level - 1, so level 1 reads entry 0 and
        /// each row needs at least towerLevel entries. Non-zero ids are looked up in
        /// GlobalConfig.BuffIds and, when their Type matches, Value1 adds to x and Value2 to y. For
        /// example, at level 2 rows [0,5] and [7,0] check ids 5 and 0, and only buff 5 can count.
        /// </summary>
        public static Vector2 GetTowerTalentValue(TowerType towerType, int towerLevel, BattleTalentConfig talentConfig, BuffType buffType)
        {
            var value1 = Vector2.zero;
            System.Collections.Generic.List<System.Collections.Generic.List<int>> ds = null;
            switch (towerType)
            {
                case TowerType.Archer:
                    ds = talentConfig.ArcherTowerBuffs;
                    break;
                case TowerType.Barracks:
                    ds = talentConfig.BarracksTowerBuffs;
                    break;
                case TowerType.Caster:
                    ds = talentConfig.CasterTowerBuffs;
                    break;
                case TowerType.Artillery:
                    ds = talentConfig.ArtilleryTowerBuffs;
                    break;
                default:
                    return value1;
            }
            int level = towerLevel - 1;
            foreach (var ids in ds)
            {
                var id = ids[level];
                if (id != 0)
                {
                    var buffId = GlobalConfig.BuffIds[id];
                    if (buffId.Type == buffType)
                    {
                        value1.x += buffId.Value1;
                        value1.y += buffId.Value2;
                    }
                }
            }
            return value1;
        }

        /// <summary>
        /// Result is the soldier's FarAttackRange times (1 + AttackRange2.x) times the night
        /// factor, plus AttackRange.x; for example 100, 0.1, factor 1 and 20 give 130. In NightRaid
        /// mode the factor is 1 + Value1 of buff 224 unless the tower has top soldiers, in which
        /// case the first one must carry buff 224 or the factor is 1; towerBase must then be
        /// non-null.
        /// </summary>
        public static float PredictAttackRange(string soldierType, BattleTalentConfig talentConfig, TowerType towerType, int towerLevel, BattleWorld world, TowerBase towerBase)
        {
            if (!GlobalConfig.SoldierConfigs.ContainsKey(soldierType))
            {
                Debug.LogError("找不到士兵配置:" + soldierType);
            }
            var fatten = GlobalConfig.SoldierConfigs[soldierType].FarAttackRange;
            var value1 = GetTowerTalentValue(towerType, towerLevel, talentConfig, BuffType.AttackRange);
            var value2 = GetTowerTalentValue(towerType, towerLevel, talentConfig, BuffType.AttackRange2);
            float range1 = 1;
            if (world.SceneConfig.SceneMode == SceneMode.NightRaid)
            {
                range1 = 1 + GlobalConfig.BuffIds[224].Value1;
                if (towerBase.TopSoldiers.Count > 0)
                {
                    if (towerBase.TopSoldiers[0].buffManager.HaveBuffId(224))
                    {
                        range1 = 1 + GlobalConfig.BuffIds[224].Value1;
                    }
                    else
                    {
                        range1 = 1;
                    }
                }
            }
            return fatten * (1 + value2.x) * range1 + value1.x;
        }
        /// <summary>
        /// Far power is scaled by 1 plus the x of the AttackPower2 and Threaten sums, then
        /// AttackPower is added as a whole vector; only x of the multiplier applies to both
        /// components. For example FarPower (10,20), multiplier sum 0.5 and AttackPower (2,2) give
        /// (17,32) before rate2 is added.
        /// </summary>
        public static Vector2 PredictFarAttackPower(string soldierType, BattleTalentConfig talentConfig, TowerType towerType, int towerLevel, BattleWorld world)
        {
            var power = GlobalConfig.SoldierConfigs[soldierType].FarPower;
            var value = GetTowerTalentValue(towerType, towerLevel, talentConfig, BuffType.AttackPower);
            var value2 = GetTowerTalentValue(towerType, towerLevel, talentConfig, BuffType.AttackPower2);
            value2 += GetTowerTalentValue(towerType, towerLevel, talentConfig, BuffType.Threaten);
            var rate2 = Vector2.zero;
            if (towerType == TowerType.Caster)
            {
                int casterTowerCount = 0;
                foreach (var item in world.Terrain.TowerBases)
                {
                    if (item.TowerType == TowerType.Caster)
                    {
                        casterTowerCount++;
                    }
                }
                rate2 = rate2 * (1 + casterTowerCount * talentConfig.CasterTowerCountPower);
            }
            return power * (1 + value2.x) + value + rate2;
        }
        /// <summary>
        /// Same formula as PredictFarAttackPower applied to NearPower, with no Caster term.
        /// </summary>
        public static Vector2 PredictNearAttackPower(string soldierType, BattleTalentConfig talentConfig, TowerType towerType, int towerLevel, BattleWorld world)
        {
            var power = GlobalConfig.SoldierConfigs[soldierType].NearPower;
            var value = GetTowerTalentValue(towerType, towerLevel, talentConfig, BuffType.AttackPower);
            var value2 = GetTowerTalentValue(towerType, towerLevel, talentConfig, BuffType.AttackPower2);
            value2 += GetTowerTalentValue(towerType, towerLevel, talentConfig, BuffType.Threaten);
            return power * (1 + value2.x) + value;
        }
        /// <summary>
        /// Base HP at the save record's difficulty times (1 + HP2.x) plus HP.x; for example 200,
        /// 0.25 and 30 give 280.
        /// </summary>
        public static float PredictHP(string soldierType, BattleTalentConfig talentConfig, TowerType towerType, int towerLevel, BattleWorld world)
        {
            var record = GameRecordDatas.RecordDatas.Records[world.RecordDataIndex];
            float hp = GlobalConfig.SoldierConfigs[soldierType].BaseHP[record.Difficulty];
            var value = GetTowerTalentValue(towerType, towerLevel, talentConfig, BuffType.HP);
            var value2 = GetTowerTalentValue(towerType, towerLevel, talentConfig, BuffType.HP2);
            return hp * (1 + value2.x) + value.x;
        }
        /// <summary>
        /// Only the AttackSpeed talent is used, with no flat term.
        /// </summary>
        public static float PredictFarAttackSpeed(string soldierType, BattleTalentConfig talentConfig, TowerType towerType, int towerLevel)
        {
            float s = GlobalConfig.SoldierConfigs[soldierType].FarAttackSpeed;
            var value = GetTowerTalentValue(towerType, towerLevel, talentConfig, BuffType.AttackSpeed);
            // The time between attacks, as SoldierBase.FarAttackSpeed gives it. The talent
            // multiplier is clamped to the range 0.5 to 5; for example, s=1 with a value of 0.25
            // gives 1/1.25 = 0.8.
            return s / Mathf.Clamp(1 + value.x, 0.5f, 5f);
        }
        /// <summary>
        /// Resistance times (1 + x of Armor2 plus Corrode) plus Armor.x; for example 30 with 0.2
        /// and 0.1 and a flat 5 gives 44.
        /// </summary>
        public static float PredictArmor(string soldierType, BattleTalentConfig talentConfig, TowerType towerType, int towerLevel)
        {
            float armor = GlobalConfig.SoldierConfigs[soldierType].Resistance;
            var value = GetTowerTalentValue(towerType, towerLevel, talentConfig, BuffType.Armor);
            var value2 = GetTowerTalentValue(towerType, towerLevel, talentConfig, BuffType.Armor2);
            value2 += GetTowerTalentValue(towerType, towerLevel, talentConfig, BuffType.Corrode);
            return armor * (1 + value2.x) + value.x;
        }

    }
    /// <summary>
    /// Tag read by SortChild; children without it are left unordered after the tagged ones.
    /// </summary>
    public class TowerChildRenderOrderComp : MonoBehaviour
    {
        public TowerChildRenderOrder Order;
    }
    /// <summary>
    /// One entry per skill in TowerStrengthens, created at 0 by SetStrengthen and raised by one per
    /// call within the price cap.
    /// </summary>
    [Serializable]
    public class TowerStrengthen
    {
        public int Strengthen = 0;
        public SkillNames SkillName;
    }
}

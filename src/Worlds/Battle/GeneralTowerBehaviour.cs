/*
 * Drives a tower's build-menu actions and its construction sequence for one TowerBase inside a
 * BattleWorld. OnBuildOperate handles every menu click. It prices the action through GetStrengthen
 * and GetPrice, changes the tower, moves gold between the player's DataManager and the tower's own
 * Gold tally, and broadcasts the result on the world messenger. Building loads the tower's Spine
 * skeleton. It then either finishes at once or plays a build animation: the BeBorn event spawns
 * the top soldiers and completion calls BuildingOver. Move and skill-cast items record
 * _posOperateId and hand this object to the position panel, which later calls
 * PositionOperate_InArea with the chosen point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EVLARO.Core;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;

namespace Worlds.Battle
{
    //建造时 或者通用建筑逻辑实现
    //建筑就绪稳定可使用后继续此逻辑 或者全新创建新逻辑继承实现
    public class GeneralTowerBehaviour : IPositionOperate, IBuildOperate, ILogicUpdate, IDisposable
    {
        /// <summary>
        /// The tower this behaviour acts on. Its Gold field adds up everything spent on it, and
        /// selling refunds from that total.
        /// </summary>
        protected TowerBase _towerbase;
        protected BattleWorld _world;

        /// <summary>
        /// Set by OnBuildOperate just before the position panel opens, so that a later
        /// PositionOperate_InArea call knows whether the point means a group move or a skill cast.
        /// </summary>
        protected PositionOperateId _posOperateId;

        public virtual PositionOperateId OperateId => _posOperateId;

        public virtual Action OnCancelOperate { get; set; }

        public virtual Vector3 OriginPoint => _towerbase.transform.position;


        /// <summary>
        /// The drag range comes from the TowerManage config for the tower's current type and level,
        /// not from any menu item.
        /// </summary>
        public virtual float MovingRange => _world.Part<TowerManage>()[TowerType, TowerLevel].GroupMovingRange;

        public int TowerLevel => _towerbase.TowerLevel;

        public TowerType TowerType => _towerbase.TowerType;
        public Vector3 TowerPosition => _towerbase.transform.position;

        public int SellPice
        {
            get
            {
                // Selling refunds the full Gold spent until SoldierBuilderManager.SoldierCreateIdx
                // is above zero. After that the refund is scaled by the SellTowerWeight config and
                // truncated; for example, Gold 200 with weight 0.6 gives 120.
                int v = _towerbase.Gold;
                if (_world.Part<SoldierBuilderManager>().SoldierCreateIdx > 0)
                {
                    v = (int)(_towerbase.Gold * BattleWorld.GlobalConfig[BattleGlobalConfigKeys.SellTowerWeight].Single);
                }
                return v;
            }
        }

        public SoldierBase CurrectHero => null;

        /// <summary>
        /// Soldier groups may only be dragged onto the 道路 terrain type unless a subclass overrides
        /// this.
        /// </summary>
        public virtual TerrainType[] MovingArea => new TerrainType[] { TerrainType.道路 };

        public TowerBase TowerBase => _towerbase;

        public GeneralTowerBehaviour(TowerBase towerBase, BattleWorld world)
        {
            _towerbase = towerBase;
            _world = world;
        }

        /// <summary>
        /// 小菜单按钮是否可用
        /// </summary>
        /// <param name="itemConfig"></param>
        /// <returns></returns>
        public virtual bool ItemActive(BuildOperateConfig itemConfig)
        {
            // The button's state depends only on cost: the price at the item's current strengthen
            // level is compared with the player's gold, and an equal amount counts as affordable.
            var strengthen = GetStrengthen(itemConfig);
            var operateType = itemConfig.OperateID;
            var price = GetPrice(strengthen, itemConfig, _world);
            return price <= _world.Part<DataManager>().Gold;
        }

        /// <summary>
        /// 小菜单按钮点击效果
        /// </summary>
        /// <param name="itemConfig"></param>
        //[会修改拥有这个对象 的上级建筑配置]
        public virtual void OnBuildOperate(BuildOperateConfig itemConfig)
        {
            var type = itemConfig.Target_TowerType;
            var level = itemConfig.Target_ToweLevel;
            // This is the config of the tower the item turns into. The build and sell branches
            // both reset the tower to it.
            var targetTowerConfig = _world.Part<TowerManage>()[type, level];
            var strengthen = GetStrengthen(itemConfig);
            int price = GetPrice(strengthen, itemConfig, _world);

            switch (itemConfig.OperateID)
            {
                case BattleWorldMsgID.BuildOperate_BuildTower:
                    // Target levels 0 and 1 play the build sound here; higher target levels skip
                    // it.
                    if (level < 2)
                    {
                        MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_War_07");
                    }
                    _world.Messenger.Broadcast<BuildOperateConfig>(BattleWorldMsgID.BuildOperate_HidePanel, null);
                    _towerbase.ResetConfig(targetTowerConfig);
                    // The spend is recorded on the tower so a later sale can refund it, and the
                    // same amount is then deducted from the player.
                    _towerbase.Gold += price;
                    _world.Part<DataManager>().GoldAddition(-price);
                    _world.Messenger.Broadcast<TowerBase>(BattleWorldMsgID.BuildOperate_BuildTower, _towerbase);

                    _world.Part<ScorePart>().BuildTower(type, level);

                    break;
                case BattleWorldMsgID.BuildOperate_BuilderSell:
                    // All soldiers and strengthen levels are cleared before the tower is reset to
                    // the sell item's target config.
                    OnSell();

                    _world.Messenger.Broadcast<BuildOperateConfig>(BattleWorldMsgID.BuildOperate_HidePanel, null);
                    _towerbase.ResetConfig(targetTowerConfig);
                    // SellPice reads _towerbase.Gold, so the refund must be credited before Gold
                    // is zeroed on the next line.
                    _world.Part<DataManager>().GoldAddition(SellPice);
                    _towerbase.Gold = 0; //一旦卖了就不在重复卖出了
                    _world.Messenger.Broadcast<TowerBase>(BattleWorldMsgID.BuildOperate_BuilderSell, _towerbase);

                    _world.Part<ScorePart>().SellTower();

                    MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_War_08");
                    break;
                case BattleWorldMsgID.PositionOperate_ShowPanel:
                    // Remember the mode so that the panel's later PositionOperate_InArea call
                    // moves the rally point.
                    _posOperateId = PositionOperateId.SoldierGroupMove;
                    _world.Messenger.Broadcast<BuildOperateConfig>(BattleWorldMsgID.BuildOperate_HidePanel, null);
                    _world.Messenger.Broadcast<IPositionOperate>(BattleWorldMsgID.PositionOperate_ShowPanel, this);
                    break;
                case BattleWorldMsgID.BuildOperate_LevelUp:
                    // Price has one entry per strengthen level, so its last index is the cap. At
                    // the cap nothing is applied and no gold is charged.
                    var maxLevel = itemConfig.Price.Length - 1;
                    if (strengthen == maxLevel)
                    {
                        return;
                    }
                    // The strengthen level is applied first; the charge below uses the price
                    // computed before the change.
                    _towerbase.SetStrengthen(itemConfig);
                    _world.Messenger.Broadcast<BuildOperateConfig>(BattleWorldMsgID.BuildOperate_EnterItem, itemConfig);
                    _towerbase.Gold += price;
                    _world.Part<DataManager>().GoldAddition(-price);
                    break;
                case BattleWorldMsgID.BuildOperate_CastSkill:
                    // PositionOperate_InArea in this class only acts on SoldierGroupMove, so a
                    // skill cast has an effect only through an override.
                    _posOperateId = PositionOperateId.SkillCast;
                    _world.Messenger.Broadcast<BuildOperateConfig>(BattleWorldMsgID.BuildOperate_HidePanel, null);
                    _world.Messenger.Broadcast<IPositionOperate>(BattleWorldMsgID.PositionOperate_ShowPanel, this);
                    break;
                case BattleWorldMsgID.BuildOperate_BuySoldier:
                    // BuySoldier is empty here. Whatever an override does, the price is then
                    // charged to the player and recorded on the tower.
                    BuySoldier(itemConfig);

                    _towerbase.Gold += price;
                    _world.Part<DataManager>().GoldAddition(-price);
                    _world.Messenger.Broadcast<BuildOperateConfig>(BattleWorldMsgID.BuildOperate_BuySoldier, itemConfig);
                    break;
            }
        }
        /// <summary>
        /// Kills each non-null bottom and top soldier with a TowerSell death and clears both lists,
        /// including null entries. It also clears the strengthen levels, stops the tower's
        /// coroutines and returns the rally point to its start position.
        /// </summary>
        public void OnSell()
        {
            //隐藏所有兵
            foreach (var solider in _towerbase.BottomSoldiers)
            {
                if (solider != null)
                {
                    solider.OnDeath(_towerbase.TowerIndex, DeathType.TowerSell);
                }
            }
            _towerbase.BottomSoldiers.Clear();
            _towerbase.TowerStrengthens.Clear();
            _towerbase.StopAllCoroutines();
            foreach (var solider in _towerbase.TopSoldiers)
            {
                if (solider != null)
                {
                    solider.OnDeath(_towerbase.TowerIndex, DeathType.TowerSell);
                }
            }
            _towerbase.TopSoldiers.Clear();
            _towerbase.GroupAlear.transform.position = _towerbase.GroupAlearStartPoint;
        }

        /// <summary>
        /// 取消操作的清理工作
        /// </summary>
        public virtual void OperateCancel()
        {
        }

        /// <summary>
        /// 将团体集合区拉到面板上点击位置 并拉动兵      
        /// </summary>
        public virtual void PositionOperate_InArea(Vector3 point)
        {
            //将集合区拉到面板上点击位置
            if (_posOperateId == PositionOperateId.SoldierGroupMove)
            {
                // Only the group-move mode reacts. The rally point jumps to the clicked point
                // before the soldiers are sent.
                _towerbase.GroupAlear.transform.position = point;
                //拉动兵，面板范围内的点都能 操作到兵（但是 角度经过偏移后450下移有问题，只有最左侧的点能拉出点击位置） 操作兵 = 设置兵的目标点为集合区(已经落在地面不能移动的会被反弹)
                var delta = _towerbase.transform.localPosition +
                    _towerbase.GroupAlear.transform.localPosition;
                // delta is the rally point in the tower's parent space: the tower's local position
                // plus the rally point's local position. Each non-null bottom soldier that has a
                // move component receives it through ForciblyMoveOffset.
                foreach (var soldier in _towerbase.BottomSoldiers)
                {
                    if (soldier == null)
                        continue;
                    soldier.moveComponent?.ForciblyMoveOffset(delta);
                }

                //策划要求语音仅仅 在拉动成功时才播放
                MonoSingleton<AudioManagerSource>.I.PlayAsync($"VO_TowerC0{_towerbase.Config.Level}_06");//兵营等级出语音

                //珍珠谷积分-兵营调兵计数
                if (TowerType == TowerType.Barracks)
                    _world.Part<ScorePart>().BarracksMove();
            }
        }

        /// <summary>
        /// 集合区拖拽到区域外(面板)会出现什么效果，比如：设置区域占位点指向等。
        /// </summary>
        /// <param name="point"></param>
        public void PositionOperate_OutArea(Vector3 point)
        {
        }

        //可用范围显示
        public virtual float ItemRange(BuildOperateConfig itemConfig)
        {
            // Sell, move and buy-soldier items return 0, so no range circle is drawn for them.
            float range = 0f;
            //可操作区不显示攻击距离
            if (itemConfig.OperateID == BattleWorldMsgID.BuildOperate_BuilderSell
                || itemConfig.OperateID == BattleWorldMsgID.PositionOperate_ShowPanel
                || itemConfig.OperateID == BattleWorldMsgID.BuildOperate_BuySoldier)
                return range;
            // The range belongs to the tower the item would produce, found by target type and
            // level in GlobalConfig.TowerConfigs.
            TowerType tower = itemConfig.Target_TowerType;
            int level = itemConfig.Target_ToweLevel;
            //根据目标建造【塔类型、等级】获取对应攻击距离
            var config = Array.Find(GlobalConfig.TowerConfigs, tc => tc.TowerType == tower && tc.Level == level);

            // Attacking towers predict the range from their first top soldier, with talents and
            // this tower taken into account. Barracks show their group moving range, and any other
            // type gets 0.
            if (tower == TowerType.Caster || tower == TowerType.Artillery || tower == TowerType.Archer)
            {
                var towerLevel = _towerbase.TowerLevel;
                //预测攻击距离
                range = TowerBase.PredictAttackRange(config.TopSoldiers[0], _world.BattleTalentConfig, tower, level, _world, _towerbase);
            }
            else if (tower == TowerType.Barracks)
            {
                range = config.GroupMovingRange;
            }
            return range;
        }

        //由外部调用
        /// <summary>
        /// 目标具备的某项强化属性的 级别
        /// </summary>
        /// <param name="itemConfig"></param>
        /// <returns></returns>
        public virtual int GetStrengthen(BuildOperateConfig itemConfig)
        {
            // Delegates to the static overload with this behaviour's tower.
            return GetStrengthen(_towerbase, itemConfig);
        }

        /// <summary>
        /// Binds the bottom-soldier list to the rally component and configures its alert from the
        /// first bottom soldier's config. It then loads the Spine asset; everything after that runs
        /// in the load callback.
        /// </summary>
        public virtual void Building()
        {
            TowerConfig config = _towerbase.Config;
            _towerbase.GroupAlear.Group = _towerbase.BottomSoldiers;
            // Towers without bottom soldiers keep the rally component's existing alert settings.
            if (config.BottomSoldiers != null && config.BottomSoldiers.Length > 0)
            {
                var c = GlobalConfig.SoldierConfigs[config.BottomSoldiers[0]];
                _towerbase.GroupAlear.ResetConfig(c.AlertFactions, c.AlertMovingState, config.GroupAlearRange);
            }
            _towerbase.LoadTowerSpine(() =>
               {
                   //加载并动画
                   SkeletonGraphic mainSpine = _towerbase.MainSpine;
                   mainSpine.Initialize(true);

                   if (TowerTypeHelper.LandformSkin(TowerType))
                   {
                       // The Landform enum is read 1-based, so value 1 selects Landforms[0].
                       var landform = config.Landforms[(int)_towerbase.Landform - 1];
                       string bonePath = $"ArtResources/Town/{landform}.png";
                       _towerbase.BaseImage.SetSpritePath(bonePath, () =>
                           {
                               _towerbase.BaseImage.SetNativeSize();
                           });
                   }

                   // When BuildCount is 0, soldiers spawn, the idle loop starts and BuildingOver
                   // fires within this same callback, with no build animation.
                   if (_towerbase.BuildCount == 0)
                   {
                       createTopSoldiers();
                       _towerbase.MainSpine.AnimationState.SetAnimation(0, TowerAnim.Normal.ToString(), true);
                       BuildingOver();
                   }
                   else
                   {
                       // Clicks are blocked while the build animation plays; onBuildingComplete
                       // turns them back on. Top soldiers appear on the BeBorn event.
                       _towerbase.raycastTarget = false;
                       TrackEntry trackEntry = mainSpine.AnimationState.SetAnimation(0, TowerAnim.Building.ToString(), false);
                       trackEntry.Event += onBuildingEvent;
                       trackEntry.Complete += onBuildingComplete;
                   }
               });
        }

        /// <summary>
        /// raycastTarget comes back on only if TowerManage is enabled. The handler unsubscribes
        /// itself, then starts the looping idle animation and reports the build as finished.
        /// </summary>
        void onBuildingComplete(TrackEntry trackEntry)
        {
            if (_world.Part<TowerManage>().Enabled)
                _towerbase.raycastTarget = true;
            //完成 播放待机
            trackEntry.Complete -= onBuildingComplete;
            _towerbase.MainSpine.AnimationState.SetAnimation(0, TowerAnim.Normal.ToString(), true);

            BuildingOver();
        }

        void onBuildingEvent(TrackEntry trackEntry, Spine.Event e)
        {
            // Compares the event's string form with the BeBorn name. After the first match the
            // handler unsubscribes, so soldiers spawn at most once per build animation.
            if (e.ToString() == TowerAnimeEvent.BeBorn.ToString())//兵出现
            {
                trackEntry.Event -= onBuildingEvent;
                createTopSoldiers();
            }
        }
        /// <summary>
        /// Reconciles TopSoldiers with the config's soldier types by index. Existing non-null slots
        /// are reconfigured in place, and moved to the spawn point when the new config's first
        /// BaseHP is 0. Every existing slot is then announced with Soldier_Change, and missing
        /// slots are created. For example, one existing soldier and two config types means slot 0
        /// is reset and slot 1 is created. Slots beyond the config count are left untouched.
        /// </summary>
        protected void createTopSoldiers()
        {
            var soldierTypes = _towerbase.Config.TopSoldiers;
            var soliderCount = soldierTypes == null ? 0 : soldierTypes.Length;
            var soldiers = _towerbase.TopSoldiers;
            var config = _towerbase.Config;
            for (int i = 0; i < soliderCount; i++)
            {
                if (i < soldiers.Count)
                {
                    if (soldiers[i] != null)
                    {
                        var sc = GlobalConfig.SoldierConfigs[soldierTypes[i]];
                        if (sc.BaseHP[0] == 0)
                        {
                            soldiers[i].LocalPos = getBeBornPos(i); //篱笆墙及炮塔有出兵点
                        }
                        soldiers[i].ResetConfig(sc);
                    }
                    _world.Messenger.Broadcast<SoldierBase>(BattleWorldMsgID.Soldier_Change, soldiers[i]);//兵重建
                }
                else
                {
                    var soldierType = soldierTypes[i];
                    // Archer soldiers are created with automatic skill logic and alert both turned
                    // off.
                    if (config.TowerType == TowerType.Archer)
                    {
                        createSoldier(soldiers, soldierType, Vector3.zero, getBeBornPos(i), false, false); //先创建兵
                    }
                    else
                    {
                        createSoldier(soldiers, soldierType, Vector3.zero, getBeBornPos(i)); //先创建兵
                    }
                }
            }

            // Sorting runs after all soldiers exist, so new children get their render order.
            PlayTowerAudio();
            TowerBase.SortChild();
        }

        /// <summary>
        /// 出兵点
        /// </summary>
        /// <param name="index">兵所属的节点</param>
        /// <returns></returns>
        private Vector3 getBeBornPos(int index)
        {
            var pos = Vector3.zero;
            if (TowerType == TowerType.Archer)
            {
                if (index == 0)
                {
                    pos = GetBoneLocalPos(TowerBone.BeBorn1.ToString());
                }
                else if (index == 1)
                {
                    pos = GetBoneLocalPos(TowerBone.BeBorn2.ToString());
                }
            }
            else if (TowerType == TowerType.Artillery && TowerLevel == 5)
            {
                if (index == 0)
                {
                    pos = GetBoneLocalPos(TowerBone.BeBorn1.ToString());
                }
                else if (index == 1)
                {
                    pos = GetBoneLocalPos(TowerBone.BeBorn2.ToString());
                }
            }
            else
            {
                pos = GetBoneLocalPos(TowerBone.BeBorn.ToString());
            }
            return pos;
        }

        /// <summary>
        /// The new soldier is parented to the tower, and BattleRenderHeight is swapped for the
        /// tower's TopSoldier render order. It gets a one-point path to the rally point in the
        /// tower's parent space. Its properties are set before ResetConfig, and the Soldier_Create
        /// broadcast comes last.
        /// </summary>
        private void createSoldier(List<SoldierBase> list, string soldierType, Vector3 moveEndOffset, Vector3 startPos,
            bool AutoSkillLogicRun = true, bool AutoAlert = true)
        {
            var parentNode = _towerbase.transform;
            var groupAlear = _towerbase.GroupAlear;
            var soldierConfig = GlobalConfig.SoldierConfigs[soldierType];
            SoldierBase soldierBase = SoldierBase.Create(parentNode);
            UnityEngine.Object.Destroy(soldierBase.GetComponent<BattleRenderHeight>());
            soldierBase.gameObject.AddComponent<TowerChildRenderOrderComp>().Order = TowerChildRenderOrder.TopSoldier;
            list.Add(soldierBase);

            //出身建筑集合点位范围的中心点
            Vector3 defaultStopPoint = parentNode.localPosition + groupAlear.transform.localPosition;
            soldierBase.TerrainPath = new List<Vector3> { defaultStopPoint };
            soldierBase.LocalPos = startPos;
            soldierBase.AnimState = SoldierAnimState.Idle;
            soldierBase.Rotate = SpineAnimUtil.V2R(Vector3.down);
            soldierBase.MoveEndOffset = moveEndOffset;
            soldierBase.TowerBase = _towerbase;
            soldierBase.AutoSkillLogicRun = AutoSkillLogicRun;
            soldierBase.AutoAlert = AutoAlert;
            soldierBase.ResetConfig(soldierConfig);

            _world.Messenger.Broadcast<SoldierBase>(BattleWorldMsgID.Soldier_Create, soldierBase);
        }

        /// <summary>
        /// Only archer and caster towers play a voice line, chosen by config level; every other
        /// type is silent.
        /// </summary>
        private void PlayTowerAudio()
        {
            TowerConfig config = _towerbase.Config;
            switch (config.TowerType)
            {
                case TowerType.Archer:
                    MonoSingleton<AudioManagerSource>.I.PlayAsync($"VO_TowerA0{config.Level}_01");
                    break;
                case TowerType.Caster:
                    MonoSingleton<AudioManagerSource>.I.PlayAsync($"VO_TowerM0{config.Level}_01");
                    break;
                case TowerType.Barracks:
                case TowerType.Artillery:
                case TowerType.Mercenary:
                case TowerType.BeanSoldier:
                case TowerType.DragonInn:
                case TowerType.QFDY:
                case TowerType.LiangGe:
                case TowerType.ShuiBing:
                case TowerType.JiNeng:
                case TowerType.LuoMaYiFeng:
                    break;
                default:
                    break;
            }
        }
        public virtual void LogicUpdate()
        {
        }

        /// <summary>
        /// Only LevelUp items have a strengthen level. The text before the first ':' in Other is
        /// parsed as a SkillNames value, and the tower's level for that skill is returned. Every
        /// other item returns 0, which makes GetPrice use Price[0].
        /// </summary>
        public static int GetStrengthen(TowerBase towerBase, BuildOperateConfig itemConfig)
        {
            var level = 0;
            if (itemConfig.OperateID == BattleWorldMsgID.BuildOperate_LevelUp)
            {
                var skill = StringHelper.ToEnum<SkillNames>(itemConfig.Other.Split(':')[0]);
                level = towerBase.GetStrengthen(skill);
            }
            else
            {
                level = 0;
            }

            return level;
        }

        /// <summary>
        /// The price is indexed by strengthen level. Build operations add a talent modifier indexed
        /// by target tower type minus one, so type 1 uses slot 0. The sum is truncated; for
        /// example, 120 + (-10.5) gives 109.
        /// </summary>
        public static int GetPrice(int strengthen, BuildOperateConfig itemConfig, BattleWorld world)
        {
            var operateType = itemConfig.OperateID;
            float talentAddition = 0;
            if (operateType == BattleWorldMsgID.BuildOperate_BuildTower)
            {
                talentAddition = world.BattleTalentConfig.TowerBuildPrice[(int)itemConfig.Target_TowerType - 1];
            }
            return (int)(itemConfig.Price[strengthen] + talentAddition);
        }

        public static bool GetBuildLock(BuildOperateConfig itemConfig, BattleWorld world)
        {
            var buildOpType = itemConfig.OperateID;

            // With no scene BuildLock entry for the target type the cap stays at int.MaxValue, so
            // UnlockLevel never locks the item.
            int buildLock = int.MaxValue; //建造 塔的 等级锁
            if (world.SceneConfig.BuildLock != null
                && Array.Exists(world.SceneConfig.BuildLock, v2 => v2.x == (float)itemConfig.Target_TowerType))
            {
                // The entry's y is the highest UnlockLevel allowed; for example, y 3 locks an item
                // with UnlockLevel 4. Entries are matched by comparing x with the tower type cast
                // to float.
                buildLock = (int)Array.Find(world.SceneConfig.BuildLock, v2 => v2.x == (float)itemConfig.Target_TowerType).y;
            }
            bool lock_ = itemConfig.UnlockLevel > buildLock;

            // Sell, move, buy-soldier and skill items ignore the level cap. However, the
            // DisableTowers check below runs last and can still lock them.
            if (buildOpType == BattleWorldMsgID.BuildOperate_BuilderSell
                || buildOpType == BattleWorldMsgID.PositionOperate_ShowPanel
                || buildOpType == BattleWorldMsgID.BuildOperate_BuySoldier
                || buildOpType == BattleWorldMsgID.BuildOperate_CastSkill)
                lock_ = false;
            //特定关卡上面的所有这样的建筑都不能被建造
            if (world.SceneConfig.DisableTowers != null
                && Array.Exists(world.SceneConfig.DisableTowers, tt => tt == (int)itemConfig.Target_TowerType))
            {
                lock_ = true;
            }

            return lock_;
        }

        public virtual void Dispose()
        {
        }

        public virtual void BuySoldier(BuildOperateConfig itemConfig)
        {

        }

        public Vector3 GetBoneLocalPos(string boneName)
        {
            // Delegates to the tower, which resolves the bone on its own skeleton.
            return _towerbase.GetBoneLocalPos(boneName);
        }

        #region Virtual

        public virtual void OnCreateBottomSoldier() //当底部兵刷新时执行的逻辑
        {
            // Queues open, then close, then a looping idle animation on track 0. SetAnimation
            // replaces whatever was playing there.
            _towerbase.MainSpine.AnimationState.SetAnimation(0, TowerAnim.Open.ToString(), false);
            _towerbase.MainSpine.AnimationState.AddAnimation(0, TowerAnim.Close.ToString(), false, 0f);
            _towerbase.MainSpine.AnimationState.AddAnimation(0, TowerAnim.Normal.ToString(), true, 0f);
        }

        public virtual void BuildingOver()
        {
            // Reached either directly from Building or from onBuildingComplete after the build
            // animation.
            _world.Messenger.Broadcast<TowerBase>(BattleWorldMsgID.BuildOperate_BuildingOver, _towerbase);
        }
        public virtual bool CanMove(Vector3 point)
        {
            //是否可移动  借助3D区域来判断
            return !_towerbase.GroupAlear.GetComponent<PolyNavAgent>().IsCanMove(new Vector2(point.x, point.y));
        }
        public void OnHide()
        {
            // Clears the tower's build-operate flag and removes its outline highlight.
            _towerbase.IsBuildOperate = false;
            _towerbase.HideTowerOutline();
        }

        #endregion
    }
}

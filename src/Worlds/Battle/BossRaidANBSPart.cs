/*
 * Runs a boss raid skill cycle driven by the turns listed in BossPowerUI.BossSkillCastTurns. Each
 * listed turn alternately starts the skill or ends it. A start plays a Spine cast animation and
 * then buffs every tower of one chosen type. An end plays a finish animation, removes that buff
 * and re-weights the tower types in BRArray. While the skill runs, tower builds and sales keep the
 * per-tower effects in sync, new tower soldiers get the buff, and kills credited to a buffed
 * soldier send soul effects to the boss power UI. On turn 15 the boss itself is spawned once.
 * IsAnimaState pauses LogicUpdate, and Spine completion callbacks move the state forward.
 */
#undef TEST_LOG
using System;
using System.Collections.Generic;
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Spine.Unity;
using Spine;

namespace Worlds.Battle
{
    public class BossRaidANBSPart : Part<BattleWorld>
    {
        BossRaidANBSPartInput _partInput;
        BossRaidANBSPartOutput _partOutput;
        /// <summary>
        /// Tower type picked when the skill starts; the buff removal and the event handlers rely on
        /// it until EndSkill.
        /// </summary>
        TowerType CurTowerType;
        /// <summary>
        /// True between StartSkill and EndSkill; it gates every message handler and decides whether
        /// the next cast turn starts or ends the skill.
        /// </summary>
        bool IsExecuting;
        /// <summary>
        /// While true, LogicUpdate skips all work; the animation completion callbacks clear it.
        /// </summary>
        bool IsAnimaState;
        bool IsBossCreated;
        /// <summary>
        /// Selection weights per tower type, kept sorted from highest to lowest CurNum after each
        /// skill ends.
        /// </summary>
        List<TowerSelectType> BRArray = new List<TowerSelectType>();
        public int Souls;
        private BossPowerUI BossPowerUI;
        /// <summary>
        /// One buff effect instance per tower, keyed by TowerIndex.
        /// </summary>
        Dictionary<int, GameObject> _effects = new Dictionary<int, GameObject>();
        
        SkeletonGraphic ANBS_Spine;

        public BossRaidANBSPart(WorldBase worldBase) :base(worldBase)
        {
            _partInput = new BossRaidANBSPartInput(_world);
            _partOutput = new BossRaidANBSPartOutput(_world);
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
            // The table is only filled when empty, so re-enabling the part keeps weights already
            // adjusted by earlier skills. The start order Archer 80, Caster 60, Barracks 40,
            // Artillery 20 is already descending.
            if (BRArray.Count == 0)
            {
                var archerType = new TowerSelectType();
                archerType.CurNum = 80;
                archerType.AddNum = 20;
                archerType.DelNum = 40;
                archerType.TowerType = TowerType.Archer;
                BRArray.Add(archerType);
                var TowerType1 = new TowerSelectType();
                TowerType1.CurNum = 60;
                TowerType1.AddNum = 30;
                TowerType1.DelNum = 40;
                TowerType1.TowerType = TowerType.Caster;
                BRArray.Add(TowerType1);
                var TowerType2 = new TowerSelectType();
                TowerType2.CurNum = 40;
                TowerType2.AddNum = 40;
                TowerType2.DelNum = 40;
                TowerType2.TowerType = TowerType.Barracks;
                BRArray.Add(TowerType2);
                var TowerType3 = new TowerSelectType();
                TowerType3.CurNum = 20;
                TowerType3.AddNum = 60;
                TowerType3.DelNum = 40;
                TowerType3.TowerType = TowerType.Artillery;
                BRArray.Add(TowerType3);
            }
            BossPowerUI = GameObject.Find("BossBloodStripPanel/ANBS").GetComponent<BossPowerUI>();
            if (BossPowerUI != null)
            {
                BossPowerUI.Show();
            }
            // The Spine graphic that plays the cast, loop and finish animations.
            ANBS_Spine = GameObject.Find("Canvas/terrain/ANBS_Spine").GetComponent<SkeletonGraphic>();
        }

        public override void OnDisable()
        {
            base.OnDisable();

            _partInput.OnDisable();
            _partOutput.OnDisable();

            removeListener();
        }
        #region LogicUpdate
        public override void LogicUpdate()
        {
            if(IsAnimaState) { return; }
            StartOrCloseSkill();
        }

        private void StartOrCloseSkill()
        {
            // Cast turns are consumed front to back: with turns [5, 8], turn 5 starts the skill
            // and turn 8 ends it. The turn is removed at once, and IsAnimaState then holds off
            // further checks until the animation completes.
            if (BossPowerUI.BossSkillCastTurns.Count > 0)
            {
                if (_world.Part<SoldierBuilderManager>().CurrentTurn == BossPowerUI.BossSkillCastTurns[0])
                {
                    if (!IsExecuting)
                    {
                        StartSkillAnima();
                    }
                    else
                    {
                        EndSkillAnima();
                    }
                    BossPowerUI.BossSkillCastTurns.RemoveAt(0);
                }
            }
            // On turn 15 the boss spawns once; IsAnimaState is not cleared here. This branch runs
            // on the same update as any cast check above it.
            if (!IsBossCreated && _world.Part<SoldierBuilderManager>().CurrentTurn == 15)
            {
                IsBossCreated = true;
                IsAnimaState = true;
                BossPowerUI.PowerClose();
                createSoldier(BossPowerUI.BossName, BossPowerUI.PathLineBoss);
            }
        }
        #endregion

        #region createSoldier
        /// <summary>
        /// Spawns a soldier at the first point of path pathLine with that path's road and the named
        /// config. The Soldier_Create broadcast lets other listeners react, such as the boss strip
        /// output and this part's own handler.
        /// </summary>
        private void createSoldier(string soldierType, int pathLine)
        {
            var pos = _world.Part<SoldierBuilderManager>().Paths[pathLine][0];
            var config = GlobalConfig.SoldierConfigs[soldierType];
            var soldierBase = SoldierBase.Create(_world.Terrain.transform);
            soldierBase.TerrainPath = _world.Part<SoldierBuilderManager>().Paths[pathLine];
            soldierBase.PathID = pathLine;
            soldierBase.RoadID = _world.Part<SoldierBuilderManager>().GetRoadID(pathLine);
            soldierBase.LocalPos = pos;
            soldierBase.ResetConfig(config);
            _world.Messenger.Broadcast(BattleWorldMsgID.Soldier_Create, soldierBase);
        }
        #endregion

        #region Skill
        /// <summary>
        /// Cast_S plays once and the Loop is queued behind it. Only the completion of Cast_S fires
        /// StartSkill, so the buff lands after the cast animation ends.
        /// </summary>
        private void StartSkillAnima()
        {
            IsAnimaState = true;
            ANBS_Spine.gameObject.SetActive(true);
            var entry = ANBS_Spine.AnimationState.SetAnimation(0, "1069_1/Cast_S", false);
            entry.Complete += AnimaComplete;

            MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_Skill1069_01");
            ANBS_Spine.AnimationState.AddAnimation(0, "1069_1/Loop", true, 0);
        }

        private void AnimaComplete(TrackEntry trackEntry)
        {
            StartSkill();
            IsAnimaState = false;
        }

        /// <summary>
        /// The finish animation is queued behind the running loop, and the buff stays until it
        /// completes and EndAnimaComplete calls EndSkill.
        /// </summary>
        private void EndSkillAnima()
        {
            IsAnimaState = true;
            var entry = ANBS_Spine.AnimationState.AddAnimation(0, "1069_1/Finish_S", false, 0);
            entry.Complete += EndAnimaComplete;
            MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_Skill1069_02");
        }

        private void EndAnimaComplete(TrackEntry trackEntry)
        {
            ANBS_Spine.gameObject.SetActive(false);
            EndSkill();
            IsAnimaState = false;
        }

        private void StartSkill()
        {
            IsExecuting = true;
            // The tower type is chosen at the moment the skill takes effect, which uses the towers
            // standing at that time.
            CurTowerType = TowerselectSet();

            AddBuffFromANBS();
        }

        /// <summary>
        /// Buffs are removed while CurTowerType still names the buffed type, and only then are the
        /// weights changed and re-sorted.
        /// </summary>
        private void EndSkill()
        {
            IsExecuting = false;
            DelBuffFromANBS();
            ChangeTowerValue();
            SortTowerSelect();
        }

        /// <summary>
        /// Descending bubble sort on CurNum. It only swaps on a strict less-than, so equal weights
        /// keep their order. After Archer is chosen from the starting table: Archer 40, Caster 90,
        /// Barracks 80, Artillery 80 sorts to Caster, Barracks, Artillery, Archer.
        /// </summary>
        private void SortTowerSelect()
        {
            for (int i = 0; i < BRArray.Count - 1; i++)
            {
                for (int j = 0; j < BRArray.Count-1; j++)
                {
                    var z = j + 1;
                    if (BRArray[j].CurNum < BRArray[z].CurNum)
                    {
                        TowerSelectType xTS = BRArray[j];
                        BRArray[j] = BRArray[z];
                        BRArray[z] = xTS;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the highest-weight type that has at least one tower on the terrain. When no
        /// listed type is built, it falls back to the top entry, so BRArray must not be empty.
        /// </summary>
        private TowerType TowerselectSet()
        {
            for (int i = 0; i < BRArray.Count; i++)
            {
                for (int j = 0; j < _world.Terrain.TowerBases.Length; j++)
                {
                    if (_world.Terrain.TowerBases[j].TowerType == BRArray[i].TowerType)
                    {
                        return BRArray[i].TowerType;
                    }
                }
            }
            return BRArray[0].TowerType;
        }

        /// <summary>
        /// The chosen type loses its DelNum and every other type gains its AddNum, which is the
        /// same arithmetic as TowerSelectType's two methods. Values are not clamped: Archer at 40
        /// chosen again drops to 0.
        /// </summary>
        private void ChangeTowerValue()
        {
            for (int i = 0; i < BRArray.Count; i++)
            {
                if (BRArray[i].TowerType == CurTowerType)
                {
                    BRArray[i].CurNum -= BRArray[i].DelNum;
                }
                else
                {
                    BRArray[i].CurNum += BRArray[i].AddNum;
                }
            }
        }

        /// <summary>
        /// Each tower of the chosen type gets the buff on its top soldiers, plus its non-null
        /// bottom soldiers for Barracks, and one "Ui_Anbs_Buff" effect. The value 250 is what
        /// Remove and HaveBuffId match later.
        /// </summary>
        private void AddBuffFromANBS()
        {
            for (int i = 0; i < _world.Terrain.TowerBases.Length; i++)
            {
                if (_world.Terrain.TowerBases[i].TowerType == CurTowerType)
                {
                    for (int j = 0; j < _world.Terrain.TowerBases[i].TopSoldiers.Count; j++)
                    {
                        _world.Terrain.TowerBases[i].TopSoldiers[j].buffManager.AddFromTower(_world.Terrain.TowerBases[i], SkillNames.None, 250);
                    }
                    if (CurTowerType == TowerType.Barracks)
                    {
                        for (int j = 0; j < _world.Terrain.TowerBases[i].BottomSoldiers.Count; j++)
                        {
                            if(_world.Terrain.TowerBases[i].BottomSoldiers[j] != null)
                            {
                                _world.Terrain.TowerBases[i].BottomSoldiers[j].buffManager.
                            AddFromTower(_world.Terrain.TowerBases[i], SkillNames.None, 250);
                            }                            
                        }
                    }
                    addBuffEffect(_world.Terrain.TowerBases[i], "Ui_Anbs_Buff");
                }
            }
        }

        /// <summary>
        /// async void: the effect is stored under the tower's TowerIndex only after the instantiate
        /// finishes.
        /// </summary>
        private async void addBuffEffect(TowerBase tower, string prefab)
        {
            var obj = await Addressables.InstantiateAsync($"Battle/FX/Buff/{prefab}.prefab", tower.transform).Task;
            _effects.Add(tower.TowerIndex, obj);
        }

        /// <summary>
        /// Reverses AddBuffFromANBS for every tower of CurTowerType: it removes the 250 buff from
        /// the same soldiers and destroys and forgets that tower's effect.
        /// </summary>
        private void DelBuffFromANBS()
        {
            for (int i = 0; i < _world.Terrain.TowerBases.Length; i++)
            {
                if (_world.Terrain.TowerBases[i].TowerType == CurTowerType)
                {
                    for (int j = 0; j < _world.Terrain.TowerBases[i].TopSoldiers.Count; j++)
                    {
                        _world.Terrain.TowerBases[i].TopSoldiers[j].buffManager.Remove(250);
                    }
                    if (CurTowerType == TowerType.Barracks)
                    {
                        for (int j = 0; j < _world.Terrain.TowerBases[i].BottomSoldiers.Count; j++)
                        {
                            if (_world.Terrain.TowerBases[i].BottomSoldiers[j] != null)
                            {
                                _world.Terrain.TowerBases[i].BottomSoldiers[j].buffManager.Remove(250);
                            }
                        }
                    }
                    for (int j = 0; j < _effects.Count; j++)
                    {
                        if (_effects.ContainsKey(_world.Terrain.TowerBases[i].TowerIndex))
                        {
                            UnityEngine.Object.Destroy(_effects[_world.Terrain.TowerBases[i].TowerIndex]);
                            _effects.Remove(_world.Terrain.TowerBases[i].TowerIndex);
                        }
                    }
                }
            }
        }
        #endregion

        #region Listener
        private void addListener()
        {
            _world.Messenger.Add(BattleWorldMsgID.Soldier_Death, onSoldier_Death);
            _world.Messenger.Add(BattleWorldMsgID.Soldier_Create, onSoldier_Create);
            _world.Messenger.Add(BattleWorldMsgID.BuildOperate_BuildTower, onBuildOperate_BuildTower);
            _world.Messenger.Add(BattleWorldMsgID.BuildOperate_BuilderSell, onBuildOperate_BuilderSell);
        }

        /// <summary>
        /// A tower built mid-skill that matches the chosen type only gets the visual here; its
        /// soldiers receive the buff through onSoldier_Create.
        /// </summary>
        private void onBuildOperate_BuildTower(object obj)
        {
            if (!IsExecuting) { return; }
            var tower = obj as TowerBase;
            if (tower.TowerType == CurTowerType)
            {
                if (!_effects.ContainsKey(tower.TowerIndex))
                {
                    addBuffEffect(tower, "Ui_Anbs_Buff");
                }
            }
        }

        /// <summary>
        /// Selling a tower drops its effect whatever its type.
        /// </summary>
        private void onBuildOperate_BuilderSell(object obj)
        {
            if (!IsExecuting) { return; }
            TowerBase tower = obj as TowerBase;
            
            if (_effects.ContainsKey(tower.TowerIndex))
            {
                UnityEngine.Object.Destroy(_effects[tower.TowerIndex]);
                _effects.Remove(tower.TowerIndex);
            }
        }

        private void removeListener()
        {
            _world.Messenger.Remove(BattleWorldMsgID.Soldier_Death, onSoldier_Death);
            _world.Messenger.Remove(BattleWorldMsgID.Soldier_Create, onSoldier_Create);
            _world.Messenger.Remove(BattleWorldMsgID.BuildOperate_BuildTower, onBuildOperate_BuildTower);
            _world.Messenger.Remove(BattleWorldMsgID.BuildOperate_BuilderSell, onBuildOperate_BuilderSell);
        }

        /// <summary>
        /// Soldiers spawned by a tower of the chosen type while the skill runs get the same buff
        /// that AddBuffFromANBS gives.
        /// </summary>
        private void onSoldier_Create(object obj)
        {
            if (!IsExecuting) { return; }
            SoldierBase _soldier = obj as SoldierBase;
            if (_soldier.TowerBase != null && _soldier.TowerBase.TowerType == CurTowerType)
            {
                _soldier.buffManager.AddFromTower(_soldier.TowerBase, SkillNames.None, 250);
            }
        }

        /// <summary>
        /// While the skill runs, the dead soldier is removed from DataManager's Soldiers. For an
        /// offensive-faction death whose OrinigIndex soldier is still listed and holds the 250
        /// buff, a SoulHarvest effect starts at the corpse, raised by GraphicOffset.y, and carries
        /// the corpse's Bounty.
        /// </summary>
        private void onSoldier_Death(object obj)
        {
            if (!IsExecuting) { return; }
            var soldierDic = _world.Part<DataManager>().Soldiers;
            var soldier = obj as SoldierBase;
            soldierDic.Remove(soldier.SoldierIndex);
            if(soldier.Faction != Faction.Offensive)
            {
                return;
            }
            var info = soldier.GetComponent<SoldierDeathInfoComp>();
            if(info.OrinigIndex >= 0)
            {
                if(soldierDic.ContainsKey(info.OrinigIndex))
                {
                    if(soldierDic[info.OrinigIndex].buffManager.HaveBuffId(250))
                    {
                        Vector3 _curPos = new Vector3(soldier.transform.position.x, soldier.transform.position.y + soldier.Config.GraphicOffset.y, 0);
                        CreateBossEffectSoul(
                            GameObject.Find("BossBloodStripPanel").transform,
                            "SoulHarvest",
                            _curPos,
                            soldier.Config.Bounty);
                    }
                }
            }
        }

        /// <summary>
        /// The soul is only counted when BossEffectMove raises MoveToEnd on reaching
        /// BossPowerUI.SoulPos at SoulSpeed, not when it is spawned.
        /// </summary>
        private async void CreateBossEffectSoul(Transform _transform, string prefab, Vector3 _curPos, int Bounty)
        {
            var obj = await Addressables.InstantiateAsync($"Battle/FX/Buff/{prefab}.prefab", _transform).Task;
            var moveComp = obj.AddComponent<BossEffectMove>();
            moveComp.MoveToEnd += SoulShow;
            moveComp.Init(_curPos, BossPowerUI.SoulPos.position, _world, Bounty, BossPowerUI.SoulSpeed);
        }

        /// <summary>
        /// PowerAdd receives the running total: bounties 10 then 15 produce PowerAdd(10) and then
        /// PowerAdd(25).
        /// </summary>
        private void SoulShow(int Bounty)
        {
            Souls += Bounty;
            BossPowerUI.PowerAdd(Souls);
        }
        #endregion
    }

    /// <summary>
    /// One weight entry in BRArray: CurNum is the current weight, DelNum what choosing it costs,
    /// AddNum what being passed over gains.
    /// </summary>
    public class TowerSelectType
    {
        public TowerType TowerType { get; set; }
        public int CurNum { get; set; }
        public int AddNum { get; set; }
        public int DelNum { get; set; }

        public void SelectThisTower()
        {
            CurNum = CurNum - DelNum;
        }

        public void NotThisTower()
        {
            CurNum = CurNum + AddNum;
        }
    }
}

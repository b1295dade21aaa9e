/*
 * Spawns and manages the battle's hero units. It creates them on GameReadyComplete or a story-mode
 * request, tracks which one the player has selected, moves the selected hero to a picked point and
 * respawns each hero after a timed death. Most control arrives through the world messenger:
 * SoldierInfo_ShowSoldier for a hero becomes Hero_Select, which toggles CurrectHeroName and opens
 * the position-operate panel with this part as its handler. Heros, _heroPoints and _heroNames
 * share slot indexes, and slot 0 holds the first hero created, the main hero. HeroReviveTime is
 * keyed by hero type instead. Each spawn copies the hero's config, scales it by the saved level
 * and adds talent-tree and battle-talent skills and buffs.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using EVLARO.Play;
using EVLARO.Core;
using System.Threading.Tasks;
using UnityEngine.AddressableAssets;
using Spine.Unity;
using Worlds.GameMap;

namespace Worlds.Battle
{
	/// <summary>
	/// Implements IPositionOperate with OperateId HeroMove. The members in the key-operation region
	/// are what the position-operate panel calls back after Hero_Select has shown it.
	/// </summary>
	public class Hero : Part<BattleWorld>, IPositionOperate
	{
		private HeroInput _partInput;
		private HeroOutput _partOutput;

		/// <summary>
		/// Scans Heros for the live hero whose SoldierType equals CurrectHeroName. It returns null
		/// when nothing is selected or when the selected hero's slot is null because it is waiting
		/// to revive. The operate-region methods dereference it without a check, so they need a
		/// live selection.
		/// </summary>
		public SoldierBase CurrectHero
        {
			get
            {
				foreach (var item in Heros)
                {
					if(CurrectHeroName != null && item != null && CurrectHeroName == item.Config.SoldierType)
                    {
						return item;
					}
				}
				return null;
            }
        }
		/// <summary>
		/// This is a SoldierType key, not an index. In this file it is set by onHeroSelect and
		/// cleared by onHeroSelect and onPlayerSkillSelect.
		/// </summary>
		public string CurrectHeroName;
        /// <summary>
        /// A slot holds null while its hero waits to revive, so every scan over this list checks
        /// for null.
        /// </summary>
        public List<SoldierBase> Heros = new List<SoldierBase>();
        /// <summary>
        /// Terrain-local position each slot spawns at: the start point at first, then the spot
        /// where that hero last died.
        /// </summary>
        private List<Vector3> _heroPoints = new List<Vector3>();
        /// <summary>
        /// Hero type per slot. It is kept while the slot is null so rebirths knows which type to
        /// respawn.
        /// </summary>
        private List<string> _heroNames = new List<string>();


        /// <summary>
        /// Absolute WorldTime at which each hero type may revive. createHero seeds 0,
        /// onSoldierDeath sets now plus the cooldown, and the grave talent can pull it earlier.
        /// </summary>
        public Dictionary<string, float> HeroReviveTime { get; private set; } = new Dictionary<string, float>();


        /// <summary>
        /// Terrain type that hero moves are limited to, exposed through MovingArea.
        /// </summary>
        private TerrainType[] _movingArea = new TerrainType[] { TerrainType.道路 };
		/// <summary>
		/// The panel loads asynchronously, so _partInput and _partOutput stay null until it
		/// finishes; every method here uses null checks for that window.
		/// </summary>
		public Hero(WorldBase worldBase) : base(worldBase)
		{
			// Not awaited, so the constructor returns before the panel exists. The story-mode
			// listener is added here, not in OnEnable, so it stays registered while the part is
			// disabled, until Dispose.
			loadPanel();
            _world.Messenger.Add(BattleWorldMsgID.StoryModeCreateHero, onStoryModeCreateHero);
        }

		public override void Dispose()
		{
			// Removes the constructor's registration; the other handlers are removed by OnDisable.
			_world.Messenger.Remove(BattleWorldMsgID.StoryModeCreateHero, onStoryModeCreateHero);
			_partInput?.Dispose();
			_partOutput?.Dispose();
            Heros = null;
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
			_partInput?.OnDisable();
			_partOutput?.OnDisable();
			removeListener();
		}

        private void addListener()
        {
            // Hero_Select gets two handlers: onHeroSelect at priority 10 and onHeroSelectCheck at
            // 15, which can abort the message. The messenger's priority order decides whether the
            // check runs before the toggle.
            _world.Messenger.Add(BattleWorldMsgID.Hero_Select, onHeroSelect, 10);
            _world.Messenger.Add(BattleWorldMsgID.PlayerSkill_Select, onPlayerSkillSelect, 12);
            _world.Messenger.Add(BattleWorldMsgID.Soldier_Death, onSoldierDeath);
            _world.Messenger.Add(BattleWorldMsgID.SoldierInfo_ShowSoldier, onSoldierInfo_ShowSoldier);
            _world.Messenger.Add(BattleWorldMsgID.Hero_Select, onHeroSelectCheck, 15);
            _world.Messenger.Add(BattleWorldMsgID.SoldierInfo_Hide, onSoldierInfo_Hide, 10);
            _world.Messenger.Add(BattleWorldMsgID.GameReadyComplete, onGameReadyComplete);
            _world.Messenger.Add(BattleWorldMsgID.Hero_LevelUpdate, onHeroLevelUpdata);
        }



        /// <summary>
        /// Removes the same handler pairs that addListener adds.
        /// </summary>
        private void removeListener()
        {
            _world.Messenger.Remove(BattleWorldMsgID.Hero_Select, onHeroSelect);
            _world.Messenger.Remove(BattleWorldMsgID.PlayerSkill_Select, onPlayerSkillSelect);
            _world.Messenger.Remove(BattleWorldMsgID.Soldier_Death, onSoldierDeath);
            _world.Messenger.Remove(BattleWorldMsgID.SoldierInfo_ShowSoldier, onSoldierInfo_ShowSoldier);
            _world.Messenger.Remove(BattleWorldMsgID.Hero_Select, onHeroSelectCheck);
            _world.Messenger.Remove(BattleWorldMsgID.SoldierInfo_Hide, onSoldierInfo_Hide);
            _world.Messenger.Remove(BattleWorldMsgID.GameReadyComplete, onGameReadyComplete);
            _world.Messenger.Remove(BattleWorldMsgID.Hero_LevelUpdate, onHeroLevelUpdata);
        }

        /// <summary>
        /// Reapplies the level-scaled config and talent skills to the hero passed in. It then
        /// spawns the level-up effect as a child at the hero's origin and deactivates it when the
        /// FX reports its end.
        /// </summary>
        private async void onHeroLevelUpdata(object obj)
        {
            if (obj == null)
                return;

            SoldierBase hero = obj as SoldierBase;
            hero.OnLevelChange(GetHeroConfig(GlobalConfig.SoldierConfigs[_world.MainHero], _world.RecordDataIndex));
            setHeroTalent(hero);
            GameObject fx_land = await Addressables.InstantiateAsync("OrbitPart/LevelUp_Land.prefab", hero.transform).Task;
            GameObject lvUp = fx_land;
            lvUp.transform.localPosition = Vector3.zero;
            lvUp.GetComponent<Bullet.BulletDayNight>()?.Init();
            lvUp.GetComponent<FX>().PlayEndAction += () => lvUp.SetActive(false);
        }

        /// <summary>
        /// CreateHeros runs each time GameReadyComplete arrives while the part is enabled.
        /// </summary>
        private void onGameReadyComplete(object obj)
        {
            CreateHeros();
        }

        /// <summary>
        /// Vetoes the hide while a hero is selected, keeping the info view open. onHeroSelect
        /// clears CurrectHeroName before it broadcasts SoldierInfo_Hide, so that hide gets through.
        /// </summary>
        private void onSoldierInfo_Hide(object obj)
        {
            if (CurrectHero != null)
                _world.Messenger.Abort(BattleWorldMsgID.SoldierInfo_Hide);
        }

        /// <summary>
        /// Aborts Hero_Select when the type matches no live hero, e.g. a dead hero whose slot is
        /// null or a soldier type that is not a hero.
        /// </summary>
        private void onHeroSelectCheck(object obj)
        {
            string heroType = obj as string;
            bool isRight = false;
            foreach (var item in Heros)
            {
                if (item != null && item.Config.SoldierType == heroType)
                {
                    isRight = true;
                    break;
                }
            }
            if (isRight == false)
                _world.Messenger.Abort(BattleWorldMsgID.Hero_Select);
        }

        /// <summary>
        /// Turns a request to show info for one of these heroes into a Hero_Select keyed by type;
        /// other soldiers pass through untouched here.
        /// </summary>
        private void onSoldierInfo_ShowSoldier(object obj)
        {
            SoldierBase soldier = obj as SoldierBase;
            if (Heros.Contains(soldier))
            {
                _world.Messenger.Broadcast(BattleWorldMsgID.Hero_Select, soldier.Config.SoldierType);
            }
        }

        /// <summary>
        /// Runs for every soldier death. The two talent checks see all deaths, while the rest
        /// applies only when the soldier is in Heros.
        /// </summary>
        private void onSoldierDeath(object obj)
        {
            SoldierBase soldier = obj as SoldierBase;
            checkTalentHeroGraveCD(soldier);
            checkTalentQueenHeart(soldier);
            int index = Heros.IndexOf(soldier);
            if (index != -1)
            {
                // ShengJiaChongBiaoBen is (cap, count), and a default vector means the talent is
                // off. Each hero death raises count until it reaches cap, e.g. (3,1) becomes
                // (3,2), and setHeroTalent applies the buff list count times on every spawn.
                Vector2 talentSJCBB = _world.BattleTalentConfig.ShengJiaChongBiaoBen;
                if (talentSJCBB != default && talentSJCBB.y < talentSJCBB.x)
                {
                    talentSJCBB.y++;
                    _world.BattleTalentConfig.ShengJiaChongBiaoBen = talentSJCBB;
                }
                // A death with no corpse returns here, before any tombstone, revive timer or slot
                // clearing.
                if (soldier.GetComponent<SoldierDeathInfoComp>().Type == DeathType.OtherKillNoCorpse)
                    return;
                // The tombstone appears CorpseTime + 1.5 seconds after the death, timed with
                // WaitForSeconds.
                CoroutineHelper.Start(waitHeroDeath(soldier.transform.localPosition,
                    GlobalConfig.SoldierConfigs[soldier.Config.SoldierType].CorpseTime + 1.5f));
                
                // Example: ReliveCd 30 and HeroDeathCD2 0.1 give 27. If the roll is below
                // HeroDeathCD.x and HeroDeathCD.y is 0.2, it becomes 27 × (1 − 0.2 − 0.1) = 18.9.
                // The result is then raised to at least MinRebirthsTime.
                float hreviveTime = GlobalConfig.HeroConfigs[soldier.Config.SoldierType].ReliveCd;
                hreviveTime *= 1 - _world.BattleTalentConfig.HeroDeathCD2;
                if (Random.Range(0f, 1f) < _world.BattleTalentConfig.HeroDeathCD.x)
                {
                    hreviveTime *= 1 - _world.BattleTalentConfig.HeroDeathCD.y
                        - _world.BattleTalentConfig.HeroDeathCD2;
                }
                // This is CorpseTime + 2, half a second past the tombstone delay; CorpseTime 3
                // gives a floor of 5 seconds. It is overwritten on each hero death and also bounds
                // the grave talent.
                MinRebirthsTime = GlobalConfig.SoldierConfigs[soldier.Config.SoldierType].CorpseTime + 1.5f + 0.5f;
                if (hreviveTime < MinRebirthsTime)
                    hreviveTime = MinRebirthsTime;
                Debug.Log($"[FG] 英雄复活时间:{hreviveTime}");
                // Stored as an absolute time so both rebirths and the grave talent compare it
                // directly with WorldTime.
                HeroReviveTime[soldier.Config.SoldierType] = _world.WorldTime + hreviveTime;
                // The coroutine reads _heroPoints[index] only after its wait. It therefore
                // respawns the hero at the death position written two lines below.
                CoroutineHelper.Start(rebirths(soldier.Config.SoldierType, index, _heroPoints[index]));
                
                Heros[index] = null;
                _heroPoints[index] = soldier.LocalPos;
                // Runs after the slot is cleared, so the Hero_Select that OperateCancel broadcasts
                // finds no live hero of this type in onHeroSelectCheck.
                if (soldier.Config.SoldierType == CurrectHeroName)
                {
                    OnCancelOperate?.Invoke();
                    OperateCancel();
                }
                // Plays the death voice line for the five listed hero types; other types play
                // nothing.
                switch (soldier.Config.SoldierType)
                {
					case "通乾宝局发财":
						MonoSingleton<AudioManagerSource>.I.PlayAsync("VO_Hero4_07");
						break;
					case "龙门客栈老板娘金镶玉":
						MonoSingleton<AudioManagerSource>.I.PlayAsync("VO_Hero3_07");
						break;
					case "黎朝使者万朔":
						MonoSingleton<AudioManagerSource>.I.PlayAsync("VO_Hero1_08");
						break;
					case "修仙者黎渊":
						MonoSingleton<AudioManagerSource>.I.PlayAsync("VO_Hero2_08");
						break;
					case "安西白首":
						MonoSingleton<AudioManagerSource>.I.PlayAsync("VO_Hero5_06");
						break;
					default:
						break;
				}
			}
        }

        /// <summary>
        /// Grave talent: when an Offensive soldier dies within HeroGraveCD.x of _heroPoints[0], the
        /// main hero's revive time moves HeroGraveCD.y earlier. _heroPoints[0] is slot 0's spawn or
        /// last death point, not its live position. Example: revive at 100, now 90, y 3, floor 5
        /// gives 100 − 90 − 3 = 7 ≥ 5, so it becomes 97. Looking up HeroReviveTime by MainHero
        /// needs the main hero to have been created.
        /// </summary>
        private void checkTalentHeroGraveCD(SoldierBase soldier)
        {
            if (_world.BattleTalentConfig.HeroGraveCD == default)
                return;
            if (_world.MainHero == null)
                return;
            if (soldier.Config.Faction != Faction.Offensive)
                return;
            if ((soldier.LocalPos - _heroPoints[0]).magnitude > _world.BattleTalentConfig.HeroGraveCD.x)
                return;
            if (HeroReviveTime[_world.MainHero] - _world.WorldTime - _world.BattleTalentConfig.HeroGraveCD.y < MinRebirthsTime)
                return;
            HeroReviveTime[_world.MainHero] -= _world.BattleTalentConfig.HeroGraveCD.y;
        }

        /// <summary>
        /// QueenHeart is read as (range, buff id, cap, stacks). Each soldier death within range
        /// world units of Heros[0] adds one buff and one stack until stacks reaches cap. Nothing
        /// happens while slot 0 is empty.
        /// </summary>
        private void checkTalentQueenHeart(SoldierBase soldier)
        {
            if (_world.BattleTalentConfig.QueenHeart == default)
                return;
            if (_world.MainHero == null)
                return;
            if (Heros[0] == null)
                return;
            Vector4 talentQueenHeart = _world.BattleTalentConfig.QueenHeart;
            if (talentQueenHeart.z <= talentQueenHeart.w)
                return;
            if ((soldier.transform.position - Heros[0].transform.position).magnitude > talentQueenHeart.x)
                return;
            talentQueenHeart.w ++;
            Heros[0].buffManager.AddFromTalent2((int)talentQueenHeart.y);
            _world.BattleTalentConfig.QueenHeart = talentQueenHeart;
        }


        /// <summary>
        /// Polls WorldTime every frame instead of waiting a fixed time, so a revive time lowered
        /// meanwhile by the grave talent takes effect. It respawns _heroNames[index] at
        /// _heroPoints[index] with createHero's setup, without growing the slot lists or touching
        /// HeroReviveTime.
        /// </summary>
        private IEnumerator rebirths(string soldierType, int index, Vector3 localPos)
        {
            while (_world.WorldTime < HeroReviveTime[soldierType])
            {
                yield return null;
            }
            string type = _heroNames[index];
            var soldierConfig = GlobalConfig.SoldierConfigs[type];

            SoldierBase soldierBase = SoldierBase.Create(_world.Terrain.transform);
            Heros[index] = soldierBase;
            Vector3 terrainPos = _heroPoints[index];

            soldierBase.TerrainPath = new List<Vector3>() { terrainPos };
            soldierBase.LocalPos = terrainPos;

            soldierBase.AnimState = SoldierAnimState.Idle;
            soldierBase.Rotate = SpineAnimUtil.V2R(Vector3.down);
            soldierBase.ResetConfig(GetHeroConfig(soldierConfig, _world.RecordDataIndex));
            setHeroTalent(soldierBase);
            setHeroWeapon(soldierBase);
            _world.BattleTalentConfig.HeroAddTalentBuff(soldierBase);
            // Reapplies the QueenHeart stacks to the new unit; first spawns through createHero
            // skip this step.
            setTalentQueenHeart(soldierBase);
            _world.Messenger.Broadcast(BattleWorldMsgID.Soldier_Create, soldierBase);

            // Only one tombstone object exists, so the revive of any hero hides it.
            HeroTombstone?.SetActive(false);

            switch (soldierBase.Config.SoldierType)
            {
                case "通乾宝局发财":
                    MonoSingleton<AudioManagerSource>.I.PlayAsync("VO_Hero4_10");
                    break;
                case "龙门客栈老板娘金镶玉":
                    MonoSingleton<AudioManagerSource>.I.PlayAsync("VO_Hero3_10");
                    break;
                case "黎朝使者万朔":
                    MonoSingleton<AudioManagerSource>.I.PlayAsync("VO_Hero1_11");
                    break;
                case "修仙者黎渊":
                    // For this type, re-enables the Spine graphic's child named shadow when it
                    // exists.
                    Transform shadow = soldierBase.SpineController.Graphic.transform.Find("shadow");
                    if (shadow != null)
                    {
                        shadow.gameObject.SetActive(true);
                    }
                    MonoSingleton<AudioManagerSource>.I.PlayAsync("VO_Hero2_11");
                    break;
                default:
                    break;
            }

            soldierBase.moveComponent?.SwitchMovingType(TerrainType.道路);
        }

        /// <summary>
        /// Adds the QueenHeart buff talentQueenHeart.z times, then sets HP to MaxHP after the buffs
        /// are in place.
        /// </summary>
        private void setTalentQueenHeart(SoldierBase soldier)
        {
            if (_world.BattleTalentConfig.QueenHeart == default)
                return;
            Vector4 talentQueenHeart = _world.BattleTalentConfig.QueenHeart;
            for (int i = 0; i < talentQueenHeart.z; i++)
            {
                soldier.buffManager.AddFromTalent2((int)talentQueenHeart.y);
            }
            soldier.HP = soldier.MaxHP;
        }

        /// <summary>
        /// Choosing a player skill drops the hero selection and invokes OnCancelOperate for its
        /// subscribers.
        /// </summary>
        private void onPlayerSkillSelect(object obj)
        {
            _world.Part<Hero>().CurrectHeroName = null;
            OnCancelOperate?.Invoke();
        }

        /// <summary>
        /// Toggles selection. The same key again deselects, fires OnCancelOperate and broadcasts
        /// SoldierInfo_Hide, which passes because the name is already null. A different key selects
        /// it and broadcasts PositionOperate_ShowPanel with this part as the IPositionOperate.
        /// </summary>
        private void onHeroSelect(object obj)
        {
            string heroKey = obj as string;
            if (heroKey == _world.Part<Hero>().CurrectHeroName)
            {
                _world.Part<Hero>().CurrectHeroName = null;
                OnCancelOperate?.Invoke();
                _world.Messenger.Broadcast(BattleWorldMsgID.SoldierInfo_Hide);
            }
            else
            {
                _world.Part<Hero>().CurrectHeroName = heroKey;
                _world.Messenger.Broadcast(BattleWorldMsgID.PositionOperate_ShowPanel, this);
            }
        }

        public override void LogicUpdate()
        {
            _partInput?.LogicUpdate();
            _partOutput?.LogicUpdate();
        }

        /// <summary>
        /// Names the panel HeroPanel before HeroInput is built, because HeroInput finds it by that
        /// name. If OnEnable ran while the helpers were still null, the Enabled check replays
        /// OnEnable for them.
        /// </summary>
        private async void loadPanel()
        {
            GameObject heroPanel = await Addressables.InstantiateAsync("Worlds/Battle/Hero/Panel", null).Task;
            heroPanel.name = "HeroPanel";
            heroPanel.SetActive(true);
            heroPanel.GetComponent<Canvas>().worldCamera = Camera.main;
            _partInput = new HeroInput(_world);
            _partOutput = new HeroOutput(_world);
            if (Enabled)
            {
                _partInput.OnEnable();
            _partOutput.OnEnable();
            }
        }

		/// <summary>
		/// Every hero is placed at the same start point, HeroStartPoints[Heros.Count] made
		/// terrain-local, which is index 0 while Heros is empty. The loop starts at 1, so
		/// SceneConfig.Heros[0] is not created here; MainHero takes slot 0.
		/// </summary>
		public void CreateHeros()
        {
            Debug.LogWarning("创建英雄");
            Vector3 farPoint = _world.Terrain.HeroStartPoints[Heros.Count].position - _world.Terrain.transform.position;
            createHero(_world.MainHero, farPoint);

            int heroLen = _world.SceneConfig.Heros == null ? 0 : _world.SceneConfig.Heros.Length;
            for (int i = 1; i < heroLen; i++)
            {
                createHero(_world.SceneConfig.Heros[i], farPoint);
            }
        }

        /// <summary>
        /// Appends to Heros, _heroNames and _heroPoints together so the slots stay aligned.
        /// HeroReviveTime.Add throws if the same heroName is created twice.
        /// </summary>
        private void createHero(string heroName, Vector3 localPos)
        {
            var soldierConfig = GlobalConfig.SoldierConfigs[heroName];

            SoldierBase soldierBase = SoldierBase.Create(_world.Terrain.transform);
            Heros.Add(soldierBase);
            HeroReviveTime.Add(heroName, 0);
            soldierBase.TerrainPath = new List<Vector3>() { localPos };
            soldierBase.LocalPos = localPos;
            _heroNames.Add(soldierConfig.SoldierType);
            _heroPoints.Add(localPos);

            soldierBase.AnimState = SoldierAnimState.Idle;
            soldierBase.Rotate = SpineAnimUtil.V2R(Vector3.down);
            soldierBase.MoveEndOffset = Vector3.zero;
            soldierBase.ResetConfig(GetHeroConfig(soldierConfig, _world.RecordDataIndex));
            setHeroTalent(soldierBase);
            setHeroWeapon(soldierBase);
            _world.BattleTalentConfig.HeroAddTalentBuff(soldierBase);
            _world.Messenger.Broadcast(BattleWorldMsgID.Soldier_Create, soldierBase);
            soldierBase.moveComponent?.SwitchMovingType(TerrainType.道路);
        }

        /// <summary>
        /// Reads the hero's record from the active save slot and scales the config by its level.
        /// </summary>
        public static SoldierConfig GetHeroConfig(SoldierConfig config, int recordDataIndex)
        {
            HeroRecord heroRecord = GameRecordDatas.RecordDatas.Records[recordDataIndex].GetHeroRecord(config.SoldierType);
            return GetHeroConfig(config, heroRecord);
        }

        /// <summary>
        /// Returns a scaled copy; the JSON round trip deep-copies config so the shared GlobalConfig
        /// entry is left unchanged. Level 1 adds nothing. Example: Level 4, Attack (5, 8) and Blood
        /// 20 give level 3, so FarPower and NearPower each gain (15, 24) and every BaseHP entry
        /// gains 60.
        /// </summary>
        public static SoldierConfig GetHeroConfig(SoldierConfig config, HeroRecord heroRecord)
        {
            int level = heroRecord.Level - 1;
            Vector2 addAtt = GlobalConfig.HeroConfigs[config.SoldierType].Attack;
            int addHp = GlobalConfig.HeroConfigs[config.SoldierType].Blood * level;
            SoldierConfig sConfig = JsonUtility.FromJson<SoldierConfig>(JsonUtility.ToJson(config));
            sConfig.FarPower += addAtt * level;
            sConfig.NearPower += addAtt * level;
            for (int i = 0; i < sConfig.BaseHP.Length; i++)
            {
                sConfig.BaseHP[i] += addHp;
            }
            return sConfig;
        }

        /// <summary>
        /// Strengthens the skill of each of the five talent branches by its saved points, looking
        /// up the branch's tier-1 config, so TalentTree needs at least five entries. It then adds
        /// the ShengJiaChongBiaoBen buff list once per stored count.
        /// </summary>
        private void setHeroTalent(SoldierBase soldierBase)
        {
            var config = soldierBase.Config;
            int[] talents = GameRecordDatas.RecordDatas.Records[_world.RecordDataIndex].GetHeroRecord(config.SoldierType).TalentTree;
            for (int i = 0; i < 5; i++)
            {
                SkillNames skillNames = GlobalConfig.GetHeroTalentConfig(config.SoldierType, i + 1, 1).Skill;
                int add = talents[i];
                if (add > 0)
                {
                    soldierBase.StrengthenSkill(skillNames, add);
                }
            }
            Vector2 talentSJCBB = _world.BattleTalentConfig.ShengJiaChongBiaoBen;
            for (int i = 0; i < talentSJCBB.y; i++)
            {
                foreach (var item in _world.BattleTalentConfig.ShengJiaChongBiaoBenBuffs)
                {
                    soldierBase.buffManager.AddFromTalent2(item);
                }
            }
            MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_War_12");
        }

        /// <summary>
        /// Adds every skill listed in the battle talent's HeroSkills to the hero's skill manager.
        /// </summary>
        private void setHeroWeapon(SoldierBase soldier)
        {
            foreach (var item in _world.BattleTalentConfig.HeroSkills)
            {
                soldier.skillManager.Add(item, 1);
            }
        }


        /// <summary>
        /// Story mode passes a SkeletonGraphic. The main hero spawns at its Resurrection bone,
        /// converted to terrain-local by subtracting the terrain's world position.
        /// </summary>
        private void onStoryModeCreateHero(object obj)
        {
            SkeletonGraphic skeletonGraphic = obj as SkeletonGraphic;
            Vector3 vector3 = SpineHelper.GetBonePoint(skeletonGraphic.Skeleton, "Resurrection")
                + skeletonGraphic.transform.position - _world.Terrain.transform.position;
            createHero(_world.MainHero, vector3);
        }

        #region 按键操作

        public PositionOperateId OperateId => PositionOperateId.HeroMove;
        public System.Action OnCancelOperate { get; set; }

        public Vector3 OriginPoint { get => Vector3.zero; }

        public float MovingRange { get => 0; }

        public TerrainType[] MovingArea { get => _movingArea; }

        /// <summary>
        /// Set in onSoldierDeath and 0 until the first hero death.
        /// </summary>
        public float MinRebirthsTime { get; private set; }

        /// <summary>
        /// Handles a pick inside the allowed area for the selected hero. A cast skill among the
        /// four named ones makes the pick do nothing. With JianZhen the hero is not moved and the
        /// point goes out as Hero_MoveSkillCast. Any other cast skill is stopped before
        /// ForciblyMove. Both paths then rebroadcast Hero_Select with the current name, which
        /// onHeroSelect treats as a repeat and so deselects.
        /// </summary>
        public void PositionOperate_InArea(Vector3 point)
		{
			if (CurrectHero.GetComponent<Soldier.SkillManager>().CurrentSkill != null)
			{
				if (CurrectHero.GetComponent<Soldier.SkillManager>().CurrentSkill.SkillCasted)
				{
					if (CurrectHero.GetComponent<Soldier.SkillManager>().CurrentSkill.name == "YiQiHuaSanQing" ||
						CurrectHero.GetComponent<Soldier.SkillManager>().CurrentSkill.name == "XuanYingNingShen" ||
						CurrectHero.GetComponent<Soldier.SkillManager>().CurrentSkill.name == "PianRenShenShou" ||
						CurrectHero.GetComponent<Soldier.SkillManager>().CurrentSkill.name == "TianJiangXiongShi")
					{
						return;
					}
				}
				if (CurrectHero.GetComponent<Soldier.SkillManager>().CurrentSkill.name == "JianZhen")
				{
					_world.Messenger.Broadcast(BattleWorldMsgID.Hero_Select, _world.Part<Hero>().CurrectHeroName);
					_world.Messenger.Broadcast(BattleWorldMsgID.Hero_MoveSkillCast, point);
					MonoSingleton<AudioManagerSource>.I.PlayAsync("VO_Hero2_01");
					return;
				}
				else if (CurrectHero.GetComponent<Soldier.SkillManager>().CurrentSkill.SkillCasted)
				{
					CurrectHero.GetComponent<Soldier.SkillManager>().CurrentSkill.StopSkill(false);
				}
			}
			CurrectHero.GetComponent<Soldier.MoveComponent>().ForciblyMove(point);

			switch (CurrectHero.Config.SoldierType)
			{
				case "通乾宝局发财":
					MonoSingleton<AudioManagerSource>.I.PlayAsync("VO_Hero4_01");
					break;
				case "龙门客栈老板娘金镶玉":
					MonoSingleton<AudioManagerSource>.I.PlayAsync("VO_Hero3_01");
					break;
				case "黎朝使者万朔":
					MonoSingleton<AudioManagerSource>.I.PlayAsync("VO_Hero1_01");
					break;
				case "修仙者黎渊":
					MonoSingleton<AudioManagerSource>.I.PlayAsync("VO_Hero2_01");
					break;
				case "安西白首":
					MonoSingleton<AudioManagerSource>.I.PlayAsync("VO_Hero5_01");
					break;
				default:
					break;
			}
			_world.Messenger.Broadcast(BattleWorldMsgID.Hero_Select, _world.Part<Hero>().CurrectHeroName);
			_world.Messenger.Broadcast(BattleWorldMsgID.Hero_MoveSkillCast, point);
		}

		/// <summary>
		/// A pick outside the area only plays a voice line chosen by hero type; the hero does not
		/// move.
		/// </summary>
		public void PositionOperate_OutArea(Vector3 point)
		{
			switch (CurrectHero.Config.SoldierType)
			{
				case "通乾宝局发财":
					MonoSingleton<AudioManagerSource>.I.PlayAsync("VO_Hero4_04");
					break;
				case "龙门客栈老板娘金镶玉":
					MonoSingleton<AudioManagerSource>.I.PlayAsync("VO_Hero3_05");
					break;
				case "黎朝使者万朔":
					MonoSingleton<AudioManagerSource>.I.PlayAsync("VO_Hero1_05");
					break;
				case "修仙者黎渊":
					MonoSingleton<AudioManagerSource>.I.PlayAsync("VO_Hero2_05");
					break;
				case "安西白首":
					MonoSingleton<AudioManagerSource>.I.PlayAsync("VO_Hero5_04");
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Broadcasting the current name makes onHeroSelect deselect it, provided onHeroSelectCheck
		/// lets the message through.
		/// </summary>
		public void OperateCancel()
		{
			_world.Messenger.Broadcast(BattleWorldMsgID.Hero_Select, _world.Part<Hero>().CurrectHeroName);
		}

		/// <summary>
		/// Tests the point's x and y against the selected hero's PolyNavAgent; z is not used.
		/// </summary>
		public bool CanMove(Vector3 point)
		{
			return !CurrectHero.GetComponent<PolyNavAgent>().IsCanMove(new Vector2(point.x, point.y));
        }

        #endregion

        #region 插眼

        /// <summary>
        /// One tombstone is shared by all heroes: created on first use, moved on each death and
        /// hidden on any revive.
        /// </summary>
        private GameObject HeroTombstone;


        private IEnumerator waitHeroDeath(Vector3 locPos, float stime)
        {
            yield return new WaitForSeconds(stime);
            CreateHeroTombstoneAsync(locPos);
        }

        /// <summary>
        /// Loads and instantiates the prefab under the terrain on the first call only; later calls
        /// just reposition and show it.
        /// </summary>
        private async Task CreateHeroTombstoneAsync(Vector3 locPos)
        {
            if (HeroTombstone == null)
            {
                HeroTombstone = Object.Instantiate(await _world.Part<DataManager>().GetPrefab(PrefabType.Bullet, "HeroTombstone"),
                    _world.Terrain.transform);
                HeroTombstone.GetComponent<Bullet.BulletDayNight>()?.Init();
            }
            HeroTombstone.transform.localPosition = locPos;
            HeroTombstone.SetActive(true);
        }

        #endregion
    }
}

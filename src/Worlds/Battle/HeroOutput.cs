/*
 * Runs the battle's hero panel: it finds the "HeroPanel" scene object, fills its button list from
 * the main hero and the scene's hero list, and keeps highlights, revive countdowns, HP bars and
 * experience bars in step with the battle. Enabling subscribes to four messenger messages and
 * shows the panel. Disabling unsubscribes, hides the panel and drops any pending countdowns. A
 * soldier death queues that hero's button and its full revive span in two parallel lists.
 * LogicUpdate drains those lists as each fill ratio reaches zero.
 */
using System.Collections.Generic;
using EVLARO;
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Worlds.GameMap;
using Debug = UnityEngine.Debug;

namespace Worlds.Battle
{
    public class HeroOutput : IPartOutput
    {
        private BattleWorld _world;
        private HeroPanelComps _comps;
        /// <summary>
        /// Parallel to _reviveTimes: index i in both lists describes the same countdown, so every
        /// add and remove must touch both.
        /// </summary>
        private List<HeroPanelItemComp> _downcountIcon = new List<HeroPanelItemComp>();
        /// <summary>
        /// Holds the revive span measured when the countdown began, which LogicUpdate uses as the
        /// denominator of the fill ratio.
        /// </summary>
        private List<float> _reviveTimes = new List<float>();

        public HeroOutput(BattleWorld world)
        {
            _world = world;
            // GameObject.Find only returns active objects, so the panel is looked up and filled
            // before it is hidden below.
            _comps = GameObject.Find("HeroPanel").GetComponent<HeroPanelComps>();

            createHeroIcon();

            //默认关闭 由mainPanel开启
            _comps.gameObject.SetActive(false);
        }

        public void Dispose()
        {
            // Releases the panel instance; _comps and _world are null afterwards, so no other
            // method may run after Dispose.
            Addressables.ReleaseInstance(_comps.gameObject);
            _comps = null;
            _world = null;
        }

        public void OnEnable()
        {
            addListener();

            onShow();
            // Re-syncs the highlight, since the current hero may have changed while no listener
            // was attached.
            ResetHeroSelect();
        }

        public void OnDisable()
        {
            removeListener();

            onHide();
            // Any hero still reviving gets no countdown after the next enable, because its overlay
            // is hidden and both lists are cleared.
            foreach (var item in _downcountIcon)
            {
                item.Downcount.gameObject.SetActive(false);
            }

            _downcountIcon.Clear();
            _reviveTimes.Clear();
        }

        private void addListener()
        {
            _world.Messenger.Add(BattleWorldMsgID.Hero_Select, onHeroSelect);
            _world.Messenger.Add(BattleWorldMsgID.PlayerSkill_Select, onPlayerSkillSelect, 10);
            _world.Messenger.Add(BattleWorldMsgID.Soldier_Death, onSoldierDeath);
            _world.Messenger.Add(BattleWorldMsgID.Hero_ExpStatistics, onHeroExp);
        }


        private void removeListener()
        {
            _world.Messenger.Remove(BattleWorldMsgID.Hero_Select, onHeroSelect);
            _world.Messenger.Remove(BattleWorldMsgID.PlayerSkill_Select, onPlayerSkillSelect);
            _world.Messenger.Remove(BattleWorldMsgID.Soldier_Death, onSoldierDeath);
            _world.Messenger.Remove(BattleWorldMsgID.Hero_ExpStatistics, onHeroExp);
        }

        private void onHeroExp(object obj)
        {
            var recordDatas = GameRecordDatas.RecordDatas;
            var record = recordDatas.Records[_world.RecordDataIndex];

            // A null payload counts as 1 experience; any other payload must be a boxed float, or
            // the unboxing cast throws. Example: payload 10 with Hero_Exp 0.2 adds 12.
            var exp = obj == null ? 1 : (float)obj;
            
            exp *= (1 + _world.BattleTalentConfig.Hero_Exp);
            // The score always goes to the main hero's record, whichever soldier produced the
            // message.
            record.GetHeroRecord(_world.MainHero).Score += exp;

            // Each item re-reads its record, and ResetExp may broadcast Hero_LevelUpdate as a
            // result.
            _comps.BtnList.Foreach(_comps.BtnList.childCount, (int idx, HeroPanelItemComp comp) => { comp.ResetExp(); });
        }

        private void onSoldierDeath(object obj)
        {
            var death = obj as SoldierBase;
            var heroName = death.Config.SoldierType;
            // Items are renamed to their SoldierType in Init, so this name lookup finds a hero's
            // button; soldiers without a button return here.
            if (!_comps.BtnList.Find(heroName))
                return;
            var btn = _comps.BtnList.Find(heroName).GetComponent<HeroPanelItemComp>();

            if (btn)
            {
                _downcountIcon.Add(btn);
                // Stores the time left at the moment of death. Example: revive at 130 and world
                // time 100 store 30.
                _reviveTimes.Add(_world.Part<Hero>().HeroReviveTime[heroName] - _world.WorldTime);
                btn.Downcount.gameObject.SetActive(true);
                btn.Select.gameObject.SetActive(false);
            }
        }

        private void onHide()
        {
            _comps.gameObject.SetActive(false);
        }

        private void onShow()
        {
            _comps.gameObject.SetActive(true);
        }


        private void onPlayerSkillSelect(object obj)
        {
            ResetHeroSelect();
        }

        private void onHeroSelect(object obj)
        {
            ResetHeroSelect();
        }

        public void ResetHeroSelect()
        {
            _comps.BtnList.Foreach(_comps.BtnList.childCount, (int idx, HeroPanelItemComp comp) =>
            {
                // Only the item whose SoldierType equals the Hero part's current hero stays
                // highlighted; every other item is switched off.
                comp.Select.SetActive(comp.SoldierType == _world.Part<Hero>().CurrectHeroName);
            });
        }

        private void createHeroIcon()
        {
            // Child 0 is both the main hero's item and the template that gets cloned when BtnList
            // has too few children.
            var prefab = _comps.BtnList.GetChild(0);
            var comp = prefab.GetComponent<HeroPanelItemComp>();
            comp.Init(GlobalConfig.SoldierConfigs[_world.MainHero], _world);

            var heros = _world.SceneConfig.Heros;
            // Starts at 1 and reads heros[i], so the first entry of SceneConfig.Heros (the main
            // hero's slot) is not shown again. A null Heros array compares false and skips the loop.
            for (int i = 1; i < heros?.Length; i++)
            {
                var tran = default(Transform);
                // Existing children are reused in order, and the template is cloned into BtnList
                // only after they run out.
                if (i < _comps.BtnList.childCount)
                {
                    tran = _comps.BtnList.GetChild(i);
                }
                else
                {
                    // The clone copies the already initialised main-hero item until its own Init
                    // below overwrites it.
                    tran = GameObject.Instantiate(prefab, _comps.BtnList);
                }

                tran.GetComponent<HeroPanelItemComp>().Init(GlobalConfig.SoldierConfigs[heros[i]], _world);
            }
        }

        public void LogicUpdate()
        {
            var count = _downcountIcon.Count;
            for (int i = 0; i < count; i++)
            {
                var remain = 0f;
                var downcount = _downcountIcon[i];
                // When the hero has no revive entry, remain stays 0 and the countdown ends on this
                // tick.
                if (_world.Part<Hero>().HeroReviveTime.ContainsKey(downcount.SoldierType))
                    remain = _world.Part<Hero>().HeroReviveTime[downcount.SoldierType] -
                             _world.WorldTime;

                // Example: span 30 with 12 seconds left gives 0.4.
                var amount = remain / _reviveTimes[i];
                downcount.Downcount.fillAmount = amount;

                // Stepping i and count back after RemoveAt keeps the entry that shifted into slot
                // i from being skipped.
                if (amount <= 0)
                {
                    downcount.Downcount.gameObject.SetActive(false);
                    _downcountIcon.RemoveAt(i);
                    _reviveTimes.RemoveAt(i);
                    i--;
                    count--;
                }
            }


            // HP bars for all items refresh every logic tick, whether or not any countdown is
            // running.
            _comps.BtnList.Foreach(_comps.BtnList.childCount, (int idx, HeroPanelItemComp comp) => { comp.ResetHP(); });
        }
    }
}

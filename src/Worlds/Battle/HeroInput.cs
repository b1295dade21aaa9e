/*
 * Reads player input for the hero panel. Clicking a panel button or pressing the configured
 * main-hero key finds the matching live hero and broadcasts SoldierInfo_ShowSoldier, which Hero
 * turns into Hero_Select.
 */
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Worlds.Battle
{
    public class HeroInput : IPartInput
    {
        private BattleWorld _world;
        private HeroPanelComps _comps;
		private KeyCode _mainHero_Key;

		public HeroInput(BattleWorld world)
        {
            _world = world;
            // Needs Hero.loadPanel to have instantiated and named the panel first. Enum.Parse
            // throws if the configured text is not a KeyCode name.
            _comps = GameObject.Find("HeroPanel").GetComponent<HeroPanelComps>();
            _mainHero_Key = (KeyCode)System.Enum.Parse(typeof(KeyCode), BattleWorld.GlobalConfig[BattleGlobalConfigKeys.MainHero_KeyCode].Text);
        }

        public void Dispose()
        {
            _world = null;
        }

        public void OnEnable()
        {
            addListener();
        }

        public void OnDisable()
        {
            removeListener();
        }

        private void addListener()
        {
            foreach (Transform item in _comps.BtnList)
            {
                Button btn = item.GetComponent<Button>();
                // Each button's GameObject name must equal a hero's SoldierType. A dead hero's
                // null slot matches nothing, so clicking its button does nothing.
                btn.onClick.AddListener(() =>
                {
                    SoldierBase soldierBase = _world.Part<Hero>().Heros.Find(h => { return h != null && h.Config.SoldierType ==  btn.name; });
                    if(soldierBase != null)
                    {
                        _world.Messenger.Broadcast(BattleWorldMsgID.SoldierInfo_ShowSoldier, soldierBase);
                    }
                });
            }
        }

        /// <summary>
        /// Clears every onClick listener on these buttons, not only the ones added above.
        /// </summary>
        private void removeListener()
        {
            foreach (var item in _comps.BtnList)
            {
                (item as Transform).GetComponent<Button>().onClick.RemoveAllListeners();
            }
        }

        public void LogicUpdate()
        {
            if (Input.GetKeyDown(_mainHero_Key))
            {
                SoldierBase soldierBase = _world.Part<Hero>().Heros.Find(h => { return h != null && h.Config.SoldierType == _world.MainHero; });
                if(soldierBase != null)
                {
                    _world.Messenger.Broadcast(BattleWorldMsgID.SoldierInfo_ShowSoldier, soldierBase);
                }
            }
        }
    }
}

/*
 * Controls one hero button on the hero panel. Init binds the button to a soldier config and that
 * hero's saved record, renames the GameObject so HeroOutput can find it by soldier type, and draws
 * the level and experience bar. HeroOutput calls ResetHP every logic tick and ResetExp after
 * experience gains. Both look up the live hero by soldier type and fall back to other values when
 * no live hero matches. Pointer enter and exit toggle the hover overlay.
 */
using EVLARO.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Worlds.GameMap;

namespace Worlds.Battle
{
    public class HeroPanelItemComp : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public string SoldierType { get; private set; }

        public Image Downcount;
        public Image HP;
        public Image Icon;
        public Image Exp;
        public GameObject Select;
        public GameObject Enter;
        public Text Lv;
        private BattleWorld _world;
        private HeroRecord heroRecord;

        /// <summary>
        /// This is the level last seen; ResetExp compares against it to detect level-ups.
        /// </summary>
        private int oldLevel;
        /// <summary>
        /// Caches the last computed experience fill, which is shown again while the hero is not on
        /// the field.
        /// </summary>
        private float lastHeroExpAmount;
        /// <summary>
        /// 初始化英雄面板按键
        /// </summary>
        /// <param name="config"></param>
        /// <param name="world"></param>
        public void Init(SoldierConfig config, BattleWorld world)
        {
            _world = world;

            SoldierType = config.SoldierType;
            // HeroOutput depends on this rename for its BtnList.Find lookups.
            name = SoldierType;

            Enter.SetActive(false);
            Select.SetActive(false);

            Downcount.gameObject.SetActive(false);
            HP.fillAmount = 1;

            var iconName = config.Icon;
            AddressablesHelper.SetSpritePath(Icon, $"ArtResources/Icons/{iconName}.png");

            var gameRecord = GameRecordDatas.RecordDatas.Records[_world.RecordDataIndex];
            heroRecord = gameRecord.GetHeroRecord(config.SoldierType);
            oldLevel = heroRecord.Level;

            this.Lv.text = heroRecord.Level.ToString();
            resetExpUI(heroRecord);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            Enter.SetActive(true);
        }


        public void OnPointerExit(PointerEventData eventData)
        {
            Enter.SetActive(false);
        }

        public void ResetHP()
        {
            // If Init has not run yet, _world is null and the method does nothing.
            if (_world == null)
                return;

            var hero = _world.Part<Hero>().Heros.Find((h) => { return h != null && h.Config.SoldierType == SoldierType; });

            if (hero)
            {
                var maxHp = hero.MaxHP;
                var hp = hero.HP;

                // The float cast keeps the division from being integer division. Example: 45 of 60
                // HP gives 0.75.
                HP.fillAmount = (float)hp / maxHp;
            }
            else
            {
                HP.fillAmount = 0;
            }
        }

        public void ResetExp()
        {
            if (_world == null)
                return;

            var hero = _world.Part<Hero>().Heros.Find((h) => { return h != null && h.Config.SoldierType == SoldierType; });

            if (hero)
            {
                this.Lv.text = heroRecord.Level.ToString();
                resetExpUI(heroRecord);
            }
            else
            {
                // With no live hero, the cached fill is reused and the level text is left as it
                // was.
                Exp.fillAmount = lastHeroExpAmount;
            }

            if (oldLevel < heroRecord.Level)
            {
                oldLevel = heroRecord.Level;

                // oldLevel is updated before the broadcast, so a jump of several levels broadcasts
                // once; the payload is whatever Find returned.
                _world.Messenger.Broadcast(BattleWorldMsgID.Hero_LevelUpdate, hero);
            }
        }

        private void resetExpUI(HeroRecord heroRecord)
        {
            // When the level equals the number of Score2Level entries, the bar is drawn full.
            int maxLv = heroRecord.Score2Level.Length;
            
            // 满级 
            if (heroRecord.Level == maxLv) 
            {
                Exp.fillAmount = 1;
                return;
            }
            // Level must be at least 1 here. Example: Level 2 with Score2Level[1] = 250 and
            // LvScore 50 gives 0.2.
            lastHeroExpAmount = ((float)heroRecord.LvScore) / heroRecord.Score2Level[heroRecord.Level -1];
            Exp.fillAmount = lastHeroExpAmount;
        }
    }
}

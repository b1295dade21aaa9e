/*
 * Drives one talent cell in the hero hall. Init stores state, index, config and world, and then
 * resetUI redraws from _state and hover. State 0 greys the star count and shows the unusable mark,
 * 1 hides the point box, and only 2 shows the hover frame and accepts clicks. Hovering broadcasts
 * enter and exit with the cell itself. A click in state 2 plays a sound and broadcasts the config.
 */
using EVLARO.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Worlds.GameMap
{
    [RequireComponent(typeof(Button))]
    public class HeroHallItemComp : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        [SerializeField]
        Button _btn = null;

        [SerializeField] 
        Image _img = null;
        [SerializeField]
        GameObject _mouseEnter = null;

        [SerializeField]
        Transform _select = null;

        [SerializeField]
        GameObject _pointBox = null;

        [SerializeField]
        Text _starText = null;
        [SerializeField] 
        GameObject _noUse = null;
        int _state;
        bool _isEnter;
        GameMapWorld _world;
        public int Index;
        public HeroTalentConfig Config;

        void Awake()
        {

        }

        public void Init(int state, int index,HeroTalentConfig config, GameMapWorld world)
        {
            Index = index;
            Config = config;
            _world = world;
            _state = state;
            _img.SetSpritePath($"Worlds/GameMap/HeroHallPanelPart/HeroSkill/"+config.SkillIcon+".png");
            _starText.text = config.Stars.ToString();
            resetUI();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Pointer events can arrive before Init, when there is no world to broadcast to yet.
            if (_world == null)
                return;
            _isEnter = true;
            resetUI();
            _world.Messenger.Broadcast(GameMapWorldMsgID.PointerEnterHeroItem, this);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _isEnter = false;
            resetUI();
            _world.Messenger.Broadcast(GameMapWorldMsgID.PointerExitTHeroItem, this);
        }

        private void resetUI()
        {
            if (_state == 0)
            {
                _starText.color = Color.gray;
            }
            else
            {
                _starText.color = StringHelper.ToColor("#B4FF52FF");
            }

            _noUse.SetActive(_state == 0);

            for (int i = 0; i < _select.childCount; i++)
            {
                // Lights the first Index - 1 children of _select, so Index 3 shows children 0 and
                // 1 and Index 1 shows none.
                _select.GetChild(i).gameObject.SetActive( i < (Index - 1));
            }

            _mouseEnter.SetActive(_isEnter && _state == 2);

            _pointBox.SetActive(_state!=1);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (_state == 2)
            {
                MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_UI_05");
                // HeroHallPanelPart handles this by setting slot ID - 1 of the hero's talent tree
                // to this config's Index.
                _world.Messenger.Broadcast(GameMapWorldMsgID.ClickHeroItem, Config);
            }
        }
    }
}

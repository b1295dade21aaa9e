/*
 * Shows one talent cell. Init stores the config and a state code, fills the icon, star count,
 * title and description, then resetUI turns the overlays on or off from that state.
 */
using UnityEngine;
using UnityEngine.UI;
using Worlds.GameMap;
using EVLARO.Core;

namespace Worlds.GameMap
{
    [RequireComponent(typeof(Button))]
    public class TalentItemComp : MonoBehaviour
    {

        [SerializeField] Button _btn;
        /// <summary>
        /// 主特效
        /// </summary>
        [SerializeField] Image _icon;
        /// <summary>
        /// 鼠标点击灰色特效
        /// </summary>
        [SerializeField] GameObject _mouseEnter;
        /// <summary>
        /// 置灰遮罩
        /// </summary>
        [SerializeField] GameObject _black;
        /// <summary>
        /// 格子左下角星星
        /// </summary>
        [SerializeField] GameObject _starBox;
        /// <summary>
        /// 右上角 完成特效
        /// </summary>
        [SerializeField] GameObject _finishText;
        [SerializeField] Text _descText;
        [SerializeField] Text _titleText;
        /// <summary>
        /// 左下角数字
        /// </summary>
        [SerializeField] Text _starText;

        
        /// <summary>
        /// 0 shows the grey mask, 1 shows the finished marker and hides the star box, and 2 shows
        /// the mouse-enter highlight; any other value shows only the star box.
        /// </summary>
        int _state;
        public TalentConfig Config;

        private void Awake()
        {
            // Overwrites the serialized _btn with the Button that RequireComponent guarantees.
            _btn = GetComponent<Button>();
        }

        public void Init(string spritePath, int state,TalentConfig config)
        {
            this.Config = config;
            this._state = state;
            _icon.SetSpritePath(spritePath);
            _starText.text = config.Stars.ToString();
            _titleText.text = config.Name.ToCL();
            _descText.text = config.Detail.ToCL();

            // Must run after _state is assigned, since resetUI reads it.
            resetUI();
        }
        void resetUI()
        {
            _black.SetActive(_state == 0);
            _mouseEnter.SetActive(_state == 2);
            _starBox.SetActive(_state != 1);
            _finishText.SetActive(_state == 1);
        }
    }
}

/*
 * A battle UI item that shows one operation for the tower being operated on, and keeps that item's
 * pips, price, colours and sprite current. Init caches the child widgets: the "select" highlight,
 * and the "price" box with its text at child 0 and its icon at child 2. It then stores the config
 * and the target, and resetUI redraws the item from them on every frame. Pointer events either go
 * back to the IBuildOperate target or are broadcast on the world messenger, where
 * BuildOperateOutput shows the range ring and tips. Init must run before any pointer event,
 * because the handlers read the fields it sets.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using EVLARO.Core;
using EVLARO.Play;
namespace Worlds.Battle
{
    public class BuildOperateItemComp : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        [SerializeField] BuildOperateConfig _itemData;
        IBuildOperate _buildOperate;
        BattleWorld _world;

        Button _btn;

        Image _img;
        Image _select;
        Text _price_Text;
        GameObject _price_icon;
        GameObject _priceBox;
        /// <summary>
        /// Set by resetUI from GeneralTowerBehaviour.GetBuildLock and read by the click and enter
        /// handlers.
        /// </summary>
        bool _buildLock;

        /// <summary>
        /// Price for the current strengthen level, recomputed on every redraw.
        /// </summary>
        int _price;

        /// <summary>
        /// Called each time the panel is shown, so one pooled item can be rebound to a different
        /// config and target.
        /// </summary>
        public void Init(BuildOperateConfig itemData, IBuildOperate buildOperate)
        {
            _btn = GetComponent<Button>();

            _img = GetComponent<Image>();
            _select = transform.Find("select").GetComponent<Image>();
            _select.gameObject.SetActive(false);

            _priceBox = transform.Find("price").gameObject;
            _price_Text = _priceBox.transform.GetChild(0).GetComponent<Text>();
            _price_icon = _priceBox.transform.GetChild(2).gameObject;

            // This is null when the current world is not a BattleWorld.
            _world = WorldBase.Current as BattleWorld;

            _itemData = itemData;
            _buildOperate = buildOperate;
            resetUI();
        }
        /// <summary>
        /// Redrawing every frame lets changes made elsewhere, such as the strengthen level or
        /// ItemActive, show up without an explicit refresh.
        /// </summary>
        private void Update()
        {
            resetUI();
        }
        void resetUI()
        {
            // Nothing is drawn until Init has supplied both the config and the target.
            if (_itemData == null || _buildOperate == null)
            {
                return;
            }
            int strengthenLevel = _buildOperate.GetStrengthen(_itemData);//当前炮塔的强化等级
        BattleWorldMsgID operateID = _itemData.OperateID;
            // Children p1 to p3 act as pips for the strengthen level; at level 2, p1 and p2 are
            // shown and p3 is hidden.
            for (int i = 0; i < 3; i++)
            {
                transform.Find("p" + (i + 1)).gameObject.SetActive(i < strengthenLevel);
            }

            // At or past the last priced level (level 3 with a Price length of 3), the method
            // returns and leaves the price, lock and sprites from the previous draw.
            if (strengthenLevel >= _itemData.Price.Length)
            {
                return;
            }

            _price = GeneralTowerBehaviour.GetPrice(strengthenLevel, _itemData, _world);
            _buildLock = GeneralTowerBehaviour.GetBuildLock(_itemData, _world);


            Sprite active = _world.Part<DataManager>().GetBuildOperateSprite(_itemData.LvUp_Icon);
            Sprite gray = _itemData.LvUp_Disicon == null ? null : _world.Part<DataManager>().GetBuildOperateSprite(_itemData.LvUp_Disicon);
            _select.sprite = _itemData.LvUp_Select == null ? null : _world.Part<DataManager>().GetBuildOperateSprite(_itemData.LvUp_Select);
            Sprite lockedsp = _world.Part<DataManager>().GetBuildOperateSprite("lock");
            // The price box shows only when the price is positive and the item is not locked.
            if (_price > 0 && !_buildLock)
            {
                _priceBox.SetActive(true);
            }
            else
            {
                _priceBox.SetActive(false);
            }
            // Sell displays the target's SellPice instead of the level price.
            if (operateID == BattleWorldMsgID.BuildOperate_BuilderSell)
            {
                _price_Text.text = _buildOperate.SellPice.ToString();
            }
            else
            {
                _price_Text.text = _price.ToString();
            }
            // Active items get yellow price text and the price icon; inactive items get muted text
            // and no icon.
            _price_Text.color = _buildOperate.ItemActive(_itemData) ? new Color32(241, 241, 4, 255) : new Color32(190, 177, 157, 255);
            _price_icon.SetActive(_buildOperate.ItemActive(_itemData));
            // The lock sprite takes priority over the active and gray sprites.
            if (_buildLock)
            {
                _img.sprite = lockedsp;
            }
            else
            {
                if (!_buildOperate.ItemActive(_itemData))//不可操作
                {
                    _img.sprite = gray;
                }
                else
                {
                    _img.sprite = active;
                }
            }
        }
        public void OnPointerClick(PointerEventData eventData)
        {
            // Clicking a locked item closes the whole panel; an unlocked item is forwarded only
            // when ItemActive allows it.
            if (_buildLock)
            {
                _world.Messenger.Broadcast(BattleWorldMsgID.BuildOperate_HidePanel, null);
                return;
            }
            if (_buildOperate.ItemActive(_itemData))//可以操作响应btn
            {
                _buildOperate.OnBuildOperate(_itemData);
            }
        }
        public void OnPointerEnter(PointerEventData eventData)
        {
            // The highlight is skipped when locked, but EnterItem is still broadcast; onEnterItem
            // in BuildOperateOutput checks the lock itself.
            if(!_buildLock) _select.gameObject.SetActive(true);
            _world.Messenger.Broadcast(BattleWorldMsgID.BuildOperate_EnterItem, _itemData);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Exit always clears the highlight and tells listeners to drop the hover visuals.
            _select.gameObject.SetActive(false);
            _world.Messenger.Broadcast(BattleWorldMsgID.BuildOperate_ExitItem, null);
        }

    }
}

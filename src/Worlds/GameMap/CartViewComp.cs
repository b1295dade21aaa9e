/*
 * Fills the cart detail view from a CartConfig: the name and detail go through MultiLanguage.ToCL,
 * the counts are shown as plain numbers, and the icon path is built from the level.
 */
using EVLARO.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Worlds.GameMap {
    public class CartViewComp: MonoBehaviour {
        public Text tName;
        public Text tGoods;
        public Text tGuardCount;
        public Text tContent;
        public Image Icon;

        public void Init(CartConfig cartConfig) {
            tName.text = MultiLanguage.ToCL(cartConfig.Name);
            // With CartLevel 2 the sprite path is ArtResources/Cart/Cart_1_2.png.
            AddressablesHelper.SetSpritePath(Icon, $"ArtResources/Cart/Cart_1_{cartConfig.CartLevel}.png");
            tGoods.text = cartConfig.Goods.ToString();
            tGuardCount.text = cartConfig.GuardCount.ToString();
            tContent.text = MultiLanguage.ToCL(cartConfig.Detail);
        }
    }
}

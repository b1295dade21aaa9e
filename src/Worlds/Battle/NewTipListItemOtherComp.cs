/*
 * List item with an icon that accepts pointer clicks but takes no action on them.
 */
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Worlds.Battle
{
	public class NewTipListItemOtherComp : MonoBehaviour, IPointerClickHandler
    {
        public UnityEngine.UI.Image Icon;

        public void OnPointerClick(PointerEventData eventData)
        {
        }
    }
}

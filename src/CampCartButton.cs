/*
 * Shows the assigned outline object while the pointer is over this UI element and hides it when
 * the pointer leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CampCartButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public GameObject OutLine;

    public void OnPointerEnter(PointerEventData eventData)
    {
        OutLine.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        OutLine.SetActive(false);
    }
}

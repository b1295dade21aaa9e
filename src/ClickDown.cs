/*
 * Shrinks the object to 90% scale while a pointer is held down on it, and restores unit scale when
 * the pointer is released.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickDown : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{

    public void OnPointerDown(PointerEventData eventData)
    {
        transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
    }


    public void OnPointerUp(PointerEventData eventData)
    {
        transform.localScale = Vector3.one;
    }
}

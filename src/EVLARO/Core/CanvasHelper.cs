/*
 * Collects UI raycast hits at the mouse pointer by building a pointer event at Input.mousePosition
 * and passing it to the current EventSystem.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EVLARO.Core
{
    public static class CanvasHelper
    {
        /// <summary>
        /// Everything the current EventSystem's raycasters hit under the mouse, nearest first.
        /// </summary>
        public static List<RaycastResult> GetRaycastResults()
        {
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem eventSystem = EventSystem.current;
            // Without an EventSystem there is nothing to cast against, so the caller gets an empty
            // list, not null.
            if (eventSystem == null)
            {
                return results;
            }
            PointerEventData pointer = new PointerEventData(eventSystem);
            pointer.position = Input.mousePosition;
            eventSystem.RaycastAll(pointer, results);
            return results;
        }
    }
}

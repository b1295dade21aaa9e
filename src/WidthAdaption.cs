/*
 * Caps this RectTransform's width at 2560 while matching its parent's height, and sets each mask
 * transform to half of the leftover width, rerunning on Start and on every OnGUI call.
 */
using UnityEngine;
using System.Collections.Generic;
using EVLARO.Core;

public class WidthAdaption : MonoBehaviour
{
    public Vector2 CanvasSize;
    public List<Transform> mask = new List<Transform>();
    private void Start()
    {
        Refresh();
    }

    private void OnGUI()
    {
        Refresh();
    }

    private void Refresh()
    {
        CanvasSize = transform.parent.transform.AsRT().sizeDelta;
        float maxwidth = CanvasSize.x > 2560 ? 2560 : CanvasSize.x;
        transform.AsRT().sizeDelta = new Vector2(maxwidth, CanvasSize.y);

        //黑边
        if (mask.Count <= 0)return;
        foreach (Transform trans in mask)
        {
            Vector2 ChildSize = trans.AsRT().sizeDelta;
            // E.g. a 3000-wide parent gives a width of 2560 and masks of 220 each; a parent at or
            // under 2560 gives masks of 0.
            trans.AsRT().sizeDelta = new Vector2((CanvasSize.x - maxwidth)/2,ChildSize.y);
        }
    }
}

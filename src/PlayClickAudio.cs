/*
 * Plays a click sound through the shared audio source when this UI element is clicked and
 * isClickAudio is set; the enter settings are not read anywhere in this class.
 */
using EVLARO.Core;
using UnityEngine;
using UnityEngine.EventSystems;

public class PlayClickAudio : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler
{
    [Header("是否启用鼠标点击音效")]
    public bool isClickAudio = true;
    [Header("鼠标点击音效Id")]
    public string ID = "SFX_UI_02";
    [Header("是否启用鼠标经过音效")]
    public bool isEnterAudio = true;
    [Header("鼠标经过音效Id")]
    public string EnterId = "SFX_UI_03";

    void Start()
    {
        // The click ID is checked only once, at start.
        if (ID == "")
            Debug.LogError("AudioID不能为空 name=" + name);
    }

    /// <summary>
    /// Needs an EventSystem in the scene and a raycast target on this object for the click to
    /// arrive.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (isClickAudio)
        {
            AudioManagerSource.I.PlayAsync(ID);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
    }
}

/*
 * Sets the hardware cursor from m_cursorTex. In Update, keys A, S, D, F, G and H each select a
 * MouseMode, and ChangeMouseTag uses that mode's integer value as the array index, so the array
 * needs an entry at every such value.
 */
using UnityEngine;

/// <summary>
/// 光标贴图
/// </summary>
public class MouseTool : MonoBehaviour
{
    private Vector2 hotSpot = Vector2.zero;      //用于修改图片的坐标点
    CursorMode cursorMode = CursorMode.Auto;  //切换光标的模式

    /// <summary>
    /// 光标贴图
    /// </summary>
    [Header("光标贴图")] public Texture2D[] m_cursorTex;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.A)) //正常鼠标
        {
            ChangeMouseTag(MouseMode.None);
        }
        if (Input.GetKeyDown(KeyCode.S))
        {
            ChangeMouseTag(MouseMode.BtnLDown);
        }
        if (Input.GetKeyDown(KeyCode.D))
        {
            ChangeMouseTag(MouseMode.BtnRDown);
        }
        if (Input.GetKeyDown(KeyCode.F))
        {
            ChangeMouseTag(MouseMode.Skill_FireRain);
        }
        if (Input.GetKeyDown(KeyCode.G))
        {
            ChangeMouseTag(MouseMode.Skill_Support);
        }
        if (Input.GetKeyDown(KeyCode.H))
        {
            ChangeMouseTag(MouseMode.NotEnter);
        }
    }

    /// <summary>
    /// 切换鼠标图片
    /// </summary>
    /// <param name="mouseMode"></param>
    public void ChangeMouseTag(MouseMode mouseMode)
    {
        /*用于修改图片的坐标点
         如果不设置，默认图片左上角坐标为指针位置
         设置后，图片会偏移一定位置，例如鼠标是一个指着的形状，那么在设置过后，图片中心会变为指针位置
         在Vector2()里面设置X，Y坐标即可
         */
        hotSpot = new Vector2(m_cursorTex[(int)mouseMode].width / 2, m_cursorTex[(int)mouseMode].height / 2);
        // Width and height are ints, so the halving truncates: a 33×33 texture gets hotspot (16,
        // 16), centring the image on the pointer.
        Cursor.SetCursor(m_cursorTex[(int)mouseMode], hotSpot, cursorMode);
    }
}

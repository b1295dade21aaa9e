/*
 * Renders this object's camera into an offscreen texture of the configured size, reads the pixels
 * back and writes them to m_strImagePath as a PNG. It runs from the component's context menu. The
 * camera's target texture and the active render texture are switched for the readback and restored
 * afterwards.
 */
using System.Collections;
using System.IO;
using UnityEngine;
public class SaveCameraRenderToPng : MonoBehaviour
{
    [Header("图片的横宽")]
    public int m_nWidth = 8192;
    [Header("图片的竖高")]
    public int m_nHeight = 8192;
    [Header("图片保存的位置")]
    public string m_strImagePath = "D://hello123.png";

    [ContextMenu("截摄像机信息")]
    public void 截摄像机信息()
    {
        // Does nothing when there is no Camera on this object.
        var camera = GetComponent<Camera>();
        if (camera != null)
        {
            StartCoroutine(SavePng(camera));
        }
    }

    IEnumerator SavePng(Camera camera)
    {
        // 渲染图片
        RenderTexture rt = RenderTexture.GetTemporary(m_nWidth, m_nHeight, 24);
        camera.targetTexture = rt;
        // Draws into rt straight away, without waiting for the normal frame render.
        camera.Render();

        RenderTexture currentActiveRT = RenderTexture.active;
        // ReadPixels copies from the active render texture, so rt has to be active here; the
        // previous one is kept so it can be restored.
        RenderTexture.active = rt;

        Rect rect = new Rect(0, 0, m_nWidth, m_nHeight);
        // 在 RenderTexture 中获取/读取像素
        Texture2D screenShot = new Texture2D(m_nWidth, m_nHeight, TextureFormat.RGBA32, false);
        screenShot.ReadPixels(rect, 0, 0);
        screenShot.Apply();

        // 重置相关参数，以使用camera继续在屏幕上显示
        if (Application.isPlaying)
        {
            // Waits only in play mode, because in edit mode the coroutine is not resumed after a
            // yield.
            yield return new WaitForEndOfFrame();
        }
        camera.targetTexture = null;
        RenderTexture.active = currentActiveRT;

        // 将图片保存至指定路径
        byte[] bytes = screenShot.EncodeToPNG();

        File.WriteAllBytes(m_strImagePath, bytes);
        RenderTexture.ReleaseTemporary(rt);

        // 摧毁创建的对象，以防内存泄漏
        if (Application.isPlaying)
        {
            Destroy(screenShot);
        }
        else
        {
            // Destroy cannot be used outside play mode, so DestroyImmediate is used instead.
            DestroyImmediate(screenShot);
        }
        Debug.Log("截屏成功");
    }

}

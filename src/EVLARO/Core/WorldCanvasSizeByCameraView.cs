/*
 * Puts the Canvas in world space and, once a worldCamera is assigned, sizes it to the camera's
 * orthographic view at the screen's aspect. This reruns on every enable, waiting frame by frame
 * for the camera.
 */
using UnityEngine;
namespace EVLARO.Core
{
    //用来限制UGUI的大小，和相机视野大小一致
    [RequireComponent(typeof(Canvas))]
    public class WorldCanvasSizeByCameraView : MonoBehaviour
    {
        void OnEnable()
        {
            StartCoroutine(initCanvasSize());
        }
        System.Collections.IEnumerator initCanvasSize()
        {
            Canvas canvas = GetComponent<Canvas>();
            canvas.renderMode = RenderMode.WorldSpace;
            while (canvas.worldCamera == null)
            {
                yield return null;
            }
            float screenH = Screen.width;
            float screenV = Screen.height;
            RectTransform rt = transform.AsRT();
            // orthographicSize is half the view height: size 5 on a 1920x1080 screen gives height
            // 10 and width 1920 * 10 / 1080 ≈ 17.78.
            Vector2 rtSize = new Vector2(0, canvas.worldCamera.orthographicSize * 2.0f);
            rtSize.x = screenH * rtSize.y / screenV;
            rt.sizeDelta = rtSize;
        }
    }
}

/*
 * Reads W, A, S and D in each LateUpdate and passes the summed direction, scaled to unit length,
 * to the OnMove subscribers.
 */
using UnityEngine;

namespace EVLARO.Play
{
    /// <summary>
    /// wasd方向键移动
    /// </summary>
    public class KeyboardMoveCtrl : MonoBehaviour
    {
        public System.Action<Vector2> OnMove;

        private void LateUpdate()
        {
            Vector2 inputDir = Vector2.zero;

            if (Input.GetKey(KeyCode.W)) //前
            {
                inputDir += Vector2.up;
            }
            if (Input.GetKey(KeyCode.S)) //后
            {
                inputDir += Vector2.down;
            }
            if (Input.GetKey(KeyCode.A)) //左
            {
                inputDir += Vector2.left;
            }
            if (Input.GetKey(KeyCode.D)) //右
            {
                inputDir += Vector2.right;
            }

            // Opposite keys cancel: W with S gives zero and no callback, while W with D gives
            // about (0.71, 0.71).
            if (inputDir != Vector2.zero)
            {
                OnMove?.Invoke(inputDir.normalized);
            }
        }
    }
}

/*
 * Story step that glides an orthographic camera toward a point inside a bounding rectangle while
 * resizing it over MoveTime seconds. OnEnable starts the coroutine, which steps position and size
 * each frame and keeps the view inside the rectangle. It then snaps to the end values and clears
 * _moveEnd, so MoveNext turns false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle
{

    public class StoryModeCameraMoveComp : MonoBehaviour, IStoryModeItem
    {
        public Camera TargetCamera;
        public Vector2 RectSize;
        public Vector2 RectCenter;

        public object Current => null;

        private bool _moveEnd = true;

        public float MoveTime;
        public float EndSize;
        public Vector2 EndPivot;

        public bool MoveNext()
        {
            return _moveEnd;
        }

        public void Reset()
        {
        }

        void OnEnable()
        {
            StartCoroutine(moveAndSize());
        }

        void OnDisable()
        {
        }

        private static Vector2 getCameraSize(float size)
        {
            // orthographicSize is half the view height, and the width follows the screen aspect;
            // size 5 on 1920×1080 gives a view 10 high and about 17.8 wide.
            float cameraH = size * 2;
            return new Vector2(Screen.width * cameraH / Screen.height, cameraH);
        }

        IEnumerator moveAndSize()
        {
            // Caps the end size so the view height fits the rectangle height; the width is not
            // capped.
            if (EndSize * 2 > RectSize.y)
            {
                EndSize = RectSize.y / 2;
            }

            EndPivot.x = Mathf.Clamp01(EndPivot.x);
            EndPivot.y = Mathf.Clamp01(EndPivot.y);

            // Pivot (0.5, 0.5) aims at the centre and (1, 0.5) at the right edge: with RectSize
            // (20, 10) and centre (0, 0) that is (10, 0), which outcheck then pulls inward.
            Vector2 endPoint = new Vector2(RectSize.x * (EndPivot.x - 0.5f), RectSize.y * (EndPivot.y - 0.5f)) + RectCenter;

            float timeLeft = MoveTime;
            float cameraSize = TargetCamera.orthographicSize;
            Vector2 pos = TargetCamera.transform.position;
            var cameraPosZ = TargetCamera.transform.position.z;
            // A MoveTime of zero or less skips the loop and snaps straight to the end.
            while (timeLeft > 0f)
            {
                yield return new WaitForEndOfFrame();
                var dt = Time.deltaTime;
                if (dt > timeLeft)
                {
                    dt = timeLeft;
                }
                // Moves by dt/timeLeft of the remaining gap, which gives constant speed: a gap of
                // 10 with 2 s left and dt 0.5 moves 2.5, leaving 7.5 over 1.5 s at the same rate.
                // Capping dt at timeLeft makes the last step close the gap.
                pos += (endPoint - pos) / timeLeft * dt;
                cameraSize += (EndSize - cameraSize) / timeLeft * dt;

                outcheck(RectSize, RectCenter, cameraSize, ref pos);

                TargetCamera.orthographicSize = cameraSize;
                TargetCamera.transform.position = new Vector3(pos.x, pos.y, cameraPosZ);
                timeLeft -= dt;
            }
            cameraSize = EndSize;
            pos = endPoint;

            outcheck(RectSize, RectCenter, cameraSize, ref pos);

            TargetCamera.orthographicSize = cameraSize;
            TargetCamera.transform.position = new Vector3(pos.x, pos.y, cameraPosZ);
            _moveEnd = false;
        }

        /// <summary>
        /// Shifts the camera so each edge of its view lies inside the rectangle. Top is corrected
        /// before bottom and left before right, so when the view is larger than the rectangle on an
        /// axis, the later bottom or right correction decides the position.
        /// </summary>
        private static void outcheck(Vector2 rectSize, Vector2 rectCenter, float camerasize, ref Vector2 cameraPos)
        {
            var csize = getCameraSize(camerasize);
            var limitTop = rectCenter.y + rectSize.y / 2;
            var limitBotton = rectCenter.y - rectSize.y / 2;
            var limitLeft = rectCenter.x - rectSize.x / 2;
            var limitRight = rectCenter.x + rectSize.x / 2;

            float camh = cameraPos.y + csize.y / 2;
            float camb = cameraPos.y - csize.y / 2;
            float caml = cameraPos.x - csize.x / 2;
            float camr = cameraPos.x + csize.x / 2;
            if (camh > limitTop)//当摄像机顶部边缘超出限制时距超出距离
            {
                cameraPos.y -= camh - limitTop;
            }
            if (camb < limitBotton)//当摄像机底部边缘超出限制时距超出距离
            {
                cameraPos.y -= camb - limitBotton;
            }
            if (caml < limitLeft)//当摄像机左侧边缘超出限制时距超出距离
            {
                cameraPos.x -= caml - limitLeft;
            }
            if (camr > limitRight)//当摄像机右侧边缘超出限制时距超出距离
            {
                cameraPos.x -= camr - limitRight;
            }
        }
    }
}

/*
 * Smooths mouse look. Deltas build up in an accumulator, and each frame applies the Speed fraction
 * of it and keeps the rest, turning yaw about world up and pitch about the object's own axis.
 */
using UnityEngine;
namespace EVLARO.Play
{
    public class MouseRotateCtrl : MonoBehaviour
    {
        public float Weight = 5f;
        public float Speed = .5f;
        private float _mouseX;
        private float _mouseY;

        private void LateUpdate()
        {
            _mouseX += Input.GetAxis("Mouse X");
            _mouseY += Input.GetAxis("Mouse Y");

            var xCount = _mouseX * Speed;
            var yCount = _mouseY * Speed;

            // With Speed 0.5, a delta of 10 applies 5, then 2.5, then 1.25 over successive frames,
            // each multiplied by Weight as degrees.
            _mouseX = _mouseX - xCount;
            _mouseY = _mouseY - yCount;

            transform.Rotate(Vector3.up * xCount * Weight, Space.World);
            transform.Rotate(Vector3.left * yCount * Weight, Space.Self);
        }
    }
}

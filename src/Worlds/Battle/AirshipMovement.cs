/*
 * Moves an air unit back and forth horizontally every frame inside a band centred on x = 0. It
 * adds vertical bobbing from MoveCurve on top of a fixed base height. OnLevelChange derives the
 * band width from the skill range and the visible world width, starts moving away from the tower's
 * side, takes the base height from the tower, and shows the shadow. Update stops all movement once
 * the body is dead.
 */
using UnityEngine;
using EVLARO.Core;

namespace Worlds.Battle
{
    /// <summary>
    /// 空军移动 左右移动
    /// </summary>
    public class AirshipMovement : SkillComp
    {
        [Header("起伏效果")]
        public AnimationCurve MoveCurve;
        private float _space;
        private float _towerX;
        private float _dir;
        private float _selfY;
        private bool _initSelfY = false;

        public override void OnLevelChange()
        {
            base.OnLevelChange();
            Vector3 pos = _world.Terrain.transform.position;
            Vector4 borders = Vector4.zero;
            float orthographicSize = Camera.main.orthographicSize * 2;
            // Visible world width is the full orthographic height times the screen aspect. For
            // example, size 5 on 1920x1080 gives a height of 10 and a width of about 17.78.
            float orthographicSizeX = orthographicSize * Screen.width / Screen.height;
            borders.x = -orthographicSizeX / 2 - pos.x;
            borders.y = -orthographicSize / 2 - pos.y;
            borders.z = orthographicSizeX / 2 - pos.x;
            borders.w = orthographicSize / 2 - pos.y;
   
            // Range acts as a fraction of the screen width. Range 0.5 with a width of 17.78 gives
            // a band of 8.89, so x stays between -4.44 and 4.44.
            _space = SkillConfig.Range * orthographicSizeX;
            _towerX = 0;
            // A tower on the right (x > 0) makes the unit start moving left, and one on the left
            // makes it start moving right.
            _dir = _body.TowerBase.transform.position.x > 0 ? -1 : 1;
            _selfY = _body.TowerBase.transform.position.y;
            _body.SpineController.Graphic.transform.Find("shadow").gameObject.SetActive(true);
        }

        private void Update()
        {
            if (_body.IsDeath)
            {
                //在大招被摧毁时会暂停技能执行， 死亡将停止移动
                return;
            }
            idleMove();
        }
        
        private void idleMove()
        {
            var speed = _body.MoveVelocity;
            var pos = _body.transform.position;
            var scale = _body.transform.localScale;
            // Facing is taken from _dir before this frame's bounce, so the sprite flips one frame
            // after the direction reverses.
            scale.x = _dir;
            if (_dir > 0)
            {
                pos.x = pos.x + speed * Time.deltaTime;
                // Clamps to the edge of the band and reverses direction, so the unit never leaves
                // the band even after a long frame.
                if (pos.x > _towerX + _space / 2)
                {
                    pos.x = _towerX + _space / 2;
                    _dir = -1;
                }
            }
            else
            {
                pos.x = pos.x - speed * Time.deltaTime;
                if (pos.x < _towerX - _space / 2)
                {
                    pos.x = _towerX - _space / 2;
                    _dir = 1;
                }
            }
            // Y is rebuilt from the base height each frame, so the bobbing never accumulates.
            // Time.time keeps growing, so the curve's wrap mode decides whether the motion
            // repeats.
            pos.y = _selfY + MoveCurve.Evaluate(Time.time);
            _body.transform.position = pos;
            _body.transform.localScale = scale;
        }
    }
}

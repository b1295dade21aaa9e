/*
 * Bullet that plays its visuals through a Spine animator. BulletSpineData holds the serialized
 * animator, rotation, offset, size and display flags. LogicStart runs the base start and then
 * initializes the animator with this bullet, and the two Play overloads forward either an
 * animation state or a raw animation name to it. Each call does nothing, or returns null, when no
 * animator is assigned.
 */
using EVLARO.Core;
using Spine;
using System;
using UnityEngine;
using Worlds.Battle;

namespace Worlds.Battle.Bullet
{
    /// <summary>
    /// 子弹Spine数据
    /// </summary>
    [Serializable]
    public class BulletSpineData
    {
        /// <summary>
        /// Spine动画对象旋转
        /// </summary>
        [Header("spine动画对象Roate")]
        public float Roate;

        /// <summary>
        /// Spine动画组件
        /// </summary>
        public EVLARO.Core.SpineAnimationCtrl.SpineAnimator SpineAnimator;

        /// <summary>
        /// 图片组件
        /// </summary>
        public Spine.Unity.SkeletonGraphic Graphic
        {
            get
            {
                // This getter reads through SpineAnimator, so it needs an assigned animator.
                return SpineAnimator.Graphic;
            }
        }
        /// <summary>
        /// Spine动画对象在士兵配置表中的名字
        /// </summary>
        [Header("spine动画对象在士兵配置表中的名字")]
        public string SoldierType = "";

        /// <summary>
        /// Spine偏移
        /// </summary>
        [Header("Spine偏移")]
        public Vector2 GraphicOffset = Vector2.zero;

        /// <summary>
        /// 动画贴图尺寸
        /// </summary>
        [Header("动画贴图尺寸")]
        public Vector2 sizeDelta;

        /// <summary>
        /// 是否显示阴影
        /// </summary>
        [Header("是否显示阴影")]
        public bool ShowShadow = true;

        /// <summary>
        /// 是否可点击
        /// </summary>
        [Header("是否可点击")]
        public bool raycastTarget;
    }

    /// <summary>
    /// 子弹类
    /// </summary>
    public class BulletSpine : BulletBase
    {
        /// <summary>
        /// 动画对象
        /// </summary>
        [Header("Spine数据")]
        public BulletSpineData BulletSpineData;

        /// <summary>
        /// 根据动画状态去播放动画
        /// </summary>
        /// <param name="animState"></param>
        /// <param name="skillId"></param>
        /// <param name="ac"></param>
        /// <param name="level"></param>
        public TrackEntry Play(SoldierAnimState animState, SkillNames skillId = SkillNames.None, Action ac = null, int level = 1, bool loop = false)
        {
            // Without an animator, no track is created and null is returned, so callers must
            // handle a null TrackEntry.
            if (BulletSpineData.SpineAnimator == null)
            {
                return null;
            }
            // Roate from the data is passed as the rotation for state-based playback; the
            // name-based overload does not pass it.
            return BulletSpineData.SpineAnimator.PlayAnimator(animState, skillId, level, BulletSpineData.Roate, ac, loop);
        }

        /// <summary>
        /// 根据动画名去播放动画
        /// </summary>
        /// <param name="animName"></param>
        /// <param name="ac"></param>
        public TrackEntry Play(string animName, Action ac = null, bool loop = false, bool fix = false)
        {
            if (BulletSpineData.SpineAnimator == null)
            {
                return null;
            }
            return BulletSpineData.SpineAnimator.PlayAnimator(animName, ac, loop, fix);
        }

        /// <summary>
        /// 开始执行
        /// </summary>
        public override void LogicStart()
        {
            // The base start runs before the animator is initialized with this bullet.
            base.LogicStart();
            if (BulletSpineData.SpineAnimator == null)
            {
                return;
            }
            BulletSpineData.SpineAnimator.Init(this);
        }
    }
}

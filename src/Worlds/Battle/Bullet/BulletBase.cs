/*
 * Drives one projectile from launch to removal. LogicStart sets the render order and attaches the
 * trajectory component chosen by BallisticType. It then refreshes the target and predicted
 * position through the skill component, places the object and hands itself to that component. The
 * trajectory later calls OnMoveEnd, which uses Hit and the inspector flags to play the explosion
 * effect, apply damage through AttackData, and destroy the object, optionally after showing and
 * fading a child. AttackData must be assigned before LogicStart, because _world and most members
 * read through it.
 */
using System;
using EVLARO.Play;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using EVLARO.Core;

namespace Worlds.Battle.Bullet
{
    public class BulletBase : MonoBehaviour
    {
        [Header("弹道类型")]
        public BallisticType BallisticType;

        public BulletAttackData AttackData { get; set; }

        [Header("是否检查目标")]
        public bool CheckTarget = true;

        [Header("是否重新索敌")]
        public bool ReFindEnemy = true;

        [Header("子弹移动到终点是否自动计算伤害")]
        public bool AutoAttackOnMoveEnd = true;

        [Header("是否未命中敌人播放爆炸特效")]
        public bool MissPlayBoomFX;

        [Header("爆炸特效预制体名字")]
        public string BoomFXName = "";

        [Header("爆炸特效追踪目标")]
        public bool BoomTrackTarget = true;

        [Header("爆炸特效起点类型")]
        public BoomStartType BoomStartType = BoomStartType.TargetAttackPoint;

        [Header("销毁时是否渐隐")]
        public bool FadeOnDestory = true;

        /// <summary>
        /// The world is read from AttackData on every access rather than cached, so it follows
        /// whatever AttackData holds at the time.
        /// </summary>
        public BattleWorld _world => AttackData.World;

        /// <summary>
        /// The trajectory component sets this before OnMoveEnd. It picks the hit or miss branch
        /// there and, when the explosion is not tracking the target, decides whether it is placed
        /// at the target's attack point.
        /// </summary>
        public bool Hit;

        public Action<FX> OnFXCreate;

        public BallisticBase BallisticBase { get; set; }

        BulletDayNight bulletDayNight;

        [Header("--以下部分无需配置（调试用参数）--")]
        [Header("是否允许攻击")]
        [SerializeField]
        private bool allowAttack = false;

        [Header("父级节点")]
        public Transform prtTransform;

        public BattleRenderHeight renderHeight { get; set; }

        public RenderType renderType = RenderType.弹道;

        void Start()
        {
            SetRenderHeight();
        }

        /// <summary>
        /// Reuses an existing BattleRenderHeight or adds one, then tags it with this bullet's
        /// RenderType. SetOrder calls through a null-conditional, so an order requested before this
        /// has run is skipped rather than failing.
        /// </summary>
        public void SetRenderHeight()
        {
            this.renderHeight = this.gameObject.GetComponent<BattleRenderHeight>();
            if (this.renderHeight == null)
            {
                this.renderHeight = this.gameObject.AddComponent<BattleRenderHeight>();
            }
            this.renderHeight.RenderType = renderType;
        }

        /// <summary>
        /// Copies the sorting order from the target if there is one, otherwise from the origin (its
        /// tower base when it stands on a tower), so the bullet sorts with that unit. With neither,
        /// the order stays 0.
        /// </summary>
        public void SetOrder()
        {
            int order = 0;
            if (AttackData.Target != null)
            {
                order = AttackData.Target.transform.GetComponent<BattleRenderHeight>().GetOrder();
            }
            else if (AttackData.Origin != null)
            {
                if (AttackData.Origin.IsOnTower)
                {
                    order = AttackData.Origin.TowerBase.GetComponent<BattleRenderHeight>().GetOrder();
                }
                else
                {
                    order = AttackData.Origin.GetComponent<BattleRenderHeight>().GetOrder();
                }
            }
            this.renderHeight?.SetOrder(order);
        }

        /// <summary>
        /// Only an existing BulletDayNight is initialized; a bullet without one is left as it is.
        /// </summary>
        public void InitDayNight()
        {
            var bulletDayNight = gameObject.GetComponent<BulletDayNight>();
            if (bulletDayNight == null)
            {
                return;
            }
            bulletDayNight.Init();
        }

        /// <summary>
        /// The order of steps matters. SetOrder reads the target before any re-find, and prediction
        /// runs after ReFindEnemy so it uses the refreshed target. The trajectory's Init comes last
        /// so it sees the final position and PredictPos.
        /// </summary>
        public virtual void LogicStart()
        {
            SetOrder();
            // For a BallisticType outside these four cases no component is added; unless
            // BallisticBase was set earlier, the Init call at the end is then skipped.
            switch (BallisticType)
            {
                case BallisticType.Parabola:
                    BallisticBase = gameObject.AddComponent<Parabola>();
                    break;
                case BallisticType.Beline:
                    BallisticBase = gameObject.AddComponent<Beline>();
                    break;
                case BallisticType.TargetPoint:
                    BallisticBase = gameObject.AddComponent<TargetPoint>();
                    break;
                case BallisticType.Missile:
                    BallisticBase = gameObject.AddComponent<Missile>();
                    break;
            }

            if (ReFindEnemy)
            {
                AttackData.ReFindEnemy();
            }
            // With no target left, the skill's last attack position (when it is not the zero
            // vector) becomes the aim point before prediction runs.
            if (AttackData.Target == null && AttackData.SkillComp.LastAttackPos != Vector3.zero)
            {
                AttackData.PredictPos = AttackData.SkillComp.LastAttackPos;
            }
            AttackData.SkillComp.Predict(AttackData);

            // When prtTransform is set, StartPos is applied as a local position under the parent;
            // otherwise it is a world position.
            if (prtTransform == null)
            {
                transform.position = AttackData.StartPos;
            }
            else
            {
                transform.localPosition = AttackData.StartPos;
            }

            InitDayNight();

            BallisticBase?.Init(this);
        }

        public virtual void BeforeMoveEnd()
        {
        }

        /// <summary>
        /// The trajectory calls this when movement ends. On a miss: an optional explosion, then a
        /// fading destroy. On a hit: the explosion, then damage if AutoAttackOnMoveEnd and
        /// AllowAttack both pass, otherwise a fading destroy. The AttackData callback fires in both
        /// branches.
        /// </summary>
        public void OnMoveEnd()
        {
            // Once the world is gone nothing runs, not even the AttackData callback.
            if (_world == null || gameObject == null)
            {
                return;
            }
            if (!Hit)
            {
                if (MissPlayBoomFX)
                    BoomFX();
                StartCoroutine(Destory(true));
            }
            else
            {
                BoomFX();

                allowAttack = AllowAttack();
                if (AutoAttackOnMoveEnd && allowAttack)
                {
                    Attack();
                }
                else
                {
                    StartCoroutine(Destory(true));
                }
            }

            AttackData.OnMoveEnd?.Invoke(AttackData, gameObject);
        }

        /// <summary>
        /// Virtual so subclasses can change when damage applies; the base version only requires a
        /// target that exists and is not dead.
        /// </summary>
        public virtual bool AllowAttack()
        {
            if (AttackData.Target == null || AttackData.Target.IsDeath)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Applies the damage and the soldier buff, then destroys at once; passing false to Destory
        /// skips the fade.
        /// </summary>
        public virtual void Attack()
        {
            AttackData.GeneralAttack();
            AttackData.SkillComp.AddBuffFromSoldier(null);
            StartCoroutine(Destory(false));
        }

        /// <summary>
        /// With BoomTrackTarget and a living target, the effect is attached to the target at its
        /// local attack point (zero offset for other start types). With BoomTrackTarget but no
        /// living target, nothing plays. Without tracking, the effect plays in world space: at the
        /// target's attack point on a hit of type TargetAttackPoint, otherwise at the bullet's
        /// position.
        /// </summary>
        public void BoomFX()
        {
            if (string.IsNullOrEmpty(BoomFXName))
            {
                return;
            }
            var pos = Vector3.zero;
            bool hasTarget = AttackData.Target != null && !AttackData.Target.IsDeath;
            if (BoomTrackTarget)
            {
                if (hasTarget)
                {
                    if (BoomStartType == BoomStartType.TargetAttackPoint)
                    {
                        pos = AttackData.Target.GetAttackedLocalPos();
                    }
                    PlayFXTrackTarget(PrefabType.Bullet, BoomFXName, pos);
                    return;
                }
            }
            else
            {
                if (Hit && BoomStartType == BoomStartType.TargetAttackPoint && hasTarget)
                {
                    pos = AttackData.Target.GetAttackedPos();
                }
                else
                {
                    pos = transform.position;
                }

                BattleRenderHeight renderHeight = null;
                // The target's render height is preferred even when the target is dead, as long as
                // its object exists. The origin is the fallback, and null is passed when neither
                // exists.
                if (AttackData.Target != null && AttackData.Target.gameObject != null)
                {
                    renderHeight = AttackData.Target.GetComponent<BattleRenderHeight>();
                }
                else if (AttackData.Origin != null && AttackData.Origin.gameObject != null)
                {
                    renderHeight = AttackData.Origin.GetComponent<BattleRenderHeight>();
                }

                AttackData.SkillComp.PlayFX(PrefabType.Bullet, BoomFXName, pos, null, OnFxPlayEnd, OnFXCreate, renderHeight);
            }
        }

        /// <summary>
        /// The default end handler destroys the effect's object; subclasses may override it.
        /// </summary>
        public virtual void OnFxPlayEnd(FX fX)
        {
            UnityEngine.Object.Destroy(fX.gameObject);
        }

        /// <summary>
        /// Destroys at once when fading is off in the inspector or for this call. Otherwise it
        /// shows only the second child of the root (the current BulletDayNight variant if present).
        /// It waits ArrowShowTime, then fades that child's alpha over ArrowHideTime before
        /// destroying. With fewer than two children it only waits out the hide time.
        /// </summary>
        public virtual IEnumerator Destory(bool fadeIn)
        {
            if (!FadeOnDestory || !fadeIn)
            {
                UnityEngine.Object.Destroy(gameObject);
                yield break;
            }
            Transform root = transform;
            BulletDayNight bulletDayNight = GetComponent<BulletDayNight>();
            if (bulletDayNight != null && bulletDayNight.Current != null)
            {
                root = bulletDayNight.Current;
            }
            int cntLen = root.childCount;
            for (int i = 0; i < cntLen; i++)
            {
                var cnt = root.GetChild(i);
                if (i == 1)
                {
                    cnt.gameObject?.SetActive(true);
                    continue;
                }
                cnt.gameObject?.SetActive(false);
            }
            var arrowShowTime = BattleWorld.GlobalConfig[BattleGlobalConfigKeys.ArrowShowTime].Single;
            // Both waits use world time, so they follow the battle clock.
            var startTime = _world.WorldTime;
            while (_world.WorldTime - startTime < arrowShowTime)
            {
                yield return null;
            }
            var arrowHideTime = BattleWorld.GlobalConfig[BattleGlobalConfigKeys.ArrowHideTime].Single;
            var beforeDestoryTime = _world.WorldTime;
            if (cntLen < 2)
            {
                while (_world.WorldTime - beforeDestoryTime < arrowHideTime)
                {
                    yield return null;
                }
                UnityEngine.Object.Destroy(gameObject);
                yield break;
            }
            var child_2 = root.GetChild(1);
            if (child_2 == null)
            {
                yield break;
            }
            child_2.gameObject.SetActive(true);
            var graphic = child_2.GetComponent<MaskableGraphic>();
            if (graphic == null)
            {
                yield break;
            }
            while (_world.WorldTime - beforeDestoryTime < arrowHideTime)
            {
                var c = graphic.color;
                // Alpha is the remaining share of the hide time. For example, with ArrowHideTime
                // 0.5 and 0.2 elapsed, alpha = (0.5 - 0.2) / 0.5 = 0.6, reaching 0 at the end.
                c.a = (arrowHideTime - (_world.WorldTime - beforeDestoryTime)) / arrowHideTime;
                graphic.color = c;
                yield return null;
            }
            UnityEngine.Object.Destroy(gameObject);
        }

        /// <summary>
        /// Parks the bullet at (3000, 300, 0) and deactivates it instead of destroying it.
        /// </summary>
        public void Hide()
        {
            transform.position = new Vector3(3000, 300, 0);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The offset is passed as the position and the target's SpineRoot as the parent, so the
        /// effect follows the target. This needs a Target with a SpineRoot.
        /// </summary>
        public void PlayFXTrackTarget(PrefabType prefabType, string fxName, Vector3 offset)
        {
            this.AttackData.SkillComp.PlayFX(prefabType, fxName, offset, this.AttackData.Target.SpineRoot.transform,
                OnFxPlayEnd, OnFXCreate, null);
        }

    }
}

/*
 * Moves a soldier along its terrain path each frame. Update checks AllowMove, then either steps
 * forced and skill moves straight toward their target or goes through PathMove, which halts the
 * unit while it fights, holds a group alert or lacks a path. AutoMove advances the position, turns
 * the unit, refreshes the moving type and animation, and moves on to the next path index on
 * arrival. State, the two end flags, the path index and targetPos are shared by these methods. The
 * path is the soldier's TerrainPath, so a soldier must be assigned before any movement call.
 */
using UnityEngine;
using EVLARO.Core;
using EVLARO.Play;
using System.Collections.Generic;
using System;
using System.Linq;
using Worlds.GameMap;

namespace Worlds.Battle.Soldier
{
    public class MoveComponent : MonoBehaviour,MoveComponent.IMovingAnimSwitch
    {
        private SoldierBase soldier;
        public SoldierBase Soldier
        {
            get { return soldier; }
            set
            {
                // The soldier must be stored first because Path reads its TerrainPath. The index
                // is then found from the soldier's position, StartPos takes the path's first point
                // and the moving type is recomputed.
                soldier = value;
                CurPathIdx = SoldierBase.FindPathIndex(Path, soldier.LocalPos, CurPathIdx);
                MaxHP = soldier.MaxHP;
                if (Path != null && Path.Count > 0)
                {
                    StartPos = Path[0];
                }
                UpdateMovingType();
            }
        }

        public Vector3 EndOffset => Soldier.MoveEndOffset;

        private float MaxHP;

        /// <summary>
        /// 移动轨迹
        /// </summary>
        public int curPathIdx = 0;
        public int CurPathIdx
        {
            get
            {
                return curPathIdx;
            }

            set
            {
                // With 4 path points, a value of 7 becomes 3. On an empty path the upper bound is
                // -1, so any value becomes -1, which PathMove treats as having no path. Writing
                // curPathIdx directly skips this clamp.
                curPathIdx = Mathf.Clamp(value, 0, Path.Count - 1);
            }
        }

        // 跟随目标
        [SerializeField]
        Vector3 targetPos;

        /// <summary>
        /// 移动路线
        /// </summary>
        private List<Vector3> Path => Soldier.TerrainPath;

        public MovingState State
        {
            get { return state; }
            set { state = value; }
        }

        [SerializeField]
        MovingState state = MovingState.None;

        [SerializeField]
        [Header("是否移动到终点")]
        bool isMoveToEnd = false;

        /// <summary>
        /// 是否移动到轨道终点
        /// </summary>
        [Header("是否移动到轨道终点")]
        public bool IsMoveToPathEnd;
        /// <summary>
        /// Incremented each time the unit reaches the last path point while in the PathMove state.
        /// </summary>
        public int MoveToPathEndTime;

        public bool IsMoveToEnd { get => isMoveToEnd; set => isMoveToEnd = value; }

        /// <summary>
        /// 动画状态
        /// </summary>
        SoldierAnimState _animState;
        //动画移动方式

        [SerializeField]
        TerrainType _currentTerrain = TerrainType.隧道;

        public bool IsReverse = false;
        /// <summary>
        /// Set to the path's first point whenever a soldier is assigned.
        /// </summary>
        public Vector3 StartPos;
        /// <summary>
        /// Zero means unset; otherwise ResetStartMove in NightRaid starts from the path index
        /// nearest this point.
        /// </summary>
        public Vector3 NightStartPathpos;

        // Update is called once per frame
        public void Update()
        {
            if (!AllowMove)
            {
                return;
            }
            // Once both end flags are set, the unit stays put until OnRestMoveEndOffset or
            // SkillMove clears them.
            if (IsMoveToPathEnd && IsMoveToEnd)
            {
                return;
            }
            // Forced and skill moves skip PathMove's stop checks.
            if (State == MovingState.ForceMove || State == MovingState.Skill)
            {
                AutoMove();
            }
            else
            {
                PathMove();
            }
        }

        /// <summary>
        /// Flying comes first, for a unit whose move area covers every terrain. An invisible buff
        /// comes next. Only then is the choice based on terrain, made through MovingAnimSwitch,
        /// which defaults to this component.
        /// </summary>
        void UpdateMovingType()
        {
            if (TerrainTypeHelper.Everything(soldier.Config.MoveArea))//飞行
            {
                this.Soldier.MovingType = MovingType.Fly;
                _animState = SoldierAnimState.Fly;
            }
            else if (soldier.buffManager.HaveBuff(BuffType.Invisible))
            {
                this.Soldier.MovingType = MovingType.Invisible;
                _animState = SoldierAnimState.Invisible;
            }
            else
            {
                if (MovingAnimSwitch == null)
                {
                    MovingAnimSwitch = this;
                }

                this.Soldier.MovingType = MovingAnimSwitch.GetMovingAnim(_currentTerrain, ref _animState);
            }
        }

        /// <summary>
        /// Tunnel terrain gives Corridor and any other terrain gives Walk; the animation is Walk
        /// either way.
        /// </summary>
        public MovingType GetMovingAnim(TerrainType tt, ref SoldierAnimState animState)
        {
            var movingType = MovingType.Walk;
            if (tt == TerrainType.隧道)
            {
                movingType = MovingType.Corridor;
                animState = SoldierAnimState.Walk;
            }
            else
            {
                animState = SoldierAnimState.Walk;
            }

            return movingType;
        }

        /// <summary>
        /// Only records the terrain; the moving type changes at the next UpdateMovingType, which
        /// AutoMove runs on every step.
        /// </summary>
        internal void SwitchMovingType(TerrainType tt)
        {
            _currentTerrain = tt;
        }


        /// <summary>
        /// Movement and non-forced animation switches are blocked when the soldier is missing or
        /// dead, on a tower, without base speed, not yet arisen, imprisoned or dizzy, or when the
        /// game is paused. A running skill blocks them too, unless the state is Skill.
        /// </summary>
        bool AllowMove
        {
            get
            {
                if (this.Soldier == null || this.Soldier.IsDeath || this.Soldier.World == null || this.Soldier.IsOnTower || this.Soldier.Config.BaseVelocity <= 0) { return false; }
                if (!this.Soldier.AriseFinish) { return false; }
                if (this.Soldier.World.GamePause) { return false; }
                if (this.Soldier.IsImprison) { return false; }
                if (this.Soldier.IsDizz) { return false; }
                if (this.Soldier.skillManager.CurrentSkill != null && State != MovingState.Skill) { return false; }
                return true;
            }
        }

        void PathMove()
        {



            // Ground and corridor units halt while any melee enemy is near; flying units skip this
            // check.
            if (this.Soldier.MovingType != MovingType.Fly)
            {
                //Ground and corridor,if have NearNum > 0 Stop
                if (this.Soldier.enemyComponent?.NearNum > 0)
                {
                    Stop("飞行单位 有近战敌人在攻击");
                    return;
                }
            }

            if (this.Soldier.enemyComponent != null)
            {
                if (this.Soldier.enemyComponent.IsInNearAttack || this.Soldier.enemyComponent.IsInFarAttack)
                {
                    Stop("正在攻击敌方");
                    return;
                }
            }

            if (this.Soldier.skillManager.IsInGroupAttack)
            {
                Stop("正在团体警戒中");
                return;
            }

            //PathMove begin
            if (Path == null || Path.Count == 0 || CurPathIdx < 0)
            {
                Stop("无轨道信息");
                return;
            }

            if (this.State == MovingState.ForceMove || this.State == MovingState.Skill)
            {
                Stop("寻路移动中");
                return;
            }

            // Stop sets the state to Stop on each blocked frame. When the block clears, this
            // branch switches back to PathMove, resets IsMoveToEnd and drops any taunt or alert
            // target before moving again. The same path resumes the route after a finished skill
            // move.
            if (!IsMoveToPathEnd && this.State != MovingState.PathMove && this.CurPathIdx < Path.Count)
            {
                this.State = MovingState.PathMove;
                this.IsMoveToEnd = false;
                this.ClearCurrentAttakEnemy();
            }

            AutoMove();
        }

        void AutoMove()
        {
            if (IsMoveToEnd)
            {
                Stop("已经到达终点");
                return;
            }

            if (Path == null || Path.Count <= CurPathIdx)
            {
                Stop("Path==null");
                return;
            }

            if (State != MovingState.Skill)
            {
                // Skill moves keep the targetPos set by SkillMove. Other moves aim at the current
                // path point or, at the last point during a group alert, at the attack position
                // next to the alert target.
                Vector3 target = Path[CurPathIdx];
                if (CurPathIdx == Path.Count - 1)
                {
                    if (soldier.skillManager.IsInGroupAttack)
                    {
                        target = soldier.skillManager.GroupAlertTarget.GetEnemyAttackPos(soldier);
                    }
                }
                targetPos = target;
            }

            // The step is capped at velocity times world delta time, e.g. a speed of 2 and a delta
            // of 0.05 move at most 0.1 units, and MoveTowards never overshoots the target.
            Vector3 pos = Vector3.MoveTowards(Soldier.LocalPos, targetPos, Soldier.MoveVelocity * Soldier.World.WorldDeltaTime);
            Soldier.LocalPos = pos;

            // The direction is taken after moving, so on arrival it is zero and the previous
            // rotation is kept.
            Vector3 direction = (targetPos - Soldier.LocalPos).normalized;

            if (direction != Vector3.zero)
            {
                Soldier.Rotate = SpineAnimUtil.V2R(direction);
            }

            UpdateMovingType();
            SwitchAnim(this._animState, true);
            // Only advance to the next point once this one is reached; at the last point
            // OnMoveToEnd stops the unit instead, and a skill move stops at its own target.
            if (VectorHelper.Approximately (Soldier.LocalPos , targetPos))
            {
                if (!OnMoveToEnd())
                {
                    if (State == MovingState.Skill)
                    {
                        IsMoveToEnd = true;
                        Stop("移动到终点");
                    }
                    else
                    {
                        CurPathIdx++;
                    }
                }
            }
        }

        /// <summary>
        /// Skipped when movement is not allowed, unless forced. Also skipped when the same
        /// animation already plays and the rotation is still inside its range, so the clip restarts
        /// only on a real change of state or facing.
        /// </summary>
        void SwitchAnim(SoldierAnimState animState, bool loop, string reason = "", bool force = false)
        {
            var animator = Soldier.SpineController;
            if (!force && !AllowMove)
            {
                return;
            }
            if (animator.CurrentAnimState == animState && SpineAnimUtil.InRange(this.Soldier.Rotate, animator.CurrentRotateRange))
            {
                return;
            }
            animator.Play(animState, null, loop);
        }


        /// <summary>
        /// 移动到终点
        /// </summary>
        bool OnMoveToEnd()
        {
            // True only at or past the last index. Only path moves set IsMoveToPathEnd, which
            // together with IsMoveToEnd freezes Update.
            if (CurPathIdx >= Path.Count - 1)
            {
                IsMoveToEnd = true;
                if (State == MovingState.PathMove)
                {
                    IsMoveToPathEnd = true;
                    MoveToPathEndTime++;
                }

                // In NightRaid, a reversed unit that has come back to its start point dies with
                // death type ToEnd.
                if (this.Soldier.World.SceneConfig.SceneMode == SceneMode.NightRaid
                    && VectorHelper.Approximately(this.Soldier.LocalPos, this.StartPos)
                    && IsReverse)
                {
                    this.Soldier.OnDeath(0, DeathType.ToEnd);
                }

                Stop("移动到终点");
                targetPos = Vector3.zero;
                return true;

            }
            return false;
        }

        /// <summary>
        /// The soldier's end offset is added before the nav agent looks for the closest path. That
        /// path replaces TerrainPath, the index is written straight to 0, and ForceMove makes
        /// Update bypass PathMove's checks.
        /// </summary>
        public void ForciblyMoveOffset(Vector3 point)
        {
            point = point + EndOffset;
            var endFix = GetComponent<PolyNavAgent>().GetClosePathAgent(new Vector2(point.x, point.y));
            this.curPathIdx = 0;
            soldier.TerrainPath = endFix;
            IsMoveToEnd = false;
            State = MovingState.ForceMove;
            ClearCurrentAttakEnemy();
        }

        /// <summary>
        /// 强制移动到指定点
        /// </summary>
        /// <param name="point"></param>
        public void ForciblyMove(Vector3 point)
        {
            // SetPath fails when FindPath returns null, for instance when the point equals the
            // current path's last point; the state is then left unchanged.
            if (!SetPath(point))
            {
                Debug.LogWarning($"强制移动寻路失败,index:{this.Soldier.SoldierIndex}");
                return;
            }
            IsMoveToEnd = false;
            State = MovingState.ForceMove;
            ClearCurrentAttakEnemy();


        }
        /// <summary>
        /// The idle animation plays only if SwitchAnim allows it, so a blocked unit keeps its
        /// current clip unless force is true.
        /// </summary>
        public void Stop(string reason, bool force = false)
        {
            State = MovingState.Stop;
            SwitchAnim(SoldierAnimState.Idle, true, reason, force);
        }

        public List<Vector3> FindPath(Vector3 point)
        {
            // Returns null when the point already equals the last path point. Otherwise curPathIdx
            // is reset to 0 as soon as the agent is queried, and SetPath installs the returned
            // path.
            if (Path.Count > 0)
            {
                if (point == Path[Path.Count - 1])
                {
                    return null;
                }
            }

            var endFix = GetComponent<PolyNavAgent>().GetPathAgent(new Vector2(point.x, point.y));
            this.curPathIdx = 0;

            return endFix;
        }

        void ClearCurrentAttakEnemy()
        {
            // Drops the taunt, and clears the skills' alert target when the soldier has a group
            // alert.
            this.Soldier.enemyComponent?.RemoveRidicule();

            if (this.Soldier.GroupAlear != null)
            {
                this.Soldier.skillManager.SetAlertTarget(null);
            }
        }

        /// <summary>
        /// 技能移动，移动到指定点
        /// </summary>
        /// <param name="point"></param>
        public void SkillMove(Vector3 point)
        {
            // The world point is made terrain-local by subtracting the terrain's position. Both
            // end flags are cleared so Update runs again, and AutoMove keeps this target because
            // it recomputes targetPos only outside the Skill state.
            IsMoveToEnd = false;
            IsMoveToPathEnd = false;
            targetPos = point - Soldier.World.Terrain.transform.position;
            State = MovingState.Skill;
        }

        public bool IsMoveing
        {
            get { return State == MovingState.ForceMove || State == MovingState.Skill || State == MovingState.PathMove; }
        }

        /// <summary>
        /// 闪现，技能移动
        /// </summary>
        /// <param name="dis"></param>
        public void Flash(float dis)
        {
            // Walks the rest of the path, summing segment lengths from the current position, and
            // lands on the segment where the sum first reaches dis. Example: at (0,0) with points
            // (3,0) and (3,4) and dis 5, the sums are 3 then 7, so the unit lands 2 back from
            // (3,4) at (3,2) with index 1. If dis exceeds the remaining path, nothing moves.
            Vector3 CurrentPos = Soldier.LocalPos;

            float PassDis = 0;

            for (int i = CurPathIdx; i < Path.Count; i++)
            {
                Vector3 Pos = Path[i];
                PassDis += (CurrentPos - Pos).magnitude;
                if (PassDis >= dis)
                {
                    // The direction points from the path point back toward the previous one, and
                    // PassDis - dis is zero or positive here.
                    Vector3 pos = (CurrentPos - Pos).normalized;
                    Soldier.LocalPos = Pos + pos * (PassDis - dis);
                    CurPathIdx = i;
                    return;
                }
                CurrentPos = Pos;
            }
        }

        /// <summary>
        /// 设置路线
        /// </summary>
        /// <param name="point"></param>
        public bool SetPath(Vector3 point)
        {
            var paths = FindPath(point);
            if (paths == null) { return false; }
            soldier.TerrainPath = paths;
            return true;
        }

        /// <summary>
        /// Clears both end flags so Update resumes moving.
        /// </summary>
        public void OnRestMoveEndOffset()
        {
            IsMoveToEnd = false;
            IsMoveToPathEnd = false;
        }

        /// <summary>
        /// 重置并开始移动
        /// </summary>
        /// <param name="pathIdx"></param>
        public void ResetStartMove(int pathIdx = 0)
        {
            if (this.Soldier.World.SceneConfig.SceneMode == SceneMode.NightRaid &&
                this.NightStartPathpos != Vector3.zero)
            {

                pathIdx = SoldierBase.FindPathIndex(
                    soldier.TerrainPath,
                    NightStartPathpos,
                    0);
            }

            // An index past the end falls back to 0. The unit is then placed on that path point,
            // and the index is set through the clamping property.
            if (pathIdx > Path.Count - 1)
            {
                pathIdx = 0;
            }

            soldier.LocalPos = Path[pathIdx];
            CurPathIdx = pathIdx;
        }

        /// <summary>
        /// Lets another object choose the ground moving type and animation; UpdateMovingType falls
        /// back to this component when MovingAnimSwitch is null.
        /// </summary>
        public interface IMovingAnimSwitch
        {
            MovingType GetMovingAnim(TerrainType tt, ref SoldierAnimState animState);
        }

        public IMovingAnimSwitch MovingAnimSwitch;
    }
}

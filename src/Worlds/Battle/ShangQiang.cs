/*
 * Retreat-and-regenerate skill for its soldier. When HP falls below a threshold, LogicRun lifts
 * the body away, shows a separate graphic at the terrain's "CrystalStone" point, starts summoning
 * soldiers and regenerates HP. moveDown then drops the body at the next "DownPoints" child and
 * stops the skill, and each retreat lowers the threshold. When HP is exactly 1, which BeAttacked
 * enforces on lethal hits, deathUp instead waits KeepTime for JiXieShou's Item4 and triggers it so
 * that its animation calls Kill; if Item4 never appears, the soldier leaves and dies. A duWu
 * coroutine grows a BuffArea capsule while State is Up or Down and shrinks it otherwise.
 */
using EVLARO.Core;
using EVLARO.Play;
using Spine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle
{
    public class ShangQiang : DirectedSkillComp
    {
        /// <summary>
        /// Up is set while rising and during moveDown's exit animation, and Down while landing;
        /// only these two states make duWu grow the area.
        /// </summary>
        public enum ShangQiangState
        {
            Up,
            Down,
            Climb,
            WaitRun,
            Death,
            Run,
        }

        public GameObject GraphicPrefab;
        public GameObject DuWu_Prefab;
        public GameObject DuWuPenShe_Prefab;
        public SkeletonGraphic ShangQiangGraphic;
        [SerializeField]
        public ShangQiangState State { get; private set; }
        /// <summary>
        /// Public flag read by hpRecover: while it is true, the descent is held for up to 5 world
        /// seconds, and hpRecover clears it afterwards.
        /// </summary>
        public bool SkillRun;

        /// <summary>
        /// These four values come from CallAlive[0] to CallAlive[3] in OnLevelChange.
        /// </summary>
        private float _shangQiangHPThreshold;
        private float _shangQiangHPDelta;
        private float _shangQiangHPRecover;
        private float _shangQiangHPRecoverTime;

        private Vector3 _shangQiangPoint;
        private Vector3 _landPoint;
        private Vector3 _defensiveCorePoint;
        private RectTransform _duWu_RT;
        private GameObject _duWuPenShe;
        private CapsuleCollider2D _duWu_Collider;
        private Coroutine _deathUpCor;
        /// <summary>
        /// Set only by deathUp once the graphic reaches WaitRun; JiXieShou.OnClickItem4 reads it
        /// through CanKill.
        /// </summary>
        private bool _canKill = false;

        /// <summary>
        /// Number of descents so far; it picks which child of _downPoints is the next landing spot.
        /// </summary>
        private int _downCount = 0;
        private JiXieShou _jixieshou;
        private Transform _downPoints;
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AutoRun = true;
            Data.AttackType = SkillAttackType.Summon;
            Data.Order = 10;
            Data.TriggerOnNoEnemy = true;
            Data.TriggerOnMove = true;

            // The terrain must have children named CrystalStone, DefensiveCore, DownPoints and
            // JiXieShou, and the last must carry a JiXieShou component.
            _shangQiangPoint = _world.Terrain.transform.Find("CrystalStone").position;
            _defensiveCorePoint = _world.Terrain.transform.Find("DefensiveCore").position;
            _downPoints = _world.Terrain.transform.Find("DownPoints");
            _jixieshou = _world.Terrain.transform.Find("JiXieShou").GetComponent<JiXieShou>();

            ShangQiangGraphic = GameObjectHelper.Copy(GraphicPrefab, _world.Terrain.transform).GetComponent<SkeletonGraphic>();
            // Parked 500 units above the point until a rise moves it onto the point.
            ShangQiangGraphic.transform.position = _shangQiangPoint + Vector3.up * 500;

            _duWu_RT = GameObjectHelper.Copy(DuWu_Prefab, _world.Terrain.transform).transform.AsRT();
            _duWu_RT.position = _shangQiangPoint;
            _duWu_Collider = _duWu_RT.GetComponent<CapsuleCollider2D>();

            _duWuPenShe = GameObjectHelper.Copy(DuWuPenShe_Prefab, _world.Terrain.transform);
            _duWuPenShe.transform.position = _shangQiangPoint;
        }

        public override void OnLevelChange()
        {
            base.OnLevelChange();
            BuffArea buff = _duWu_RT.GetComponent<BuffArea>();
            // The area applies every configured buff to soldiers of this body's own faction and of
            // the configured moving types.
            buff.BuffIds = SkillConfig.BuffId.ToArray();
            buff.Factions = new Faction[] { _body.Config.Faction };
            buff.FromSoldier = _body;
            buff.FromSoldierSkill = ID;
            buff.NoLife = false;
            buff.MovingType = SkillConfig.MovingTypes.ToArray();
            // For example, CallAlive of 0.5, 0.1, 0.3 and 6 means retreat below 50% HP, lower that
            // by 10% per retreat, and regain 30% over 6 ticks.
            _shangQiangHPThreshold = SkillConfig.CallAlive[0];
            _shangQiangHPDelta = SkillConfig.CallAlive[1];
            _shangQiangHPRecover = SkillConfig.CallAlive[2];
            _shangQiangHPRecoverTime = SkillConfig.CallAlive[3];

            // Starts the area loop, which has no exit of its own.
            this.StartCoroutine(duWu());
        }

        public override bool CanRun()
        {
            // With threshold 0.5 and HP 40 of 100, 0.4 < 0.5, so the skill runs; HP exactly 1
            // always qualifies and selects deathUp in LogicRun.
            return (_body.HP / _body.MaxHP < _shangQiangHPThreshold) || (_body.HP == 1);
        }

        public override void LogicRun()
        {
            _body.MovingType = MovingType.Climb_DOWN;

            if (_body.HP == 1)
            {
                // Kept so that Kill can stop this coroutine.
                _deathUpCor = this.StartCoroutine(deathUp());
                return;
            }
            this.StartCoroutine(moveUp());
        }

        public override void BeAttacked(BulletAttackData attackData)
        {
            // Only a hit that would bring HP to zero or below is reduced, leaving exactly 1 HP;
            // for example, HP 30 with Hurt 50 becomes Hurt 29.
            if (_body.HP - attackData.Hurt <= 0)
            {
                float hpP = 1;
                if (_body.HP - attackData.Hurt < hpP)
                {
                    attackData.Hurt = _body.HP - hpP;
                }
            }
        }

        private IEnumerator deathUp()
        {
            _landPoint = _body.transform.position;

            State = ShangQiangState.Up;

            _body.SpineController.Graphic.AnimationState.SetAnimation(0, "General/YX_Shengtian", false);
            float time = 1.5f;
            yield return new WaitForSeconds(time);
            // Moves the body 2000 units up while ShangQiangGraphic stands in at the crystal point.
            _body.transform.position = _body.transform.position + Vector3.up * 2000;
            time = 0.867f;
            ShangQiangGraphic.transform.position = _shangQiangPoint;
            ShangQiangGraphic.AnimationState.SetAnimation(0, "General/YX_RuJing", false);
            yield return new WaitForSeconds(time);

            State = ShangQiangState.WaitRun;
            ShangQiangGraphic.AnimationState.AddAnimation(0, "General/Climb_B", true, 0);
            // From here Kill and JiXieShou.OnClickItem4 can act; WaitRun is set only by this
            // coroutine, so _deathUpCor is assigned whenever Kill passes its state check.
            _canKill = true;
            float waitEndTime = SkillConfig.KeepTime + _world.WorldTime;

            while (waitEndTime > _world.WorldTime)
            {
                // Polled every frame. Once Item4 is visible, this coroutine changes the JiXieShou
                // render type, fires its Item4 action and ends, leaving Kill to come from
                // JiXieShou's "Attack" event.
                if (_jixieshou.Item4.activeSelf)
                {
                    _jixieshou.GetComponent<BattleRenderHeight>().RenderType = RenderType.塔上兵;
                    _jixieshou.OnClickItem4();
                    yield break;
                }
                yield return null;
            }

            // Reached only when KeepTime world seconds pass without Item4 showing; the body dies
            // without Kill's scoring call.
            State = ShangQiangState.Death;
            ShangQiangGraphic.AnimationState.SetAnimation(0, "General/YX_TaoPao", false);
            time = 1;
            yield return new WaitForSeconds(time);
            ShangQiangGraphic.transform.position += Vector3.up * 2000;
            _body.OnDeath(0, DeathType.TowerSell);
        }


        public void Kill()
        {
            // Any state other than WaitRun ignores the call, so Kill only works during deathUp's
            // waiting phase.
            if (this.State != ShangQiangState.WaitRun) return;
            this.StopCoroutine(_deathUpCor);
            ShangQiangGraphic.AnimationState.SetAnimation(0, "General/Death_S", false);
            _body.OnDeath(0, DeathType.TowerSell);
            _world.Part<ScorePart>().Kill_YiXingHuangHou();
        }

        public bool CanKill()
        {
            return _canKill;
        }

        private IEnumerator moveUp()
        {
            _landPoint = _body.transform.position;

            State = ShangQiangState.Up;

            _body.SpineController.Graphic.AnimationState.SetAnimation(0, "General/YX_Shengtian", false);
            float time = 1.5f;
            yield return new WaitForSeconds(time);
            _body.transform.position = _body.transform.position + Vector3.up * 2000;
            time = 0.867f;
            ShangQiangGraphic.transform.position = _shangQiangPoint;
            ShangQiangGraphic.AnimationState.SetAnimation(0, "General/YX_RuJing", false);
            yield return new WaitForSeconds(time);

            State = ShangQiangState.Climb;
            ShangQiangGraphic.AnimationState.AddAnimation(0, "General/Climb_B", true, 0);

            // Started through CoroutineHelper rather than this component, and runs alongside the
            // regeneration that follows.
            CoroutineHelper.Start(summon(_world.Terrain.OffensiveSummonPoints[0]));
            yield return hpRecover();
        }

        private IEnumerator moveDown()
        {
            State = ShangQiangState.Up;
            float time = 0.967f;
            ShangQiangGraphic.AnimationState.SetAnimation(0, "General/YX_ChuJing", false);
            yield return new WaitForSeconds(time);
            ShangQiangGraphic.transform.position += Vector3.up * 2000;
            // Each descent uses the next child in order, so DownPoints needs at least as many
            // children as there are descents, or GetChild throws.
            _body.transform.position = _downPoints.GetChild(_downCount++).position;
            // Recomputes the path index from the new position so that movement resumes along the
            // path from the landing spot.
            _body.moveComponent.CurPathIdx = SoldierBase.FindPathIndex(_body.TerrainPath, _body.LocalPos, 0);
            State = ShangQiangState.Down;
            _body.SpineController.Graphic.AnimationState.SetAnimation(0, "General/YX_LuoDi", false);
            time = 2.7f;
            yield return new WaitForSeconds(time);
            _body.MovingType = MovingType.Stop;
            // Movement is stopped and the skill ended only after the 2.7-second landing animation.
            StopSkill(false);
        }

        private IEnumerator hpRecover()
        {
            float hp_p = _body.HP / _body.MaxHP;
            // The regeneration target is the current threshold plus the recover amount; the stored
            // threshold is then lowered by the delta so the next retreat needs lower HP.
            float threshold = _shangQiangHPThreshold + _shangQiangHPRecover;
            _shangQiangHPThreshold -= _shangQiangHPDelta;

            // Fraction of MaxHP added per one-second tick; with the example values the target is
            // 0.8, the next threshold 0.4, and each tick adds 5%.
            float recover_P = _shangQiangHPRecover / _shangQiangHPRecoverTime;
            // hp_p is read before each addition, so the loop stops one tick after HP reaches the
            // target; starting at 0.45 with 5% ticks, HP ends near 0.85.
            while (hp_p < threshold)
            {
                hp_p = _body.HP / _body.MaxHP;
                _body.HP = _body.HP + recover_P * _body.MaxHP;
                yield return new WaitForSeconds(1);
            }

            // Waits up to 5 world seconds while SkillRun stays true, then clears the flag and
            // descends.
            float waitEndTime = _world.WorldTime + 5;
            while (SkillRun && waitEndTime > _world.WorldTime)
            {
                yield return null;
            }
            SkillRun = false;
            yield return moveDown();
        }

        private IEnumerator duWu()
        {
            float shrinkSpeed = 0;
            while (true)
            {
                yield return null;
                if (State == ShangQiangState.Up || State == ShangQiangState.Down)
                {
                    if (!_duWu_RT.gameObject.activeSelf)
                    {
                        _duWu_RT.gameObject.SetActive(true);
                    }
                    // Grows by Damage1 units per second in width and Damage1 / W_H in height; the
                    // collider is kept at 97% of the visual size.
                    Vector2 deltaSize = new Vector2(this.SkillConfig.Damage1, this.SkillConfig.Damage1 / EllipseCollider2D.W_H);
                    Vector2 size = _duWu_RT.sizeDelta;
                    size = size + deltaSize * Time.deltaTime;
                    _duWu_RT.sizeDelta = size;
                    _duWu_Collider.size = size * 0.97f;
                    if (!_duWuPenShe.activeSelf)
                    {
                        _duWuPenShe.SetActive(true);
                    }
                    // Reset so that the next shrink phase recomputes its speed from the size
                    // reached.
                    shrinkSpeed = 0;
                }
                else
                {
                    if(shrinkSpeed == 0)
                    {
                        // Computed once at the start of each shrink phase so the area reaches zero
                        // width in Damage2 seconds; for example, width 600 with Damage2 3 shrinks
                        // by 200 per second.
                        shrinkSpeed = _duWu_RT.sizeDelta.x / this.SkillConfig.Damage2;
                    }
                    Vector2 size = _duWu_RT.sizeDelta;
                    // Below width 10 the area is hidden and left at that size until the next
                    // growth phase.
                    if (size.x < 10)
                    {
                        if (_duWu_RT.gameObject.activeSelf)
                        {
                            _duWu_RT.gameObject.SetActive(false);
                        }
                        continue;
                    }
                    Vector2 deltaSize = new Vector2(shrinkSpeed, shrinkSpeed / EllipseCollider2D.W_H);
                    size = size - deltaSize * Time.deltaTime;
                    _duWu_RT.sizeDelta = size;
                    _duWu_Collider.size = size * 0.97f;
                    if (_duWuPenShe.activeSelf)
                    {
                        _duWuPenShe.SetActive(false);
                    }
                }
            }
        }

        private IEnumerator summon(Transform path)
        {
            int count = SkillConfig.CallNum[0];
            float delay = SkillConfig.CallInterval[0];
            int i = 0;
            while (i < count)
            {
                float startTime = _world.WorldTime;
                // Counts WorldTime rather than frame time, so each gap lasts CallInterval[0]
                // seconds of world time.
                while (_world.WorldTime - startTime < delay) { yield return null; }

                createSoldier(path);

                // Checked after each creation, so a game over ends the batch right after the
                // current soldier.
                if (_world.GameOver) break;
                i++;
            }
        }

        private void createSoldier(Transform path)
        {
            // Picks a random child of the summon point, which must carry a CurvyPath; the soldier
            // starts at that path's first point.
            List<Vector3> localPath = path.RandomChild().GetComponent<PelneVik.CurvyPath>().GetLocalPath();
            //获取兵种出生点
            Vector3 summonPos = localPath[0];
            int currPathIdx = SoldierBase.FindPathIndex(localPath, summonPos, 0);
            // Each call summons one soldier of a randomly chosen Call entry.
            SummonSoldier summonSoldier = new SummonSoldier()
            {
                pos = summonPos,
                Call = this.SkillConfig.Call.Random(),
                CallNum = 1,
                TerrainPath = localPath,
                PathID = 0,
                RoadID = 0,
                CurPathIdx = currPathIdx
            };

            Summon(summonSoldier);
        }
    }
}

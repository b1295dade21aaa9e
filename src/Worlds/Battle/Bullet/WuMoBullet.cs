/*
 * Ink projectile that travels along a soldier road, moving by Speed each physics step once SetPos
 * has configured it. The road is walked in three stages, next path, current path, then previous
 * path, each from its last point toward its first; a missing stage is skipped, and after the third
 * the object is destroyed. Any soldier entering its trigger takes the skill's Damage1 as WuMo
 * damage, after which a hero experience roll may broadcast a statistics message. It is a plain
 * MonoBehaviour holding its own world and skill config.
 */
using System;
using System.Collections.Generic;
using EVLARO.Core;
using UnityEngine;
using Worlds.Battle;

namespace Worlds.Battle.Bullet
{
    public class WuMoBullet : MonoBehaviour
    {
        private int CurPathIdx;
        [HideInInspector]
        public List<Vector3> LastLinePath;
        [HideInInspector]
        public List<Vector3> LinePath;
        [HideInInspector]
        public List<Vector3> NextLinePath;
        /// <summary>
        /// Distance travelled within the current stage; reset to zero when a stage ends.
        /// </summary>
        private float distance;
        public float Speed;
        public Transform Jian_transform;
        /// <summary>
        /// False until SetPos runs, so FixedUpdate does nothing before the paths and world are set.
        /// </summary>
        private bool StartCast = false;
        private SkillConfig skillConfig;
        private BattleWorld _world;
        /// <summary>
        /// Stage counter: 0 next path, 1 current path, 2 previous path, 3 or more finished.
        /// </summary>
        private int index = 0;
        /// <summary>
        /// Moves Speed units per fixed step, so travel follows physics steps and halts while the
        /// world is paused.
        /// </summary>
        private void FixedUpdate()
        {
            if(StartCast && _world.GamePause == false)
                SetPosSync(Speed);
        }

        /// <summary>
        /// Only logs an error when no CapsuleCollider2D is attached.
        /// </summary>
        private void SetCapsuleCollider()
        {
            if (GetComponent<CapsuleCollider2D>() == null)
            {
                Debug.LogError($"舞墨子弹缺少碰撞体");
            }
        }

        /// <summary>
        /// Any collider carrying a SoldierBase is hit, with no faction check; the new attack data
        /// names only target and skill and turns off night damage reduction.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D other)
        {
            var soldier = other.GetComponent<SoldierBase>();
            if (soldier != null)
            {
                BulletAttackData addAttackData = new BulletAttackData()
                {
                    Target = soldier,
                    Skill=SkillNames.WuMo,
                    NightDamageReduction = false,
                };
                addAttackData.SkillAttack(skillConfig.Damage1);
                ComputeHeroExp();
            }
        }

        /// <summary>
        /// Reads the point lists of the given curvy path tip, keeping previous and next only when
        /// they exist. offect shifts the sword child sideways and moves the collider to match, with
        /// the collider also lowered by 5; Speed is drawn between 10 and 12.
        /// </summary>
        public void SetPos(float dis,int lineTipId,float offect, SkillConfig _skillConfig, BattleWorld world)
        {
            _world = world;
            LinePath = _world.Terrain.soldierRoadManager.curvyPathTips[lineTipId].curvyPath.pointList;
            if (_world.Terrain.soldierRoadManager.curvyPathTips[lineTipId].LastPath != null)
            {
                LastLinePath = _world.Terrain.soldierRoadManager.curvyPathTips[lineTipId].LastPath.pointList;
            }

            if (_world.Terrain.soldierRoadManager.curvyPathTips[lineTipId].NextPath != null)
            {
                NextLinePath = _world.Terrain.soldierRoadManager.curvyPathTips[lineTipId].NextPath.pointList;
            }
            skillConfig = _skillConfig;
            Speed = UnityEngine.Random.Range(10f,12f);
            //移动
            Jian_transform.localPosition = new Vector3(offect, 0, 0);
            transform.GetComponent<CapsuleCollider2D>().offset=new Vector2(offect,-5);
            StartCast = true;
        }

        /// <summary>
        /// Adds dis to the stage distance and places the object there; once all stages are done it
        /// destroys the object and parks it at (2048, 2048), which applies because Unity delays
        /// destruction to the end of the frame.
        /// </summary>
        public void SetPosSync( float dis)
        {
            distance += dis;
            if (index < 3)
            {
                transform.localPosition = GetPos(distance);
            }
            else
            {
                Destroy(gameObject);
                transform.localPosition = new Vector3(2048,2048,0);
            }
        }
        
        /// <summary>
        /// Walks the stage's list from its last point backward, summing segment lengths until the
        /// sum reaches dis, then returns the point on that segment. Example: points at x 0, 4, 10
        /// and dis 7: segment 10→4 sums 6, segment 4→0 sums 10 ≥ 7, so the result is
        /// BetweenPoint(0, 4, 3), x = 3.
        /// </summary>
        private Vector3 GetPos(float dis)
        {
            float totalLine = 0;
            List<Vector3> list;
            switch (index)
            {
                case 0:
                    // A missing next path ends stage 0 at once, and the parked position is
                    // returned for this step.
                    if (NextLinePath == null)
                    {
                        index++;
                        return new Vector3(2048,2048, 0);
                    }
                    list = NextLinePath;
                    break;
                case 1:
                    list =LinePath;
                    break;
                case 2:
                    if (LastLinePath == null)
                    {
                        index++;
                        return new Vector3(2048,2048, 0);
                    }
                    list = LastLinePath;
                    break;
                default:
                    list = new List<Vector3>();
                    break;
            }
            for (int k = list.Count - 1; k > 0; k--)
            {
                totalLine += Vector3.Distance(list[k], list[k - 1]);

                if (totalLine >= dis)
                {
                    // Facing is set from the current position toward the segment's far point; a
                    // zero direction leaves rotation unchanged.
                    Vector3 nowDir = (list[k - 1] - transform.localPosition).normalized;
                    if (nowDir != Vector3.zero)
                    {
                        transform.localEulerAngles = new Vector3(0, 0, -SpineAnimUtil.V2R(nowDir));
                    }
                    return  BetweenPoint(list[k - 1], list[k], totalLine - dis);
                }
            }
            // Reached when dis exceeds the stage's length or the list has fewer than two points;
            // the stage advances and distance restarts at zero.
            index++;
            distance = 0;
            return new Vector3(2048,2048, 0);
        }
        //获取对准目标的角度
        public static float GetAngle(Transform trs, Transform target)
        {
            // Rotates trs about z to face target as a side effect and returns degrees in 0–360; a
            // target straight below gives -90, returned as 270.
            Vector3 from_to = target.transform.position - trs.transform.position;
            from_to = from_to.normalized;
            float angle = Mathf.Atan2(from_to.y, from_to.x) * Mathf.Rad2Deg;
            angle = angle < 0 ? angle + 360 : angle;
            trs.eulerAngles = new Vector3(0, 0, angle);
            return angle;
        }
        /// <summary>
        /// progress is a distance, not a fraction: start (0,0,0), end (4,0,0) and progress 3 give
        /// (3,0,0).
        /// </summary>
        public static Vector3 BetweenPoint(Vector3 start, Vector3 end, float progress)
        {
            //由A指向B的单位向量 乘 前进距离
            return (end - start).normalized * progress + start;
        }
        
        /// <summary>
        /// Returns without broadcasting if any hero slot is null or dead. Otherwise it rolls 1–99,
        /// since Range's int maximum is exclusive, and continues only on 1 to 3; the config's first
        /// backslash-separated field must then parse as an integer before Hero_ExpStatistics is
        /// broadcast.
        /// </summary>
        private void ComputeHeroExp(){
        
        for(int i = 0; i < _world.Part<Hero>().Heros.Count; i++){
            if(_world.Part<Hero>().Heros[i] == null || _world.Part<Hero>().Heros[i].IsDeath){
                return;
            }
        }
        
        
        int min = 1;
        int max = 100;
        
        int rand = UnityEngine.Random.Range(min,max);
        
        if(rand > 3){    
            return;
        }
        var strs = BattleWorld.GlobalConfig[BattleGlobalConfigKeys.HeroExpStatistics].Text.Split('\\');
        int rate = int.Parse(strs[0]);//击中概率
        
        _world.Messenger.Broadcast(BattleWorldMsgID.Hero_ExpStatistics);
        
        int add = int.Parse(strs[0]);
    }
    }
}

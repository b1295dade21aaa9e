/*
 * Casts a line of ink bullets along the road of the targeted soldier. LogicRun stores the target's
 * RoadID, then the body plays Ready, Charge and Cast. When Cast ends, 18 bullets are spawned
 * before the lifecycle is finished and the Finish animation plays. Bullets load asynchronously and
 * are placed on the curvy path whose RoadId matches; RoadID returns to -1 when Finish ends.
 */
using EVLARO.Core;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Worlds.Battle.Bullet;

namespace Worlds.Battle
{
    //舞墨
    public class WuMo : DirectedSkillComp
    {
        /// <summary>
        /// -1 means no road. If it is still -1 when bullets spawn, no path matches and each bullet
        /// is destroyed.
        /// </summary>
        int RoadID = -1;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarSkill;
            Data.TriggerOnMove = false;
        }

        public override void LogicRun()
        {
            if (Target != null)
            {
                RoadID = Target.RoadID;
            }
            else
            {
                Debug.LogError("舞墨目标已死亡");
            }
            Ready(SoldierAnimState.DirectedSkill_Ready);
        }

        void Ready(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Ready, Charge, false);
        }

        void Charge(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Charge, Cast, false);
            EVLARO.Core.MonoSingleton<EVLARO.Core.AudioManagerSource>.I.PlayAsync("SFX_Skill1050_01");
        }

        void Cast(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Cast, Finish, false);
        }

        void Finish(SoldierAnimState state)
        {
            CreateWuMo(RoadID);
            // The lifecycle is finished here, before the Finish animation plays, and SkillEnd
            // triggers Finish again when it ends.
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
            PlayAnima(SoldierAnimState.DirectedSkill_Finish, SkillEnd, false);
        }

        void CreateWuMo(int roadId)
        {
            int oneOrM = -1;
            float pos = 0;
            for (int i = 0; i < 18; i++)
            {
                // oneOrM flips sign on each pass, so offsets alternate sides: i = 0 is positive
                // and i = 1 negative. The magnitude is a random 0 to 60 in steps of 10.
                oneOrM *= -1;
                int offectJudgment = Random.Range(0, 7);
                // Distances run 0, 20, 40, … 340 along the path.
                pos = i * 20;
                WuMoBulletShow(pos, offectJudgment * 10 * oneOrM, roadId);
            }
        }

        async void WuMoBulletShow(float dis,float Offect,int roadId)
        {
            GameObject b = await Addressables.InstantiateAsync(@"OrbitPart/WuMoBullet.prefab").Task;
            b.transform.SetParent(_world.Terrain.transform);
            int downStiles = -1;
            // The loop keeps the last index whose RoadId matches, and that index, not the RoadId,
            // is passed to SetPos.
            for (int i = 0; i < _world.Terrain.soldierRoadManager.curvyPathTips.Count; i++)
            {
                if (_world.Terrain.soldierRoadManager.curvyPathTips[i].RoadId == roadId)
                {
                    downStiles = i;
                }
            }
            if (downStiles >= 0)
                b.GetComponent<WuMoBullet>().SetPos(dis, downStiles, Offect,SkillConfig,_world);
            else
                Object.Destroy(b);
        }

        void SkillEnd(SoldierAnimState state)
        {
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
            RoadID = -1;
        }
        void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            if (obj == SpineAnimFrameEventName.SkillAttack)
            {
                Debug.LogError("触发舞墨子弹");
            }
            EVLARO.Core.MonoSingleton<EVLARO.Core.AudioManagerSource>.I.PlayAsync($"SFX_Skill{(int)ID}_01");
        }

        void onAnimPlayEnd()
        {
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);

        }
    }
}

/*
 * Battle-world part that opens hidden roads on request, with empty input and output parts and
 * build-environment flags alongside. When enabled it listens for the open-hidden-road message
 * carrying a road ID; the handler plays the road's Open animation, activates its collider, plays
 * audio on animation events, and on completion activates each offensive path whose road ID
 * matches. Disabling removes the listener, so requests are handled only while the part is enabled.
 */
using System;
using System.Collections.Generic;
using EVLARO.Core;
using EVLARO.Play;
using Spine.Unity;
using UnityEngine;
using Spine;
using UnityEngine.UI;
using Event = Spine.Event;

namespace Worlds.Battle
{
    public class TriggerPart : Part<BattleWorld>
    {
        private TriggerPartInput _partInput;
        private TriggerPartOutput _partOutput;

        public TriggerPart(WorldBase worldBase)
            : base(worldBase)
        {
            _partInput = new TriggerPartInput(_world);
            _partOutput = new TriggerPartOutput(_world);
        }

        public override void Dispose()
        {
            _partInput.Dispose();
            _partOutput.Dispose();
        }

        /// <summary>
        /// Add and Remove use the same method group, so the Remove in OnDisable matches what
        /// OnEnable registered.
        /// </summary>
        public override void OnEnable()
        {
            base.OnEnable();
            _partInput?.OnEnable();
            _partOutput?.OnEnable();
            addListener();
        }

        public override void OnDisable()
        {
            base.OnDisable();

            _partInput.OnDisable();
            _partOutput.OnDisable();
            removeListener();
        }

        private void addListener()
        {
            _world.Messenger.Add(BattleWorldMsgID.Trigger_OpenHideRoad_NoSoldier, onOpenHideRoad_NoSoldier);
        }

        private void removeListener()
        {
            _world.Messenger.Remove(BattleWorldMsgID.Trigger_OpenHideRoad_NoSoldier, onOpenHideRoad_NoSoldier);
        }

        private void onOpenHideRoad_NoSoldier(object obj)
        {
            // The message object must be a boxed int; an unknown road ID does nothing.
            int roadID = (int)obj;
            HideRoadComps hideRoadComps = _world.Terrain.HideRoads.Find((hr) => hr.RoadID == roadID);
            if (hideRoadComps != null)
            {
                // Track 0 plays Open once without looping, and the Complete handler captures
                // roadID for the follow-up.
                TrackEntry trackEntry = hideRoadComps.SpineGraphic.AnimationState.SetAnimation(0, "Open", false);
                hideRoadComps.RoadCollider.SetActive(true);
                trackEntry.Complete += (track) =>
                {
                    onOpenHideRoad_NoSoldierEnd(roadID);
                };

                trackEntry.Event += Play_Event;
            }
        }
        private void Play_Event(TrackEntry trackEntry, Event e)
        {
            // Only events named Audio or Audio1 play sound, passing the event's string value to
            // PlayAsync.
            if (e.Data.Name == "Audio" || e.Data.Name == "Audio1")
            {
                MonoSingleton<AudioManagerSource>.I.PlayAsync(e.String);
            }
        }

        /// <summary>
        /// Looks the road up again by ID and reactivates its collider, then walks OffensivePaths by
        /// child index: if GetRoadID returns the opened ID for children 1 and 3, exactly those two
        /// paths switch on.
        /// </summary>
        private void onOpenHideRoad_NoSoldierEnd(int roadID)
        {
            _world.Terrain.HideRoads.Find((hr) => hr.RoadID == roadID).RoadCollider.SetActive(true);
            int count = _world.Terrain.OffensivePaths.childCount;
            for (int i = 0; i < count; i++)
            {
                if (_world.Part<SoldierBuilderManager>().GetRoadID(i) == roadID)
                {
                    _world.Terrain.OffensivePaths.GetChild(i).gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Inspector data pairing a road's collider object and Spine graphic with its ID.
    /// </summary>
    [Serializable]
    public class HideRoadComps
    {
        [Header("碰撞区域")]
        public GameObject RoadCollider;

        [Header("Spine动画")]
        public SkeletonGraphic SpineGraphic;

        [Header("道路ID")]
        public int RoadID;
    }
}

//输入输出
namespace Worlds.Battle
{
    public class TriggerPartInput : IPartInput
    {
        private BattleWorld _world;

        public TriggerPartInput(BattleWorld world)
        {
            _world = world;
        }

        /// <summary>
        /// Dispose only drops the world reference; the listener hooks are empty.
        /// </summary>
        public void Dispose()
        {
            _world = null;
        }

        public void OnEnable()
        {
            addListener();
        }

        public void OnDisable()
        {
            removeListener();
        }

        private void addListener()
        {
        }

        private void removeListener()
        {
        }

        public void LogicUpdate()
        {

        }
    }

    /// <summary>
    /// Mirrors TriggerPartInput: holds the world and forwards enable and disable to empty hooks.
    /// </summary>
    public class TriggerPartOutput : IPartOutput
    {
        private BattleWorld _world;

        public TriggerPartOutput(BattleWorld world)
        {
            _world = world;
        }

        public void Dispose()
        {
            _world = null;
        }

        public void OnEnable()
        {
            addListener();
        }

        public void OnDisable()
        {
            removeListener();
        }

        private void addListener()
        {
        }

        private void removeListener()
        {
        }

        public void LogicUpdate()
        {

        }
    }
}

//运行环境
namespace Worlds.Battle
{
    public static class RunEnv
    {
        /// <summary>
        /// Fixed at PUBLIC, so RewardAdd, PowerAdd, UnLockTestScene and HurtLog are false and
        /// UseSteam is true.
        /// </summary>
        public static readonly Env env = Env.PUBLIC;

        /// <summary>
        ///  是否发放奖励
        /// </summary>
        public static bool RewardAdd => env == Env.DEV;

        /// <summary>
        /// 战力值是否增加
        /// </summary>
        public static bool PowerAdd => env == Env.DEV;


        /// <summary>
        /// 解锁测试关卡
        /// </summary>
        public static bool UnLockTestScene => env == Env.DEV || env == Env.TEST;


        /// <summary>
        /// 使用steam
        /// </summary>
        public static bool UseSteam => env == Env.PUBLIC;

        /// <summary>
        /// 内部伤害计算
        /// </summary>
        public static bool HurtLog => new List<Env>() { Env.DEV,Env.TEST }.Contains(env);
    }
}

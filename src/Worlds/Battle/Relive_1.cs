/*
 * Revives the dead unit as a single summon of the configured soldier at ResurrectionPos, reusing
 * its road, path and path index. OnDeath prepares the summon data and subscribes to frame events.
 * The revival happens on the Resurrection frame event or in AfterDeath, whichever comes first, and
 * hasRun stops it from happening twice.
 */
using EVLARO.Core;
using UnityEngine;

namespace Worlds.Battle
{
    /// <summary>
    /// 复活主角(简单版本,在死亡位置复活自己)
    /// </summary>
    public class Relive_1 : SkillComp
    {
        public override void OnDeath()
        {
            // Subscribes with +=, so existing frame handlers keep running; logicRelive
            // unsubscribes after the summon.
            _body.SpineController.OnFrameEvent += onFrameEvent;
            summonSoldier = new SummonSoldier()
            {
                pos = ResurrectionPos,      //计算出复活的特定坐标
                Call = _soldierID,
                CallNum = 1,
                TerrainPath = _body.TerrainPath,
                PathID = _body.PathID,
                RoadID = _body.RoadID,
                CurPathIdx = _body.moveComponent.CurPathIdx,

                playIdleAnima = true
            };

        }

        string _soldierID;
        SummonSoldier summonSoldier;
        void onFrameEvent(SpineAnimFrameEventName arg1, SkillNames skill)
        {
            if (arg1 == SpineAnimFrameEventName.Resurrection)
            {
                // The position is recomputed at the moment of revival, not at death.
                summonSoldier.pos = ResurrectionPos;
                logicRelive();
            }
        }

        public override void AfterDeath()
        {
            summonSoldier.pos = ResurrectionPos;
            logicRelive();
        }

        bool hasRun;
        void logicRelive()
        {
            // The first of the frame event and AfterDeath performs the summon; the later one
            // returns here.
            if (hasRun)
                return;
            hasRun = true;
            Summon(summonSoldier);
            _body.SpineController.OnFrameEvent -= onFrameEvent;
        }

        public override void OnLevelChange()
        {
            base.OnLevelChange();

            CallConfig callConfig = SkillConfig.GetCallConfig(0);
            // The summoned soldier ID comes from the first call config and is refreshed on each
            // level change, so it is ready before OnDeath.
            _soldierID = callConfig.Call;
        }
    }
}

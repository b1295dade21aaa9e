/*
 * On death, waits for the Resurrection frame event of the dying body's animation. It then summons
 * the configured number of soldiers one after another, 0.2 seconds apart, at the Resurrection
 * bone's position, each on a random line of the body's road, and finishes the life cycle after the
 * last one. The controller, road and path values are captured in OnDeath and read later by the
 * summon coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using EVLARO.Core;
using UnityEngine;
using PelneVik;

namespace Worlds.Battle
{
    /// <summary>
    /// 复活主角,且召唤其他单位
    /// </summary>
    public class Relive_2 : SkillComp
    {

        string _soldierID;
        int _soldierCount;
        Vector3 _worldPos;
        EVLARO.Core.SpineAnimationCtrl.SpineAnimator _spineController;
        int _pathID;
        int _roadID;
        int _pathLineIndex;
        string _lastPathName;

        public override void OnLevelChange()
        {
            base.OnLevelChange();

            CallConfig callConfig = SkillConfig.GetCallConfig(0);
            _soldierID = callConfig.Call;
            // The number of soldiers summoned per revival.
            _soldierCount = callConfig.CallNum;
        }

        public override void OnDeath()
        {
            _spineController = _body.SpineController;
            _roadID = _body.RoadID;
            _pathID = _body.PathID;
            _pathLineIndex = _body.PathLineIndex;

            // Assignment replaces any frame callback already set on the controller.
            _body.SpineController.OnFrameEvent = onFrameEvent;
        }

        void onFrameEvent(SpineAnimFrameEventName arg1, SkillNames arg2)
        {
            if (arg1 == SpineAnimFrameEventName.Resurrection)
            {
                CoroutineHelper.Start(creates());
            }
        }

        IEnumerator creates()    //召唤其他死士事件
        {
            // The bone position is read once, so every summon shares it.
            Vector3 pos = _spineController.GetBoneWorldPos("Resurrection");

            //召唤小兵
            for (int i = 0; i < _soldierCount; i++)
            {
                createSoldier(_soldierID, pos);

                // For example, with a count of 3 the soldiers appear at 0, 0.2 and 0.4 seconds,
                // and the life cycle finishes at 0.6 seconds.
                yield return new WaitForSeconds(.2f);

            }

            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }

        private void createSoldier(string soldierID, Vector2 pos)
        {

            SoldierConfig config = GlobalConfig.SoldierConfigs[soldierID];

            // If no random line exists for the road, the error is logged and only this soldier is
            // skipped; the loop continues.
            CurvyPath path = _world.Terrain.RandomLine(_roadID);

            if (path == null)
            {
                Debug.LogError($"[Relive_2]道路{_roadID}中随机路线失败");
                return;
            }

            // GraphicOffset is subtracted from the bone position to get the spawn point.
            Vector2 bornPos = pos - config.GraphicOffset;
            //Soldier path id
            int pathID = path.transform.GetSiblingIndex();

            List<Vector3> localpath = path.GetLocalPath();
            //只可能是从行进中的路线召唤， 召唤时应该让死士在就近的位置
            int idx = SoldierBase.FindPathIndex(localpath, bornPos, 0);

            SummonSoldier call = new SummonSoldier()
            {
                pos = bornPos,
                Call = soldierID,
                CallNum = 1,
                TerrainPath = localpath,
                PathID = pathID,
                RoadID = _world.Part<SoldierBuilderManager>().GetRoadID(pathID),
                CurPathIdx = idx,
                IsSummonSoldier = false,//false 不创建属性，true 创建属性
            };

            Summon(call);
        }

        /// <summary>
        /// Collects offensive paths whose names contain "_" followed by the road ID, for example
        /// "_2" for road 2, and picks one at random. It retries while the pick repeats the previous
        /// one, unless only one line matched.
        /// </summary>
        CurvyPath randomDrawLine()
        {
            var curr = "_" + _roadID;
            List<Transform> lines = new List<Transform>();

            foreach (Transform item in _world.Terrain.OffensivePaths)
            {
                if (item.name.IndexOf(curr) != -1)
                    lines.Add(item);
            }

            CurvyPath path = null;

            do
            {
                path = lines.Random().GetComponent<CurvyPath>();
            }
            while (path.name == _lastPathName && lines.Count > 1);

            _lastPathName = path.name;
            return path;
        }
    }
}

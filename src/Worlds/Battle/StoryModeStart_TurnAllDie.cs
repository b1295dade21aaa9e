/*
 * Story trigger for the end of a given build turn. It first stops further spawning, then waits
 * until every created soldier has died before playing its children.
 */
using System.Collections;
using UnityEngine;
using EVLARO.Play;

namespace Worlds.Battle
{
    public class StoryModeStart_TurnAllDie : MonoBehaviour, IStoryModeStart
    {
        public int Turn;

        BattleWorld _world;

        public void Init(BattleWorld world)
        {
            _world = world;

            _world.Messenger.Add(BattleWorldMsgID.SoldierBuildTurnEnd, onSoldierBuildTurnEnd);
        }
        void OnDestroy()
        {
            _world?.Messenger.Remove(BattleWorldMsgID.SoldierBuildTurnEnd, onSoldierBuildTurnEnd);
        }
        void onSoldierBuildTurnEnd(object obj)
        {
            if ((int)obj == Turn)
            {
                // SoldierBuilderManager is in StoryModePart's list of operate parts, so it is
                // switched back on when the sequence ends.
                _world.Part<SoldierBuilderManager>().OnDisable();
                StartCoroutine(waitAllDie());
            }
        }
        IEnumerator waitAllDie()
        {
            DataManager dataManager = _world.Part<DataManager>();
            // Checked once a frame. With 12 created and 11 dead it keeps waiting, and at 12 dead
            // the story starts. The coroutine runs on this component, so it stops if the object is
            // deactivated or destroyed.
            while (dataManager.SoldierDeathCount < dataManager.SoldierCreatedCount)
            {
                yield return null;
            }
            _world.Part<StoryModePart>().PlayStroyMode(transform);
        }
    }
}

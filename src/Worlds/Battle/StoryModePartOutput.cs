/*
 * Shows and hides the story talk bubble in response to StoryMode_ShowTalk and StoryMode_HideTalk
 * messages. It listens only while enabled.
 */
using EVLARO.Core;
using EVLARO.Play;
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle
{
    public class StoryModePartOutput : IPartOutput
    {
        BattleWorld _world;
        StoryModePanelComps _comps;
        public StoryModePartOutput(BattleWorld world)
        {
            _world = world;
            // Requires an active object named StoryModePanel, which StoryModePart.Preload creates
            // before building this handler.
            _comps = GameObject.Find("StoryModePanel").GetComponent<StoryModePanelComps>();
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

        void addListener()
        {
            _world.Messenger.Add(BattleWorldMsgID.StoryMode_ShowTalk, onShowTalk);
            _world.Messenger.Add(BattleWorldMsgID.StoryMode_HideTalk, onHideTalk);
        }

        void removeListener()
        {
            _world.Messenger.Remove(BattleWorldMsgID.StoryMode_ShowTalk, onShowTalk);
            _world.Messenger.Remove(BattleWorldMsgID.StoryMode_HideTalk, onHideTalk);
        }

        private void onHideTalk(object obj)
        {
            _comps.TaskComp.Hide();
        }

        private void onShowTalk(object obj)
        {
            // The payload comes from StoryModeTalkItem.Show. A payload of any other type becomes
            // null here.
            StoryModeTalkItem talk = obj as StoryModeTalkItem;
            _comps.TaskComp.Show(talk);
        }
        
        public void LogicUpdate()
        {
        }
    }
}

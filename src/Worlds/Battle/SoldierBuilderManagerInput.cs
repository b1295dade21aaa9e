/*
 * Reads the early-call hotkeys from the global config and locates the panel. Each LogicUpdate then
 * broadcasts SoldierBuilder_Start when a configured key is pressed and
 * SoldierBuilderManager.CanDispatch allows it.
 */
using EVLARO.Core;
using EVLARO.Play;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle
{
    public class SoldierBuilderManagerInput : IPartInput
    {
        private BattleWorld _world;
        private SoldierBuilderManagerPanelComps _comps;
        KeyCode[] _startBuild_Key = new KeyCode[3];

        public SoldierBuilderManagerInput(BattleWorld world)
        {
            _world = world;
            // Key names are separated by apostrophes and parsed as KeyCode names. The array holds
            // three, so more than three names would overflow it.
            string[] keyEvents = BattleWorld.GlobalConfig[BattleGlobalConfigKeys.SoldierBuild_Start_KeyCode].Text.Split('\'');
            for (int i = 0; i < keyEvents.Length; i++)
            {
                _startBuild_Key[i] = (KeyCode)Enum.Parse(typeof(KeyCode), keyEvents[i]);
            }
            _comps = GameObject.Find("SoldierBuilderManagerPanel").GetComponent<SoldierBuilderManagerPanelComps>();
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
            //波次提前下拉 和 快捷键控制
            for (int i = 0; i < _startBuild_Key.Length; i++)
            {
                if (Input.GetKeyDown(_startBuild_Key[i]) && _world.Part<SoldierBuilderManager>().CanDispatch)
                {
                    // Sends the position of the panel list's first child. The break keeps it to
                    // one broadcast per frame even if several keys are pressed.
                    _world.Messenger.Broadcast(BattleWorldMsgID.SoldierBuilder_Start, _comps.List.GetChild(0).transform.position);
                    break;
                }
            }
        }
    }
}

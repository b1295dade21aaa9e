/*
 * Closes the build menu from user input. Show and hide messages toggle _enabled, and while the
 * menu is open a back-key handler is registered. LogicUpdate closes it on a right click, or on a
 * left click whose UI raycast hits neither a build item nor a tower.
 */
using System.Collections.Generic;
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Worlds.Battle
{
    public class BuildOperateInput : IPartInput
    {
        BattleWorld _world;
        private BuildOperateComps _comps;
        /// <summary>
        /// Mirrors whether the build panel is open; clicks are ignored while it is false.
        /// </summary>
        bool _enabled;
        
        public BuildOperateInput(BattleWorld world)
        {
            _world = world;
            // The panel must already be instantiated and named, which Preload ensures before it
            // constructs this class.
            _comps = GameObject.Find("BuildOperatePanel").GetComponent<BuildOperateComps>();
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

        #region Listener
        private void addListener()
        {
            _world.Messenger.Add(BattleWorldMsgID.BuildOperate_ShowPanel, onShowPanel);
            _world.Messenger.Add(BattleWorldMsgID.BuildOperate_HidePanel, onHidePanel);
        }

        private void removeListener()
        {
            _world.Messenger.Remove(BattleWorldMsgID.BuildOperate_ShowPanel, onShowPanel);
            _world.Messenger.Remove(BattleWorldMsgID.BuildOperate_HidePanel, onHidePanel);
        }

        void onHidePanel(object obj)
        {
            _enabled = false;
            _world.Messenger.Remove(BattleWorldMsgID.OnBackKey, onClickBackKey);
        }

        void onShowPanel(object obj)
        {
            _enabled = true;
            // The back-key handler exists only while the panel is open and is removed again in
            // onHidePanel.
            _world.Messenger.Add(BattleWorldMsgID.OnBackKey, onClickBackKey, 10);
        }

        void onClickBackKey(object obj)
        {
            _world.Messenger.Abort(BattleWorldMsgID.OnBackKey);
            _world.Messenger.Broadcast(BattleWorldMsgID.BuildOperate_HidePanel, null);
        }
        #endregion

        #region Update
        public void LogicUpdate()
        {
            if (Input.GetMouseButtonDown(1) && _enabled)
            {
                _world.Messenger.Broadcast(BattleWorldMsgID.BuildOperate_HidePanel, null);
            }
            else if ( Input.GetMouseButtonDown(0) && _enabled )
            {
                // Clicking empty map hides the panel, while clicking a build item or a tower
                // leaves it open.
                List<RaycastResult> lr = CanvasHelper.GetRaycastResults();
                if (!lr.Exists(r => r.gameObject.GetComponent<BuildOperateItemComp>() != null)){
                    if (!lr.Exists(r => r.gameObject.GetComponent<TowerBase>() != null))
                    {
                        _world.Messenger.Broadcast(BattleWorldMsgID.BuildOperate_HidePanel, null);
                    }
                }
            }
            
        }
        #endregion
    }
}

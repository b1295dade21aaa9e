/*
 * Shows and hides the guard panel, its detail view and the guard cards in response to world
 * messages. OnEnable finds the GuardPanel object, hides it, and builds one GuardItemComp card for
 * each entry in GlobalConfig.GuardConfigs. Opening the panel or the view registers a back-key
 * handler that closes just that layer, and the handler is removed again when the layer closes.
 */
using EVLARO.Play;
using UnityEngine;

namespace Worlds.GameMap
{
    public class GuardPartOutput : IPartOutput
    {
        GameMapWorld _world;
        GuardPartPanelComps _comps;
        int type;

        public GuardPartOutput(GameMapWorld world)
        {
            _world = world;
        }

        public void Dispose()
        {
            _world = null;
        }

        public void OnEnable()
        {
            if (_comps == null)
            {
                _comps = GameObject.Find("GuardPanel").GetComponent<GuardPartPanelComps>();
            }
            // The panel starts hidden; OpenGuardPanel shows it through PanelEffect.
            _comps.gameObject.SetActive(false);


            foreach (var item in GlobalConfig.GuardConfigs)
            {
                var go = GameObject.Instantiate(_comps.CardItem, _comps.content.transform);
                var comp = go.GetComponent<GuardItemComp>();
                comp.Init(item.Value, _world);
                go.SetActive(true);
            }
            addListener();
        }

        public void OnDisable()
        {
            removeListener();
        }

        private void addListener()
        {
            _world.Messenger.Add(GameMapWorldMsgID.OpenGuardPanel, onOpenGuardPanel);
            _world.Messenger.Add(GameMapWorldMsgID.CloseGuardPanel, onCloseGuardPanel);
            _world.Messenger.Add(GameMapWorldMsgID.CloseViewGuardPanel, onCloseViewGuardPanel);
            _world.Messenger.Add(GameMapWorldMsgID.GuardPanel_View, onViewGuardPanel);
            _world.Messenger.Add(GameMapWorldMsgID.GuardPanel_Select, SyncCartSelect);
        }


        private void removeListener()
        {
            _world.Messenger.Remove(GameMapWorldMsgID.OpenGuardPanel, onOpenGuardPanel);
            _world.Messenger.Remove(GameMapWorldMsgID.CloseGuardPanel, onCloseGuardPanel);
            _world.Messenger.Remove(GameMapWorldMsgID.CloseViewGuardPanel, onCloseViewGuardPanel);
            _world.Messenger.Remove(GameMapWorldMsgID.GuardPanel_View, onViewGuardPanel);
            _world.Messenger.Remove(GameMapWorldMsgID.GuardPanel_Select, SyncCartSelect);
        }

        private void onCloseViewGuardPanel(object obj)
        {
            _comps.gView.SetActive(false);

            _world.Messenger.Remove(GameMapWorldMsgID.OnBackKey, onViewBackKey);
        }

        private void onViewGuardPanel(object obj)
        {
            GuardConfig guardConfig = (GuardConfig)obj;
            _comps.gView.SetActive(true);
            _comps.gView.GetComponent<GuardViewComp>().Init(guardConfig);

            // The view's back-key handler is added with 12 and the panel's with 11. Each handler
            // aborts the OnBackKey broadcast before closing its own layer.
            _world.Messenger.Add(GameMapWorldMsgID.OnBackKey, onViewBackKey, 12);
        }

        private void onCloseGuardPanel(object obj)
        {
            _comps.PanelEffect.Hide();
           
            // Removing the handler here also covers closing through the Close button, so a later
            // back key does not reach a closed panel.
            _world.Messenger.Remove(GameMapWorldMsgID.OnBackKey, onBackKey);
        }

        private void onOpenGuardPanel(object obj)
        {
            _comps.PanelEffect.Show();

            _world.Messenger.Add(GameMapWorldMsgID.OnBackKey, onBackKey, 11);
        }
        /// <summary>
        /// Re-runs StateSync on every card under content after a Use or Used click changes the
        /// selection.
        /// </summary>
        void SyncCartSelect(object obj)
        {
            foreach (var item in _comps.content.GetComponentsInChildren<GuardItemComp>())
            {
                item.StateSync();
            }
        }

        private void onBackKey(object obj)
        {
            _world.Messenger.Abort(GameMapWorldMsgID.OnBackKey);
            onCloseGuardPanel(null);
        }
        private void onViewBackKey(object obj)
        {
            _world.Messenger.Abort(GameMapWorldMsgID.OnBackKey);
            onCloseViewGuardPanel(null);
        }
        public void LogicUpdate()
        {
        }
    }
}

/*
 * Connects the talent panel's background close button to a Talent_Close broadcast on the world
 * messenger. The constructor finds the panel by the name TalentPartPanel. The listener is added in
 * OnEnable and removed in OnDisable, so the two calls must come in pairs.
 */
using UnityEngine;
using UnityEngine.UI;
using EVLARO.Play;
using EVLARO.Core;

namespace Worlds.GameMap
{
    public  class TalentPartInput : IPartInput
    {
        GameMapWorld _world;
        TalentPartComps _comps;
        public TalentPartInput(GameMapWorld world)
        {
            _world = world;
            _comps = GameObject.Find("TalentPartPanel").GetComponent<TalentPartComps>();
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
            _comps.bgClose.onClick.AddListener(onClickClose);
        }
        void removeListener()
        {
            _comps.bgClose.onClick.RemoveListener(onClickClose);
        }
        
        void onClickClose()
        {
            _world.Messenger.Broadcast(GameMapWorldMsgID.Talent_Close, null);
        }

        public void LogicUpdate()
        {
        }
    }
}

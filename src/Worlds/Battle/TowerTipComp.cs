/*
 * Closes a tower tip panel through OnClickClose or the back key. While enabled it holds a back-key
 * handler at priority 10. Closing removes that handler and destroys the object, and disabling
 * broadcasts GameUnpause.
 */
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;

namespace Worlds.Battle
{
	public class TowerTipComp : MonoBehaviour
    {
        public void OnClickClose()
        {

            BattleWorld world = WorldBase.Current as BattleWorld;
            world.Messenger.Remove(BattleWorldMsgID.OnBackKey, onClickBackKey);
            // Deactivating first runs OnDisable at once, so GameUnpause is sent before the object
            // is destroyed.
            this.gameObject.SetActive(false);
            Destroy(this.gameObject);
        }

        private void OnDisable()
        {
            BattleWorld world = WorldBase.Current as BattleWorld;
            world.Messenger.Broadcast(BattleWorldMsgID.GameUnpause, null);
        }
        private void OnEnable()
        {
            BattleWorld world = WorldBase.Current as BattleWorld;
            world.Messenger.Add(BattleWorldMsgID.OnBackKey, onClickBackKey, 10);
        }

        private void onClickBackKey(object obj)
        {
            BattleWorld world = WorldBase.Current as BattleWorld;
            world.Messenger.Abort(BattleWorldMsgID.OnBackKey);
            this.OnClickClose();
        }
    }
}

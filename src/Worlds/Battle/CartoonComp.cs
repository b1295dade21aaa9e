/*
 * Lets a cartoon panel be dismissed by clicking its background or pressing the back key. While
 * enabled it holds a back-key handler at priority 10. Each click either destroys the panel, when
 * the close button is showing, or fires the animator's End trigger. Disabling the panel broadcasts
 * GameUnpause to the battle world.
 */
using EVLARO.Core;
using EVLARO.Play;
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle
{
	public class CartoonComp : MonoBehaviour
    {
        public Animator AnimCtrl;
        public GameObject CloseBtn;
        public void OnClickBG()
        {
            BattleWorld world = WorldBase.Current as BattleWorld;
            world.Messenger.Abort(BattleWorldMsgID.OnBackKey);
            // A click removes the panel only once CloseBtn is active; before that it only moves
            // the animation to End.
            if (CloseBtn.activeSelf)
            {
                Destroy(this.gameObject);
                world.Messenger.Remove(BattleWorldMsgID.OnBackKey, onClickBackKey);
            }
            else
            {
                AnimCtrl.SetTrigger("End");
            }
        }

        private void OnDisable()
        {
            BattleWorld world = WorldBase.Current as BattleWorld;
            world.Messenger.Broadcast(BattleWorldMsgID.GameUnpause,null);
        }
        private void OnEnable()
        {
            BattleWorld world = WorldBase.Current as BattleWorld;
            world.Messenger.Add(BattleWorldMsgID.OnBackKey, onClickBackKey, 10);
        }

        private void onClickBackKey(object obj)
        {
            this.OnClickBG();
        }
    }
}

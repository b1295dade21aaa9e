using UnityEngine;
using TMPro;
using DG.Tweening;
using EVLARO.Core;
using Spine;

namespace Worlds.Battle
{
    /// <summary>
    /// 098 泰坦能量
    /// </summary>
    public class TiTanReborn : DirectedSkillComp
    {
        private Spine.AnimationState _bossAnimState;

        public override void OnCorpseDisappear()
        {
            // A soldier that reached the end does not trigger the rebirth.
            if (_body.DeathInfo.Type == DeathType.ToEnd)
            {
                return;
            }

            if (GameObject.Find("Canvas/terrain/Boss_Titan") == null)
            {
                return;
            }

            // The counter is raised after the boss lookup, and lowered only when the Beborn2
            // event fires.
            _world.Part<DataManager>().SoldierCreatingCount++;

            var comp = GameObject.Find("Canvas/terrain/Boss_Titan").GetComponent<CreateSoldierByAnim>();
            comp.SpineAnim.AnimationState.SetAnimation(0, "Anim05", false);
            // The handler is added on every call and is removed once the Beborn2 event fires.
            _bossAnimState = comp.SpineAnim.AnimationState;
            _bossAnimState.Event += onBuildingEvent;
        }

        private void onBuildingEvent(TrackEntry trackEntry, Spine.Event e)
        {
            if (e.ToString() == "Beborn2")
            {
                _bossAnimState.Event -= onBuildingEvent;
                _world.Part<DataManager>().SoldierCreatingCount--;
                return;
            }
        }
    }
}

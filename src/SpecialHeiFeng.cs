/*
 * PlayAnimaBase-free PointGO action that moves PointObj to the mouse position on the canvas each
 * time the skill reported as "LeiPiJiNeng" is cast while shared TriggerType is false. It listens
 * to PlayerSkill_Cast from OnStart. Once the base class's IsSuccess flag is set, it clears that
 * flag, sets TriggerType true, removes the listener and succeeds.
 */
using System.Collections.Generic;
using UnityEngine;

using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine.UI;
using EVLARO.Play;
using EVLARO.Core;

using Worlds.Battle;

public class SpecialHeiFeng : PointGO
{
    BattleWorld _world;
    bool IsNext;
    public SharedBool TriggerType;
    public override void OnStart()
    {
        base.OnStart();
        _world = WorldBase.Current as BattleWorld;
        // The listener stays attached until the success branch runs.
        _world.Messenger.Add(BattleWorldMsgID.PlayerSkill_Cast, ToNext);
    }
    private void ToNext(object obj)
    {
        if (obj.ToString() == "LeiPiJiNeng" && canvasRT != null)
        {
            if (!TriggerType.Value)
            {
                // Unlike EatEgg, a cast here does not set TriggerType; only success does.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRT, Input.mousePosition, Camera.main, out p);
                PointObj.gameObject.SetActive(true);
                PointObj.transform.localPosition = new Vector3(p.x, p.y, 0);
            }
        }
    }

   

    public override TaskStatus OnUpdate()
    {
        if (IsSuccess)
        {
            IsSuccess = false;
            TriggerType.Value = true;
            _world.Messenger.Remove(BattleWorldMsgID.PlayerSkill_Cast, ToNext);
            return TaskStatus.Success;
        }
        return TaskStatus.Running;
    }
}

/*
 * PointGO-based action that moves PointObj to the mouse position on the canvas on a left mouse-up
 * or when the skill reported as "LeiPiJiNeng" is cast. It succeeds once the base class's IsSuccess
 * flag is set. It listens to PlayerSkill_Cast from OnStart until that success, and TriggerType
 * records whether the placement counted as the skill. IsSkill is seeded true when LightningStrike
 * is the current operation, so the first mouse-up after such a start sets TriggerType to true.
 */
using System.Collections.Generic;
using UnityEngine;

using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine.UI;
using EVLARO.Play;
using EVLARO.Core;

using Worlds.Battle;

public class EatEgg : PointGO
{
    BattleWorld _world;
    bool IsNext;
    public SharedBool TriggerType;
    public GameObject BoxPoint;

    bool IsSkill;
    public override void OnStart()
    {
        base.OnStart();
        _world = WorldBase.Current as BattleWorld;
        // This listener is removed only in the success branch of OnUpdate.
        _world.Messenger.Add(BattleWorldMsgID.PlayerSkill_Cast, ToNext);
        if (_world.Part<PlayerSkillPart>().OperateId == PositionOperateId.LightningStrike)
        {
            IsSkill = true;
        }
    }
    private void ToNext(object obj)
    {
        if (obj.ToString() == "LeiPiJiNeng" && canvasRT != null)
        {
            // A cast moves the marker only while TriggerType is still false. It also clears
            // IsSkill, so a later mouse-up counts as a plain click.
            if (!TriggerType.Value)
            {
                IsSkill = false;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRT, Input.mousePosition, Camera.main, out p);
                PointObj.gameObject.SetActive(true);
                PointObj.transform.localPosition = new Vector3(p.x, p.y, 0);
                TriggerType.Value = true;
            }
        }
    }

    public override TaskStatus OnUpdate()
    {
        if (IsSuccess)
        {
            IsSuccess = false;
            _world.Messenger.Remove(BattleWorldMsgID.PlayerSkill_Cast, ToNext);
            return TaskStatus.Success;
        }
        else
        {
            if (Input.GetMouseButtonUp(0) && canvasRT != null)
            {
                // A click resets TriggerType to false unless IsSkill is still pending; in that
                // case this click uses it up and sets TriggerType true.
                TriggerType.Value = false;
                if (IsSkill)
                {
                    IsSkill = false;
                    TriggerType.Value = true;
                }
                RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRT, Input.mousePosition, Camera.main, out p);
                PointObj.gameObject.SetActive(true);
                PointObj.transform.localPosition = new Vector3(p.x, p.y, 0);
            }
        }
        return TaskStatus.Running;
    }
}

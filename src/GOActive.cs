/*
 * Action that sets GO active or inactive to match GO_Active, once per start.
 */
using UnityEngine;

using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using Spine;
using Spine.Unity;

public class GOActive : Action
{
    public GameObject GO;
    public bool GO_Active;
    public override void OnStart()
    {
        GO.SetActive(GO_Active);

    }
}

/*
 * One-shot action that starts the AudioName clip through the audio manager singleton when the task
 * starts.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using EVLARO.Core;
using Worlds.Battle;
[TaskCategory("Worlds.Battle/Common")]
public class PlayAudioClip : Action
{
    public string AudioName;
    public override void OnStart()
    {
        base.OnStart();
        MonoSingleton<EVLARO.Core.AudioManagerSource>.I.PlayAsync(AudioName);
    }
}

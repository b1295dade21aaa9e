/*
 * Switches the scene's weather at start. With IsShow set it removes Sunny and shows SandStorm;
 * otherwise it removes SandStorm and shows Sunny.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using Worlds.Battle;
[TaskCategory("Worlds.Battle/Common")]
public class WeatherSet : Action
{
    public bool IsShow;
    public override void OnStart()
    {
        // The system is found by object name on each start, so the scene needs an object named
        // "WeatherSystem" with that component.
        WeatherSystem weatherSystem = GameObject.Find("WeatherSystem").GetComponent<WeatherSystem>();
        if (IsShow)
        {
            weatherSystem.Remove(WeatherName.Sunny);
            weatherSystem.Show(WeatherName.SandStorm);
        }
        else 
        {
            weatherSystem.Remove(WeatherName.SandStorm);
            weatherSystem.Show(WeatherName.Sunny);

        }
        

    }
    public override TaskStatus OnUpdate()
    {
        // Returns the base task's status unchanged.
        return base.OnUpdate();
    }
}

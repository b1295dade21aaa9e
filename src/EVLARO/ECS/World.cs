namespace EVLARO.ECS
{
    /// <summary>
    /// The world that systems are initialised with (ISystem.OnInit).
    /// </summary>
    public class World
    {
    }
}

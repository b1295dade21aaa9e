namespace EVLARO.Core
{
    /// <summary>
    /// Adds nothing to PanelEffectBase; all behaviour is inherited unchanged.
    /// </summary>
    public sealed class PanelEffect_2 : PanelEffectBase
    {
    }
}

using System;
using EVLARO.Core;

namespace EVLARO.Play
{
    /// <summary>
    /// A world's feature: enabled, updated, restarted and disposed by its WorldBase.
    /// </summary>
    public interface IPart : IDisposable, IEnabled, ILogicUpdate
    {
        void Restart();
    }

    /// <summary>
    /// Marks the half of a part that reads the player's input.
    /// </summary>
    public interface IPartInput
    {
    }

    /// <summary>
    /// Marks the half of a part that shows its state.
    /// </summary>
    public interface IPartOutput
    {
    }
}

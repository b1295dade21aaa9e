/*
 * Gives parts a typed world field: the constructor casts its world to T with as, so _world is null
 * for any other world type.
 */
using EVLARO.Core;

namespace EVLARO.Play
{
    public abstract class Part<T> : PartBase where T : WorldBase
    {
        protected T _world;
        protected Part(WorldBase world) : base(world)
        {
            _world = world as T;
        }
    }
}

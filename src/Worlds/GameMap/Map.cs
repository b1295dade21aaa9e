/*
 * Map part that builds its output and input at construction and passes enable, disable, update and
 * dispose calls on to both.
 */
using EVLARO.Play;

namespace Worlds.GameMap
{
    public class Map : Part<GameMapWorld>
    {
        MapInput _partInput;
        MapOutput _partOutput;
        public Map(WorldBase worldBase) : base(worldBase)
        {
            _partOutput = new MapOutput(_world);
            _partInput = new MapInput(_world);
        }



        public override void Dispose()
        {
            // No null checks are needed here, unlike MainPanelPart, because both objects are
            // created synchronously in the constructor.
            _partInput.Dispose();
            _partOutput.Dispose();
        }

        public override void OnEnable()
        {
            _partInput.OnEnable();
            _partOutput.OnEnable();
            addListener();
        }

        public override void OnDisable()
        {
            _partInput.OnDisable();
            _partOutput.OnDisable();
            removeListener();
        }
        private void addListener()
        {

        }
        private void removeListener()
        {

        }

        public override void LogicUpdate()
        {
            _partInput.LogicUpdate();
            _partOutput.LogicUpdate();
        }
    }
}

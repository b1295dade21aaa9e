/*
 * Loads the production team panel from Addressables when the part is built, and ties a paired
 * input and output object to the part's enable, disable and dispose lifecycle. The panel loads
 * asynchronously, so the input and output stay null until loading finishes. Enabling reaches them
 * either through the lifecycle overrides or at the end of the load.
 */
using UnityEngine.AddressableAssets;
using EVLARO.Play;

namespace Worlds.Login
{
    public class ProductionTeamPart : Part<LoginWorld>
    {
        private ProductionTeamInput _partInput;
        private ProductionTeamOutput _partOutput;

        public ProductionTeamPart(WorldBase worldBase) : base(worldBase)
        {
            loadPanel();
        }
        
        public override void Dispose() 
        {
            _partInput?.Dispose();
            _partOutput?.Dispose();
        }

        public override void OnEnable()
        {
            base.OnEnable();
            _partInput?.OnEnable();
            _partOutput?.OnEnable();
            addListener();
        }

        public override void OnDisable()
        {
            base.OnDisable();
            _partInput?.OnDisable();
            _partOutput?.OnDisable();
            removeListener();
        }

        #region Listener

        private void addListener()
        {

        }

        private void removeListener()
        {

        }

        #endregion
        
        private async void loadPanel()
        {
            var gameObject = await Addressables.InstantiateAsync("Worlds/Login/ProductionTeam/ProductionTeamPanel").Task;
            gameObject.name = "ProductionTeamPanel";
            
            _partInput = new ProductionTeamInput(_world);
            _partOutput = new ProductionTeamOutput(_world);

            // If OnEnable ran while the panel was still loading, its null-conditional calls
            // skipped these objects, so they are enabled here to catch up.
            if (Enabled)
            {
                _partInput.OnEnable();
                _partOutput.OnEnable();
            }
        }
    }
}

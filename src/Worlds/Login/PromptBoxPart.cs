/*
 * Instantiates the prompt box panel from Addressables and drives a PromptBoxPartOutput and
 * PromptBoxPartInput pair through the part's lifecycle. Loading starts from the constructor
 * without being awaited. Until it finishes, both objects are null and the overrides skip them
 * through null-conditional calls.
 */
using EVLARO.Play;
using UnityEngine.AddressableAssets;

namespace Worlds.Login
{
    public class PromptBoxPart:Part<LoginWorld>
    {
        private PromptBoxPartInput _partInput;
        private PromptBoxPartOutput _partOutput;

        public PromptBoxPart(WorldBase worldBase) : base(worldBase)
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
            var gameObject = await Addressables.InstantiateAsync("Worlds/Login/PromptBoxPart/PromptBoxPanel").Task;
            gameObject.name = "PromptBoxPanel";
            
            // Output is created before input here, whereas the enabling below runs input first.
            _partOutput = new PromptBoxPartOutput(_world);
            _partInput = new PromptBoxPartInput(_world);

            // Catches up an enable that happened during loading, when the overrides found nothing
            // to enable.
            if (Enabled)
            {
                _partInput.OnEnable();
                _partOutput.OnEnable();
            }
        }
    }
}

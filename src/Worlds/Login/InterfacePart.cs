/*
 * Login-world part that starts loading the interface panel when it is constructed, builds its
 * input handler once loading ends, and passes enable, disable and dispose on to that handler.
 */
using UnityEngine;
using EVLARO.Core;
using EVLARO.Play;
using System.Threading.Tasks;
using UnityEngine.AddressableAssets;
namespace Worlds.Login
{
    public class InterfacePart : Part<LoginWorld>
    {
        private InterfacePartInput _partInput;


        public InterfacePart(WorldBase worldBase) : base(worldBase)
        {
            loadPanel();
        }

        public override void Dispose()
        {
            // The handler is null until the panel has loaded, so the forwarding calls are
            // null-conditional.
            _partInput?.Dispose();


        }

        public override void OnEnable()
        {
            base.OnEnable();
            _partInput?.OnEnable();
            addListener();
        }

        public override void OnDisable()
        {
            base.OnDisable();
            _partInput?.OnDisable();
            removeListener();
        }

        private void addListener()
        {
        }
        private void removeListener()
        {
        }

        private async void loadPanel()
        {
            var async = await Addressables.InstantiateAsync("Worlds/Login/InterfacePart/InterfacePartPanel").Task;
            async.name = "InterfacePartPanel";
            _partInput = new InterfacePartInput(_world);
            // If the part was enabled while the panel was loading, its OnEnable ran with no
            // handler, so the handler is enabled here instead.
            if (Enabled) {
                _partInput.OnEnable();
            }

        }
    }
}

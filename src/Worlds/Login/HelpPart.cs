/*
 * Login-world part that instantiates the help panel from Addressables, then builds its input and
 * output handlers and passes enable, disable and dispose on to them.
 */
using UnityEngine;
using EVLARO.Core;
using EVLARO.Play;
using System.Threading.Tasks;
using UnityEngine.AddressableAssets;
namespace Worlds.Login
{
    public class HelpPart : Part<LoginWorld>
    {
        private HelpPartInput _partInput;
        private HelpPartOutput _partOutput;
        public HelpPart(WorldBase worldBase) : base(worldBase)
        {

        }

        public override void Dispose()
        {
            _partInput.Dispose();
            _partOutput.Dispose();
        }

        public override void OnEnable()
        {
            base.OnEnable();
            // Null-conditional because the handlers exist only after Proload has finished.
            _partInput?.OnEnable();
            _partOutput?.OnEnable();
            addListener();
        }

        public override void OnDisable()
        {
            base.OnDisable();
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


        public async Task<GameObject> Proload()
        {
            Task<GameObject> task = Addressables.InstantiateAsync("Worlds/Login/HelpPart/HelpPanel").Task;
            GameObject go = await task;
            // The handlers find the panel by this exact name, so it must be set before they are
            // built.
            go.name = "HelpPanel";
            // The panel must be active before the handlers are built, since GameObject.Find skips
            // inactive objects; the output handler hides it again when enabled.
            go.SetActive(true);
            _partInput = new HelpPartInput(_world);
            _partOutput = new HelpPartOutput(_world);
            return await task;
        }
    }
}

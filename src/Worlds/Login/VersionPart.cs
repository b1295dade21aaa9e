/*
 * Owns the version panel. On construction it starts an Addressables load of the VersionPartPanel
 * prefab, and it creates the input and output halves only after the instance exists, since both
 * find it by name. OnEnable and OnDisable use null-conditional calls because the halves may not
 * exist yet. If the part is already enabled when loading finishes, loadPanel enables them itself.
 */
using EVLARO.Play;
using UnityEngine.AddressableAssets;


namespace Worlds.Login
{
    public class VersionPart : Part<LoginWorld>
    {
        private VersionPartInput _partInput;
        private VersionPartOutput _partOutput;

        public VersionPart(WorldBase worldBase) : base(worldBase)
        {
            loadPanel();
        }

        public override void Dispose()
        {
            _partInput?.Dispose();
            _partOutput?.Dispose();
        }

        #region 对象池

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
        #endregion

        private void addListener()
        {
        }

        private void removeListener()
        {
        }

        private async void loadPanel()
        {
            var op = Addressables.InstantiateAsync("Worlds/Login/VersionPart/VersionPartPanel");

            var obj = await op.Task;
            // The name must match the GameObject.Find lookups in VersionPartInput and
            // VersionPartOutput.
            obj.name = "VersionPartPanel";

            _partOutput = new VersionPartOutput(_world);
            _partInput = new VersionPartInput(_world);

            // Without this check, a part enabled before loading finished would never attach its
            // listeners.
            if (Enabled)
            {
                _partInput.OnEnable();
                _partOutput.OnEnable();
            }
        }
    }

}

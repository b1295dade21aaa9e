/*
 * Owns the settings panel. On construction it starts loading the SettingPartPanel prefab through
 * Addressables. Once the instance exists, it creates the input and output halves, which find the
 * panel by name. Because loading is asynchronous, OnEnable and OnDisable may run before the halves
 * exist, and the null-conditional calls allow for that. If the part is already enabled when
 * loading finishes, loadPanel enables the halves itself.
 */
using EVLARO.Play;
using UnityEngine.AddressableAssets;


namespace Worlds.Login
{
    public class SettingPart : Part<LoginWorld>
    {
        private SettingPartInput _partInput;
        private SettingPartOutput _partOutput;

        public SettingPart(WorldBase worldBase) : base(worldBase)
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
            var op= Addressables.InstantiateAsync("Worlds/Login/SettingPart/SettingPartPanel");

            var obj=await op.Task;
            // The name must match the GameObject.Find lookups in SettingPartInput and
            // SettingPartOutput.
            obj.name="SettingPartPanel";

            _partOutput = new SettingPartOutput(_world);
            _partInput = new SettingPartInput(_world);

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

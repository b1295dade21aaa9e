/*
 * Story step that loads a Guide_Panel prefab by name through Addressables when enabled, and keeps
 * running until that panel is complete; while the load is pending, MoveNext returns true.
 * Disabling the step destroys the panel, whose own OnDisable then unpauses the battle.
 */
using UnityEngine;

namespace Worlds.Battle
{
    public class StoryModeGuideComp : MonoBehaviour, IStoryModeItem
    {
        public object Current => null;

        public string GuidePanel;
        private Guide_Panel _panel;

        public bool MoveNext()
        {
            if (_panel == null)
            {
                return true;
            }

            return !_panel.Complate;
        }

        public void Reset()
        {
        }

        async void OnEnable()
        {
            var guideObj = await UnityEngine.AddressableAssets.Addressables.InstantiateAsync("GuidePanel/"+ GuidePanel + ".prefab").Task;
            _panel = guideObj.GetComponent<Guide_Panel>();
        }

        void OnDisable()
        {
            Destroy(_panel?.gameObject);
            _panel = null;
        }
    }

}

/*
 * Holds references to the talent panel's UI pieces, and on Awake points its Canvas at the main
 * camera.
 */
using EVLARO.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Worlds.GameMap
{
    public class TalentPartComps : MonoBehaviour
    {
        public Transform Row;
        public Button bgClose;
        public Text Title;
        public PanelEffect_3 PanelEffect;
        public GameObject gBox;

        private void Awake()
        {
            GetComponent<Canvas>().worldCamera = Camera.main;
        }
    }
}

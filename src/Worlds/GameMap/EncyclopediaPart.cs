/*
 * Owns the encyclopedia panel's input and output halves and forwards enable, disable and dispose
 * calls to them. Proload instantiates the panel under the name that both halves look up. Four
 * static helpers, for armor, velocity, range and attack speed, each return a small number as a
 * string. The number is chosen by the band the stat value falls in, and the result is null when no
 * band matches.
 */
using System.Threading.Tasks;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.AddressableAssets;
namespace Worlds.GameMap {
    public class EncyclopediaPart: Part<GameMapWorld> {
        EncyclopediaPartInput _partInput;
        EncyclopediaPartOutput _partOutput;
        public EncyclopediaPart(WorldBase worldBase): base(worldBase) {
            _partInput = new EncyclopediaPartInput(_world);
            _partOutput = new EncyclopediaPartOutput(_world);
        }

        public override void Dispose() {
            _partInput.Dispose();
            _partOutput.Dispose();
        }

        public override void OnEnable() {
            base.OnEnable();
            _partInput?.OnEnable();
            _partOutput?.OnEnable();

            addListener();
        }

        public override void OnDisable() {
            base.OnDisable();
            _partInput.OnDisable();
            _partOutput.OnDisable();

            removeListener();
        }

        void addListener() { }
        void removeListener() { }


        public async Task<GameObject> Proload() {
            var go = await Addressables.InstantiateAsync("Worlds/GameMap/EncyclopediaPart/EncyclopediaPartPanel").Task;
            go.name = "EncyclopediaPartPanel";
            return go;
        }

        /// <summary>
        /// Bands: up to 0 gives "14", (0, 0.4] gives "15", (0.4, 0.6] gives "16", (0.6, 0.99] gives
        /// "17", and above 0.99 gives "18". For example, 0.5 returns "16". NaN fails every
        /// comparison and returns null.
        /// </summary>
        public static string ArmorName(float armor) {
            string name = null;
            if (armor <= 0)
                name = (14).ToString();
            else if (armor > 0 && armor <= 0.4f) {
                name = (15).ToString();
            }
            else if (armor > 0.4f && armor <= 0.6f) {
                name = (16).ToString();
            }
            else if (armor > 0.6f && armor <= 0.99f) {
                name = (17).ToString();
            }
            else if (armor > 0.99f) {
                name = (18).ToString();
            }
            return name;
        }

        /// <summary>
        /// Bands: [0, 33) gives "19", [33, 68) gives "20", exactly 68 gives "21", (68, 90) gives
        /// "22", and 90 or more gives "23". For example, 68.5 returns "22". Negative values return
        /// null.
        /// </summary>
        public static string VelocityName(float velocity) {
            string name = null;
            if (velocity >= 0 && velocity < 33) {
                name = (19).ToString();
            }
            else if (velocity >= 33 && velocity < 68) {
                name = (20).ToString();
            }
            else if (velocity == 68) {
                name = (21).ToString();
            }
            else if (velocity > 68 && velocity < 90) {
                name = (22).ToString();
            }
            else if (velocity >= 90) {
                name = (23).ToString();
            }
            return name;
        }


        /// <summary>
        /// Bands: [0, 280) gives "24", [280, 320) gives "16", [320, 360) gives "26", and 360 or
        /// more gives "27". Negative values return null.
        /// </summary>
        public static string RangeName(float range) {
            string name = null;
            if (range >= 0 && range < 280)
                name = (24).ToString();
            else if (range >= 280 && range < 320)
                name = (16).ToString();
            else if (range >= 320 && range < 360)
                name = (26).ToString();
            else if (range >= 360)
                name = (27).ToString();
            return name;
        }

        /// <summary>
        /// Bands: [0, 0.6) gives "28", [0.6, 1) gives "29", [1, 2] gives "30", and above 2 gives
        /// "31". For example, 1.0 returns "30". Negative values return null.
        /// </summary>
        public static string AttackSpeedName(float attackSpeed) {
            string name = null;
            if (attackSpeed >= 0 && attackSpeed < 0.6f)
                name = (28).ToString();
            else if (attackSpeed >= 0.6f && attackSpeed < 1)
                name = (29).ToString();
            else if (attackSpeed >= 1 && attackSpeed <= 2)
                name = (30).ToString();
            else if (attackSpeed > 2)
                name = (31).ToString();

            return name;
        }
    }
}

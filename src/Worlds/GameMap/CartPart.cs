/*
 * Owns the cart panel's input and output halves, creating both in the constructor and forwarding
 * enable, disable and dispose calls to them. Proload instantiates the panel through Addressables
 * and names it "CartPanel". Both halves look the panel up by that name in their OnEnable, so
 * Proload must finish first.
 */
using System.Threading.Tasks;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Worlds.GameMap {
    public class CartPart: Part<GameMapWorld> {
        CartPartInput _partInput;
        CartPartOutput _partOutput;
        public CartPart(WorldBase worldBase): base(worldBase) {
            _partInput = new CartPartInput(_world);
            _partOutput = new CartPartOutput(_world);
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
            var go = await Addressables.InstantiateAsync("Worlds/GameMap/CartPart/CartPanel").Task;
            // Unity names an instantiated copy with a "(Clone)" suffix, so it is renamed here to
            // the exact name that GameObject.Find uses.
            go.name = "CartPanel";
            return go;
        }
    }
}

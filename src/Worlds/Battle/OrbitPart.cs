/*
 * A battle world part that builds its input and output helpers and forwards enable, disable,
 * dispose and each LogicUpdate to both; the output half handles bullet attack messages.
 */
using EVLARO;
using EVLARO.Play;
using EVLARO.Core;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Worlds.Battle.Bullet;
using UnityEngine.AddressableAssets;

namespace Worlds.Battle
{
    public class OrbitPart : Part<BattleWorld>
    {
        // -------------------- 属性声明 --------------------
        private OrbitPartInput _partInput;
        private OrbitPartOutput _partOutput;
        // -------------------- unity回调区域 --------------------
        public OrbitPart(WorldBase worldBase) : base(worldBase)
        {
            // Runs after the base constructor sets _world; OrbitPartOutput reads the world's
            // Terrain here, so the terrain must exist before this part is created.
            _partInput = new OrbitPartInput(_world);
            _partOutput = new OrbitPartOutput(_world);
        }

        public override void Dispose()
        {
            _partInput.Dispose();
            _partOutput.Dispose();
        }
        public override void OnEnable()
        {
            base.OnEnable();
            _partInput.OnEnable();
            _partOutput.OnEnable();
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

        public override void LogicUpdate()
        {
            _partInput.LogicUpdate();
            _partOutput.LogicUpdate();
        }

        // -------------------- 自定义方法区域 --------------------
    }
}

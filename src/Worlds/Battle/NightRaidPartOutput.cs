/*
 * Output half of the night raid part: it keeps the battle world until Dispose clears it, and the
 * OnEnable and OnDisable calls reach listener hooks that register nothing, as LogicUpdate does.
 */
using EVLARO.Core;
using EVLARO.Play;

namespace Worlds.Battle
{
    public class NightRaidPartOutput : IPartOutput
    {
        // -------------------- 属性声明 --------------------
        private BattleWorld _world;
        // -------------------- unity回调区域 --------------------
        public NightRaidPartOutput(BattleWorld world)
        {
            _world = world;
        }

        public void Dispose()
        {
            _world = null;
        }

        public void OnEnable()
        {
            addListener();
        }

        public void OnDisable()
        {
            removeListener();
        }
        private void addListener()
        {

        }

        private void removeListener()
        {

        }

        public void LogicUpdate()
        {

        }

        // -------------------- 自定义方法区域 --------------------
    }
}

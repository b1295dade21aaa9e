/*
 * GetOrder returns 0 for every event and skill. The Create case adds nothing to the order.
 */
namespace Worlds.Battle
{
    public static class SoldierEventOrder
    {
        // 获取散布顺序
        public static int GetOrder(SoldierEvent e, SkillNames s_id)
        {
            var order = 0;
            switch (e)
            {
                case SoldierEvent.Create:
                    {
                        break;
                    }
            }
            return order;
        }
    }
}

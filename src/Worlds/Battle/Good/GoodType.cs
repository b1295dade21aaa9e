/*
 * Five goods kinds numbered 1 to 5; default(GoodType), which is 0, matches no member.
 */
namespace Worlds.Battle.Good
{
    public enum GoodType
    {
        丝绸 = 1,
        茶叶 = 2,
        瓷器 = 3,
        香料 = 4,
        甲胄 = 5,
    }
}

/*
 * Plain data record of a call string, count, interval and alive time.
 */
namespace Worlds.Battle
{
    public class CallConfig
    {
        public string Call = "";
        public int CallNum;
        public float CallInterval;
        public float CallAlive;
    }
}

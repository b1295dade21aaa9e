/*
 * Holds the game-over panel's scene references as public fields that Unity serializes: the root
 * Panel, the Def, Hero, Stell and NightRaid win panels and the Lose panel, a restart and a quit
 * button for each, and the Stars transform.
 */
using UnityEngine;
using UnityEngine.UI;
using Worlds.GameMap;
namespace Worlds.Battle
{
    public class GameOverComps : MonoBehaviour
    {
        // UI 相关
        public GameObject Panel;
        public GameObject Def_Win_Panel;
        public GameObject Hero_Win_Panel;
        public GameObject Stell_Win_Panel;
        public GameObject NightRaid_Win_Panel;
        public GameObject Lose_Panel;
        public Button Def_Win_Restart;
        public Button Def_Win_Quit;
        public Button Lose_Restart;
        public Button Lose_Quit;
        public Button Hero_Win_Restart;
        public Button Hero_Win_Quit;
        public Button Steel_Win_Restart;
        public Button Steel_Win_Quit;
        public Button NightRaid_Win_Restart;
        public Button NightRaid_Win_Quit;
        public Transform Stars;

    }
}

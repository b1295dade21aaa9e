/*
 * Holds the login panel's scene references, set in the Unity inspector; LoginPartInput wires the
 * buttons and LoginPartOutput toggles RecordList, RecordBG and UIMask.
 */
using System.Collections.Generic;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.UI;

namespace Worlds.Login
{
    public class LoginPanelComps : MonoBehaviour
    {
        public     Button                 Login;
        public     Button                 Link;
        public     Button                 Setting;
        public     Button                 Quit;
        public     Button                 ProductionTeam;
        public     Button                 Version;
        public     Button                 btnQQ;
        public     Button                 btnWX;
        public     GameObject             RecordList;
        public     GameObject             RecordBG;
        public     GameObject             UIMask;
        /// <summary>
        /// LoginPartInput activates every entry a frame after enabling, then turns on the panel's
        /// Animator.
        /// </summary>
        public     List<Transform>        Animas = new List<Transform>();
    }
}

/*
 * Scene references for the interface panel: the WeiXin and QQ buttons, their close buttons and
 * objects, and the panel root.
 */
using UnityEngine;
using UnityEngine.UI;
using EVLARO.Core;
namespace Worlds.Login
{
    public class InterfacePanelComps : MonoBehaviour
    {
        public Button WeiXin;
        public Button QQ;
        public Button WxClose;
        public Button QQClose;
        public GameObject WeiXinGO;
        public GameObject QQGO;
        public GameObject Panel;

    }
}

/*
 * Ties the help panel to the world's part lifecycle. Proload instantiates and names the panel. The
 * constructor builds an input side for the panel's buttons and an output side that shows and hides
 * it on world messages, and enable, disable and dispose are forwarded to both. Each side finds the
 * panel by name on its first OnEnable, so Proload must have finished before then.
 */
using System.Threading.Tasks;
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Worlds.GameMap
{
    /// <summary>
    /// 表现层实体
    /// </summary>
    public class HelpPart : Part<GameMapWorld>
    {
        /// <summary> 输入 </summary>
        HelpPartInput _partInput;
        /// <summary> 输出 </summary>
        HelpPartOutput _partOutput;


        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="worldBase">归属世界</param>
        public HelpPart(WorldBase worldBase) : base(worldBase)
        {
            _partInput = new HelpPartInput(_world);
            _partOutput = new HelpPartOutput(_world);
        }

        /// <summary> 资源释放 </summary>
        public override void Dispose()
        {
            _partInput.Dispose();
            _partOutput.Dispose();
        }

        /// <summary> 启用 </summary>
        public override void OnEnable()
        {
            base.OnEnable();
            // Input goes first because output deactivates the panel, and GameObject.Find skips
            // inactive objects, so input has to find it beforehand.
            _partInput?.OnEnable();
            _partOutput?.OnEnable();

            // 初始化添加监听--事件监听添加和移除中间不要添加其它无关代码
            addListener();
        }

        /// <summary> 禁用 </summary>
        public override void OnDisable()
        {
            base.OnDisable();
            _partInput.OnDisable();
            _partOutput.OnDisable();

            //  添加监听--事件监听添加和移除中间不要添加其它无关代码
            removeListener();
        }

        /// <summary>
        /// 新增监听
        /// </summary>
        private void addListener()
        {
        }

        /// <summary>
        /// 移除监听
        /// </summary>
        private void removeListener()
        {
        }

        /// <summary>
        /// 预加载
        /// </summary>
        public async Task<GameObject> Proload()
        {
            // 实例化
            var go = await Addressables.InstantiateAsync("Worlds/GameMap/HelpPart/HelpPanel").Task;
            // The name must be exactly HelpPanel, because both sides look the panel up with
            // GameObject.Find under that name.
            go.name = "HelpPanel";
            return go;
        }
    }
}

/*
 * Shows a selection ring under a soldier, loading the ring prefab asynchronously on first use and
 * placing it under the soldier's SpineRoot. Show turns on the child named for the soldier's
 * faction, hides the other, and turns on the size variant picked from the soldier's width; Hide
 * turns the ring off. Create is not awaited, so a Show that comes while the load is running sets
 * pendingShow, and Create calls Show again once the ring exists. Hide clears that flag, so a ring
 * hidden during loading stays hidden.
 */
using UnityEngine;

namespace Worlds.Battle
{
    public class SelectAperture : MonoBehaviour
    {
        public SoldierBase soldier;

        [SerializeField]
        private Transform aperture;
        [SerializeField]
        //  0~40 | 40~60 | 60~infinit
        // size1   size2   size3
        private int size = 1;
        [SerializeField]
        private float width;
        private bool loading;
        private bool pendingShow;
        /// <summary>
        /// Every set recomputes size, so size always follows the width last given by Show.
        /// </summary>
        private float Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
                ComputeSize();
            }
        }

        private async void Create()
        {
            if (null != aperture || loading)
                return;
            // loading stops a second request while one is running; finally clears it even if
            // GetPrefab throws, so a later Show can start a new load.
            loading = true;
            GameObject prefab;
            try
            {
                prefab = await soldier.World.Part<DataManager>().GetPrefab(PrefabType.SelectAperture);
            }
            finally
            {
                loading = false;
            }
            if (null == prefab)
            {
                return;
            }

            GameObject obj = Instantiate(prefab, soldier.SpineRoot);
            aperture = obj.transform;
            aperture.localPosition = Vector3.zero;
            // The ring starts inactive; only Show turns it on.
            obj.SetActive(false);
            if (pendingShow)
                Show(soldier);
        }

        private void ComputeSize()
        {
            // Boundaries go to the smaller size: 40 gives 1, 40.5 gives 2, 60 gives 2, 61 gives 3;
            // a negative width leaves size unchanged.
            if (Width >= 0 && Width <= 40)
            {
                size = 1;
                return;
            }
            
            if (Width > 40 && Width <= 60)
            {
                size = 2;
                return;
            }

            if (Width > 60)
            {
                size = 3;
                return;
            }
        }

        public void Show(SoldierBase s)
        {
            soldier = s;

            // Create is not awaited, so on the first Show the ring may still be null; it is then
            // shown once the prefab has loaded.
            Create();
            if (null == aperture)
            {
                // If nothing is loading at this point, the load has already finished without
                // giving a ring, so the failure is logged.
                pendingShow = loading;
                if (!loading)
                    UnityEngine.Debug.LogError("[Show]光圈加载失败");
                return;
            }
            pendingShow = false;
            Transform rightAperture = null;
            Transform faultAperture = null;

            if (soldier.Faction == Faction.Defender)
            {
                rightAperture = aperture.Find("Defender");
                faultAperture = aperture.Find("Offensive");
            }
            else if (soldier.Faction == Faction.Offensive)
            {
                rightAperture = aperture.Find("Offensive");
                faultAperture = aperture.Find("Defender");
            }
            else
            {
                // Soldiers of any other faction get no ring.
                return;
            }
            rightAperture.gameObject.SetActive(true);
            faultAperture.gameObject.SetActive(false);

            // Flying units always use width 40, which gives size 1.
            if (soldier.MovingType == MovingType.Fly)
            {
                Width = 40;
            }
            else
            {
                Width = soldier.Config.GraphicSize.x;
            }

            // Children are matched by name: size 2 turns on the child named "2" and turns off the
            // rest.
            foreach (Transform child in rightAperture)
            {
                if (child.name == size.ToString())
                    child.gameObject.SetActive(true);
                else
                    child.gameObject.SetActive(false);
            }
            aperture.gameObject.SetActive(true);
        }

        public void Hide()
        {
            pendingShow = false;
            if(null == aperture)
            {
                return;
            }
            aperture.gameObject.SetActive(false);
        }
    }
}

// Stand-in for Spine (spine-unity): BoundingBoxFollowerGraphic, which follows the bounding-box
// attachment shown in a slot. Bounding boxes are skeleton art, which is missing here: placeholder
// slots show no attachment, so OnColliderAttach is called only when a slot's attachment changes.
using System;
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>Watches a slot of a SkeletonGraphic and reports each new attachment shown in it.</summary>
    public class BoundingBoxFollowerGraphic : MonoBehaviour
    {
        public SkeletonGraphic skeletonGraphic;
        public string slotName;
        public bool isTrigger;

        /// <summary>Called after the slot shows a new attachment.</summary>
        public Action OnColliderAttach;

        public Slot Slot { get; private set; }
        public Attachment CurrentAttachment { get; private set; }

        /// <summary>Finds the slot named slotName; with rebuild, forgets the attachment seen so far.</summary>
        public void Initialize(bool rebuild = false)
        {
            if (skeletonGraphic == null || string.IsNullOrEmpty(slotName))
            {
                return;
            }
            Skeleton skeleton = skeletonGraphic.Skeleton;
            if (skeleton == null)
            {
                return;
            }
            if (rebuild || Slot == null || Slot.Skeleton != skeleton || Slot.Data.Name != slotName)
            {
                Slot = skeleton.FindSlot(slotName);
                CurrentAttachment = null;
            }
        }

        private void LateUpdate()
        {
            if (Slot == null)
            {
                return;
            }
            if (Slot.Attachment != CurrentAttachment)
            {
                CurrentAttachment = Slot.Attachment;
                if (CurrentAttachment != null)
                {
                    OnColliderAttach?.Invoke();
                }
            }
        }
    }
}

// Stand-in for Spine (spine-csharp): SkeletonData, Skeleton, bones and slots. Skeleton data is art,
// which is missing here: a placeholder SkeletonData holds every animation, bone and slot name asked
// for (empty animations of Duration 0, bones at the skeleton's origin, slots with no attachment).
using System;

namespace Spine
{
    /// <summary>The setup pose of a bone.</summary>
    public class BoneData
    {
        public BoneData(int index, string name, BoneData parent)
        {
            Index = index;
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Parent = parent;
        }

        public int Index { get; }
        public string Name { get; }
        public BoneData Parent { get; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Rotation { get; set; }
        public float ScaleX { get; set; } = 1;
        public float ScaleY { get; set; } = 1;
    }

    /// <summary>The setup of a slot: the bone it is on.</summary>
    public class SlotData
    {
        public SlotData(int index, string name, BoneData boneData)
        {
            Index = index;
            Name = name ?? throw new ArgumentNullException(nameof(name));
            BoneData = boneData;
        }

        public int Index { get; }
        public string Name { get; }
        public BoneData BoneData { get; }
    }

    /// <summary>An image, mesh or bounding box shown in a slot.</summary>
    public abstract class Attachment
    {
        protected Attachment(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>The bones, slots and animations of a skeleton as loaded from its data file.</summary>
    public class SkeletonData
    {
        public string Name { get; set; }
        public ExposedList<BoneData> Bones { get; } = new ExposedList<BoneData>();
        public ExposedList<SlotData> Slots { get; } = new ExposedList<SlotData>();
        public ExposedList<Animation> Animations { get; } = new ExposedList<Animation>();

        /// <summary>True for the stand-in's blank skeleton that answers every name.</summary>
        internal bool IsPlaceholder { get; private set; }

        /// <summary>A blank skeleton with a root bone, answering any animation, bone or slot name.</summary>
        internal static SkeletonData CreatePlaceholder(string name)
        {
            var data = new SkeletonData { Name = name, IsPlaceholder = true };
            data.Bones.Add(new BoneData(0, "root", null));
            data.Animations.HoldsAnyName = true;
            return data;
        }

        public BoneData FindBone(string boneName)
        {
            if (boneName == null)
            {
                throw new ArgumentNullException(nameof(boneName));
            }
            BoneData found = Bones.Find(b => b.Name == boneName);
            if (found == null && IsPlaceholder)
            {
                found = new BoneData(Bones.Count, boneName, Bones.Items[0]);
                Bones.Add(found);
            }
            return found;
        }

        public SlotData FindSlot(string slotName)
        {
            if (slotName == null)
            {
                throw new ArgumentNullException(nameof(slotName));
            }
            SlotData found = Slots.Find(s => s.Name == slotName);
            if (found == null && IsPlaceholder)
            {
                found = new SlotData(Slots.Count, slotName, Bones.Items[0]);
                Slots.Add(found);
            }
            return found;
        }

        public Animation FindAnimation(string animationName)
        {
            if (animationName == null)
            {
                throw new ArgumentNullException(nameof(animationName));
            }
            Animation found = Animations.Find(a => a.Name == animationName);
            if (found == null && IsPlaceholder)
            {
                found = new Animation(animationName, new ExposedList<Timeline>(), 0f);
                Animations.Add(found);
            }
            return found;
        }

        public override string ToString()
        {
            return Name ?? base.ToString();
        }
    }

    /// <summary>A bone's local pose and its world transform (a 2x2 matrix plus a translation in skeleton space).</summary>
    public class Bone
    {
        private float _a = 1, _b, _c, _d = 1, _worldX, _worldY;

        public Bone(BoneData data, Skeleton skeleton, Bone parent)
        {
            Data = data ?? throw new ArgumentNullException(nameof(data));
            Skeleton = skeleton;
            Parent = parent;
            parent?.Children.Add(this);
            SetToSetupPose();
        }

        public BoneData Data { get; }
        public Skeleton Skeleton { get; }
        public Bone Parent { get; }
        public ExposedList<Bone> Children { get; } = new ExposedList<Bone>();
        public float X { get; set; }
        public float Y { get; set; }
        public float Rotation { get; set; }
        public float ScaleX { get; set; }
        public float ScaleY { get; set; }
        public float WorldX => _worldX;
        public float WorldY => _worldY;
        public float WorldRotationX => (float)(Math.Atan2(_c, _a) * 180.0 / Math.PI);

        public void SetToSetupPose()
        {
            X = Data.X;
            Y = Data.Y;
            Rotation = Data.Rotation;
            ScaleX = Data.ScaleX;
            ScaleY = Data.ScaleY;
        }

        /// <summary>Computes this bone's world transform from its parent's (the parent must be current).</summary>
        public void UpdateWorldTransform()
        {
            double r = Rotation * Math.PI / 180.0;
            float cos = (float)Math.Cos(r), sin = (float)Math.Sin(r);
            float la = cos * ScaleX, lb = -sin * ScaleY, lc = sin * ScaleX, ld = cos * ScaleY;
            if (Parent == null)
            {
                float sx = Skeleton.ScaleX, sy = Skeleton.ScaleY;
                _a = la * sx;
                _b = lb * sx;
                _c = lc * sy;
                _d = ld * sy;
                _worldX = X * sx + Skeleton.X;
                _worldY = Y * sy + Skeleton.Y;
                return;
            }
            Bone p = Parent;
            _worldX = p._a * X + p._b * Y + p._worldX;
            _worldY = p._c * X + p._d * Y + p._worldY;
            _a = p._a * la + p._b * lc;
            _b = p._a * lb + p._b * ld;
            _c = p._c * la + p._d * lc;
            _d = p._c * lb + p._d * ld;
        }

        public override string ToString()
        {
            return Data.Name;
        }
    }

    /// <summary>A slot on a bone, showing one attachment or none.</summary>
    public class Slot
    {
        public Slot(SlotData data, Bone bone)
        {
            Data = data ?? throw new ArgumentNullException(nameof(data));
            Bone = bone;
        }

        public SlotData Data { get; }
        public Bone Bone { get; }
        public Skeleton Skeleton => Bone.Skeleton;
        public Attachment Attachment { get; set; }

        public override string ToString()
        {
            return Data.Name;
        }
    }

    /// <summary>A posed instance of SkeletonData.</summary>
    public class Skeleton
    {
        public Skeleton(SkeletonData data)
        {
            Data = data ?? throw new ArgumentNullException(nameof(data));
            for (int i = 0; i < data.Bones.Count; i++)
            {
                AddBone(data.Bones.Items[i]);
            }
            for (int i = 0; i < data.Slots.Count; i++)
            {
                AddSlot(data.Slots.Items[i]);
            }
            UpdateWorldTransform();
        }

        public SkeletonData Data { get; }
        public ExposedList<Bone> Bones { get; } = new ExposedList<Bone>();
        public ExposedList<Slot> Slots { get; } = new ExposedList<Slot>();
        public Bone RootBone => Bones.Count == 0 ? null : Bones.Items[0];
        public float X { get; set; }
        public float Y { get; set; }
        public float ScaleX { get; set; } = 1;
        public float ScaleY { get; set; } = 1;

        /// <summary>The bone of that name, or null (a placeholder skeleton has every bone, at its origin).</summary>
        public Bone FindBone(string boneName)
        {
            if (boneName == null)
            {
                throw new ArgumentNullException(nameof(boneName));
            }
            Bone found = Bones.Find(b => b.Data.Name == boneName);
            if (found == null)
            {
                BoneData data = Data.FindBone(boneName);
                if (data != null)
                {
                    found = AddBone(data);
                    found.UpdateWorldTransform();
                }
            }
            return found;
        }

        /// <summary>The slot of that name, or null (a placeholder skeleton has every slot, empty, on the root).</summary>
        public Slot FindSlot(string slotName)
        {
            if (slotName == null)
            {
                throw new ArgumentNullException(nameof(slotName));
            }
            Slot found = Slots.Find(s => s.Data.Name == slotName);
            if (found == null)
            {
                SlotData data = Data.FindSlot(slotName);
                if (data != null)
                {
                    found = AddSlot(data);
                }
            }
            return found;
        }

        /// <summary>Updates every bone's world transform, parents first.</summary>
        public void UpdateWorldTransform()
        {
            for (int i = 0; i < Bones.Count; i++)
            {
                Bones.Items[i].UpdateWorldTransform();
            }
        }

        private Bone AddBone(BoneData data)
        {
            Bone parent = data.Parent == null ? null : FindBone(data.Parent.Name);
            var bone = new Bone(data, this, parent);
            Bones.Add(bone);
            return bone;
        }

        private Slot AddSlot(SlotData data)
        {
            var slot = new Slot(data, FindBone(data.BoneData.Name));
            Slots.Add(slot);
            return slot;
        }
    }
}

// Stand-in for spine-csharp's data and pose model (namespace Spine): SkeletonData (bones, slots, skins, animations,
// events), Skeleton, Bone (world transform maths), Slot, Skin, attachments (MeshAttachment with its region UV maths).
using System;
using System.Collections.Generic;

namespace Spine
{
    public class BoneData
    {
        public int index;
        public string name;
        public BoneData parent;
        public float length, x, y, rotation, scaleX = 1f, scaleY = 1f;
    }

    public class SlotData
    {
        public int index;
        public string name;
        public BoneData boneData;
        public string attachmentName;
        public float r = 1f, g = 1f, b = 1f, a = 1f;
    }

    public class EventData
    {
        public string name;
        public int Int;
        public float Float;
        public string String;
    }

    public class Event
    {
        public EventData Data;
        public float Time;
        public int Int;
        public float Float;
        public string String;
    }

    public class Animation
    {
        public string name;
        public float duration;
        /// <summary>The keyed events of the animation, by time.</summary>
        public List<Event> events = new List<Event>();

        public Animation(string name, float duration)
        {
            this.name = name;
            this.duration = duration;
        }
    }

    public class SkeletonData
    {
        public string name;
        public List<BoneData> bones = new List<BoneData>();
        public List<SlotData> slots = new List<SlotData>();
        public List<Skin> skins = new List<Skin>();
        public Skin defaultSkin;
        public List<Animation> animations = new List<Animation>();
        public List<EventData> events = new List<EventData>();

        public BoneData FindBone(string boneName)
        {
            return bones.Find(b => b.name == boneName);
        }

        public SlotData FindSlot(string slotName)
        {
            return slots.Find(s => s.name == slotName);
        }

        public Skin FindSkin(string skinName)
        {
            return skins.Find(s => s.name == skinName);
        }

        public Animation FindAnimation(string animationName)
        {
            return animations.Find(a => a.name == animationName);
        }

        public EventData FindEvent(string eventDataName)
        {
            return events.Find(e => e.name == eventDataName);
        }
    }

    public class Skeleton
    {
        public SkeletonData data;
        public List<Bone> bones = new List<Bone>();
        public List<Slot> slots = new List<Slot>();
        public Skin skin;
        public float x, y;

        public Skeleton(SkeletonData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data", "data cannot be null.");
            }
            this.data = data;
            foreach (BoneData boneData in data.bones)
            {
                Bone parent = boneData.parent == null ? null : bones[boneData.parent.index];
                bones.Add(new Bone(boneData, this, parent));
            }
            foreach (SlotData slotData in data.slots)
            {
                slots.Add(new Slot(slotData, slotData.boneData == null ? null : bones[slotData.boneData.index]));
            }
            SetToSetupPose();
            UpdateWorldTransform();
        }

        public void UpdateWorldTransform()
        {
            // This runs in list order, so each parent must come before its children, as
            // SkeletonJson adds them. Unlike Spine's update cache, no constraints run here.
            foreach (Bone bone in bones)
            {
                bone.UpdateWorldTransform();
            }
        }

        public void SetToSetupPose()
        {
            foreach (Bone bone in bones)
            {
                bone.SetToSetupPose();
            }
            foreach (Slot slot in slots)
            {
                slot.SetToSetupPose();
            }
        }

        public Bone FindBone(string boneName)
        {
            return bones.Find(b => b.data.name == boneName);
        }

        public Slot FindSlot(string slotName)
        {
            return slots.Find(s => s.data.name == slotName);
        }

        public int FindSlotIndex(string slotName)
        {
            return slots.FindIndex(s => s.data.name == slotName);
        }

        /// <summary>A skin the data lacks is made empty (the stand-in has no art to refuse it for).</summary>
        public void SetSkin(string skinName)
        {
            Skin found = data.FindSkin(skinName);
            // Spine throws ArgumentException for an unknown skin name. Here the empty skin is also
            // added to data.skins, so later FindSkin calls return it.
            if (found == null)
            {
                found = new Skin(skinName);
                data.skins.Add(found);
            }
            SetSkin(found);
        }

        /// <summary>Slots showing the old skin's attachment take the new skin's one of the same name; with no old skin, the setup attachments.</summary>
        public void SetSkin(Skin newSkin)
        {
            if (newSkin != null)
            {
                for (int i = 0; i < slots.Count; i++)
                {
                    Slot slot = slots[i];
                    string name = skin != null ? skin.NameOf(i, slot.Attachment) : slot.data.attachmentName;
                    if (name != null)
                    {
                        Attachment attachment = newSkin.GetAttachment(i, name);
                        if (attachment != null)
                        {
                            slot.Attachment = attachment;
                        }
                    }
                }
            }
            skin = newSkin;
        }

        public Attachment GetAttachment(int slotIndex, string attachmentName)
        {
            Attachment attachment = skin != null ? skin.GetAttachment(slotIndex, attachmentName) : null;
            if (attachment == null && data.defaultSkin != null)
            {
                attachment = data.defaultSkin.GetAttachment(slotIndex, attachmentName);
            }
            return attachment;
        }
    }

    public class Bone
    {
        public BoneData data;
        public Skeleton skeleton;
        public Bone parent;
        public float x, y, rotation, scaleX, scaleY;
        public float a, b, c, d, worldX, worldY;

        public Bone(BoneData data, Skeleton skeleton, Bone parent)
        {
            this.data = data;
            this.skeleton = skeleton;
            this.parent = parent;
            SetToSetupPose();
        }

        public void SetToSetupPose()
        {
            x = data.x;
            y = data.y;
            rotation = data.rotation;
            scaleX = data.scaleX;
            scaleY = data.scaleY;
        }

        /// <summary>World transform from the local pose and the parent's world transform (rotation and scale, no shear).</summary>
        public void UpdateWorldTransform()
        {
            float rad = rotation * (float)Math.PI / 180f;
            float la = (float)Math.Cos(rad) * scaleX, lb = -(float)Math.Sin(rad) * scaleY;
            float lc = (float)Math.Sin(rad) * scaleX, ld = (float)Math.Cos(rad) * scaleY;
            if (parent == null)
            {
                a = la;
                b = lb;
                c = lc;
                d = ld;
                worldX = x + skeleton.x;
                worldY = y + skeleton.y;
                return;
            }
            worldX = parent.a * x + parent.b * y + parent.worldX;
            worldY = parent.c * x + parent.d * y + parent.worldY;
            a = parent.a * la + parent.b * lc;
            b = parent.a * lb + parent.b * ld;
            c = parent.c * la + parent.d * lc;
            d = parent.c * lb + parent.d * ld;
        }
    }

    public class Slot
    {
        public SlotData data;
        public Bone bone;
        public float r, g, b, a;
        Attachment m_Attachment;

        /// <summary>
        /// Spine's constructor throws for a null data or bone and applies the setup pose itself.
        /// This one does neither, and Skeleton's constructor applies the pose.
        /// </summary>
        public Slot(SlotData data, Bone bone)
        {
            this.data = data;
            this.bone = bone;
        }

        public Attachment Attachment
        {
            get { return m_Attachment; }
            // This only stores the value. Spine's setter also resets the attachment time and the
            // deform vertices.
            set { m_Attachment = value; }
        }

        public void SetToSetupPose()
        {
            r = data.r;
            g = data.g;
            b = data.b;
            a = data.a;
            m_Attachment = null;
            if (data.attachmentName != null && bone != null)
            {
                m_Attachment = bone.skeleton.GetAttachment(data.index, data.attachmentName);
            }
        }
    }

    public class Skin
    {
        public string name;
        readonly Dictionary<KeyValuePair<int, string>, Attachment> m_Attachments = new Dictionary<KeyValuePair<int, string>, Attachment>();

        public Skin(string name)
        {
            this.name = name;
        }

        public void AddAttachment(int slotIndex, string name, Attachment attachment)
        {
            m_Attachments[new KeyValuePair<int, string>(slotIndex, name)] = attachment;
        }

        public Attachment GetAttachment(int slotIndex, string name)
        {
            Attachment attachment;
            m_Attachments.TryGetValue(new KeyValuePair<int, string>(slotIndex, name), out attachment);
            return attachment;
        }

        internal string NameOf(int slotIndex, Attachment attachment)
        {
            foreach (KeyValuePair<KeyValuePair<int, string>, Attachment> kv in m_Attachments)
            {
                if (kv.Key.Key == slotIndex && kv.Value == attachment)
                {
                    return kv.Key.Value;
                }
            }
            return null;
        }
    }

    public abstract class Attachment
    {
        public string Name { get; private set; }

        protected Attachment(string name)
        {
            Name = name;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class RegionAttachment : Attachment
    {
        public string Path;

        public RegionAttachment(string name) : base(name)
        {
        }
    }

    public class MeshAttachment : Attachment
    {
        public string Path;
        public float r = 1f, g = 1f, b = 1f, a = 1f;
        public object RendererObject;
        public float RegionU, RegionV, RegionU2, RegionV2;
        public bool RegionRotate;
        public float regionOffsetX, regionOffsetY, regionWidth, regionHeight, regionOriginalWidth, regionOriginalHeight;
        /// <summary>UVs of the vertices inside the region (0..1), and the atlas UVs UpdateUVs makes from them.</summary>
        public float[] RegionUVs = new float[0];
        public float[] UVs = new float[0];
        MeshAttachment m_ParentMesh;

        public MeshAttachment(string name) : base(name)
        {
        }

        /// <summary>A linked mesh shares its parent's geometry.</summary>
        public MeshAttachment ParentMesh
        {
            get { return m_ParentMesh; }
            set
            {
                m_ParentMesh = value;
                if (value != null)
                {
                    RegionUVs = value.RegionUVs;
                }
            }
        }

        public void UpdateUVs()
        {
            float u = RegionU, v = RegionV, width = RegionU2 - RegionU, height = RegionV2 - RegionV;
            float[] regionUVs = RegionUVs;
            if (UVs == null || UVs.Length != regionUVs.Length)
            {
                UVs = new float[regionUVs.Length];
            }
            for (int i = 0; i + 1 < regionUVs.Length; i += 2)
            {
                if (RegionRotate)
                {
                    UVs[i] = u + regionUVs[i + 1] * width;
                    UVs[i + 1] = v + height - regionUVs[i] * height;
                }
                else
                {
                    UVs[i] = u + regionUVs[i] * width;
                    UVs[i + 1] = v + regionUVs[i + 1] * height;
                }
            }
        }
    }
}

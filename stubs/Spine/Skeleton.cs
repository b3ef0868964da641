// Stand-in for the Spine runtime's Skeleton, Skin, attachments and atlas, with no skeleton or atlas data.
using System;
using System.Collections.Generic;

namespace Spine
{
    // A skeleton without skeleton data: it has no bones, slots or skins, so a skin it is given changes nothing.
    public class Skeleton
    {
        public int FindSlotIndex(string slotName)
        {
            return -1;
        }

        public void SetSkin(Skin newSkin)
        {
        }

        public void SetSkin(string skinName)
        {
            throw new ArgumentException("Skin not found: " + skinName, "skinName");
        }

        public void SetToSetupPose()
        {
        }
    }

    public class Skin
    {
        readonly Dictionary<KeyValuePair<int, string>, Attachment> attachments = new Dictionary<KeyValuePair<int, string>, Attachment>();

        public void AddAttachment(int slotIndex, string name, Attachment attachment)
        {
            attachments[new KeyValuePair<int, string>(slotIndex, name)] = attachment;
        }
    }

    public class Attachment
    {
        internal readonly string name;

        internal Attachment(string name) { this.name = name; }
    }

    public class RegionAttachment : Attachment
    {
        internal float x, y, scaleX = 1, scaleY = 1, width, height;
        // The four corners around the bone, recomputed by UpdateOffset.
        internal readonly float[] offset = new float[8];

        internal RegionAttachment(string name) : base(name) { }

        public float Rotation { get; set; }

        public void UpdateOffset()
        {
            float right = width / 2 * scaleX, top = height / 2 * scaleY;
            double radians = Rotation * Math.PI / 180;
            float cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
            float[] xs = { -right, -right, right, right }, ys = { -top, top, top, -top };
            for (int i = 0; i < 4; i++)
            {
                offset[i * 2] = xs[i] * cos - ys[i] * sin + x;
                offset[i * 2 + 1] = xs[i] * sin + ys[i] * cos + y;
            }
        }
    }

    public class Atlas
    {
        internal readonly List<AtlasRegion> regions = new List<AtlasRegion>();

        public AtlasRegion FindRegion(string name)
        {
            return regions.Find(r => r.name == name);
        }
    }

    public class AtlasRegion
    {
        internal string name;
        internal float width, height;
    }
}

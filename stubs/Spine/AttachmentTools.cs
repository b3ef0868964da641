// Stand-in for spine-unity's AttachmentTools module: region attachments made from sprites and atlas regions.
using UnityEngine;

namespace Spine.Unity.Modules.AttachmentTools
{
    public static class AttachmentRegionExtensions
    {
        // There is no texture data to copy, so the clone is an attachment named after the sprite, of no size.
        public static RegionAttachment ToRegionAttachmentPMAClone(this Sprite sprite, Shader shader, TextureFormat textureFormat)
        {
            var attachment = new RegionAttachment(sprite.name);
            attachment.UpdateOffset();
            return attachment;
        }

        public static RegionAttachment ToRegionAttachment(this AtlasRegion region, string attachmentName, float scale)
        {
            var attachment = new RegionAttachment(attachmentName) { width = region.width * scale, height = region.height * scale };
            attachment.UpdateOffset();
            return attachment;
        }

        public static void SetScale(this RegionAttachment regionAttachment, float x, float y)
        {
            regionAttachment.scaleX = x;
            regionAttachment.scaleY = y;
        }

        public static void SetPositionOffset(this RegionAttachment regionAttachment, Vector2 offset)
        {
            regionAttachment.x = offset.x;
            regionAttachment.y = offset.y;
        }
    }
}

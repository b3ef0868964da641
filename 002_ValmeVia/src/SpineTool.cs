/*
 * Lazily created singleton for re-skinning Spine skeletons. Each attachment overload builds a
 * region attachment and adds it to the given skin at the named slot. It then applies the skin,
 * resets to setup pose and unloads unused assets.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using Spine.Unity.Modules.AttachmentTools;

/// <summary>
/// 动态更换附件,运行时,动态创建图片，换装,创建，换装通用
/// </summary>
public class SpineTool
{
    private static SpineTool _instance = null;
    public static SpineTool S
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SpineTool();
            }
            return _instance;
        }
    }

    /// <summary>
    /// 换装
    /// </summary>
    /// <param name="skeleton">换装的目标皮肤对象</param>
    /// <param name="skin">换装的目标皮肤对象(对应Slot上的Skin)</param>
    /// <param name="sprite">创建某个插槽的图片，一般是Spine原图图集中没有的图片，自己创建的图片</param>
    /// <param name="slotName">换装的插槽名(Spine提供)</param>
    /// <param name="attachmentName">附件的名字(一般是)</param>
    public void DressUp(Skeleton skeleton, Skin skin, Sprite sprite, string slotName , string attachmentName)
    {
        // Builds a premultiplied-alpha copy of the sprite with the Spine/Skeleton shader, scaled
        // by 1.5 on both axes, and UpdateOffset recomputes the vertices after that change.
        var attachment = sprite.ToRegionAttachmentPMAClone(Shader.Find("Spine/Skeleton"), TextureFormat.RGBA32);
        attachment.SetScale(1.5f,1.5f);
        attachment.UpdateOffset();
        int slotIndex = skeleton.FindSlotIndex(slotName);
        skin.AddAttachment(slotIndex, attachmentName, attachment);
        skeleton.SetSkin(skin);
        skeleton.SetToSetupPose();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Parameter order differs from the sprite overload: slotName comes last here.
    /// </summary>
    public void DressUp(Skeleton skeleton, Skin skin,AtlasAsset atlasAsset, string spriteName, string attachmentName ,string slotName)
    {
        // The region is looked up by name in the atlas and turned into an attachment with the
        // fixed name "new hand" and scale 0.01, then its offset and rotation are cleared.
        var attachment = atlasAsset.GetAtlas().FindRegion(spriteName).ToRegionAttachment("new hand", 0.01f);
        attachment.SetPositionOffset(Vector3.zero);
        attachment.Rotation = 0;
        attachment.UpdateOffset();
        int slotIndex = skeleton.FindSlotIndex(slotName);
        skin.AddAttachment(slotIndex, attachmentName	, attachment);
        skeleton.SetSkin(skin);
        skeleton.SetToSetupPose();
        Resources.UnloadUnusedAssets();
    }

    public void DressUp(Skeleton skeleton, string skinName)
    {
        skeleton.SetSkin(skinName);
    }
}

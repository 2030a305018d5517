/*
 * Builds a Spine linked mesh at runtime. It looks up a parent MeshAttachment in a chosen slot and
 * skin, then creates a new MeshAttachment that uses the parent's mesh but draws an atlas region.
 * It puts that attachment on the slot and, two seconds later, swaps it to a second region.
 * LinkedMeshUtilities holds the lookup and construction steps, and Start drives them.
 */
using System.Collections;
using UnityEngine;
using Spine;
using Spine.Unity;

public class LinkedMeshSample : MonoBehaviour {

	public static class LinkedMeshUtilities {

		public static Attachment FindAttachment (Skeleton skeleton, string slotName, string skinName, string attachmentName) {
			int slotIndex = skeleton.FindSlotIndex(slotName);
			// An empty skin name selects the skeleton's default skin instead of a named one.
			Skin skin = string.IsNullOrEmpty(skinName) ? skeleton.data.defaultSkin : skeleton.data.FindSkin(skinName);
			Attachment attachment = skin.GetAttachment(slotIndex, attachmentName);
			return attachment;
		}

		public static MeshAttachment NewLinkedMeshAttachment (string attachmentName, AtlasRegion region, MeshAttachment parentMesh, bool inheritDeform = true) {
			if (string.IsNullOrEmpty(attachmentName))
				throw new System.ArgumentException("attachmentName can't be null or empty.", "attachmentName");
			if (region == null) throw new System.ArgumentNullException("region");
			if (parentMesh == null) throw new System.ArgumentNullException("parentMesh");

			var linkedMesh = new MeshAttachment(attachmentName);
			// UVs are not computed here because they depend on ParentMesh, which is assigned
			// below. UpdateUVs runs once both are set.
			SetRegion(linkedMesh, region, false);
			linkedMesh.Path = attachmentName;
			// The tint starts white and opaque, so the region's own colors show unchanged.
			linkedMesh.r = 1;
			linkedMesh.g = 1;
			linkedMesh.b = 1;
			linkedMesh.a = 1;
			linkedMesh.ParentMesh = parentMesh;
			linkedMesh.UpdateUVs();

			return linkedMesh;
		}

		public static void SetRegion(MeshAttachment attachment, AtlasRegion region, bool updateUVs = true) {
			// Copies the region's texture reference, UV bounds, rotation, offsets and sizes. Pass
			// updateUVs false only when the UVs are recomputed afterwards.
			attachment.RendererObject = region;
			attachment.RegionU = region.u;
			attachment.RegionV = region.v;
			attachment.RegionU2 = region.u2;
			attachment.RegionV2 = region.v2;
			attachment.RegionRotate = region.rotate;
			attachment.regionOffsetX = region.offsetX;
			attachment.regionOffsetY = region.offsetY;
			attachment.regionWidth = region.width;
			attachment.regionHeight = region.height;
			attachment.regionOriginalWidth = region.originalWidth;
			attachment.regionOriginalHeight = region.originalHeight;
			if (updateUVs) attachment.UpdateUVs();
		}
	}

	SkeletonAnimation skeletonAnimation;

	[SpineSlot]
	public string slotName;

	[Header("Parent/Master Mesh")]
	[SpineSkin]
	public string skinOfParent;

	[SpineAttachment(currentSkinOnly: true, slotField: "slotName")]
	public string parentAttachment;

	public AtlasAsset atlasAsset;
	[SpineAtlasRegion]
	public string regionName;

	[SpineAtlasRegion]
	public string anotherRegionForFun;

	[Header("New Linked Mesh")]
	public string linkedMeshName = "New Linked Mesh";

	IEnumerator Start () {
		this.skeletonAnimation = GetComponent<SkeletonAnimation>();

		var parentMesh = LinkedMeshUtilities.FindAttachment(skeletonAnimation.skeleton, this.slotName, this.skinOfParent, this.parentAttachment) as MeshAttachment;
		// The as-cast yields null both when the attachment is missing and when it is another
		// attachment type; either case stops the coroutine with an error.
		if (parentMesh == null) {
			Debug.LogError(parentAttachment + " in [" + skinOfParent + "] is not a MeshAttachment.");
			yield break;
		}

		var region = atlasAsset.GetAtlas().FindRegion(this.regionName);
		var newLinkedMesh = LinkedMeshUtilities.NewLinkedMeshAttachment(this.linkedMeshName, region, parentMesh);

		skeletonAnimation.skeleton.FindSlot(this.slotName).Attachment = newLinkedMesh;

		yield return new WaitForSeconds(2f);

		var region2 = atlasAsset.GetAtlas().FindRegion(this.anotherRegionForFun);
		// SetRegion updates UVs by default, so the visible region changes immediately.
		LinkedMeshUtilities.SetRegion(newLinkedMesh, region2);
	}

}

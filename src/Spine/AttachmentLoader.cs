/*
 * Spine interface for creating each attachment kind for a skin by name and path; AttachmentType
 * lists those kinds, and bounding boxes take no path.
 */
using System;

namespace Spine {
	public interface AttachmentLoader {
		RegionAttachment NewRegionAttachment (Skin skin, String name, String path);
		MeshAttachment NewMeshAttachment (Skin skin, String name, String path);
		SkinnedMeshAttachment NewSkinnedMeshAttachment (Skin skin, String name, String path);
		BoundingBoxAttachment NewBoundingBoxAttachment (Skin skin, String name);
	}

	public enum AttachmentType {
		region, boundingbox, mesh, skinnedmesh
	}
}

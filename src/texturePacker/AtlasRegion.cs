using UnityEngine;
using util;

namespace texturePacker
{
	/// <summary>
	/// One image packed into an atlas page. Sizes and the offset are in world units (pixels divided
	/// by Global.pixelsToUnits), so they can be mixed with sprite bounds; offset is measured from
	/// the bottom-left of the original image, as TexturePacker writes it.
	/// </summary>
	public class AtlasRegion
	{
		public string name;
		/// <summary>
		/// Frame number of an animation, -1 for a single image.
		/// </summary>
		public int index = -1;
		public Vector2 offset;
		public Vector2 originalWH;
		public Vector2 packedWH;
		public Sprite sprite;

		/// <summary>
		/// The width x height pixels at x, y (from the bottom-left) of the texture, unpacked: its
		/// original size is its packed size. The sprite is pivoted on its centre.
		/// </summary>
		public AtlasRegion (Texture2D texture, int x, int y, int width, int height)
		{
			packedWH = originalWH = new Vector2 (width / Global.pixelsToUnits, height / Global.pixelsToUnits);
			sprite = Sprite.Create (texture, new Rect (x, y, width, height), new Vector2 (0.5f, 0.5f), Global.pixelsToUnits);
		}
	}
}

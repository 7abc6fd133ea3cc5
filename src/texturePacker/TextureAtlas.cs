using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using util;

namespace texturePacker
{
	/// <summary>
	/// Reads a TexturePacker (libgdx) "pack" file: for each page a blank line, the page image name
	/// (beside the pack file), its size/format/filter/repeat lines, then its regions, each a name
	/// line followed by indented rotate, xy, size, orig, offset and index lines.
	/// </summary>
	public class TextureAtlas
	{
		private List<AtlasRegion> regions = new List<AtlasRegion> ();

		public TextureAtlas (string packFile)
		{
			string dir = Path.GetDirectoryName (packFile);
			Texture2D page = null;
			string regionName = null;
			var values = new Dictionary<string, string> ();
			foreach (string rawLine in File.ReadAllLines (packFile)) {
				string line = rawLine.Trim ();
				int colon = line.IndexOf (':');
				if (regionName != null && colon > 0) {
					values [line.Substring (0, colon).Trim ()] = line.Substring (colon + 1).Trim ();
					continue;
				}
				// Anything else ends the region being read.
				if (regionName != null) {
					AddRegion (page, regionName, values);
					regionName = null;
					values.Clear ();
				}
				if (line.Length == 0) {
					page = null;
				} else if (page == null) {
					page = new Texture2D (2, 2);
					page.LoadImage (File.ReadAllBytes (Path.Combine (dir, line)));
				} else if (colon < 0) {
					regionName = line;
				}
			}
			if (regionName != null) {
				AddRegion (page, regionName, values);
			}
			// Frames of one animation are kept in index order; the sort is stable for equal indices.
			regions = regions.OrderBy (r => r.index).ToList ();
		}

		private void AddRegion (Texture2D page, string name, IDictionary<string, string> values)
		{
			int[] xy = Ints (values, "xy", 0, 0);
			int[] size = Ints (values, "size", 0, 0);
			int[] orig = Ints (values, "orig", size [0], size [1]);
			int[] offset = Ints (values, "offset", 0, 0);
			string rotate;
			// A rotated region lies turned by 90 degrees in the page, so its width and height swap
			// there.
			bool rotated = values.TryGetValue ("rotate", out rotate) && rotate.Equals ("true");
			int pageW = rotated ? size [1] : size [0];
			int pageH = rotated ? size [0] : size [1];

			// Pack files count y from the top of the page; textures from the bottom.
			var region = new AtlasRegion (page, xy [0], page.height - xy [1] - pageH, pageW, pageH);
			region.name = name;
			region.index = Ints (values, "index", -1, 0) [0];
			region.packedWH = new Vector2 (size [0] / Global.pixelsToUnits, size [1] / Global.pixelsToUnits);
			region.originalWH = new Vector2 (orig [0] / Global.pixelsToUnits, orig [1] / Global.pixelsToUnits);
			region.offset = new Vector2 (offset [0] / Global.pixelsToUnits, offset [1] / Global.pixelsToUnits);
			regions.Add (region);
		}

		private static int[] Ints (IDictionary<string, string> values, string key, int first, int second)
		{
			string text;
			if (!values.TryGetValue (key, out text)) {
				return new int[] { first, second };
			}
			string[] parts = text.Split (',');
			return new int[] {
				int.Parse (parts [0].Trim (), CultureInfo.InvariantCulture),
				parts.Length > 1 ? int.Parse (parts [1].Trim (), CultureInfo.InvariantCulture) : second
			};
		}

		/// <summary>
		/// Every region of that name, in index order (empty if none).
		/// </summary>
		public IList<AtlasRegion> findRegions (string name)
		{
			return regions.FindAll (r => r.name == name);
		}
	}
}

// Stand-in for the game's resource files (fish and item layouts, atlases, Spine skeletons), made from the content data; all art is a blank PNG.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		static readonly byte[] BlankPng = Png(64, 64);

		/// <summary>The file at path (below res/), or null when there is none.</summary>
		byte[] Resource(string path)
		{
			string[] part = path.Trim('/').Split('/');
			string name = part[^1];
			if (name.EndsWith(".png") || name.EndsWith(".jpg")) return BlankPng;
			string text = null;
			if (part[0] == "birds" && part.Length == 3)
			{
				var species = Content["species"].AsArray().Where(s => Str(s["specie"]) == part[1]).ToList();
				if (species.Count == 0) return null;
				if (name == "skeleton.json" || name == "shop.json") text = Skeleton(species[0]["properties"]["colours"].AsArray().Count, true);
				else if (name == "skeleton.atlas.txt") text = Atlas("skeleton.png", ("body", 1));
				else if (name == "pack") text = Atlas(part[1] + ".png", species.Select(s => (Str(s["parrot_id"]), (int)Num(s["frames"]))).ToArray());
			}
			else if (part[0] == "birds_xmls" && Species(Path.GetFileNameWithoutExtension(name)) is JsonObject sp)
				text = BirdXml(Math.Max(4, (int)Num(sp["frames"])));
			else if (part[0] == "items" && name == "items_data.xml")
				text = "<items>" + string.Concat(Content["items"].AsArray().Where(i => Str(i["category"]) != "background").Select(i =>
					$"<item id=\"{Str(i["item_id"])}\" name=\"{Str(i["name"])}\" type=\"{Str(i["type"])}\" pack=\"{Str(i["pack_id"])}\" frames=\"{Num(i["frames"])}\" footX=\"0\" footY=\"0\">" +
					$"<keyframe name=\"idle\" start=\"0\" end=\"{Num(i["frames"]) - 1}\" loop=\"1\"/></item>")) + "</items>";
			else if (part[0] == "items" && name == "pack")
				text = Atlas(part[1] + ".png", Content["items"].AsArray().Where(i => Str(i["pack_id"]) == part[1]).Select(i => (Str(i["item_id"]), (int)Num(i["frames"]))).ToArray());
			else if (part[0] == "backgrounds" && ItemDef(part[1]) != null)
			{
				if (name == "skeleton.json") text = Skeleton(0, false);
				else if (name == "skeleton.atlas.txt") text = Atlas("skeleton.png", ("bg", 1));
			}
			return text == null ? null : Encoding.UTF8.GetBytes(text);
		}

		/// <summary>Bird layout: the foot offset and the swim, eat and random frame ranges of its atlas regions.</summary>
		static string BirdXml(int frames) =>
			$"<bird footX=\"0\" footY=\"0\"><keyframe name=\"swim\" start=\"0\" end=\"{frames / 2 - 1}\" loop=\"1\"/>" +
			$"<keyframe name=\"eat\" start=\"{frames / 2}\" end=\"{frames * 3 / 4 - 1}\"/><keyframe name=\"random\" start=\"{frames * 3 / 4}\" end=\"{frames - 1}\" index=\"1\" delay=\"2\"/></bird>";

		/// <summary>A TexturePacker (libgdx) atlas of one page: each region as many frames (index 0..n-1, or -1 for a single one), all 16x16.</summary>
		static string Atlas(string page, params (string name, int frames)[] regions)
		{
			StringBuilder b = new StringBuilder("\n" + page + "\nsize: 64,64\nformat: RGBA8888\nfilter: Linear,Linear\nrepeat: none\n");
			foreach (var (region, frames) in regions)
				for (int i = 0; i < Math.Max(1, frames); i++)
					b.Append(region).Append("\n  rotate: false\n  xy: 0, 0\n  size: 16, 16\n  orig: 16, 16\n  offset: 0, 0\n  index: ").Append(frames > 1 ? i : -1).Append('\n');
			return b.ToString();
		}

		/// <summary>Spine skeleton JSON. A fish: slots color1..N on the "body" region, a "baby" bone, a "bounds" box and the animations swim, eat, random1, random2, animation.
		/// A background: a "bg" slot, a "bounds" box over the floor and the animation "animation"; it is 1920 units wide at the runtime's
		/// scale (0.01), as GameScene.SetBgSize sizes a spine background.</summary>
		static string Skeleton(int colours, bool fish)
		{
			JsonArray slots = new JsonArray();
			JsonObject skin = new JsonObject();
			void Slot(string slot, string attachment, JsonObject data)
			{
				slots.Add(new JsonObject { ["name"] = slot, ["bone"] = fish ? "baby" : "root", ["attachment"] = attachment });
				skin[slot] = new JsonObject { [attachment] = data };
			}
			JsonArray Box(params int[] v) => new JsonArray(v.Select(x => (JsonNode)x).ToArray());
			if (fish) for (int i = 1; i <= colours; i++) Slot("color" + i, "body", new JsonObject { ["width"] = 16, ["height"] = 16 });
			else Slot("bg", "bg", new JsonObject { ["width"] = 192000, ["height"] = 108000 });
			Slot("bounds", "bounds", new JsonObject { ["type"] = "boundingbox", ["vertexCount"] = 4,
				["vertices"] = fish ? Box(-8, -8, 8, -8, 8, 8, -8, 8) : Box(-96000, -54000, 96000, -54000, 90000, -20000, -90000, -20000) });
			JsonObject animations = new JsonObject();
			foreach (string a in fish ? new[] { "swim", "eat", "random1", "random2", "animation" } : new[] { "animation" })
				animations[a] = new JsonObject { ["bones"] = new JsonObject { ["root"] = new JsonObject { ["rotate"] = new JsonArray(new JsonObject { ["time"] = 0, ["angle"] = 0 }, new JsonObject { ["time"] = 1, ["angle"] = 0 }) } } };
			return new JsonObject
			{
				["skeleton"] = new JsonObject { ["spine"] = "3.6.53", ["width"] = fish ? 16 : 192000, ["height"] = fish ? 16 : 108000 },
				["bones"] = new JsonArray(new JsonObject { ["name"] = "root" }, new JsonObject { ["name"] = "baby", ["parent"] = "root" }),
				["slots"] = slots, ["skins"] = new JsonObject { ["default"] = skin }, ["animations"] = animations
			}.ToJsonString();
		}

		/// <summary>A fully transparent RGBA PNG.</summary>
		static byte[] Png(int width, int height)
		{
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			Chunk(png, "IHDR", BigEndian(width).Concat(BigEndian(height)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
			MemoryStream pixels = new MemoryStream();
			using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Optimal, true)) z.Write(new byte[(width * 4 + 1) * height]);
			Chunk(png, "IDAT", pixels.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte[] BigEndian(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			uint crc = 0xFFFFFFFF;
			foreach (byte x in typed)
			{
				crc ^= x;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			s.Write(BigEndian(data.Length));
			s.Write(typed);
			s.Write(BigEndian((int)~crc));
		}
	}
}

// Stand-in for the Spine runtime (namespace Spine): reads bones, slots, skins and animations from skeleton JSON, keeps the state the code sets and times the animations; draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Spine
{
	public class ExposedList<T> : IEnumerable<T>
	{
		/// <summary>
		/// Items is always exactly as long as the list here; in Spine, Items can be longer and
		/// Count gives the real length.
		/// </summary>
		public T[] Items = new T[0];

		public void Add(T item)
		{
			Array.Resize(ref Items, Items.Length + 1);
			Items[Items.Length - 1] = item;
		}

		public IEnumerator<T> GetEnumerator() { return ((IEnumerable<T>)Items).GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class BoneData
	{
		public string Name;
		public float ScaleX = 1, ScaleY = 1;
	}

	public class Bone
	{
		public BoneData Data;
		public float ScaleX, ScaleY;
	}

	public class SlotData
	{
		public string Name, AttachmentName;
		public float R = 1, G = 1, B = 1, A = 1;
	}

	public class Slot
	{
		public SlotData Data;
		public float R, G, B, A;
		public Attachment Attachment;
	}

	public class Attachment
	{
		public string Name;
	}

	public class BoundingBoxAttachment : Attachment
	{
		public float[] Vertices;
	}

	public class Skin
	{
		public string Name;
		internal readonly Dictionary<int, Dictionary<string, Attachment>> attachments = new Dictionary<int, Dictionary<string, Attachment>>();

		public void FindNamesForSlot(int slotIndex, List<string> names)
		{
			if (attachments.TryGetValue(slotIndex, out var forSlot)) names.AddRange(forSlot.Keys);
		}

		public Attachment GetAttachment(int slotIndex, string name)
		{
			return attachments.TryGetValue(slotIndex, out var forSlot) && forSlot.TryGetValue(name, out Attachment a) ? a : null;
		}
	}

	public class Animation
	{
		public string name;
		public string Name { get { return name; } }
		public float Duration;
	}

	public class SkeletonData
	{
		internal readonly List<BoneData> bones = new List<BoneData>();
		internal readonly List<SlotData> slots = new List<SlotData>();
		public readonly List<Skin> skins = new List<Skin>();
		public ExposedList<Animation> Animations = new ExposedList<Animation>();
		public float Width, Height;

		public Animation FindAnimation(string name) { return Animations.FirstOrDefault(a => a.name == name); }
		public Skin FindSkin(string name) { return skins.FirstOrDefault(s => s.Name == name); }

		// Reads a skeleton JSON (old object-keyed skins or newer skin arrays); positions and vertices
		// are multiplied by scale as the runtime does. A blank text reads as an empty skeleton.
		public static SkeletonData Read(string json, float scale)
		{
			var data = new SkeletonData();
			if (string.IsNullOrWhiteSpace(json)) return data;
			using JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true });
			JsonElement root = doc.RootElement;
			if (root.TryGetProperty("skeleton", out JsonElement head))
			{
				data.Width = Num(head, "width", 0);
				data.Height = Num(head, "height", 0);
			}
			foreach (JsonElement b in Items(root, "bones"))
				data.bones.Add(new BoneData { Name = Str(b, "name"), ScaleX = Num(b, "scaleX", 1), ScaleY = Num(b, "scaleY", 1) });
			foreach (JsonElement s in Items(root, "slots"))
			{
				var slot = new SlotData { Name = Str(s, "name"), AttachmentName = Str(s, "attachment") };
				string hex = Str(s, "color");
				if (hex != null)
				{
					slot.R = Hex(hex, 0); slot.G = Hex(hex, 1); slot.B = Hex(hex, 2);
					slot.A = hex.Length >= 8 ? Hex(hex, 3) : 1;
				}
				data.slots.Add(slot);
			}
			if (root.TryGetProperty("skins", out JsonElement skins))
			{
				if (skins.ValueKind == JsonValueKind.Array)
				{
					foreach (JsonElement s in skins.EnumerateArray())
						data.skins.Add(ReadSkin(data, Str(s, "name"), s.TryGetProperty("attachments", out JsonElement a) ? a : default, scale));
				}
				else if (skins.ValueKind == JsonValueKind.Object)
				{
					foreach (JsonProperty s in skins.EnumerateObject()) data.skins.Add(ReadSkin(data, s.Name, s.Value, scale));
				}
			}
			if (root.TryGetProperty("animations", out JsonElement anims) && anims.ValueKind == JsonValueKind.Object)
			{
				foreach (JsonProperty a in anims.EnumerateObject())
					data.Animations.Add(new Animation { name = a.Name, Duration = LastKeyTime(a.Value) });
			}
			return data;
		}

		static Skin ReadSkin(SkeletonData data, string name, JsonElement slotsMap, float scale)
		{
			var skin = new Skin { Name = name };
			if (slotsMap.ValueKind != JsonValueKind.Object) return skin;
			foreach (JsonProperty slot in slotsMap.EnumerateObject())
			{
				int index = data.slots.FindIndex(s => s.Name == slot.Name);
				var forSlot = new Dictionary<string, Attachment>();
				skin.attachments[index] = forSlot;
				foreach (JsonProperty att in slot.Value.EnumerateObject())
				{
					Attachment a;
					if (Str(att.Value, "type") == "boundingbox")
						a = new BoundingBoxAttachment { Vertices = Items(att.Value, "vertices").Select(v => v.GetSingle() * scale).ToArray() };
					else
						a = new Attachment();
					a.Name = Str(att.Value, "name") ?? att.Name;
					forSlot[att.Name] = a;
				}
			}
			return skin;
		}

		// An animation lasts until its last key: the largest "time" found in any of its timelines.
		static float LastKeyTime(JsonElement e)
		{
			float max = 0;
			if (e.ValueKind == JsonValueKind.Object)
			{
				foreach (JsonProperty p in e.EnumerateObject())
					max = Math.Max(max, p.Name == "time" && p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetSingle() : LastKeyTime(p.Value));
			}
			else if (e.ValueKind == JsonValueKind.Array)
			{
				foreach (JsonElement v in e.EnumerateArray()) max = Math.Max(max, LastKeyTime(v));
			}
			return max;
		}

		static IEnumerable<JsonElement> Items(JsonElement e, string key)
		{
			return e.TryGetProperty(key, out JsonElement a) && a.ValueKind == JsonValueKind.Array ? a.EnumerateArray() : Enumerable.Empty<JsonElement>();
		}
		static string Str(JsonElement e, string key)
		{
			return e.ValueKind == JsonValueKind.Object && e.TryGetProperty(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
		}
		static float Num(JsonElement e, string key, float fallback)
		{
			return e.TryGetProperty(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : fallback;
		}
		static float Hex(string hex, int i) { return Convert.ToInt32(hex.Substring(i * 2, 2), 16) / 255f; }
	}

	public class Skeleton
	{
		public SkeletonData data;
		public SkeletonData Data { get { return data; } }
		public ExposedList<Bone> Bones = new ExposedList<Bone>();
		public ExposedList<Slot> Slots = new ExposedList<Slot>();
		public Skin Skin;

		public Skeleton(SkeletonData data)
		{
			this.data = data;
			foreach (BoneData b in data.bones) Bones.Add(new Bone { Data = b });
			foreach (SlotData s in data.slots) Slots.Add(new Slot { Data = s });
			SetToSetupPose();
		}

		public int FindSlotIndex(string name) { return data.slots.FindIndex(s => s.Name == name); }

		public void SetSkin(string name)
		{
			Skin = data.FindSkin(name) ?? throw new ArgumentException("Skin not found: " + name);
			// Here the slot colours are reset to setup as well, which Spine's SetSkin does not do.
			SetSlotsToSetupPose();
		}

		public void SetToSetupPose()
		{
			foreach (Bone b in Bones) { b.ScaleX = b.Data.ScaleX; b.ScaleY = b.Data.ScaleY; }
			SetSlotsToSetupPose();
		}

		// Copies each slot's setup colour and attachment from its SlotData; the flag the game passes
		// does not change what is copied.
		public void SetSlotsToSetupPose(bool ignored = false)
		{
			for (int i = 0; i < Slots.Items.Length; i++)
			{
				Slot slot = Slots.Items[i];
				SlotData d = slot.Data;
				slot.R = d.R; slot.G = d.G; slot.B = d.B; slot.A = d.A;
				slot.Attachment = d.AttachmentName == null ? null : FindAttachment(i, d.AttachmentName);
			}
		}

		Attachment FindAttachment(int slotIndex, string name)
		{
			return Skin?.GetAttachment(slotIndex, name) ?? data.FindSkin("default")?.GetAttachment(slotIndex, name);
		}

		// World transforms only feed the renderer, which the stand-in does not have.
		public void UpdateWorldTransform() { }
	}

	public class AnimationStateData
	{
		public readonly SkeletonData SkeletonData;
		readonly Dictionary<(string, string), float> mixes = new Dictionary<(string, string), float>();

		public AnimationStateData(SkeletonData data) { SkeletonData = data; }

		/// <summary>
		/// Nothing here reads the stored durations, whereas Spine's AnimationState uses them to
		/// blend one animation into the next.
		/// </summary>
		public void SetMix(string fromName, string toName, float duration) { mixes[(fromName, toName)] = duration; }
	}

	public class TrackEntry
	{
		public Animation Animation;
		public bool Loop;
		public float Time, timeScale = 1;
		internal bool completed;
	}

	public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

	public class AnimationState
	{
		readonly AnimationStateData data;
		readonly List<TrackEntry> tracks = new List<TrackEntry>();

		public event CompleteDelegate Complete;

		public AnimationState(AnimationStateData data) { this.data = data; }

		// A name the skeleton does not hold plays as an empty animation of no length.
		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			// Spine throws an ArgumentException for an animation name it cannot find.
			Animation animation = data.SkeletonData.FindAnimation(animationName) ?? new Animation { name = animationName };
			var entry = new TrackEntry { Animation = animation, Loop = loop };
			while (tracks.Count <= trackIndex) tracks.Add(null);
			tracks[trackIndex] = entry;
			return entry;
		}

		public TrackEntry GetCurrent(int trackIndex) { return trackIndex < tracks.Count ? tracks[trackIndex] : null; }

		public void ClearTrack(int trackIndex) { if (trackIndex < tracks.Count) tracks[trackIndex] = null; }

		// Advances every track; Complete fires at the end of each loop, or once when a non-looping
		// animation reaches its end.
		public void Update(float delta)
		{
			for (int i = 0; i < tracks.Count; i++)
			{
				TrackEntry e = tracks[i];
				if (e == null) continue;
				float last = e.Time, duration = e.Animation.Duration;
				e.Time += delta * e.timeScale;
				if (e.Loop)
				{
					if (duration > 0 && (int)(e.Time / duration) > (int)(last / duration))
						Complete?.Invoke(this, i, (int)(e.Time / duration));
				}
				else if (!e.completed && e.Time >= duration)
				{
					e.completed = true;
					Complete?.Invoke(this, i, 1);
				}
			}
		}
	}
}

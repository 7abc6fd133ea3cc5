// Stand-in for Spine's Unity runtime (Spine.Unity) and the project's MyTextAsset: assets that hand skeleton JSON to the Spine stand-in and a SkeletonAnimation that keeps and times its animation state; draws nothing.
using Spine;
using UnityEngine;

// A text file's contents that the code fills itself (text, bytes, name) or copies from a TextAsset.
public class MyTextAsset
{
	public string text, name;
	public byte[] bytes;

	public MyTextAsset() { }
	public MyTextAsset(TextAsset asset) { text = asset.text; bytes = asset.bytes; name = asset.name; }
}

namespace Spine.Unity.Modules
{
	internal static class NamespaceMarker { }
}

namespace Spine.Unity
{
	public class AtlasAsset : ScriptableObject
	{
		public MyTextAsset atlasFile;
		public Material[] materials;

		// The stand-in reads no atlas pages (nothing is drawn), so there is nothing cached to drop.
		public void Reset() { }
	}

	public class SkeletonDataAsset : ScriptableObject
	{
		public AtlasAsset[] atlasAssets;
		public MyTextAsset skeletonJSON;
		public float scale = 0.01f;
		SkeletonData skeletonData;
		AnimationStateData stateData;

		// Drops the read skeleton, so the next use reads skeletonJSON again.
		public void Reset() { skeletonData = null; stateData = null; }

		public SkeletonData GetSkeletonData(bool quiet)
		{
			if (skeletonData == null)
			{
				skeletonData = SkeletonData.Read(skeletonJSON?.text, scale);
				stateData = new AnimationStateData(skeletonData);
			}
			return skeletonData;
		}

		public AnimationStateData GetAnimationStateData()
		{
			GetSkeletonData(false);
			return stateData;
		}
	}

	public class SkeletonAnimation : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		public Skeleton skeleton;
		public AnimationState state;
		public string initialSkinName;
		public bool loop, calculateNormals, valid;
		public float timeScale = 1;
		string animationName;

		// The animation on track 0; setting it starts that animation (looping as loop says).
		public string AnimationName
		{
			get { return state == null ? animationName : state.GetCurrent(0)?.Animation.Name; }
			set
			{
				if (value == AnimationName) return;
				animationName = value;
				if (state == null) return;
				if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
				else state.SetAnimation(0, value, loop);
			}
		}

		// The skeleton is drawn by a MeshRenderer on the same object, which Unity adds with the component.
		public virtual void Awake()
		{
			if (GetComponents<MeshRenderer>().Length == 0) gameObject.AddComponent<MeshRenderer>();
			Reset();
		}

		// Builds the skeleton and a new animation state from skeletonDataAsset, with the skin and
		// animation set so far.
		public virtual void Reset()
		{
			valid = false;
			if (skeletonDataAsset == null) return;
			skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData(false));
			if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default") skeleton.SetSkin(initialSkinName);
			state = new AnimationState(skeletonDataAsset.GetAnimationStateData());
			if (!string.IsNullOrEmpty(animationName)) state.SetAnimation(0, animationName, loop);
			valid = true;
		}

		public virtual void Update()
		{
			if (valid) state.Update(Time.deltaTime * timeScale);
		}

		// Unity rebuilds the mesh here; the stand-in draws nothing.
		public virtual void LateUpdate() { }
	}

	public static class SkeletonUtility
	{
		// A polygon collider on gameObject with the box's vertices as its points; the game's fourth
		// argument (a half screen width) does not change the points.
		public static PolygonCollider2D AddBoundingBoxAsComponent(BoundingBoxAttachment box, GameObject gameObject, bool isTrigger, float halfWidth)
		{
			var collider = gameObject.AddComponent<PolygonCollider2D>();
			collider.isTrigger = isTrigger;
			var points = new Vector2[box.Vertices.Length / 2];
			for (int i = 0; i < points.Length; i++) points[i] = new Vector2(box.Vertices[i * 2], box.Vertices[i * 2 + 1]);
			collider.points = points;
			return collider;
		}
	}
}

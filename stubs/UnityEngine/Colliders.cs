// Stand-in for Unity's colliders and 2D physics hit tests (Collider, BoxCollider, MeshCollider, Collider2D,
// BoxCollider2D, PolygonCollider2D, Physics2D, RaycastHit2D, LayerMask): shapes tested against a point in the xy plane.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		internal virtual bool Contains(Vector2 local) { return false; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); } }
		internal override bool Contains(Vector2 p) { return System.Math.Abs(p.x - center.x) <= size.x / 2 && System.Math.Abs(p.y - center.y) <= size.y / 2; }
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		// Inside when the point lies in one of the mesh's triangles (the mesh is flat, in the collider's plane).
		internal override bool Contains(Vector2 p)
		{
			if (sharedMesh == null) return false;
			Vector3[] v = sharedMesh.vertices;
			int[] t = sharedMesh.triangles;
			for (int i = 0; i + 2 < t.Length; i += 3)
			{
				float d1 = Side(p, v[t[i]], v[t[i + 1]]), d2 = Side(p, v[t[i + 1]], v[t[i + 2]]), d3 = Side(p, v[t[i + 2]], v[t[i]]);
				if (!((d1 < 0 || d2 < 0 || d3 < 0) && (d1 > 0 || d2 > 0 || d3 > 0))) return true;
			}
			return false;
		}
		static float Side(Vector2 p, Vector3 a, Vector3 b) { return (p.x - b.x) * (a.y - b.y) - (a.x - b.x) * (p.y - b.y); }
	}

	public class Collider2D : Behaviour
	{
		public Vector2 offset { get; set; }
		public bool isTrigger { get; set; }
		internal virtual bool Contains(Vector2 local) { return false; }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		internal override bool Contains(Vector2 p)
		{
			return System.Math.Abs(p.x - offset.x) <= size.x / 2 && System.Math.Abs(p.y - offset.y) <= size.y / 2;
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		public Vector2[] points { get; set; } = new Vector2[0];
		// Even-odd rule: a ray from the point crosses the outline an odd number of times when inside.
		internal override bool Contains(Vector2 p)
		{
			bool inside = false;
			for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
			{
				Vector2 a = points[i] + offset, b = points[j] + offset;
				if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
			}
			return inside;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; set; }
		public Transform transform { get { return collider?.transform; } }
	}

	public struct LayerMask
	{
		static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		public static int NameToLayer(string name) { return System.Array.IndexOf(builtIn, name); }
	}

	public static class Physics2D
	{
		// The enabled 2D colliders of active objects under a world point, nearest to the camera (lowest z) first; at one depth
		// the object made later (drawn over the earlier, as an item over the floor) first.
		internal static List<Collider2D> At(Vector2 p)
		{
			return Engine.LiveObjects().Where(g => g.activeInHierarchy).Reverse().SelectMany(g => g.components.OfType<Collider2D>())
				.Where(c => c.enabled && c.Contains(c.transform.InverseTransformPoint(new Vector3(p.x, p.y, c.transform.position.z))))
				.OrderBy(c => c.transform.position.z).ToList();
		}

		public static int OverlapPointNonAlloc(Vector2 point, Collider2D[] results)
		{
			List<Collider2D> hits = At(point);
			int n = System.Math.Min(hits.Count, results.Length);
			hits.CopyTo(0, results, 0, n);
			return n;
		}

		// Rays here run along z (orthographic camera), so a ray hits the colliders under its origin, of the objects in the tank.
		public static RaycastHit2D[] GetRayIntersectionAll(Ray ray)
		{
			return At(ray.origin).Where(c => InTank(c.gameObject)).Select(c => new RaycastHit2D { collider = c }).ToArray();
		}

		// The scene's one camera sees the tank and the UI in one space; in a real scene the UI lies elsewhere. Not in the tank:
		// objects the code moved to the UI layer (previews in dialogs), and those under a scene object the placeholder rule made
		// (dialogs, panels; a clone of a prefab is the code's own).
		internal static bool InTank(GameObject g)
		{
			if (g.layer == LayerMask.NameToLayer("UI")) return false;
			for (Transform t = g.transform; t != null; t = t.parent)
				if (t.gameObject.placeholder && !t.gameObject.name.EndsWith("(Clone)")) return false;
			return true;
		}
	}
}

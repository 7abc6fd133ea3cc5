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
		// The enabled 2D colliders of active objects under a world point, nearest to the camera (lowest z) first.
		internal static List<Collider2D> At(Vector2 p)
		{
			return Engine.LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider2D>())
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

		// Rays here run along z (orthographic camera), so a ray hits the colliders under its origin.
		public static RaycastHit2D[] GetRayIntersectionAll(Ray ray)
		{
			return At(ray.origin).Select(c => new RaycastHit2D { collider = c }).ToArray();
		}
	}
}

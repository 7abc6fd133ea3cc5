// Stand-in for Unity's UnityEngine.Camera: an orthographic camera looking along +z; main is the one tagged MainCamera,
// read on the main thread only (elsewhere it throws, as Unity's does).
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		float aspect { get { return (float)Screen.width / Screen.height; } }

		public static Camera main
		{
			get
			{
				if (System.Environment.CurrentManagedThreadId != Engine.mainThread)
					throw new UnityException("get_main can only be called from the main thread.");
				// Disabled Camera components are also returned here; Unity's main takes only an
				// enabled camera.
				return Engine.LiveObjects().Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
					.SelectMany(g => g.components.OfType<Camera>()).FirstOrDefault();
			}
		}

		public RenderTexture targetTexture { get; set; }
		/// <summary>
		/// Render draws nothing here; Unity renders the view into targetTexture when one is set.
		/// </summary>
		public void Render() { }

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (v.x - 0.5f) * 2f * orthographicSize * aspect, c.y + (v.y - 0.5f) * 2f * orthographicSize, c.z + v.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			Vector3 c = transform.position;
			return new Vector3((w.x - c.x) / (2f * orthographicSize * aspect) + 0.5f, (w.y - c.y) / (2f * orthographicSize) + 0.5f, w.z - c.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, p.z)); }
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 v = WorldToViewportPoint(w);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0f)), Vector3.forward); }
	}

	public class UnityException : System.Exception { public UnityException(string message) : base(message) { } }

	public struct Ray
	{
		public Vector3 origin { get; set; }
		public Vector3 direction { get; set; }
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}
}

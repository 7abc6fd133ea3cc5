// Stand-in for Unity's renderers (Renderer, SpriteRenderer, MeshRenderer): they keep what is set and draw nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		Material mat;
		// Like Unity, a renderer without a material makes one of its own when asked.
		public Material material { get { return mat ?? (mat = new Material(Shader.Find("Sprites/Default"))); } set { mat = value; } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		// The sprite's box, scaled and moved by the transform (rotation left aside).
		public override Bounds bounds
		{
			get
			{
				if (sprite == null) return base.bounds;
				Bounds b = sprite.bounds;
				return new Bounds(transform.TransformPoint(b.center), Vector3.Scale(b.size, transform.lossyScale));
			}
		}
	}

	public class MeshRenderer : Renderer { }
}

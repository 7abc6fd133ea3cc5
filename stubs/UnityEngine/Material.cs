// Stand-in for Unity's UnityEngine.Material and Shader (hold the shader, texture and colour they are given).
namespace UnityEngine
{
	public class Shader : Object
	{
		// Every shader name is taken as present.
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		internal Material() { }
		public Material(Shader shader) { this.shader = shader; name = shader?.name; }
		public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; color = source.color; name = source.name; }

		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
		public Color color { get; set; } = Color.white;
	}
}

// Stand-in for Unity's UnityEngine.TextAsset (a text or binary file's contents).
namespace UnityEngine
{
	public class TextAsset : Object
	{
		public TextAsset() : this("") { }
		public TextAsset(string text) : this(System.Text.Encoding.UTF8.GetBytes(text ?? "")) { }
		public TextAsset(byte[] bytes) { this.bytes = bytes; }

		public byte[] bytes { get; }
		public string text => new System.IO.StreamReader(new System.IO.MemoryStream(bytes)).ReadToEnd(); // drops a BOM
	}
}

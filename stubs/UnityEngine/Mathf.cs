// Stand-in for Unity's UnityEngine.Mathf (float maths helpers).
namespace UnityEngine
{
	public static class Mathf
	{
		public const float Epsilon = float.Epsilon;
	}
}

// Stand-in for Unity's UnityEngine.Time: a clock that advances by a fixed step each frame, so runs are repeatable.
namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		internal static int frameCount { get; private set; }

		internal static void Advance(float step)
		{
			frameCount++;
			deltaTime = step;
			time += step;
		}
		internal static void Reset() { deltaTime = time = 0; frameCount = 0; }
	}
}

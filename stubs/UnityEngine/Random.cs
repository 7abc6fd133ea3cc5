// Stand-in for Unity's UnityEngine.Random (a seedable random number source).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();

		// Seeds the generator so that a run can be repeated.
		public static void InitState(int seed) { rng = new System.Random(seed); }

		// Integer range: max is exclusive; if max <= min, min is returned.
		public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
		// Float range: both ends inclusive.
		public static float Range(float min, float max) => min + (max - min) * value;
		public static float value => (float)(rng.Next() / (double)(int.MaxValue - 1));
	}
}

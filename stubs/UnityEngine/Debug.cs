// Stand-in for Unity's UnityEngine.Debug (logging to the console).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		// Runs of the stand-in count as development builds, as in the editor.
		public static bool isDebugBuild => true;

		public static void Log(object message) => Console.WriteLine(message);
		public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
		public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
	}
}

// Stand-in for Google Play Games (GooglePlayGames) and the GameCenter plugin's namespace: nobody is signed in; Social stays the engine's own, which answers "not signed in".
namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static bool DebugLogEnabled { get; set; }
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

		public static PlayGamesPlatform Activate() { return Instance; }

		// Nobody is signed in, so there is nothing to end.
		public void SignOut() { }
	}
}

namespace GameCenter
{
	internal static class NamespaceMarker { }
}

// Stand-in for Unity's UnityEngine.Social: no social platform here, so nobody is signed in and sign-in fails.
using System;

namespace UnityEngine
{
	public interface ILocalUser
	{
		string id { get; }
		string userName { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ShowAchievementsUI();
	}

	public static class Social
	{
		class NoUser : ILocalUser
		{
			public string id { get { return "0"; } }
			public string userName { get { return ""; } }
			/// <summary>
			/// Unity's own local platform reports this sign-in as succeeding.
			/// </summary>
			public void Authenticate(Action<bool> callback) { callback(false); }
		}
		class NoPlatform : ISocialPlatform
		{
			public ILocalUser localUser { get; } = new NoUser();
			public void ShowAchievementsUI() { }
		}

		public static ISocialPlatform Active { get; set; } = new NoPlatform();
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
	}
}

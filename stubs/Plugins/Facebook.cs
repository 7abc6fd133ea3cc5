// Stand-in for the Facebook SDK for Unity (Facebook.Unity): nobody is signed in here; a login comes back cancelled with an error, Graph calls answer an error.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public enum HttpMethod { GET, POST, DELETE }

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}
	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { }

	class FailedResult : ILoginResult, IGraphResult
	{
		public string Error { get; }
		public bool Cancelled { get; }
		public IDictionary<string, object> ResultDictionary { get; }

		public FailedResult(string error, bool cancelled)
		{
			Error = error;
			Cancelled = cancelled;
			ResultDictionary = new Dictionary<string, object> { { "error", error } };
		}
	}

	public class AccessToken
	{
		// Null while nobody is signed in, which is always here.
		public static AccessToken CurrentAccessToken { get; private set; }
		public string UserId { get; private set; }
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(Action onInitComplete)
		{
			IsInitialized = true;
			onInitComplete?.Invoke();
		}

		// Logs the app-launch event to Facebook's analytics; there is nobody to send it to.
		public static void ActivateApp() { }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
		{
			callback?.Invoke(new FailedResult("Facebook sign-in is not available", true));
		}

		public static void API(string query, HttpMethod method, Action<IGraphResult> callback)
		{
			callback?.Invoke(new FailedResult("Not signed in to Facebook: " + query, false));
		}
	}
}

using System.Collections.Generic;

namespace util {
	/// <summary>
	/// Reuses objects: Obtain gives a freed one, or a new one when none is free. Not locked; callers
	/// lock around it.
	/// </summary>
	public class Pool<T> where T : new() {
		private readonly Stack<T> free = new Stack<T> ();

		public T Obtain () {
			return free.Count > 0 ? free.Pop () : new T ();
		}

		public void Free (T obj) {
			free.Push (obj);
		}
	}
}

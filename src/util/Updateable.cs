namespace util {
	/// <summary>
	/// Something the scene updates once a frame (GlobalScene.AddUpdateable).
	/// </summary>
	public interface Updateable {
		void Update ();
	}
}

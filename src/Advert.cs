/// <summary>
/// A rewarded-video network (AdColonyAdvert): it tells when a video starts, when one was watched to
/// the end, and when one becomes ready or goes away, and counts the videos watched to the end.
/// </summary>
public abstract class Advert {

	public delegate void AdvertEvent ();
	public delegate void CachedEvent (bool available);

	public event AdvertEvent onStarted;
	public event AdvertEvent onCompleted;
	public event CachedEvent onCached;

	protected VideoAdData adData;

	/// <summary>
	/// Videos watched to the end.
	/// </summary>
	public int curCount { get; protected set; }

	protected bool initStarted;

	public abstract void Init ();

	public abstract bool IsReady ();

	public abstract void Show ();

	protected void FireStartedEvent () {
		if (onStarted != null)
			onStarted ();
	}

	protected void FireCompleteEvent () {
		curCount++;
		if (onCompleted != null)
			onCompleted ();
	}

	protected void FireCachedEvent (bool available) {
		if (onCached != null)
			onCached (available);
	}
}

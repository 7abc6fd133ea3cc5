/*
 * Declares a parameterless, void callback type for timer completion handlers.
 */
namespace util {
	public delegate void TimerCompleteHandler ();
}

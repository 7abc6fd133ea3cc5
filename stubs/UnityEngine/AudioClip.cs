// Stand-in for Unity's UnityEngine.AudioClip (a sound asset; nothing is played).
namespace UnityEngine
{
	public class AudioClip : Object { }
}

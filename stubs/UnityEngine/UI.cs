// Stand-in for Unity's UnityEngine.UI namespace: src imports it but uses none of its types;
// this one internal type makes the namespace exist for the `using` line.
namespace UnityEngine.UI
{
	internal static class Namespace { }
}

// Stand-in for the Photon client namespace com.zenvelin.photon.ExitGames.Client.Photon, which src imports and uses nothing from (its Hashtable must not be here: src uses System.Collections.Hashtable).
namespace com.zenvelin.photon.ExitGames.Client.Photon
{
	internal static class NamespaceMarker { }
}

/*
 * Once patched, GetServerPeerIDReversePatch runs the private GetServerPeerID on the given
 * ZRoutedRpc, so its own 0 is not returned.
 */
using HarmonyLib;

namespace BetterTrader
{
    [HarmonyPatch(typeof(ZRoutedRpc))]
    public class ZRoutedRpc_Patches
    {
        [HarmonyReversePatch]
        [HarmonyPatch("GetServerPeerID")]
        public static long GetServerPeerIDReversePatch(object instance) {
            // Reverse patch ZRoutedRpc.GetServerPeerID()
            return 0;
        }
    }
}

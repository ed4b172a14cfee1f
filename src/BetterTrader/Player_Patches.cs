/*
 * Blocks player movement and control input while any item name filter field has focus, so typing
 * into it does not steer the character. CanMove reports false and skips the original, and
 * SetControls is skipped entirely.
 */
using HarmonyLib;

namespace BetterTrader
{
    [HarmonyPatch(typeof(Player))]
    public class Player_Patches
    {
        [HarmonyPrefix]
        [HarmonyPatch("CanMove")]
        static bool CanMovePrefix(ref bool __result)
        {
            if (ItemElementUIListView.AnyItemNameFilterHasFocus())
            {
                __result = false;
                return false;
            }
            return true;
        }

        [HarmonyPrefix]
        [HarmonyPatch("SetControls")]
        static bool SetControlsPrefix()
        {
            return !ItemElementUIListView.AnyItemNameFilterHasFocus();
        }
    }
}

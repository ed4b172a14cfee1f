using HarmonyLib;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BetterTrader.Patches
{
    [HarmonyPatch(typeof(StoreGui))]
    public class StoreGui_Patches
    {
        public static event Action<Transform, bool> OnLoadingItemsChange;

        [HarmonyPostfix]
        [HarmonyPatch("Awake")]
        static void AwakePostfix(StoreGui __instance)
        {
            var traderCoinsObject = new GameObject("TraderCoins");
            traderCoinsObject.transform.SetParent(__instance.transform);
            BetterTrader.TraderCoinsText = traderCoinsObject.AddComponent<Text>();
            BetterTrader.TraderCoinsText.text = Trader_Patches.traderCoins.ToString();
        }
    }
}

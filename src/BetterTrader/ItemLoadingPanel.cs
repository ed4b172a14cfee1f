/*
 * Shows this overlay and blocks interaction with one item list while store patches report it
 * loading, hiding it otherwise.
 */
using BetterTrader.Patches;
using UnityEngine;

namespace BetterTrader
{
    public class ItemLoadingPanel : MonoBehaviour
    {
        [SerializeField] private ItemElementUIListView itemList;

        private void Awake()
        {
            StoreGui_Patches.OnLoadingItemsChange += SetActive;
            // Start hidden with the list usable.
            SetActive(itemList.transform, false);
        }

        private void OnDestroy()
        {
            StoreGui_Patches.OnLoadingItemsChange -= SetActive;
        }

        public void SetActive(Transform itemListTransform, bool active)
        {
            // Events for other lists are ignored.
            if (itemList.transform != itemListTransform) return;
            itemList.SetCanInteractWithListView(!active);
            gameObject.SetActive(active);
        }
    }
}

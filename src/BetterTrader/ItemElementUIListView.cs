/*
 * A store list. On waking it adds itself to a static list and builds a filter field and a content
 * container under its object. SetElements replaces all rows with one row per element, named after
 * it. Each row has a text showing name and price and a button that runs the element's trade
 * action, and the current filter is then applied again. The filter hides rows whose name does not
 * contain its text, ignoring case. AnyItemNameFilterHasFocus tells other code whether any list's
 * filter is being typed in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BetterTrader
{
    public class ItemElementUIListView : MonoBehaviour
    {
        private static readonly List<ItemElementUIListView> listViews = new List<ItemElementUIListView>();
        public InputField itemNameFilter;
        public Transform content;

        private void Awake()
        {
            listViews.Add(this);
            itemNameFilter = new GameObject("ItemNameFilter").AddComponent<InputField>();
            itemNameFilter.transform.SetParent(transform);
            itemNameFilter.onValueChanged.AddListener(FilterItems);
            content = new GameObject("Content").transform;
            content.SetParent(transform);
        }

        public static bool AnyItemNameFilterHasFocus()
        {
            return listViews.Exists(listView => listView.itemNameFilter.isFocused);
        }

        public void SetElements(List<ItemElement> elements)
        {
            foreach (Transform child in content)
            {
                Destroy(child.gameObject);
            }
            foreach (var element in elements)
            {
                var elementObject = new GameObject(element.name);
                elementObject.transform.SetParent(content);
                elementObject.AddComponent<Text>().text = $"{element.name} {element.price}";
                var button = elementObject.AddComponent<Button>();
                button.onClick.AddListener(element.tradeAction);
            }
            // New rows start visible, so the filter must be applied again. With the filter "wood",
            // a "Bronze Sword" row is hidden at once.
            FilterItems(itemNameFilter.text);
        }

        public void SetCanInteractWithListView(bool canInteract)
        {
            itemNameFilter.interactable = canInteract;
            foreach (Transform child in content)
            {
                child.GetComponent<Button>().interactable = canInteract;
            }
        }

        private void FilterItems(string filter)
        {
            foreach (Transform child in content)
            {
                // An empty filter shows every row, since IndexOf of an empty string is 0.
                child.gameObject.SetActive(child.gameObject.name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0);
            }
        }
    }
}

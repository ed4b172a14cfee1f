/*
 * Data for one listed item. The constructor sets the five display fields. Item data, the tint
 * predicate and the button and trade callbacks stay null until assigned, and tradeAmount starts at
 * 1.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace BetterTrader
{
    [Serializable]
    public class ItemElement
    {
        public string name;
        public Sprite icon;
        public int price;
        public string tooltip;
        public ItemDrop.ItemData itemData;
        public ItemElementTypes type;
        public Func<bool> shouldTint;
        public UnityAction buttonAction;
        public UnityAction tradeAction;
        public int tradeAmount = 1;

        public ItemElement(string name, Sprite icon, int price, string tooltip, ItemElementTypes type)
        {
            this.name = name;
            this.icon = icon;
            this.price = price;
            this.tooltip = tooltip;
            this.type = type;
        }
    }
}

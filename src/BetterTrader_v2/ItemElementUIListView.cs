using UnityEngine;

namespace BetterTrader
{
    public class ItemElementUIListView : MonoBehaviour
    {
        public static bool AnyItemNameFilterHasFocus()
        {
            return false;
        }

        public void SetCanInteractWithListView(bool canInteract)
        {
        }
    }
}

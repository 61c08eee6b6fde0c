/*
 * Bundles a store key, buy button, cart panel, header label and capability flag.
 */
using System.Windows.Forms;

namespace Sollavan.ShoppingCart
{
    class StoreCartContext
    {
        public string StoreKey;
        public Button BuyButton;
        public FlowLayoutPanel Cart;
        public Label Header;
        public bool StoreCartCapable;
    }
}

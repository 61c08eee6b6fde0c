/*
 * Bundles two flow layout panels and one rich text box into one object.
 */
using System.Windows.Forms;

namespace Sollavan.ShoppingCart
{
    class MoveCartItemContext
    {
        public FlowLayoutPanel TargetStore;
        public FlowLayoutPanel SourceStore;
        public RichTextBox Item;
    }
}

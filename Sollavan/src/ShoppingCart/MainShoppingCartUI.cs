/*
 * Shows the shortlisted tracks grouped by store and lets the user move tracks between stores,
 * remove them, or send one store's tracks to that store's website cart. When the form is shown, it
 * checks the embedded browser version and then builds a table with two rows per store: a header
 * label and buy button, then a flow panel of read-only RichTextBox track items. Each store's
 * header, button and flow panel share one StoreCartContext through their Tag, and each track item
 * carries its DLL_Track in its Tag. The handlers find everything through these tags and through
 * the panel names made from the store name plus "Cart". Moving or removing an item re-parents its
 * RichTextBox and then refreshes the buy button state and the header text from whatever the panels
 * now hold.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Core;
using APICommon.Common;
using Core.Analytics;
using Core.ShoppingCartLogic;
using Color = System.Drawing.Color;

namespace Sollavan.ShoppingCart
{
    public partial class MainShoppingCartUI : Form
    {
        /// <summary>
        /// Track items switch between the two cart item colours when a store header is hovered.
        /// Headers switch between the two header colours when a track item is hovered.
        /// </summary>
        private static readonly Color CartItemNormalColour = Color.SlateGray;
        private static readonly Color CartItemHighlightColour = Color.Black;
        private static readonly Color StoreHeaderNormalColour = Color.Maroon;
        private static readonly Color StoreHeaderHighlightColour = Color.Black;
        /// <summary>
        /// Built in BuildCartContents when the form is first shown and null until then. The
        /// highlight and context menu handlers walk or index its Controls, so they depend on that
        /// build having run.
        /// </summary>
        private TableLayoutPanel _cartLayoutPanel;
        /// <summary>
        /// Pixels scrolled per DragOver event on the thin scroll buttons. DragOver keeps firing
        /// while the pointer rests there, so hovering scrolls in repeated 40-pixel steps.
        /// </summary>
        private const int DragDropScrollAmt = 40;

        // A note on drag and drop functionality. As well as the simple drag and drop functionality across store
        // carts, you can also drag onto a store cart header and it will move the item to that store cart. So, the
        // user can drag and drop items all over the control.
        #region Constructor etc.

        public MainShoppingCartUI()
        {
            // Creates and wires the designer controls only. The store rows are added later in
            // MainShoppingCartUIShown, once the browser check has passed.
            InitializeComponent();
        }

        private void DoneButtonClick(object sender, EventArgs e)
        {
            // Closing is the only action here; moves and removals have already been applied to the
            // panels and the shortlist as they happened.
            Close();
        }

        /// <summary>
        /// Handles a store's buy button. It reads the StoreCartContext from the button's Tag, sends
        /// that store's current tracks, and opens the store cart page on success.
        /// </summary>
        private static void StoreBuyButtonClick(object sender, EventArgs e)
        {
            var buyButton = sender as Button;
            if (buyButton != null)
            {
                var context = buyButton.Tag as StoreCartContext;
                if (context != null)
                {
                    // The same cart key is used for the data sent and for the browser URL, so the
                    // page that opens refers to the cart that was just sent.
                    var cartKey = ShoppingCartHelper.CartID;
                    var data = new AddToStoreViaWebsiteCartData
                    {
                        AppId = ApplicationLogic.ApplicationInstanceId,
                        CartId = cartKey,
                        StoreKey = context.StoreKey,
                        Tracks = GetTrackListFromStoreCart(context.Cart)
                    };
                    try
                    {
                        var ret = APICommon.ApiUtils.SendCartData(data);
                        if (ret.Successful)
                        {
                            // Opens the store page only after the send reports success. The
                            // lossless preference is passed along with the application, cart and
                            // store keys.
                            NetworkHelper.OpenStoreCartUrlInBrowser(ApplicationLogic.ApplicationInstanceId, cartKey, context.StoreKey, ShoppingCartHelper.PreferredFormatIsLossless);
                        }
                        else
                        {
                            // Turns an unsuccessful result into an exception so it reaches the
                            // same error dialog as a failure thrown by the send itself.
                            throw new Exception(ret.Message);
                        }
                    }
                    catch (Exception exception)
                    {
                        // The dialog shows the exception message, which for an unsuccessful result
                        // is the message returned by SendCartData.
                        GUIHelper.ShowMessage("Cart Error", "There was a problem sending cart data\n" + exception.Message, MessageType.Error, MessageButtons.Ok);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the track list from the UI, in the panel's current child order, by reading each
        /// item's Tag. An empty panel gives an empty list. Callers use it for sending, header text
        /// and shortlist removal.
        /// </summary>
        private static List<DLL_Track> GetTrackListFromStoreCart(FlowLayoutPanel storeCart)
        {
            var trackList = new List<DLL_Track>();
            foreach (RichTextBox item in storeCart.Controls)
            {
                trackList.Add(item.Tag as DLL_Track);
            }
            return trackList;
        }

        private void MainShoppingCartUIShown(object sender, EventArgs e)
        {
            // Checks the browser before anything is built, so a failed check closes the form with
            // no store rows created.
            if (!BrowserSatisfiesRequirements())
            {
                GUIHelper.ShowMessage("Supported browser not installed", "The Shopping Cart feature requires Internet Explorer 9 or above.\n\nPlease install a supported version of Internet Explorer and try again.", MessageType.Error, MessageButtons.Ok);
                Close();
            }
            else
            {
                // Builds the rows first. A true result from DoTrackChecks then closes the form
                // straight after they are built.
                BuildCartContents();
                if (ShoppingCartHelper.DoTrackChecks())
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// Reads the version of the WebBrowser control. On Windows this reports the installed
        /// Internet Explorer version.
        /// </summary>
        private static bool BrowserSatisfiesRequirements()
        {
            try
            {
                return (new WebBrowser().Version.Major >= 9); // We need Internet Explorer 9 at least to support Store Cart requirements.
            }
            catch (Exception)
            {
                // Any exception, whether from creating the control or reading its version, counts
                // as not meeting the requirement.
                return false;
            }
        }
        #endregion

        #region Generating UI
        /// <summary>
        /// Creates the two-column table, adds a header row and a cart row for each store that has
        /// available tracks, and places the table inside the designer's scrolling panel. Every
        /// header, button and panel gets the handlers and the Tag context that the rest of the form
        /// relies on.
        /// </summary>
        private void BuildCartContents()
        {
            // Docked to the top and sized to its contents inside the AutoScroll designer panel. As
            // store rows grow, the outer panel scrolls instead of this table.
            _cartLayoutPanel = new TableLayoutPanel
            {
                Dock = DockStyle.Top,
                ColumnCount = 2,
                AutoScroll = false,
                AutoSize = true,
            };
            _cartLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            // A fixed 170-pixel column holds the 160-pixel-wide buy button, while the header label
            // takes the remaining width.
            _cartLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 170F));
            _cartLayoutPanel.CellPaint += LayoutPanelCellPaint;

            // Stores with no available tracks get no rows. Each store that is shown adds exactly
            // two rows: header row 2k and cart row 2k+1. LayoutPanelCellPaint depends on this.
            var storeCartDataList = ShoppingCartHelper.GetStoreCartData();

            foreach (var storeCartData in storeCartDataList)
            {
                if (storeCartData.AvailableTracks.Count > 0)
                {
                    // Header row of fixed height. The header label goes in column 0 and the buy
                    // button in column 1 of this row.
                    _cartLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 60F));

                    // Store header.
                    var storeHeader = new Label
                    {
                        ForeColor = Color.White,
                        BackColor = StoreHeaderNormalColour,
                        Font = new Font("Microsoft Sans Serif", 10, FontStyle.Bold),
                        Dock = DockStyle.Fill,
                        Text = ShoppingCartHelper.BuildStoreHeaderContent(storeCartData.Name, storeCartData.AvailableTracks),
                        TextAlign = ContentAlignment.MiddleLeft,
                        Padding = new Padding(20, 3, 3, 3),
                        AllowDrop = true,
                        Margin = new Padding(0)
                    };
                    storeHeader.DragEnter += StoreHeaderDragEnter;
                    storeHeader.DragDrop += StoreHeaderDragDrop;
                    storeHeader.MouseEnter += StoreLabelMouseEnter;
                    storeHeader.MouseLeave += StoreHeaderMouseLeave;
                    // Every header shares one designer context menu.
                    // StoreCartContextMenuStripOpening rebuilds its items from the header it was
                    // opened on.
                    storeHeader.ContextMenuStrip = StoreCartContextMenuStrip;
                    _cartLayoutPanel.Controls.Add(storeHeader);

                    // Buy Store Cart button (only for available tracks).
                    var buyCartButton = new Button
                    {
                        Name = storeCartData.Name + "Button",
                        Text = "Buy Tracks Direct from\n" + storeCartData.Label,
                        Size = new Size(160, 40),
                        Anchor = AnchorStyles.None,
                        Enabled = storeCartData.CheapestTracks.Count > 0
                    };
                    buyCartButton.Click += StoreBuyButtonClick;
                    _cartLayoutPanel.Controls.Add(buyCartButton);

                    // Cart row grows to fit however many 270x90 items wrap inside the flow panel.
                    _cartLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));

                    // Store cart.
                    var storeCart = new FlowLayoutPanel
                    {
                        Name = storeCartData.Name + "Cart",
                        Dock = DockStyle.Fill,
                        AllowDrop = true,
                        AutoSize = true,
                        BackColor = Color.White
                    };
                    storeCart.DragEnter += StoreCartDragEnter;
                    storeCart.DragDrop += StoreCartDragDrop;

                    // Only the store's cheapest tracks are placed as items. AvailableTracks
                    // decides whether the store appears and feeds the header text.
                    foreach (var availableTrack in storeCartData.CheapestTracks)
                    {
                        // Tag holds the DLL_Track. The RTF comes from BuildCartItemRichTextTeaser.
                        // ReadOnly stops edits while keeping the box as a drag source and drop
                        // target.
                        var trackItem = new RichTextBox
                        {
                            Rtf = BuildCartItemRichTextTeaser(availableTrack, storeCartData.Name),
                            Tag = availableTrack,
                            BackColor = CartItemNormalColour,
                            ForeColor = Color.White,
                            AllowDrop = true,
                            BorderStyle = BorderStyle.FixedSingle,
                            Cursor = Cursors.Hand,
                            Size = new Size(270, 90),
                            ReadOnly = true
                        };
                        trackItem.MouseEnter += CartItemMouseEnter;
                        trackItem.MouseLeave += CartItemMouseLeave;
                        trackItem.MouseDown += CartItemMouseDown;
                        trackItem.DragEnter += CartItemDragEnter;
                        trackItem.DragDrop += CartItemDragDrop;
                        trackItem.ContextMenuStrip = CartItemContextMenuStrip;
                        storeCart.Controls.Add(trackItem);
                    }
                    // Spans both columns, so the next store's header starts a fresh row at column
                    // 0.
                    _cartLayoutPanel.SetColumnSpan(storeCart, 2);
                    _cartLayoutPanel.Controls.Add(storeCart);

                    // One context object per store is shared by that store's header, button and
                    // panel. Any of the three can reach the other two and the store key.
                    var context = new StoreCartContext
                    {
                        StoreKey = storeCartData.Name,
                        Cart = storeCart,
                        BuyButton = buyCartButton,
                        Header = storeHeader,
                        StoreCartCapable = storeCartData.CanUseShoppingCart
                    };
                    storeHeader.Tag = context;
                    buyCartButton.Tag = context;
                    storeCart.Tag = context;
                }
            }

            // Adds the finished table to the designer's scrolling panel. This happens once per
            // build.
            CartCollectionLayoutPanel.Controls.Add(_cartLayoutPanel);
        }

        /// <summary>
        /// Column 1 of each even row is the buy button cell of a header row. Filling it with the
        /// header colour makes the maroon band run across both columns, behind the button.
        /// </summary>
        private static void LayoutPanelCellPaint(object sender, TableLayoutCellPaintEventArgs e)
        {
            // Highlight the background of the STORE HEADER column only.
            if (e.Column == 1 && (e.Row % 2) == 0)
            {
                e.Graphics.FillRectangle(new SolidBrush(StoreHeaderNormalColour), e.CellBounds);
            }
        }
        #endregion

        #region UI event handling
        /// <summary>
        /// Hovering a track highlights the header of every store whose StoreCanSellTrack check
        /// passes for it. This shows where the track could be moved.
        /// </summary>
        private void CartItemMouseEnter(object sender, EventArgs e)
        {
            var trackItem = sender as RichTextBox;
            if (trackItem != null)
            {
                var track = trackItem.Tag as DLL_Track;
                if (track != null)
                {
                    // Highlight handled store labels that are able to supply this track.
                    SetBackColourOnStoreLabelsWhichCanSupplyTrack(track, StoreHeaderHighlightColour);
                }
            }
        }

        private void CartItemMouseLeave(object sender, EventArgs e)
        {
            var trackItem = sender as RichTextBox;
            if (trackItem != null)
            {
                var track = trackItem.Tag as DLL_Track;
                if (track != null)
                {
                    // UnHighlight handled store labels that are able to supply this track.
                    SetBackColourOnStoreLabelsWhichCanSupplyTrack(track, StoreHeaderNormalColour);
                }
            }
        }

        /// <summary>
        /// Only the left button starts a drag, so a right click still reaches the item's context
        /// menu. The RichTextBox itself is the drag data that the drop handlers ask for by
        /// typeof(RichTextBox).
        /// </summary>
        private void CartItemMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                var trackItem = sender as RichTextBox;
                if (trackItem != null)
                {
                    DoDragDrop(trackItem, DragDropEffects.Move);
                }
            }
        }

        /// <summary>
        /// The sender is the item under the pointer, which is the drop target, not the dragged
        /// item. A move is allowed only if the dragged item comes from a different store panel,
        /// compared by name, and that target store can sell the track.
        /// </summary>
        private static void CartItemDragEnter(object sender, DragEventArgs e)
        {
            var sourceTrackItem = sender as RichTextBox;
            if (sourceTrackItem != null)
            {
                var targetStoreCart = sourceTrackItem.Parent as FlowLayoutPanel;
                if (targetStoreCart != null)
                {
                    if (e.Data.GetDataPresent(typeof(RichTextBox)))
                    {
                        var draggedItem = e.Data.GetData(typeof(RichTextBox)) as RichTextBox;
                        if (draggedItem != null)
                        {
                            var sourceStoreCart = draggedItem.Parent as FlowLayoutPanel;
                            if (sourceStoreCart != null && !sourceStoreCart.Name.Equals(targetStoreCart.Name))
                            {
                                var track = draggedItem.Tag as DLL_Track;
                                var context = targetStoreCart.Tag as StoreCartContext;
                                if (track != null && context != null && ShoppingCartHelper.StoreCanSellTrack(context.StoreKey, track))
                                {
                                    e.Effect = DragDropEffects.Move;
                                }
                                else
                                {
                                    e.Effect = DragDropEffects.None;
                                }
                            }
                            else
                            {
                                e.Effect = DragDropEffects.None;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops onto an item are handled as drops onto the panel holding that item. Validity was
        /// already decided in CartItemDragEnter through the effect it set.
        /// </summary>
        private static void CartItemDragDrop(object sender, DragEventArgs e)
        {
            // Drop target is another track item, so move the dragged track into the target item's store cart.
            var targetTrackItem = sender as RichTextBox;
            if (targetTrackItem != null)
            {
                var targetStoreCart = targetTrackItem.Parent as FlowLayoutPanel;
                if (targetStoreCart != null)
                {
                    if (e.Data.GetDataPresent(typeof(RichTextBox)))
                    {
                        MoveCartItemToStoreCart(e.Data.GetData(typeof(RichTextBox)) as RichTextBox, targetStoreCart);
                    }
                }
            }
        }

        /// <summary>
        /// Walks only the FlowLayoutPanel children of the table, one per store, and recolours the
        /// header of each store that can sell the track. Headers of other stores are left as they
        /// are.
        /// </summary>
        private void SetBackColourOnStoreLabelsWhichCanSupplyTrack(DLL_Track track, Color colour)
        {
            foreach (var control in _cartLayoutPanel.Controls)
            {
                if (control is FlowLayoutPanel)
                {
                    var storeCart = (control as FlowLayoutPanel);
                    var context = storeCart.Tag as StoreCartContext;
                    if (context != null && ShoppingCartHelper.StoreCanSellTrack(context.StoreKey, track))
                    {
                        context.Header.BackColor = colour;
                    }
                }
            }
        }

        /// <summary>
        /// Hovering a store header highlights every track item, in any store panel, that this store
        /// can sell.
        /// </summary>
        private void StoreLabelMouseEnter(object sender, EventArgs e)
        {
            var storeLabel = sender as Label;
            if (storeLabel != null)
            {
                var context = storeLabel.Tag as StoreCartContext;
                if (context != null)
                {
                    // Highlight cart items in that store cart.
                    SetBackColourOnTracksStoreCanSupply(context.StoreKey, CartItemHighlightColour);
                }
            }
        }

        private void StoreHeaderMouseLeave(object sender, EventArgs e)
        {
            var storeLabel = sender as Label;
            if (storeLabel != null)
            {
                var context = storeLabel.Tag as StoreCartContext;
                if (context != null)
                {
                    // Clear highlight on cart items in that store cart.
                    SetBackColourOnTracksStoreCanSupply(context.StoreKey, CartItemNormalColour);
                }
            }
        }

        /// <summary>
        /// Checks every RichTextBox in every store panel against the store key. A track that sits
        /// in another store's panel is still coloured if this store can sell it.
        /// </summary>
        private void SetBackColourOnTracksStoreCanSupply(string storeKey, Color colour)
        {
            foreach (var control in _cartLayoutPanel.Controls)
            {
                if (control is FlowLayoutPanel)
                {
                    foreach (var item in (control as FlowLayoutPanel).Controls)
                    {
                        if (item is RichTextBox)
                        {
                            var trackItem = item as RichTextBox;
                            var dlltrack = trackItem.Tag as DLL_Track;
                            if (dlltrack != null)
                            {
                                if (ShoppingCartHelper.StoreCanSellTrack(storeKey, dlltrack))
                                {
                                    trackItem.BackColor = colour;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dragging onto a header is treated as dragging into that header's store panel. It is
        /// allowed only when the item is not already in that panel and the store can sell the
        /// track.
        /// </summary>
        private static void StoreHeaderDragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(RichTextBox)))
            {
                var sourceLabel = sender as Label;
                if (sourceLabel != null)
                {
                    var sourceStoreContext = sourceLabel.Tag as StoreCartContext;
                    if (sourceStoreContext != null)
                    {
                        var draggedItem = e.Data.GetData(typeof(RichTextBox)) as RichTextBox;
                        // Parent is compared by reference with the context's panel. Dropping onto
                        // the item's own store header is refused.
                        if (draggedItem != null && !draggedItem.Parent.Equals(sourceStoreContext.Cart))
                        {
                            var track = draggedItem.Tag as DLL_Track;
                            if (track != null && ShoppingCartHelper.StoreCanSellTrack(sourceStoreContext.StoreKey, track))
                            {
                                e.Effect = DragDropEffects.Move;
                            }
                            else
                            {
                                e.Effect = DragDropEffects.None;
                            }
                        }
                        else
                        {
                            e.Effect = DragDropEffects.None;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops the item into the panel held by the header's context. The same move logic as a
        /// panel drop updates buttons and headers.
        /// </summary>
        private static void StoreHeaderDragDrop(object sender, DragEventArgs e)
        {
            var sourceLabel = sender as Label;
            if (sourceLabel != null)
            {
                var sourceStoreContext = sourceLabel.Tag as StoreCartContext;
                if (sourceStoreContext != null)
                {
                    var sourceStoreCart = sourceStoreContext.Cart;
                    if (sourceStoreCart != null)
                    {
                        if (e.Data.GetDataPresent(typeof(RichTextBox)))
                        {
                            MoveCartItemToStoreCart(e.Data.GetData(typeof(RichTextBox)) as RichTextBox, sourceStoreCart);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same checks as StoreHeaderDragEnter, but the target panel is the sender itself and its
        /// store comes from the panel's Tag.
        /// </summary>
        private static void StoreCartDragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(RichTextBox)))
            {
                var targetStoreCart = sender as FlowLayoutPanel;
                if (targetStoreCart != null)
                {
                    var draggedItem = e.Data.GetData(typeof(RichTextBox)) as RichTextBox;
                    if (draggedItem != null && !draggedItem.Parent.Equals(targetStoreCart))
                    {
                        var track = draggedItem.Tag as DLL_Track;
                        var context = targetStoreCart.Tag as StoreCartContext;
                        if (track != null && context != null && ShoppingCartHelper.StoreCanSellTrack(context.StoreKey, track))
                        {
                            e.Effect = DragDropEffects.Move;
                        }
                        else
                        {
                            e.Effect = DragDropEffects.None;
                        }
                    }
                    else
                    {
                        e.Effect = DragDropEffects.None;
                    }
                }
            }
        }

        private static void StoreCartDragDrop(object sender, DragEventArgs e)
        {
            var targetStoreCart = sender as FlowLayoutPanel;
            if (targetStoreCart != null)
            {
                if (e.Data.GetDataPresent(typeof(RichTextBox)))
                {
                    MoveCartItemToStoreCart(e.Data.GetData(typeof(RichTextBox)) as RichTextBox, targetStoreCart);
                }
            }
        }

        /// <summary>
        /// Moves one item between store panels, then refreshes the enabled state of both buy
        /// buttons and rebuilds both headers from the panels' new contents.
        /// </summary>
        private static void MoveCartItemToStoreCart(RichTextBox cartItem, FlowLayoutPanel targetStoreCart)
        {
            // The source panel must be read before the Add. Adding the control to the target gives
            // it a new Parent, and the old one could no longer be found.
            var sourceStoreCart = (FlowLayoutPanel) cartItem.Parent;
            targetStoreCart.Controls.Add(cartItem);
            sourceStoreCart.Controls.Remove(cartItem);

            // Handle buy button States and Store labels
            UpdateStoreCartBuyButtonState(sourceStoreCart);
            UpdateStoreCartBuyButtonState(targetStoreCart);

            var sourceStoreContext = sourceStoreCart.Tag as StoreCartContext;
            var targetStoreContext = targetStoreCart.Tag as StoreCartContext;
            // Header text is rebuilt only when both panels carry a context. The buy button refresh
            // above does not depend on this.
            if (sourceStoreContext != null && targetStoreContext != null)
            {
                sourceStoreContext.Header.Text = ShoppingCartHelper.BuildStoreHeaderContent(sourceStoreContext.StoreKey, GetTrackListFromStoreCart(sourceStoreCart));
                targetStoreContext.Header.Text = ShoppingCartHelper.BuildStoreHeaderContent(targetStoreContext.StoreKey, GetTrackListFromStoreCart(targetStoreCart));
            }
        }

        /// <summary>
        /// Removes the item from its panel and refreshes only the buy button.
        /// RemoveAllItemsFromStoreCart rebuilds the header text after its loop.
        /// </summary>
        private static void RemoveItemFromStoreCart(RichTextBox cartItem)
        {
            var sourceStoreCart = (FlowLayoutPanel)cartItem.Parent;
            sourceStoreCart.Controls.Remove(cartItem);
            UpdateStoreCartBuyButtonState(sourceStoreCart);
        }

        /// <summary>
        /// The button stays enabled while the panel has any child control. When the last item
        /// leaves, it is disabled; for example, going from 1 item to 0 disables it.
        /// </summary>
        private static void UpdateStoreCartBuyButtonState(FlowLayoutPanel storeCart)
        {
            var context = storeCart.Tag as StoreCartContext;
            if (context != null)
            {
                var button = context.BuyButton;
                if (button != null)
                {
                    button.Enabled = storeCart.Controls.Count > 0;
                }
            }
        }

        #endregion

        #region UI Event Handling
        // Scroll control event handlers.
        private void ScrollDownControlDragOver(object sender, DragEventArgs e)
        {
            // Clamps at Maximum. For example, a value of 480 with a Maximum of 500 gives
            // Math.Min(520, 500) = 500.
            CartCollectionLayoutPanel.VerticalScroll.Value = Math.Min(CartCollectionLayoutPanel.VerticalScroll.Value + DragDropScrollAmt, CartCollectionLayoutPanel.VerticalScroll.Maximum);
            CartCollectionLayoutPanel.Refresh();
        }

        private void ScrollUpControlDragOver(object sender, DragEventArgs e)
        {
            // Scrolls up only while more than 40 pixels remain above. At a value of 100 it moves
            // to 60; at 40 or below it stays where it is.
            if (CartCollectionLayoutPanel.VerticalScroll.Value - DragDropScrollAmt > 0)
            {
                CartCollectionLayoutPanel.VerticalScroll.Value -= DragDropScrollAmt;
                CartCollectionLayoutPanel.Refresh();
            }
        }

        // Context menu option event handlers.
        private void CartItemContextMenuStripOpening(object sender, CancelEventArgs e)
        {
            var contextMenuStrip = sender as ContextMenuStrip;
            if (contextMenuStrip != null)
            {
                var sourceItem = contextMenuStrip.SourceControl as RichTextBox;
                if (sourceItem != null)
                {
                    var trackItem = sourceItem.Tag as DLL_Track;
                    if (trackItem != null)
                    {
                        CartItemContextMenuStrip.Items.Clear();

                        // One-time customisable options (based on items selected).
                        var tagOption = new ToolStripButton { Text = "Tag", AutoSize = true, Tag = trackItem };
                        tagOption.Click += TagItemMenuOptionClick;
                        CartItemContextMenuStrip.Items.Add(tagOption);

                        var stores = ShoppingCartHelper.GetStoresWhichCanSellTrack(trackItem);
                        var moveToMenu = new ToolStripMenuItem { Text = "Move To", AutoSize = true, Enabled = false };
                        CartItemContextMenuStrip.Items.Add(moveToMenu);
                        // Move To is enabled only when more than one store can sell the track.
                        // With one store, the only choice would be the panel the item is already
                        // in.
                        if (stores.Count > 1)
                        {
                            moveToMenu.Enabled = true;
                            var sourceStoreCart = sourceItem.Parent as FlowLayoutPanel;
                            if (sourceStoreCart != null)
                            {
                                foreach (var store in stores)
                                {
                                    // Each store's panel is found by store key plus "Cart",
                                    // matching the names given in BuildCartContents. Stores with
                                    // no panel and the item's own panel are skipped.
                                    var targetStoreCart = _cartLayoutPanel.Controls[store.Key + "Cart"] as FlowLayoutPanel;
                                    if (targetStoreCart != null && targetStoreCart != sourceStoreCart)
                                    {
                                        // Move items to target store carts (excluding source store cart).
                                        var moveItemButton = new ToolStripButton { Text = store.Value, Tag = new MoveCartItemContext { Item = sourceItem, SourceStore = sourceStoreCart, TargetStore = targetStoreCart } };
                                        moveItemButton.Click += MoveItemStoreMenuOptionClick;
                                        moveToMenu.DropDownItems.Add(moveItemButton);
                                    }
                                }

                                // Fake button to stop the *&£$ parent disabling me to solve clickability issues (thanks Microsoft).
                                var fakeButton = new ToolStripButton { Text = "DummyButton", Visible = false };
                                moveToMenu.DropDownItems.Add(fakeButton);
                            }
                        }

                        var removeMenu = new ToolStripMenuItem { Text = "Remove", AutoSize = true };
                        CartItemContextMenuStrip.Items.Add(removeMenu);

                        var removeFromCartButton = new ToolStripButton { Text = "from Cart", Tag = sourceItem };
                        removeFromCartButton.Click += RemoveItemFromCartMenuOptionClick;
                        removeMenu.DropDownItems.Add(removeFromCartButton);

                        var removeFromCartAndShortlistButton = new ToolStripButton { Text = "from Cart and Shortlist", Tag = sourceItem };
                        removeFromCartAndShortlistButton.Click += RemoveItemFromCartAndShortlistMenuOptionClick;
                        removeMenu.DropDownItems.Add(removeFromCartAndShortlistButton);

                        // Fake button to stop the *&£$ parent disabling me to solve clickability issues (thanks Microsoft).
                        var fakeButton2 = new ToolStripButton { Text = "DummyButton", Visible = false };
                        removeMenu.DropDownItems.Add(fakeButton2);

                        var seeItOnMenu = new ToolStripMenuItem { Text = "See it on", AutoSize = true };
                        CartItemContextMenuStrip.Items.Add(seeItOnMenu);
                        if (trackItem.Sources != null)
                        {
                            foreach (var src in trackItem.Sources)
                            {
                                // See it on sub-options.
                                var button = new ToolStripButton { Text = src.Source, Width = 80, AutoSize = true, Tag = ShoppingCartHelper.GetApplicationController().BuildSeeItOnURL(src) };
                                button.Click += SeeItOnMenuOptionClick;
                                seeItOnMenu.DropDownItems.Add(button);
                            }
                        }
                    }
                }
                // Setting Cancel to false lets the strip open with the items just built.
                e.Cancel = false;
            }
        }

        /// <summary>
        /// Escapes backslashes first, so the backslashes added for braces are not doubled
        /// afterwards. For example, a{b} becomes a\{b\}, and null becomes an empty string.
        /// </summary>
        private static string EscapeRtf(string text)
        {
            return text == null ? "" : text.Replace("\\", "\\\\").Replace("{", "\\{").Replace("}", "\\}");
        }

        /// <summary>
        /// Builds the RTF shown in a track item: "artist - title" at \fs14 (7 pt), then the release
        /// date and format flags at \fs12 (6 pt), then the store prices. The public static form
        /// lets it be called without a form instance.
        /// </summary>
        public static string BuildCartItemRichTextTeaser(DLL_Track track, string datasourceName)
        {
            var teaserData = ShoppingCartHelper.GetCartItemTeaserData(track, datasourceName);
            var trackTitle = EscapeRtf(teaserData.Track.Artist + " - " + teaserData.Track.Title);
            // The format flags are capitalised and wrapped in square brackets before being placed
            // after the short release date.
            var format = "[" + StringHelper.Capitalise(StringHelper.BuildTrackFormatFlagString(track), false) + "]";
            var trackRelease = teaserData.Track.ReleaseDate.ToShortDateString() + " " + format;

            var stringContent = "{\\rtf1\\ansi\\deff0\\fs14 " + trackTitle + "\\par \\fs12 " + trackRelease + "\\line \\par ";
            var storePriceList = "";
            foreach (var storePrice in teaserData.OrderedAccuratePrices)
            {
                // Adds a separator only before the second and later prices. For example, two
                // prices become "X 0.99, Y 1.29", with F2 always giving two decimals.
                if (!storePriceList.Equals(""))
                {
                    storePriceList += ", ";
                }
                storePriceList += EscapeRtf(storePrice.Key.Source) + " " + teaserData.CurrencySymbol + storePrice.Value.ToString("F2");
            }
            // Closes the group opened by {\rtf1 at the start, so the string is a complete RTF
            // document for the Rtf property.
            stringContent += storePriceList + "}";

            return stringContent;
        }

        private static void TagItemMenuOptionClick(object sender, EventArgs e)
        {
            var tagButton = sender as ToolStripButton;
            if (tagButton != null)
            {
                // Opens the tagging dialog modally for the track stored in the Tag when the menu
                // was built.
                var taggingGui = new TaggingGUI(tagButton.Tag as DLL_Track, ShoppingCartHelper.GetApplicationController());
                taggingGui.ShowDialog();
            }
        }

        private static void SeeItOnMenuOptionClick(object sender, EventArgs e)
        {
            var seeItOnButton = sender as ToolStripButton;
            if (seeItOnButton != null)
            {
                NetworkHelper.OpenURLInBrowser(seeItOnButton.Tag as string, ApplicationLogic.ApplicationInstanceId);
            }
        }

        private static void MoveItemStoreMenuOptionClick(object sender, EventArgs e)
        {
            var locationButton = sender as ToolStripButton;
            if (locationButton != null)
            {
                var moveContext = locationButton.Tag as MoveCartItemContext;
                if (moveContext != null)
                {
                    // Uses the target panel captured when the menu opened. MoveCartItemToStoreCart
                    // reads the item's current Parent as the source.
                    MoveCartItemToStoreCart(moveContext.Item, moveContext.TargetStore);
                }
            }
        }

        private static void RemoveItemFromCartMenuOptionClick(object sender, EventArgs e)
        {
            var removeFromCartButton = sender as ToolStripButton;
            if (removeFromCartButton != null)
            {
                var cartItem = removeFromCartButton.Tag as RichTextBox;
                if (cartItem != null)
                {
                    RemoveItemFromStoreCart(cartItem);
                }
            }
        }

        private static void RemoveItemFromCartAndShortlistMenuOptionClick(object sender, EventArgs e)
        {
            var removeFromCartAndShortlistButton = sender as ToolStripButton;
            if (removeFromCartAndShortlistButton != null)
            {
                var cartItem = removeFromCartAndShortlistButton.Tag as RichTextBox;
                if (cartItem != null)
                {
                    var track = cartItem.Tag as DLL_Track;
                    if (track != null)
                    {
                        var tracks = new List<DLL_Track> { track };
                        // Asks for confirmation first. Cancelling leaves both the shortlist and
                        // the panel unchanged.
                        var confirmDialogResult = GUIHelper.ShowMessageAndGetResponse("Confirm remove", "Are you sure you want to remove " + track.Title + " from your cart AND shortlist?", MessageType.Question, MessageButtons.OkCancel);
                        if (confirmDialogResult == MessageResult.Ok)
                        {
                            // Removes the track from the shortlist first, then takes its item out
                            // of the store panel.
                            ShoppingCartHelper.RemoveTracksFromShortlist(tracks);
                            RemoveItemFromStoreCart(cartItem);
                        }
                    }
                }
            }
        }

        // Store context menu.
        private void StoreCartContextMenuStripOpening(object sender, CancelEventArgs e)
        {
            var contextMenuStrip = sender as ContextMenuStrip;
            if (contextMenuStrip != null)
            {
                var headerLabel = contextMenuStrip.SourceControl as Label;
                if (headerLabel != null)
                {
                    var context = headerLabel.Tag as StoreCartContext;
                    if (context != null)
                    {
                        StoreCartContextMenuStrip.Items.Clear();

                        var items = GetTrackListFromStoreCart(context.Cart).Count;
                        var removeFromCartButton = new ToolStripButton { Text = "Remove items from Cart", Tag = context, Enabled = (items > 0) };
                        removeFromCartButton.Click += RemoveItemsFromCartMenuOptionClick;
                        StoreCartContextMenuStrip.Items.Add(removeFromCartButton);

                        var removeFromCartAndShortlistButton = new ToolStripButton { Text = "Remove items from Cart and Shortlist", Tag = context, Enabled = (items > 0) };
                        removeFromCartAndShortlistButton.Click += RemoveItemsFromCartAndShortlistMenuOptionClick;
                        StoreCartContextMenuStrip.Items.Add(removeFromCartAndShortlistButton);

                        // Fake button to stop the *&£$ parent disabling me to solve clickability issues (thanks Microsoft).
                        var fakeButton2 = new ToolStripButton { Text = "DummyButton", Visible = false };
                        StoreCartContextMenuStrip.Items.Add(fakeButton2);
                    }
                }
                e.Cancel = false;
            }
        }

        // Store menu option event handlers.
        private static void RemoveItemsFromCartMenuOptionClick(object sender, EventArgs e)
        {
            var removeAllFromCartButton = sender as ToolStripButton;
            if (removeAllFromCartButton != null)
            {
                var context = removeAllFromCartButton.Tag as StoreCartContext;
                if (context != null)
                {
                    RemoveAllItemsFromStoreCart(context);
                }
            }
        }

        private static void RemoveItemsFromCartAndShortlistMenuOptionClick(object sender, EventArgs e)
        {
            var removeAllFromCartAndShortlistButton = sender as ToolStripButton;
            if (removeAllFromCartAndShortlistButton != null)
            {
                var context = removeAllFromCartAndShortlistButton.Tag as StoreCartContext;
                if (context != null)
                {
                    var trackList = GetTrackListFromStoreCart(context.Cart);
                    // The count in the message comes from the list that will be removed. For
                    // example, 3 items produce "remove 3 tracks".
                    var confirmDialogResult = GUIHelper.ShowMessageAndGetResponse("Confirm remove", "Are you sure you want to remove " + trackList.Count + " tracks from your cart AND shortlist?", MessageType.Question, MessageButtons.OkCancel);
                    if (confirmDialogResult == MessageResult.Ok)
                    {
                        ShoppingCartHelper.RemoveTracksFromShortlist(trackList);
                        RemoveAllItemsFromStoreCart(context);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the panel's children from the last index down to 0. Removing a control shifts
        /// later indices down, so a forward loop would skip items: with 3 items, it removes indices
        /// 2, 1 and 0.
        /// </summary>
        private static void RemoveAllItemsFromStoreCart(StoreCartContext storeCartContext)
        {
            for (var x = storeCartContext.Cart.Controls.Count - 1; x >= 0; x--)
            {
                var cntrl = storeCartContext.Cart.Controls[x];
                if (cntrl is RichTextBox)
                {
                    RemoveItemFromStoreCart(cntrl as RichTextBox);
                }
            }
            // Rebuilt once after the loop. By then the panel is empty of track items, so the
            // header reflects an empty cart.
            storeCartContext.Header.Text = ShoppingCartHelper.BuildStoreHeaderContent(storeCartContext.StoreKey, GetTrackListFromStoreCart(storeCartContext.Cart));
        }

        #endregion

        private void MainShoppingCartUI_Activated(object sender, EventArgs e)
        {
            // Reports a view of the BuyShortlist screen each time the form becomes active,
            // including when focus returns to it.
            AppClient.ViewScreen(Core.Analytics.Screen.BuyShortlist);
        }
    }
}

// Stand-in for VIBlend's vNavPane / vNavPaneItem (VIBlend.WinForms.Controls) and VIBLEND_THEME: an accordion of item headers, one item open at a time.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using VIBlend.Utilities;

namespace VIBlend.Utilities
{
    /// <summary>The vendor's colour schemes, known here only by number.</summary>
    public enum VIBLEND_THEME
    {
    }
}

namespace VIBlend.WinForms.Controls
{
    /// <summary>
    /// Stacks its Items top to bottom: the open item takes the height the other items' headers
    /// leave, the others show their header only. The first item added starts open.
    /// </summary>
    public class vNavPane : Control
    {
        private vNavPaneItem _openItem;

        public vNavPane()
        {
            Items = new vNavPaneItemCollection(this);
        }

        public vNavPaneItemCollection Items { get; private set; }

        /// <summary>Kept for the designer; the stand-in draws in system colours whatever the theme.</summary>
        public VIBLEND_THEME VIBlendTheme { get; set; }

        internal vNavPaneItem OpenItem
        {
            get { return _openItem; }
            set
            {
                _openItem = value;
                PerformLayout();
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);

            int headerHeight = vNavPaneItem.HeaderHeight;
            int openHeight = Math.Max(headerHeight, ClientSize.Height - headerHeight * (Items.Count - 1));
            int top = 0;

            foreach (vNavPaneItem item in Items)
            {
                int height = item == _openItem ? openHeight : headerHeight;
                item.SetBounds(0, top, ClientSize.Width, height);
                item.PerformLayout();
                top += height;
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            PerformLayout();
        }
    }

    /// <summary>Adding an item also puts it among the pane's Controls if it is not there yet.</summary>
    public class vNavPaneItemCollection : Collection<vNavPaneItem>
    {
        private readonly vNavPane _pane;

        internal vNavPaneItemCollection(vNavPane pane)
        {
            _pane = pane;
        }

        protected override void InsertItem(int index, vNavPaneItem item)
        {
            base.InsertItem(index, item);

            if (item.Parent != _pane)
            {
                _pane.Controls.Add(item);
            }
            if (_pane.OpenItem == null)
            {
                _pane.OpenItem = item;
            }
            else
            {
                _pane.PerformLayout();
            }
        }

        protected override void RemoveItem(int index)
        {
            vNavPaneItem item = this[index];
            base.RemoveItem(index);

            _pane.Controls.Remove(item);
            _pane.OpenItem = _pane.OpenItem == item ? (Count > 0 ? this[0] : null) : _pane.OpenItem;
        }
    }

    /// <summary>
    /// A header over an ItemPanel holding the item's content. Clicking the header opens the item in
    /// its pane and raises Click.
    /// </summary>
    public class vNavPaneItem : Control
    {
        internal const int HeaderHeight = 30;

        private readonly Label _header;
        private readonly ToolTip _toolTip = new ToolTip();
        private string _tooltipText;

        public vNavPaneItem()
        {
            _header = new Label
            {
                AutoSize = false,
                Dock = DockStyle.Top,
                Height = HeaderHeight,
                TextAlign = ContentAlignment.MiddleLeft,
                BorderStyle = BorderStyle.FixedSingle,
                BackColor = SystemColors.ControlLight,
                Padding = new Padding(6, 0, 0, 0)
            };
            _header.Click += HandleHeaderClick;

            ItemPanel = new Panel { Dock = DockStyle.Fill };
            Padding = new Padding(1, 0, 1, 1);

            Controls.Add(ItemPanel);
            Controls.Add(_header);
        }

        public Panel ItemPanel { get; private set; }

        public string HeaderText
        {
            get { return _header.Text; }
            set { _header.Text = value; }
        }

        public Font HeaderFont
        {
            get { return _header.Font; }
            set { _header.Font = value; }
        }

        public string TooltipText
        {
            get { return _tooltipText; }
            set
            {
                _tooltipText = value;
                _toolTip.SetToolTip(_header, value);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _toolTip.Dispose();
            }
            base.Dispose(disposing);
        }

        private void HandleHeaderClick(object sender, EventArgs e)
        {
            vNavPane pane = Parent as vNavPane;
            if (pane != null)
            {
                pane.OpenItem = this;
            }

            OnClick(EventArgs.Empty);
        }
    }
}

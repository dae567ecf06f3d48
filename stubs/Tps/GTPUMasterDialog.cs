// Stand-in for the pendant UI toolkit of the host: the full-screen view that every dialog is.
// A caption strip on top, the MainPanel with the content, and the command bar along the bottom:
// one button per item of Menu, and the ActionItem/CancelItem at its right when enabled.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    public class GTPUMasterDialog : UserControl
    {
        private const int CaptionHeight = 24;
        private const int BarHeight = 42;
        private const int ItemWidth = 100;

        private readonly System.Windows.Forms.Label _caption;
        private readonly Panel _mainPanel;
        private readonly Panel _bar;
        private readonly MenuItem _actionItem = new MenuItem("OK");
        private readonly MenuItem _cancelItem = new MenuItem("Cancel");
        private readonly List<MenuItem> _barItems = new List<MenuItem>();
        private MainMenu _menu;
        private bool _actionItemEnabled;
        private bool _cancelItemEnabled;
        private bool _closing;

        public GTPUMasterDialog()
        {
            Size = new Size(640, 390);
            BackColor = Color.White;
            Dock = DockStyle.Fill;

            _caption = new System.Windows.Forms.Label();
            _caption.Bounds = new Rectangle(0, 0, 640, CaptionHeight);
            _caption.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            _caption.BackColor = Color.FromArgb(40, 70, 120);
            _caption.ForeColor = Color.White;
            _caption.Font = TpsFont.Font11b;
            _caption.TextAlign = ContentAlignment.MiddleLeft;

            _mainPanel = new Panel();
            _mainPanel.Bounds = new Rectangle(0, CaptionHeight, 640, 390 - CaptionHeight - BarHeight);
            _mainPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            _bar = new Panel();
            _bar.Bounds = new Rectangle(0, 390 - BarHeight, 640, BarHeight);
            _bar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _bar.BackColor = Color.FromArgb(210, 214, 222);

            Controls.Add(_caption);
            Controls.Add(_mainPanel);
            Controls.Add(_bar);

            _actionItem.Click += ActionItem_Click;
            _cancelItem.Click += CancelItem_Click;
            _actionItem.Changed += Bar_Changed;
            _cancelItem.Changed += Bar_Changed;
        }

        /// <summary>Raised by CloseMe before the view is removed; set Cancel to keep it open.</summary>
        public event CancelEventHandler Closing;

        /// <summary>Raised by CloseMe after the view was removed.</summary>
        public event EventHandler Closed;

        public DialogResult DialogResult { get; set; }

        protected Panel MainPanel
        {
            get { return _mainPanel; }
        }

        public MainMenu Menu
        {
            get { return _menu; }
            set
            {
                if (_menu != null)
                {
                    _menu.MenuItems.Changed -= Bar_Changed;
                }
                _menu = value;
                if (_menu != null)
                {
                    _menu.MenuItems.Changed += Bar_Changed;
                }
                UpdateBar();
            }
        }

        /// <summary>The OK item at the right of the command bar (shown when ActionItemEnabled).</summary>
        public MenuItem ActionItem
        {
            get { return _actionItem; }
        }

        /// <summary>The Cancel item at the right of the command bar (shown when CancelItemEnabled).</summary>
        public MenuItem CancelItem
        {
            get { return _cancelItem; }
        }

        public bool ActionItemEnabled
        {
            get { return _actionItemEnabled; }
            set { _actionItemEnabled = value; UpdateBar(); }
        }

        public bool CancelItemEnabled
        {
            get { return _cancelItemEnabled; }
            set { _cancelItemEnabled = value; UpdateBar(); }
        }

        /// <summary>Puts the view over the owner: a child of it, filling it, in front.</summary>
        public void ShowMe(Control owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }
            if (Parent != owner)
            {
                Parent = owner;
            }
            BringToFront();
        }

        /// <summary>Closes the view unless a Closing handler cancels: removes it and raises Closed.</summary>
        public void CloseMe()
        {
            if (Parent == null || _closing)
            {
                return;
            }
            CancelEventArgs e = new CancelEventArgs();
            _closing = true;
            try
            {
                OnClosing(e);
            }
            finally
            {
                _closing = false;
            }
            if (e.Cancel)
            {
                return;
            }
            Parent = null;
            if (Closed != null)
            {
                Closed(this, EventArgs.Empty);
            }
        }

        public virtual void Activate()
        {
        }

        public virtual void Deactivate()
        {
        }

        protected virtual void OnClosing(CancelEventArgs e)
        {
            if (Closing != null)
            {
                Closing(this, e);
            }
        }

        protected virtual void ActionItem_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            CloseMe();
        }

        protected virtual void CancelItem_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            CloseMe();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            _caption.Text = Text;
        }

        private void Bar_Changed(object sender, EventArgs e)
        {
            UpdateBar();
        }

        /// <summary>Lays out the command bar: new buttons when the items changed, else the buttons updated.</summary>
        private void UpdateBar()
        {
            List<MenuItem> items = new List<MenuItem>();
            if (_menu != null)
            {
                for (int i = 0; i < _menu.MenuItems.Count; i++)
                {
                    items.Add(_menu.MenuItems[i]);
                }
            }
            if (_actionItemEnabled)
            {
                items.Add(_actionItem);
            }
            if (_cancelItemEnabled)
            {
                items.Add(_cancelItem);
            }

            bool same = items.Count == _barItems.Count;
            for (int i = 0; same && i < items.Count; i++)
            {
                same = items[i] == _barItems[i];
            }
            if (!same)
            {
                List<Control> old = new List<Control>();
                foreach (Control c in _bar.Controls)
                {
                    old.Add(c);
                }
                _bar.Controls.Clear();
                foreach (Control c in old)
                {
                    if (c.IsHandleCreated)
                    {
                        c.BeginInvoke(new MethodInvoker(c.Dispose));
                    }
                    else
                    {
                        c.Dispose();
                    }
                }
                _barItems.Clear();
                _barItems.AddRange(items);
                foreach (MenuItem item in items)
                {
                    System.Windows.Forms.Button b = new System.Windows.Forms.Button();
                    b.Tag = item;
                    b.Font = TpsFont.Font10;
                    b.TextImageRelation = TextImageRelation.ImageBeforeText;
                    b.Click += BarButton_Click;
                    _bar.Controls.Add(b);
                }
            }

            int left = 0;
            int right = _bar.ClientSize.Width;
            for (int i = _barItems.Count - 1; i >= 0; i--)
            {
                MenuItem item = _barItems[i];
                if (item != _actionItem && item != _cancelItem)
                {
                    break;
                }
                right -= item.Width > 0 ? item.Width : ItemWidth;
            }
            foreach (Control c in _bar.Controls)
            {
                MenuItem item = (MenuItem)c.Tag;
                int width = item.Width > 0 ? item.Width : ItemWidth;
                c.Text = item.Text;
                ((System.Windows.Forms.Button)c).Image = item.Image;
                c.Enabled = item.Enabled;
                c.BackColor = item.Checked ? Color.LightSteelBlue : SystemColors.Control;
                if (item == _actionItem || item == _cancelItem)
                {
                    c.Bounds = new Rectangle(right, 1, width, BarHeight - 2);
                    c.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                    right += width;
                }
                else if (item.IsSeparator)
                {
                    c.Bounds = new Rectangle(left, 1, 8, BarHeight - 2);
                    c.Visible = false;
                    left += 8;
                }
                else
                {
                    c.Bounds = new Rectangle(left, 1, width, BarHeight - 2);
                    left += width;
                }
            }
        }

        private void BarButton_Click(object sender, EventArgs e)
        {
            Control button = (Control)sender;
            MenuItem item = (MenuItem)button.Tag;
            item.PerformClick();
            if (item.MenuItems.Count > 0 && !button.IsDisposed)
            {
                MenuItem.ShowPopup(item.MenuItems, button, Point.Empty, true);
            }
        }
    }
}

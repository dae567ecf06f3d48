// Stand-in for the pendant UI toolkit of the host: menu items, the main menu (a dialog's command
// bar) and the context menu, with the pop-up that lists an item's sub-items.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>A menu entry: a button of a command bar, or a line of a pop-up ("-" is a separator).</summary>
    public class MenuItem : Component
    {
        private string _text = "";
        private bool _enabled = true;
        private bool _checked;
        private Image _image;
        private int _width;
        private readonly MenuItemCollection _menuItems = new MenuItemCollection();

        public MenuItem()
        {
        }

        public MenuItem(string text)
        {
            _text = text ?? "";
        }

        public event EventHandler Click;

        /// <summary>Raised when Text, Enabled, Checked, Image or Width changes, so a bar can redraw the item.</summary>
        internal event EventHandler Changed;

        public string Text
        {
            get { return _text; }
            set { _text = value ?? ""; OnChanged(); }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { if (_enabled != value) { _enabled = value; OnChanged(); } }
        }

        public bool Checked
        {
            get { return _checked; }
            set { if (_checked != value) { _checked = value; OnChanged(); } }
        }

        public Image Image
        {
            get { return _image; }
            set { _image = value; OnChanged(); }
        }

        /// <summary>Width of the item's button in a command bar; 0 = the bar's default.</summary>
        public int Width
        {
            get { return _width; }
            set { _width = value; OnChanged(); }
        }

        public MenuItemCollection MenuItems
        {
            get { return _menuItems; }
        }

        internal bool IsSeparator
        {
            get { return _text == "-"; }
        }

        /// <summary>Does what a user's click does: raises Click, unless the item is disabled or a separator.</summary>
        public void PerformClick()
        {
            if (_enabled && !IsSeparator && Click != null)
            {
                Click(this, EventArgs.Empty);
            }
        }

        private void OnChanged()
        {
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }

        /// <summary>Shows a pop-up that lists the items (with their sub-items) at a point of a control,
        /// or ending at that point when <paramref name="above"/>.</summary>
        internal static void ShowPopup(MenuItemCollection items, Control control, Point location, bool above)
        {
            System.Windows.Forms.ContextMenu menu = new System.Windows.Forms.ContextMenu();
            AddTo(menu.MenuItems, items);
            if (above)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    location.Y -= items[i].IsSeparator ? 8 : SystemInformation.MenuHeight;
                }
            }
            menu.Collapse += delegate { control.BeginInvoke(new MethodInvoker(menu.Dispose)); };
            menu.Show(control, location);
        }

        private static void AddTo(Menu.MenuItemCollection target, MenuItemCollection items)
        {
            for (int i = 0; i < items.Count; i++)
            {
                MenuItem item = items[i];
                System.Windows.Forms.MenuItem line = new System.Windows.Forms.MenuItem(item.Text);
                line.Enabled = item.Enabled;
                line.Checked = item.Checked;
                line.Click += delegate { item.PerformClick(); };
                AddTo(line.MenuItems, item.MenuItems);
                target.Add(line);
            }
        }
    }

    /// <summary>The items of a menu or of a menu item.</summary>
    public class MenuItemCollection
    {
        private readonly List<MenuItem> _items = new List<MenuItem>();

        /// <summary>Raised when items are added or removed, or when an item changes.</summary>
        internal event EventHandler Changed;

        public int Count
        {
            get { return _items.Count; }
        }

        public MenuItem this[int index]
        {
            get { return _items[index]; }
        }

        public int Add(MenuItem item)
        {
            _items.Add(item);
            item.Changed += Item_Changed;
            Item_Changed(this, EventArgs.Empty);
            return _items.Count - 1;
        }

        public void Clear()
        {
            foreach (MenuItem item in _items)
            {
                item.Changed -= Item_Changed;
            }
            _items.Clear();
            Item_Changed(this, EventArgs.Empty);
        }

        public int IndexOf(MenuItem item)
        {
            return _items.IndexOf(item);
        }

        private void Item_Changed(object sender, EventArgs e)
        {
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>The menu of a dialog, shown as its command bar.</summary>
    public class MainMenu : Component
    {
        private readonly MenuItemCollection _menuItems = new MenuItemCollection();

        public MenuItemCollection MenuItems
        {
            get { return _menuItems; }
        }
    }

    /// <summary>A pop-up menu of a list, opened by tap and hold.</summary>
    public class ContextMenu : Component
    {
        private readonly MenuItemCollection _menuItems = new MenuItemCollection();

        public MenuItemCollection MenuItems
        {
            get { return _menuItems; }
        }
    }
}

// Stand-in for the pendant UI toolkit of the host: the list with single selection by tap. A tap
// selects the item (and toggles its check box in a list with check boxes) and raises ItemActivate;
// tap and hold raises TapAndHold, selects the item as a tap does (ItemActivate) and opens the ContextMenu.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    public class ListView : System.Windows.Forms.ListView
    {
        private bool _tapping;
        private bool _clickToggled;

        public ListView()
        {
            MultiSelect = false;
            FullRowSelect = true;
            HideSelection = false;
        }

        /// <summary>Raised when the user taps and holds the list (here: the right mouse button).</summary>
        public event EventHandler TapAndHold;

        /// <summary>The selected item, or null.</summary>
        public ListViewItem SelectedItem
        {
            get
            {
                int index = SelectedIndex;
                return index >= 0 ? Items[index] as ListViewItem : null;
            }
        }

        /// <summary>Index of the selected item; -1 = none. (Read from the items, which also works before
        /// the list has a window handle.)</summary>
        public int SelectedIndex
        {
            get
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    if (Items[i].Selected)
                    {
                        return i;
                    }
                }
                return -1;
            }
            set
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    if (i != value && Items[i].Selected)
                    {
                        Items[i].Selected = false;
                    }
                }
                if (value >= 0 && value < Items.Count)
                {
                    Items[value].Selected = true;
                    Items[value].Focused = true;
                }
            }
        }

        public bool ShowSelection { get; set; }

        public bool SelectionEnabledOverScrollbuttons { get; set; }

        public bool ShowNumberOfItems { get; set; }

        /// <summary>The menu that tap and hold opens.</summary>
        public new ContextMenu ContextMenu { get; set; }

        /// <summary>Does what a user's tap on item <paramref name="index"/> does: selects it, toggles its
        /// check box when the list has check boxes, and raises ItemActivate. Nothing happens when the list
        /// or the item is disabled.</summary>
        public void Tap(int index)
        {
            Tap(index, true);
        }

        /// <summary>Does what a user's tap and hold on item <paramref name="index"/> (-1: off the items)
        /// does before the context menu opens: raises TapAndHold, then selects the item as a tap does
        /// (ItemActivate), leaving its check box as it is.</summary>
        public void Hold(int index)
        {
            if (TapAndHold != null)
            {
                TapAndHold(this, EventArgs.Empty);
            }
            if (index >= 0)
            {
                Tap(index, false);
            }
        }

        private void Tap(int index, bool toggle)
        {
            if (index < 0 || index >= Items.Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            ListViewItem item = Items[index] as ListViewItem;
            if (!Enabled || (item != null && !item.Enabled))
            {
                return;
            }
            _tapping = true;
            try
            {
                SelectedIndex = index;
                if (CheckBoxes && toggle)
                {
                    Items[index].Checked = !Items[index].Checked;
                }
                OnItemActivate(EventArgs.Empty);
            }
            finally
            {
                _tapping = false;
            }
        }

        protected override void OnItemActivate(EventArgs e)
        {
            // Only taps activate (not the WinForms double click).
            if (_tapping)
            {
                base.OnItemActivate(e);
            }
        }

        protected override void OnItemCheck(ItemCheckEventArgs ice)
        {
            // A click on the check box itself has toggled it already: the tap must not toggle it back.
            if (!_tapping && MouseButtons != MouseButtons.None)
            {
                _clickToggled = true;
            }
            base.OnItemCheck(ice);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Right)
            {
                System.Windows.Forms.ListViewItem hit = GetItemAt(e.X, e.Y);
                Hold(hit != null ? hit.Index : -1);
                if (ContextMenu != null && ContextMenu.MenuItems.Count > 0)
                {
                    MenuItem.ShowPopup(ContextMenu.MenuItems, this, e.Location, false);
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            bool toggle = !_clickToggled;
            _clickToggled = false;
            if (e.Button == MouseButtons.Left)
            {
                System.Windows.Forms.ListViewItem hit = GetItemAt(e.X, e.Y);
                if (hit != null)
                {
                    Tap(hit.Index, toggle);
                }
            }
        }
    }

    public class ListViewItem : System.Windows.Forms.ListViewItem
    {
        private bool _enabled = true;

        public ListViewItem()
        {
        }

        public ListViewItem(string text) : base(text)
        {
        }

        /// <summary>A disabled item is greyed and ignores taps.</summary>
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                ForeColor = value ? SystemColors.WindowText : SystemColors.GrayText;
            }
        }
    }
}

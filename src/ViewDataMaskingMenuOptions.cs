/*
 * Edits the view groups held in the configuration for the manager's power source identifier and
 * product code. The user can add, rename, delete and reorder groups and open an attribute dialog
 * that picks each group's visible keys. Every change is made on the ViewGroups list obtained from
 * GetConfig. UpdateMenuOptionsAndSelection then rebuilds the rows in the same order, so row i
 * always shows ViewGroups[i]. An AlphaPad supplies names, and _alphaPadMode tells its Closing
 * handler whether to create or rename. The attribute dialog writes check changes into the group as
 * they happen, and its Cancel restores a copy taken when editing began.
 */
using DRAVEVIO.Robotics.AW.Tps;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using WFForms = System.Windows.Forms;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
    public class ViewDataMaskingMenuOptions : IntegratedPSArcitecBaseDialog
    {
        /// <summary>
        /// Tells alphaPad_Closing whether an accepted name creates a new group or renames the
        /// selected one.
        /// </summary>
        private enum AlphaPadMode {New, Rename};

        private AlphaPad _alphaPad = null;

        private ApplicationSettingsHandler _applicationSettingsHandler = null;
        private Device.ArcitecManager _arcitecManager = null;
        private Process _process = null;
        /// <summary>
        /// Created once in InitializeComponent and reused for every Edit; its check, Cancel and
        /// Closed events are wired back into this dialog.
        /// </summary>
        private ViewMenuOptionsAttributeList _menuOptionsAttributeView = null;
        /// <summary>
        /// Copy of the selected group's VisibleKeys taken when Edit opens, or null when the group
        /// had none; Cancel assigns it back to the group.
        /// </summary>
        private List<string> _backupAttributes = null;

        private ListView _maskingMenuOptionsListView;
        private ContextMenu _maskingMenuOptionsContextMenu;
        private MenuItem _newMenuItem;
        private MenuItem _editMenuItem;
        private MenuItem _renameMenuItem;
        private MenuItem _deleteMenuItem;
        private MenuItem _upMenuItem;
        private MenuItem _downMenuItem;

        private System.Drawing.Image _upEnabledImage;
        private System.Drawing.Image _upDisabledImage;
        private System.Drawing.Image _downEnabledImage;
        private System.Drawing.Image _downDisabledImage;
        /// <summary>
        /// The group that Edit, Rename and Cancel act on; it is set from the selected row in
        /// UpdateMenuOptionsAndSelection and ItemActivate.
        /// </summary>
        private ViewGroup _selectedViewGroup = null;
        /// <summary>
        /// Set once the dialog loses its parent, so that alphaPad_Closing ignores the AlphaPad's
        /// result while it is being closed from code.
        /// </summary>
        private bool _forceClose = false;
        private AlphaPadMode _alphaPadMode;
        /// <summary>
        /// Last selected row. Activating it a second time opens Edit, and it is the row reselected
        /// after a child dialog closes.
        /// </summary>
        private int _previousSelectedIndex = 0;
        /// <summary>
        /// True from a TapAndHold until the next MouseUp, so an activation during a tap-and-hold
        /// does not open Edit.
        /// </summary>
        private bool _tapAndHold = false;

        /// <summary>
        /// Enables Edit, and enables Up and Down only when a move stays in range. With 4 rows, row
        /// 0 disables Up and enables Down, and row 3 does the reverse. Each arrow's image follows
        /// its enabled state.
        /// </summary>
        private bool ItemSelected
        {
            set
            {
                _editMenuItem.Enabled = value;
                if (value)
                {
                    _upMenuItem.Enabled = _maskingMenuOptionsListView.SelectedIndex > 0;
                    _downMenuItem.Enabled = _maskingMenuOptionsListView.SelectedIndex < _maskingMenuOptionsListView.Items.Count - 1;
                }
                else
                {
                    _upMenuItem.Enabled = false;
                    _downMenuItem.Enabled = false;
                }
                _upMenuItem.Image = _upMenuItem.Enabled ? _upEnabledImage : _upDisabledImage;
                _downMenuItem.Image = _downMenuItem.Enabled ? _downEnabledImage : _downDisabledImage;
            }
        }


        public ViewDataMaskingMenuOptions()
            : base()
        {
            _applicationSettingsHandler = new ApplicationSettingsHandler();
            _arcitecManager = new Device.ArcitecManager();
            _process = new Process();
            InitializeComponent();
        }

        /// <summary>
        /// Up and Down share one click handler that tells them apart by sender. Delete and Rename
        /// are reachable only through the list's context menu.
        /// </summary>
        private void InitializeComponent()
        {
            _menuOptionsAttributeView = new ViewMenuOptionsAttributeList();

            this._maskingMenuOptionsListView = new ListView();
			this._maskingMenuOptionsContextMenu = new ContextMenu();
			this._alphaPad = new AlphaPad();

            this._newMenuItem = new MenuItem(ResourceManager.GetString("ARCITEC_TXT_MENU_BTN_NEW"));
			this._renameMenuItem = new MenuItem(ResourceManager.GetString("ARCITEC_TXT_MENU_BTN_RENAME"));
			this._deleteMenuItem = new MenuItem(ResourceManager.GetString("ARCITEC_TXT_MENU_BTN_DELETE"));
			this._editMenuItem = new MenuItem(ResourceManager.GetString("ARCITEC_TXT_MENU_BTN_EDIT"));
			this._upMenuItem = new MenuItem();
			this._downMenuItem = new MenuItem();

            _upEnabledImage = ResourceManager.GetImage("atec-blueup32.gif");
			_upDisabledImage = ResourceManager.GetImage("atec-grayup32.gif");
            _downEnabledImage = ResourceManager.GetImage("atec-bluedown32.gif");
			_downDisabledImage = ResourceManager.GetImage("atec-graydown32.gif");

            // _newMenuItem
			this._newMenuItem.Width = 105;
            this._newMenuItem.Click += new EventHandler(_newMenuItem_Click);

            // _editMenuItem
			this._editMenuItem.Width = 105;
			this._editMenuItem.Click += new EventHandler(_editMenuItem_Click);

            // _maskingMenuOptionsListView
            this._maskingMenuOptionsListView.Parent = MainPanel;
            this._maskingMenuOptionsListView.Bounds = new System.Drawing.Rectangle(-1, -1, 642, 324);
            this._maskingMenuOptionsListView.View = WFForms.View.Details;
            this._maskingMenuOptionsListView.ShowSelection = true;
            this._maskingMenuOptionsListView.Columns.Add(ResourceManager.GetString("ARCITEC_TXT_LIST_HEADER_MENU_NAME"),
                                                        642,
                                                        WFForms.HorizontalAlignment.Left);
            this._maskingMenuOptionsListView.ItemActivate += new EventHandler(_maskingMenuOptionsListView_ItemActivate);
            this._maskingMenuOptionsListView.ContextMenu = _maskingMenuOptionsContextMenu;
            this._maskingMenuOptionsListView.MouseUp += new WFForms.MouseEventHandler(_maskingMenuOptionsListView_MouseUp);
            this._maskingMenuOptionsListView.TapAndHold += new EventHandler(_maskingMenuOptionsListView_TapAndHold);

            // maskingMenuOptionsContextMenu
            this._renameMenuItem.Click += new EventHandler(_renameMenuItem_Click);
            this._deleteMenuItem.Click += new EventHandler(_deleteMenuItem_Click);
            this._maskingMenuOptionsContextMenu.MenuItems.Add(this._deleteMenuItem);
            this._maskingMenuOptionsContextMenu.MenuItems.Add(new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem("-"));
            this._maskingMenuOptionsContextMenu.MenuItems.Add(this._renameMenuItem);

            // menuOptionsAttributeView
            _menuOptionsAttributeView.AttributeCheckedChanged += new AttributeEventHandler(_menuOptionsAttributeView_AttributeCheckedChanged);
            _menuOptionsAttributeView.CancelItem.Click += new EventHandler(_menuOptionsAttributeView_CancelClick);
            _menuOptionsAttributeView.Closed += new EventHandler(_menuOptionsAttributeView_Closed);

            _upMenuItem.Width = 90;
			_upMenuItem.Click += new EventHandler(UpDownMenuItem_Click);
			_downMenuItem.Width = 90;
			_downMenuItem.Click += new EventHandler(UpDownMenuItem_Click);

			// AlphaPad
            _alphaPad.Closing += new CancelEventHandler(alphaPad_Closing);

            this.Menu = new MainMenu();
            this.ActionItemEnabled = true;
            this.CancelItemEnabled = true;
            this.Menu.MenuItems.Add(this._newMenuItem);
            this.Menu.MenuItems.Add(this._editMenuItem);
            this.Menu.MenuItems.Add(this._upMenuItem);
            this.Menu.MenuItems.Add(this._downMenuItem);
        }

        /// <summary>
        /// The AlphaPad is disposed only on an explicit dispose, while the manager, process and
        /// attribute dialog are released either way; IsDisposed stops a second pass.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {
                    if (_alphaPad != null)
                    {
                        _alphaPad.Dispose();
                        _alphaPad = null;
                    }
                }
                if (_arcitecManager != null)
                {
                    _arcitecManager.Dispose();
                    _arcitecManager = null;
                }
                if (_process != null)
                {
                    _process.Dispose();
                    _process = null;
                }
                if (_menuOptionsAttributeView != null)
                {
                    _menuOptionsAttributeView.Dispose();
                    _menuOptionsAttributeView = null;
                }
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// The base call runs first, and then the dialog branches on whether it was attached or
        /// detached.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (Parent != null)
            {
                // Both flags and the result are cleared on every attach, because the same instance
                // can be shown again after a forced close.
                _tapAndHold = false;
                _forceClose = false;
                DialogResult = System.Windows.Forms.DialogResult.None;

                Text = ResourceManager.GetString("ARCITEC_TXT_CAPTION_VISIBLE_DATA_MASK");
                // The manager must be opened before filling, because every GetConfig lookup uses
                // its PowerSourceIdentifier and ProductCode.
                _arcitecManager.Open(_process.ActiveWeldSystem.Definition.IoUnitName);
                UpdateMenuOptionsAndSelection(0);
            }
            else
            {
                // Set before closing the child dialogs, so the AlphaPad's Closing handler does not
                // add or rename a group during the teardown.
                _forceClose = true;

                if ((_menuOptionsAttributeView != null) && (_menuOptionsAttributeView.Parent != null))
                {
                    _menuOptionsAttributeView.CloseMe();
                }
                if ((_alphaPad != null) && (_alphaPad.Parent != null))
                {
                    _alphaPad.CloseMe();
                }
            }
        }

        /// <summary>
        /// Rebuilds the rows, clamps the requested index to the last row and selects it. For
        /// example, requesting 5 with 3 groups selects 2, and an empty list gives -1.
        /// </summary>
        private void UpdateMenuOptionsAndSelection(int selectedIndex)
        {
            this.FillListWithMenuOptions();
            
            if (selectedIndex >= _maskingMenuOptionsListView.Items.Count)
            {
                selectedIndex = _maskingMenuOptionsListView.Items.Count - 1;
            }

            _maskingMenuOptionsListView.SelectedIndex = selectedIndex;
            // Uses the index the list view reports after the assignment, not the requested one, so
            // an empty list is handled from here on.
            selectedIndex = _maskingMenuOptionsListView.SelectedIndex;
            _previousSelectedIndex = selectedIndex;

            // When nothing is selected the lookup is skipped and _selectedViewGroup keeps its
            // earlier value.
            if (selectedIndex >= 0)
            {
                _selectedViewGroup = _applicationSettingsHandler.GetConfig(_arcitecManager.PowerSourceIdentifier, _arcitecManager.ProductCode).ViewGroups[selectedIndex];
            }

            ItemSelected = _maskingMenuOptionsListView.SelectedItem != null;
        }

        /// <summary>
        /// Each row's text is the group's Name passed through ResourceManager.GetString, in
        /// ViewGroups order, which keeps row and group indexes aligned.
        /// </summary>
        private void FillListWithMenuOptions()
        {
            _maskingMenuOptionsListView.SuspendLayout();

            _maskingMenuOptionsListView.Items.Clear();

            List<ViewGroup> viewGroups = _applicationSettingsHandler.GetConfig(_arcitecManager.PowerSourceIdentifier, _arcitecManager.ProductCode).ViewGroups;
            ListViewItem item;

            foreach (ViewGroup group in viewGroups)
            {
                item = new ListViewItem(ResourceManager.GetString(group.Name));
                _maskingMenuOptionsListView.Items.Add(item);
            }
            _maskingMenuOptionsListView.ResumeLayout();
        }

        /// <summary>
        /// Moves the item by removing it by value and inserting it at destIndex; any exception
        /// makes it return false, and the caller then skips the refresh.
        /// </summary>
        private bool MoveListItem(IList list, int sourceIndex, int destIndex)
        {
            try
            {
                object value = list[sourceIndex];
                list.Remove(value);
                list.Insert(destIndex, value);
            }
            catch
            {
                return false;
            }

            return true;
        }

        #region Event Handlers

        /// <summary>
        /// The suggested name fills the template with the group count plus one, so with 2 groups it
        /// is filled with 3. The group itself is added in alphaPad_Closing.
        /// </summary>
        private void _newMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                _alphaPadMode = AlphaPadMode.New;
                _alphaPad.SelectedText = string.Format(ResourceManager.GetString("ARCITEC_TXT_TEMPLATE_VIEW_NAME"), _applicationSettingsHandler.GetConfig(_arcitecManager.PowerSourceIdentifier, _arcitecManager.ProductCode).ViewGroups.Count + 1);
                _alphaPad.ShowMe(this);
            }
            catch (Exception ex)
            {
                ExceptionHandler.TraceHandledSystemExceptions(this, "_deleteMenuItem_Click", ex);
            }
        }

        /// <summary>
        /// The backup is taken before the dialog opens so Cancel can restore it. The caption
        /// combines the grandparent's Text with the group's resolved name, and the rows are ticked
        /// from the copy.
        /// </summary>
        private void _editMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                _backupAttributes = _selectedViewGroup.VisibleKeys != null ? new List<string>(_selectedViewGroup.VisibleKeys) : null;
                _menuOptionsAttributeView.Text = String.Format(ResourceManager.GetString("ARCITEC_TXT_CAPTION_VISIBLE_DATA_MASK"), this.Parent.Parent.Text) + " - " + ResourceManager.GetString(_selectedViewGroup.Name);
                _menuOptionsAttributeView.ShowMe(this);
                _menuOptionsAttributeView.FillListWithMenuOptionsAttributes(_backupAttributes);
            }
            catch (Exception ex)
            {
                ExceptionHandler.TraceHandledSystemExceptions(this, "_deleteMenuItem_Click", ex);
            }
        }

        /// <summary>
        /// Up gives sourceIndex - 1 and Down gives sourceIndex + 1. After a successful move the
        /// selection follows the group, for example Up on row 2 reselects row 1.
        /// </summary>
        private void UpDownMenuItem_Click(object sender, EventArgs e)
		{
            try
            {
                int sourceIndex = _maskingMenuOptionsListView.SelectedIndex;
                int destIndex = -1;

                if (sender == _upMenuItem)
                {
                    destIndex = sourceIndex - 1;
                }
                else if (sender == _downMenuItem)
                {
                    destIndex = sourceIndex + 1;
                }


                if (MoveListItem(_applicationSettingsHandler.GetConfig(_arcitecManager.PowerSourceIdentifier, _arcitecManager.ProductCode).ViewGroups, sourceIndex, destIndex))
                {
                    UpdateMenuOptionsAndSelection(destIndex);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.TraceHandledSystemExceptions(this, "_deleteMenuItem_Click", ex);
            }
		}

        /// <summary>
        /// The first activation of a row only selects it. Activating the already selected row
        /// again, outside a tap-and-hold, opens Edit, for example tapping row 3 twice.
        /// </summary>
        private void _maskingMenuOptionsListView_ItemActivate(object sender, EventArgs e)
        {
            try
            {
                _selectedViewGroup = _applicationSettingsHandler.GetConfig(_arcitecManager.PowerSourceIdentifier, _arcitecManager.ProductCode).ViewGroups[_maskingMenuOptionsListView.SelectedIndex];
                ItemSelected = true;
                if (_previousSelectedIndex == _maskingMenuOptionsListView.SelectedIndex && !_tapAndHold)
                {
                    _editMenuItem_Click(null, new EventArgs());
                }
                _previousSelectedIndex = _maskingMenuOptionsListView.SelectedIndex;
            }
            catch (Exception ex)
            {
                ExceptionHandler.TraceHandledSystemExceptions(this, "_deleteMenuItem_Click", ex);
            }
        }

        /// <summary>
        /// The pad is prefilled with the selected group's displayed name, and the rename is applied
        /// in alphaPad_Closing.
        /// </summary>
        private void _renameMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                _alphaPadMode = AlphaPadMode.Rename;
                _alphaPad.SelectedText = ResourceManager.GetString(_selectedViewGroup.Name);
                _alphaPad.ShowMe(this);
            }
            catch (Exception ex)
            {
                ExceptionHandler.TraceHandledSystemExceptions(this, "_deleteMenuItem_Click", ex);
            }
        }

        /// <summary>
        /// After the removal the same index is reselected and clamped, so deleting index 2 of 3
        /// groups selects the new last row, index 1.
        /// </summary>
        private void _deleteMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                int selectedIndex = _maskingMenuOptionsListView.SelectedIndex;
                _applicationSettingsHandler.GetConfig(_arcitecManager.PowerSourceIdentifier, _arcitecManager.ProductCode).ViewGroups.RemoveAt(selectedIndex);

                UpdateMenuOptionsAndSelection(selectedIndex);
            }
            catch (Exception ex)
            {
                ExceptionHandler.TraceHandledSystemExceptions(this, "_deleteMenuItem_Click", ex);
            }
        }

        /// <summary>
        /// Keeps the selected row's group in step with each toggle: a checked key is appended to
        /// VisibleKeys and an unchecked one is removed.
        /// </summary>
        private void _menuOptionsAttributeView_AttributeCheckedChanged(object sender, AttributeEventArgs e)
        {
            try
            {
                ViewGroup viewGroup = _applicationSettingsHandler.GetConfig(_arcitecManager.PowerSourceIdentifier, _arcitecManager.ProductCode).ViewGroups[_maskingMenuOptionsListView.SelectedIndex];
                if (e.Checked)
                {
                    viewGroup.VisibleKeys.Add(e.Key);
                }
                else
                {
                    viewGroup.VisibleKeys.Remove(e.Key);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.TraceHandledSystemExceptions(this, "_deleteMenuItem_Click", ex);
            }
        }

        /// <summary>
        /// Restores the copy taken in _editMenuItem_Click, which undoes the changes written live
        /// while the dialog was open.
        /// </summary>
        private void _menuOptionsAttributeView_CancelClick(object sender, EventArgs e)
        {
            _selectedViewGroup.VisibleKeys = _backupAttributes;
        }

        /// <summary>
        /// Rebuilds the rows after the attribute dialog closes so the list reflects any edits, and
        /// reselects the previous row.
        /// </summary>
        private void _menuOptionsAttributeView_Closed(object sender, EventArgs e)
        {
            UpdateMenuOptionsAndSelection(_previousSelectedIndex);
        }

        /// <summary>
        /// Only an OK result is applied. An empty name cancels the close so the pad stays open, New
        /// appends a group at the end, and Rename changes the selected group.
        /// </summary>
        private void alphaPad_Closing(object sender, CancelEventArgs e)
        {
            if (_forceClose)
            {
                return;
            }
            
            if (_alphaPad.DialogResult == WFForms.DialogResult.OK)
            {
                string newName = _alphaPad.SelectedText;

                if (newName.Length == 0)
                {
                    e.Cancel = true;
                    return;
                }

                if (_alphaPadMode == AlphaPadMode.New)
                {
                    _applicationSettingsHandler.GetConfig(_arcitecManager.PowerSourceIdentifier, _arcitecManager.ProductCode).ViewGroups.Add(new ViewGroup(newName));
                }
                else if (_alphaPadMode == AlphaPadMode.Rename)
                {
                    _selectedViewGroup.Name = newName;
                }
                UpdateMenuOptionsAndSelection(_previousSelectedIndex);
            }
        }

        #endregion

        /// <summary>
        /// Ends a tap-and-hold, so later activations can open Edit again.
        /// </summary>
        private void _maskingMenuOptionsListView_MouseUp(object sender, WFForms.MouseEventArgs e)
        {
            _tapAndHold = false;
        }

        private void _maskingMenuOptionsListView_TapAndHold(object sender, EventArgs e)
        {
            _tapAndHold = true;
        }
   }
}

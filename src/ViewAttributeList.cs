/*
 * Shows a dialog with a checkbox list of attributes and defines the event data that reports one
 * attribute's key and checked state. Each list item keeps its attribute key as a string in Tag.
 * The constructor creates a settings handler, a device manager and a process object. Whenever the
 * dialog gets a parent, the manager is opened on the active weld system's IO unit name. Subclasses
 * fill the rows through FillList, tick keys through SelectedAttributes, and override
 * OnAttributeCheckedChanged to act on the item the user activates before the event is raised.
 */
using DRAVEVIO.Robotics.AW.Tps;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
    /// <summary>
    /// Carries the activated item's Tag key and its checked state at the moment of activation; both
    /// values are fixed by the constructor and cannot change afterwards.
    /// </summary>
    public class AttributeEventArgs : EventArgs
    {
        private string _key;
        private bool _checkedFlag;

        public AttributeEventArgs(string key, bool checkedFlag)
        {
            _key = key;
            _checkedFlag = checkedFlag;
        }

        public string Key
        {
            get { return _key; }
        }

        public bool Checked
        {
            get { return _checkedFlag; }
        }
    }

    public class ViewAttributeList : IntegratedPSArcitecBaseDialog
    {
        public event AttributeEventHandler AttributeCheckedChanged;

        /// <summary>
        /// The manager and the process object are created in the constructor and released in
        /// Dispose, and the manager is opened in OnParentChanged.
        /// </summary>
        private Device.ArcitecManager _arcitecManager = null;
        private Process _process = null;
        /// <summary>
        /// A private reference to the application config handler.
        /// </summary>
        private ApplicationSettingsHandler _applicationSettingsHandler = null;
        private ListView _weldingDataAttributesListView;

        protected struct AttributeText
        {
            public int AttributeId;
            public string Text;

            public AttributeText(int attributeId, string text)
            {
                AttributeId = attributeId;
                Text = text;
            }
        }

        /// <summary>
        /// Gives subclasses the manager so they can read PowerSourceIdentifier, ProductCode and the
        /// parameter keys when looking up configuration.
        /// </summary>
        protected Device.ArcitecManager Manager
        {
            get { return _arcitecManager; }
        }

        protected ApplicationSettingsHandler Config
        {
            get { return _applicationSettingsHandler; }
        }

        /// <summary>
        /// Affects only the items present when it is set; rows added later by FillList keep their
        /// own Enabled state.
        /// </summary>
        public bool ReadOnly
        {
            set
            {
                foreach (ListViewItem item in _weldingDataAttributesListView.Items)
                {
                    item.Enabled = !value;
                }

                CancelItem.Enabled = !value;
            }
        }

        /// <summary>
        /// The getter returns the Tag of each checked item in list order, for example items a, b, c
        /// with a and c checked give ["a", "c"].
        /// </summary>
        public List<string> SelectedAttributes
        {
            get
            {
                List<string> attributes = new List<string>();
                foreach (ListViewItem item in _weldingDataAttributesListView.Items)
                {
                    if (item.Checked)
                    {
                        attributes.Add((string)item.Tag);
                    }
                }

                return attributes;
            }

            // The setter only ever checks items and never unchecks them, so a key that is absent
            // from value leaves that row as it was; value must not be null.
            set
            {
                foreach (string key in value)
                {
                    foreach (ListViewItem item in _weldingDataAttributesListView.Items)
                    {
                        if (item.Tag as string == key)
                        {
                            item.Checked = true;
                        }
                    }
                }
            }
        }
        
        public ViewAttributeList():base()
        {
            _applicationSettingsHandler = new ApplicationSettingsHandler();
            _arcitecManager = new Device.ArcitecManager();
            _process = new Process();
            
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this._weldingDataAttributesListView = new ListView();

            // weldingDataAttributesListView
            this._weldingDataAttributesListView.Parent = MainPanel;
            this._weldingDataAttributesListView.Bounds = new System.Drawing.Rectangle(-1, -1, 642, 324);
            this._weldingDataAttributesListView.CheckBoxes = true;
            this._weldingDataAttributesListView.MultiSelect = true;
            this._weldingDataAttributesListView.View = System.Windows.Forms.View.Details;
            this._weldingDataAttributesListView.Columns.Add(ResourceManager.GetString("ARCITEC_TXT_LIST_HEADER_ATTRIBUTE_NAME"),
                                                        642,
                                                        System.Windows.Forms.HorizontalAlignment.Left);
            this._weldingDataAttributesListView.ItemActivate += new EventHandler(_weldingDataAttributesListView_ItemActivate);

            // ViewAttributeList
            this.Menu = new MainMenu();
            this.ActionItemEnabled = true;
            this.CancelItemEnabled = true;
        }

        /// <summary>
        /// The IsDisposed guard makes a second call do nothing, and the fields are nulled so they
        /// are not disposed twice.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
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
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// The manager is opened on each attach. DialogResult is reset after the base call so that
        /// a reused dialog does not start with the result of its last close.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            if (Parent != null)
            {
                _arcitecManager.Open(_process.ActiveWeldSystem.Definition.IoUnitName);
            }
            base.OnParentChanged(e);
            DialogResult = System.Windows.Forms.DialogResult.None;
        }

        /// <summary>
        /// Subclasses override this to update the configuration and then call it so that
        /// subscribers are notified; the null check skips raising the event when nothing is
        /// subscribed.
        /// </summary>
        protected virtual void OnAttributeCheckedChanged(object sender, AttributeEventArgs e)
        {
            if (AttributeCheckedChanged != null)
                AttributeCheckedChanged(sender, e);
        }
        
        /// <summary>
        /// Replaces every row with the given items, and layout is suspended so the list is not
        /// redrawn once per added item.
        /// </summary>
        protected void FillList(List<ListViewItem> items)
        {
            _weldingDataAttributesListView.SuspendLayout();
            _weldingDataAttributesListView.Items.Clear();
            
            foreach (ListViewItem item in items)
            {
                _weldingDataAttributesListView.Items.Add(item);
            }
            _weldingDataAttributesListView.ResumeLayout();
        }

        /// <summary>
        /// The event reports the selected item's current Checked value, so subscribers see the
        /// state as it is at activation.
        /// </summary>
        private void _weldingDataAttributesListView_ItemActivate(object sender, EventArgs e)
        {
            ListViewItem item = _weldingDataAttributesListView.SelectedItem;
            OnAttributeCheckedChanged(item, new AttributeEventArgs(item.Tag as string, item.Checked));
        }
    }
}

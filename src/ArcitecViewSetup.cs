/*
 * Presents a setup dialog for choosing a weld mode (normal or super pulse, from a two-item check
 * list) and a method, material, gas and wire size (from combo boxes), and raises an event for each
 * change. Initialize reads the maximum counts from the manager's setup and builds text lists
 * indexed by value minus one, with factory texts first and user-defined texts after them. The
 * SetAvailable methods then fill the material, gas and wire size combo boxes with only the values
 * a DataLimit allows, and the index properties convert between combo positions and those values.
 * Initialize must therefore run before the SetAvailable calls, and those must run before the index
 * properties are used. Every change event passes through the EventsEnabled flag, so a caller can
 * set values without the dialog echoing events back.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.AW.PowerSources.Arcitec.Device;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
    /// <summary>
    /// Setup dialog for mode, method, material, gas and wire size.
    /// </summary>
    public class ArcitecViewSetup : IntegratedPSArcitecBaseDialog
    {
        private System.Windows.Forms.Label _modeLabel;
        private System.Windows.Forms.Label _methodLabel;
        private System.Windows.Forms.Label _materialLabel;
        private System.Windows.Forms.Label _gasLabel;
        private System.Windows.Forms.Label _wireSizeLabel;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox _modePictureBox;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox _methodPictureBox;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox _materialPictureBox;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox _gasPictureBox;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox _wireSizePictureBox;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox _methodComboBox;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox _materialComboBox;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox _gasComboBox;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox _wireSizeComboBox;
        /// <summary>
        /// Full material names, one per material value, stored at position value minus one;
        /// user-defined materials hold an empty string here so their combo entry shows only the
        /// abbreviation.
        /// </summary>
        private ArrayList _materialTexts;
        /// <summary>
        /// Short material names, aligned position for position with _materialTexts.
        /// </summary>
        private ArrayList _materialTextAbbreviations;
        private ArrayList _gasTexts;
        private ArrayList _wireSizeTexts;
        /// <summary>
        /// Values currently offered in each combo box: position N of a limit is the value shown at
        /// position N of the matching combo box, which is how the index properties translate
        /// selections.
        /// </summary>
        private DataLimit _availableMaterials;
        private DataLimit _availableGases;
        private DataLimit _availableWireSizes;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ListView _modeListView;
        /// <summary>
        /// The normal item is added first and the super pulse item second, so they sit at list
        /// positions 0 and 1; ModeIndex depends on this order.
        /// </summary>
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem _normalListItem;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem _superPulseListItem;
        public event EventHandler ModeChanged;
        public event EventHandler MethodChanged;
        public event EventHandler MaterialChanged;
        public event EventHandler GasChanged;
        public event EventHandler WireSizeChanged;
        /// <summary>
        /// Checked by every On...Changed method; it stays false until the constructor has run
        /// InitializeComponent, so nothing built there can raise a change event.
        /// </summary>
        private bool _setupEventsEnabled;

        public ArcitecViewSetup()
        {
            InitializeComponent();
            _setupEventsEnabled = true;
        }

        /// <summary>
        /// Creates every control, parents each one to the inherited MainPanel, loads texts and
        /// images from resources and wires the control events. Apart from the mode list view, no
        /// control gets a position here; ArrangeModeControls, reached through ModeVisible, places
        /// them.
        /// </summary>
        private void InitializeComponent()
        {
            _modeLabel = new System.Windows.Forms.Label();
            _methodLabel = new System.Windows.Forms.Label();
            _materialLabel = new System.Windows.Forms.Label();
            _gasLabel = new System.Windows.Forms.Label();
            _wireSizeLabel = new System.Windows.Forms.Label();
            _modePictureBox = new DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox();
            _methodPictureBox = new DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox();
            _materialPictureBox = new DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox();
            _gasPictureBox = new DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox();
            _wireSizePictureBox = new DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox();
            _methodComboBox = new DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox();
            _materialComboBox = new DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox();
            _gasComboBox = new DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox();
            _wireSizeComboBox = new DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox();
            _modeListView = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListView();
            // 
            // _modeLabel
            // 
            _modeLabel.Parent = MainPanel;
            // 
            // _modePictureBox
            // 
            _modePictureBox.Parent = MainPanel;
            // 
            // _modeListView
            // 
            _modeListView.Parent = MainPanel;
            // 
            // _methodLabel
            // 
            _methodLabel.Parent = MainPanel;
            // 
            // _materialLabel
            // 
            _materialLabel.Parent = MainPanel;
            // 
            // _gasLabel
            // 
            _gasLabel.Parent = MainPanel;
            // 
            // _wireSizeLabel
            // 
            _wireSizeLabel.Parent = MainPanel;
            // 
            // _methodPictureBox
            // 
            _methodPictureBox.Parent = MainPanel;
            // 
            // _materialPictureBox
            // 
            _materialPictureBox.Parent = MainPanel;
            // 
            // _gasPictureBox
            // 
            _gasPictureBox.Parent = MainPanel;
            // 
            // _wireSizePictureBox
            // 
            _wireSizePictureBox.Parent = MainPanel;
            // 
            // _methodComboBox
            // 
            _methodComboBox.Parent = MainPanel;
            // 
            // _materialComboBox
            // 
            _materialComboBox.Parent = MainPanel;
            // 
            // _gasComboBox
            // 
            _gasComboBox.Parent = MainPanel;
            // 
            // _wireSizeComboBox
            // 
            _wireSizeComboBox.Parent = MainPanel;
            // 
            // _modeListView
            // 
            _modeListView.Bounds = new Rectangle(80, 20, 500, 35);
            _modeListView.CheckBoxes = true;
            _modeListView.ShowSelection = false;
            _modeListView.SelectionEnabledOverScrollbuttons = true;
            _modeListView.Columns.Add("", 250, System.Windows.Forms.HorizontalAlignment.Left);
            _modeListView.Columns.Add("", 250, System.Windows.Forms.HorizontalAlignment.Left);
            _modeListView.View = System.Windows.Forms.View.SmallIcon;
            _modeListView.ItemActivate += new System.EventHandler(this.modeListView_ItemClick);
            _normalListItem = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem(ResourceManager.GetString("ARCITEC_TXT_DATA_VALUE_1000_01"));
            _superPulseListItem = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem(ResourceManager.GetString("ARCITEC_TXT_DATA_VALUE_1000_02"));
            _modeListView.Items.Add(_normalListItem);
            _modeListView.Items.Add(_superPulseListItem);
            // 
            // TpsLabels
            // 
            _modeLabel.Text = ResourceManager.GetString("ARCITEC_TXT_PARAM_1000");
            _modeLabel.Font = TpsFont.Font10b;
            _methodLabel.Text = ResourceManager.GetString("ARCITEC_TXT_PARAM_1");
            _methodLabel.Font = TpsFont.Font10b;
            _materialLabel.Text = ResourceManager.GetString("ARCITEC_TXT_PARAM_2");
            _materialLabel.Font = TpsFont.Font10b;
            _gasLabel.Text = ResourceManager.GetString("ARCITEC_TXT_PARAM_3");
            _gasLabel.Font = TpsFont.Font10b;
            _wireSizeLabel.Text = ResourceManager.GetString("ARCITEC_TXT_PARAM_4");
            _wireSizeLabel.Font = TpsFont.Font10b;

            // 
            // TpsImages
            // 
            _modePictureBox.Image = ResourceManager.GetImage("ArcitecSetupMode.gif");
            _methodPictureBox.Image = ResourceManager.GetImage("ArcitecSetupMethod.gif");
            _materialPictureBox.Image = ResourceManager.GetImage("ArcitecSetupMaterial.gif");
            _gasPictureBox.Image = ResourceManager.GetImage("ArcitecSetupGas.gif");
            _wireSizePictureBox.Image = ResourceManager.GetImage("ArcitecSetupWireSize.gif");
            //
            // ComboBoxes
            //
            _methodComboBox.SelectedIndexChanged += new EventHandler(this.methodComboBox_SelectedIndexChanged);
            _materialComboBox.SelectedIndexChanged += new EventHandler(this.materialComboBox_SelectedIndexChanged);
            _gasComboBox.SelectedIndexChanged += new EventHandler(this.gasComboBox_SelectedIndexChanged);
            _wireSizeComboBox.SelectedIndexChanged += new EventHandler(this.wireSizeComboBox_SelectedIndexChanged);

            // inherited
            Menu = new DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu();
            ActionItemEnabled = true;
            CancelItemEnabled = true;
        }

        /// <summary>
        /// Fills the method combo box and the material, gas and wire size text lists from the
        /// counts in the manager's setup and from resource texts for the given culture. It must run
        /// before SetAvailableMaterials, SetAvailableGases and SetAvailableWireSizes, because they
        /// read these lists.
        /// </summary>
        public void Initialize(ArcitecManager arcitecManager, string culture)
        {
            int maxMethods = 0;
            int maxMaterials = 0;
            int maxGases = 0;
            int maxWireSizes = 0;

            int maxUserMaterials = 0;
            int maxUserGases = 0;
            int maxUserWireSizes = 0;

            ArcitecManager.PowerSourceSetup ps = arcitecManager.GetSetup();

            maxMethods = ps.MaxMethods;

            maxMaterials = ps.MaxMaterials;
            maxGases = ps.MaxGases;
            maxWireSizes = ps.MaxWireSizes;

            maxUserMaterials = ps.MaxUserMaterials;
            maxUserGases = ps.MaxUserGases;
            maxUserWireSizes = ps.MaxUserWireSizes;

            ArcitecResourceHelper arcitecResourceHelper = new ArcitecResourceHelper();
            // The lists are recreated, and the method combo box is cleared below, so a repeated
            // Initialize call starts from scratch instead of appending duplicates.
            _materialTexts = new ArrayList();
            _materialTextAbbreviations = new ArrayList();
            _gasTexts = new ArrayList();
            _wireSizeTexts = new ArrayList();
        
            _methodComboBox.Items.Clear();
            string id;
            // One combo entry per method value from 1 upward, so combo position equals value minus
            // one; MethodIndex and GetMethodText depend on this. The id output is not used.
            for (int i = 1; i <= maxMethods; i++)
            {
                string methodResourceId;
                string prefix = arcitecManager.AllDataInfo.GetDataInfo((int)ArcitecDataComponents.AttributeId.Method).ValueResourceIdPrefix;
                arcitecResourceHelper.GetValueResourceId((int)ArcitecDataComponents.AttributeId.Method, i, string.Empty, prefix, out methodResourceId, out id);
                _methodComboBox.Items.Add(ResourceManager.GetString(methodResourceId));
            }

            string abbreviation;
            // Values up to maxMaterials get their texts from the resource helper; higher values
            // are user-defined and use the UD key counted from 1. For example, with maxMaterials 4
            // and maxUserMaterials 2, i = 5 and i = 6 read the UD1 and UD2 keys.
            for (int i = 1; i <= maxMaterials + maxUserMaterials; i++)
            {
                string resourceId;
                string materialAbbreviation, material;
                if (i > maxMaterials)
                {
                    int userMaterialValue = i - maxMaterials;
                    materialAbbreviation = ResourceManager.GetString(string.Format("ARCITEC_TXT_DATA_VALUE_0002_UD{0}", userMaterialValue));
                    material = string.Empty;
                }
                else
                {
                    // Returns two resource ids: the first out argument is the abbreviation's id
                    // and the second is the full name's id.
                    arcitecResourceHelper.GetValueResourceId((int)ArcitecDataComponents.AttributeId.Material, i, culture, out abbreviation, out resourceId);
                    material = ResourceManager.GetString(resourceId);
                    materialAbbreviation = ResourceManager.GetString(abbreviation);
                }
                _materialTexts.Add(material);
                _materialTextAbbreviations.Add(materialAbbreviation);
            }

            // Same split as for materials: factory gases first, then user-defined gases under UD
            // keys numbered from 1. This helper overload takes no culture.
            for (int i = 1; i <= maxGases + maxUserGases; i++)
            {
                string resourceId;
                string gas;
                if (i > maxGases)
                {
                    int userGasValue = i - maxGases;
                    gas = ResourceManager.GetString(string.Format("ARCITEC_TXT_DATA_VALUE_0003_UD{0}", userGasValue));
                }
                else
                {
                    arcitecResourceHelper.GetValueResourceId((int)ArcitecDataComponents.AttributeId.Gas, i, out resourceId);
                    gas = ResourceManager.GetString(resourceId);
                }
                _gasTexts.Add(gas);
            }

            // Same split again for wire sizes; this overload takes the culture, and its id output
            // is not used.
            for (int i = 1; i <= maxWireSizes + maxUserWireSizes; i++)
            {
                string resourceId;
                string wireSize;
                if (i > maxWireSizes)
                {
                    int userWireSizeValue = i - maxWireSizes;
                    wireSize = ResourceManager.GetString(string.Format("ARCITEC_TXT_DATA_VALUE_0004_UD{0}", userWireSizeValue));
                }
                else
                {
                    arcitecResourceHelper.GetValueResourceId((int)ArcitecDataComponents.AttributeId.WireSize, i, culture, out resourceId, out id);
                    wireSize = ResourceManager.GetString(resourceId);
                }
                _wireSizeTexts.Add(wireSize);
            }
        }

        /// <summary>
        /// Converts a 1-based method value to its combo text, e.g. method 2 reads item 1. Values
        /// outside the filled range, including 0, return an empty string.
        /// </summary>
        public string GetMethodText(int method)
        {
            int i = method - 1;
            if (i < 0 || i >= _methodComboBox.Items.Count)
            {
                return String.Empty;
            }
            return (string)_methodComboBox.Items[i];
        }

        /// <summary>
        /// Returns only the abbreviation, never the combined "abbreviation (name)" shown in the
        /// combo box. The range check and 1-based mapping are the same as in GetMethodText.
        /// </summary>
        public string GetMaterialAbbreviationText(int material)
        {
            int i = material - 1;
            if (i < 0 || i >= _materialTextAbbreviations.Count)
            {
                return String.Empty;
            }
            return (string)_materialTextAbbreviations[i];
        }

        /// <summary>
        /// Reads from the full gas list built by Initialize, not from the filtered combo box, so it
        /// also resolves values the current DataLimit excludes.
        /// </summary>
        public string GetGasText(int gas)
        {
            int i = gas - 1;
            if (i < 0 || i >= _gasTexts.Count)
            {
                return String.Empty;
            }
            return (string)_gasTexts[i];
        }

        /// <summary>
        /// Like GetGasText, this reads the full wire size list, so the result does not depend on
        /// SetAvailableWireSizes.
        /// </summary>
        public string GetWireSizeText(int wireSize)
        {
            int i = wireSize - 1;
            if (i < 0 || i >= _wireSizeTexts.Count)
            {
                return String.Empty;
            }
            return (string)_wireSizeTexts[i];
        }

        /// <summary>
        /// While false, the combo boxes and the mode list still change, but On...Changed raises no
        /// event. Callers can clear it around programmatic updates.
        /// </summary>
        public bool EventsEnabled
        {
            get
            {
                return this._setupEventsEnabled;
            }
            set
            {
                this._setupEventsEnabled = value;
            }
        }
        /// <summary>
        /// Write-only; each assignment re-runs the whole layout, showing or hiding the mode row and
        /// moving the other rows to match.
        /// </summary>
        public bool ModeVisible
        {
            set
            {
                this.ArrangeModeControls(value);
            }
        }
        /// <summary>
        /// Besides the Enabled flag, the colours are switched so that a disabled mode list appears
        /// greyed out.
        /// </summary>
        public bool ModeEnabled
        {
            set
            {
                _modeListView.Enabled = value;
                _modeListView.BackColor = value ? Color.White : Color.Silver;
                _modeListView.ForeColor = value ? Color.Black : Color.Gray;
            }
        }

        public bool MainPanelEnabled
        {
            set
            {
                MainPanel.Enabled = value;
            }
        }

        /// <summary>
        /// Reads the position of the first checked item (0 normal, 1 super pulse) or -1 when
        /// neither is checked. Writing checks the matching item and unchecks the other; any value
        /// other than 0 or 1 unchecks both.
        /// </summary>
        public int ModeIndex
        {
            get
            {
                for (int i = 0; i < _modeListView.Items.Count; i++)
                {
                    if (_modeListView.Items[i].Checked)
                    {
                        return i;
                    }
                }
                return -1;
            }
            set
            {
                // Writing the mode disables the Action and Cancel items; they are enabled again
                // only when WireSizeIndex is set.
                this.ActionItem.Enabled = false;
                this.CancelItem.Enabled = false;
                _normalListItem.Checked = (0 == value);
                _superPulseListItem.Checked = (1 == value);
            }
        }
        /// <summary>
        /// Method values are 1-based while combo positions are 0-based: position 0 reads as method
        /// 1, and setting method 3 selects position 2.
        /// </summary>
        public int MethodIndex
        {
            get
            {
                return _methodComboBox.SelectedIndex + 1;
            }
            set
            {
                _methodComboBox.SelectedIndex = value - 1;
            }
        }
        /// <summary>
        /// Translates through the available-materials limit, e.g. with a limit holding 2, 5, 7,
        /// combo position 1 reads as material 5, and setting 5 selects position 1. Both directions
        /// need SetAvailableMaterials to have run first.
        /// </summary>
        public int MaterialIndex
        {
            get
            {
                return _availableMaterials[_materialComboBox.SelectedIndex];
            }
            set
            {
                _materialComboBox.SelectedIndex = _availableMaterials.IndexOf(value);
            }
        }
        /// <summary>
        /// Same translation as MaterialIndex, using the limit set by SetAvailableGases.
        /// </summary>
        public int GasIndex
        {
            get
            {
                return _availableGases[_gasComboBox.SelectedIndex];
            }
            set
            {
                _gasComboBox.SelectedIndex = _availableGases.IndexOf(value);
            }
        }
        /// <summary>
        /// Same translation as MaterialIndex, using the limit set by SetAvailableWireSizes.
        /// </summary>
        public int WireSizeIndex
        {
            get
            {
                return _availableWireSizes[_wireSizeComboBox.SelectedIndex];
            }
            set
            {
                _wireSizeComboBox.SelectedIndex = _availableWireSizes.IndexOf(value);
                // Re-enables the Action and Cancel items that the ModeIndex setter disabled, so
                // they end up enabled when the wire size is set after the mode.
                this.ActionItem.Enabled = true;
                this.CancelItem.Enabled = true;
            }
        }
        /// <summary>
        /// Rebuilds the material combo box so that its positions match the limit. Each entry shows
        /// the abbreviation, followed by the full name in brackets when there is one.
        /// </summary>
        public void SetAvailableMaterials(DataLimit materialLimit)
        {
            _materialComboBox.Items.Clear();
            _availableMaterials = materialLimit;
            for (int i = 0; i < materialLimit.Count; i++)
            {
                // Limit entries are 1-based material values, and the text lists are 0-based. A
                // value outside the lists makes the ArrayList indexer throw; that is traced and
                // the entry is skipped, and then combo positions no longer match the limit.
                int j = materialLimit[i] - 1;
                try
                {
                    System.Text.StringBuilder materialText = new System.Text.StringBuilder();
                    materialText.Append(_materialTextAbbreviations[j]);
                    // User-defined materials have an empty full name, so they show as the bare
                    // abbreviation; a factory entry shows as "abbreviation (name)".
                    if ((string)_materialTexts[j] != String.Empty)
                    {
                        materialText.Append(" (");
                        materialText.Append(_materialTexts[j]);
                        materialText.Append(')');
                    }
                    _materialComboBox.Items.Add(materialText.ToString());
                }
                catch (Exception exception)
                {
                    ExceptionHandler.TraceHandledSystemExceptions(this, "SetAvailableMaterials", exception);
                }
            }
            _materialComboBox.Refresh();
        }

        /// <summary>
        /// Rebuilds the gas combo box with one entry per value in the limit, in limit order, so
        /// that GasIndex can map positions back through the same limit.
        /// </summary>
        public void SetAvailableGases(DataLimit gasLimit)
        {
            _gasComboBox.Items.Clear();
            _availableGases = gasLimit;
            for (int i = 0; i < gasLimit.Count; i++)
            {
                int j = gasLimit[i] - 1;
                try
                {
                    _gasComboBox.Items.Add(_gasTexts[j]);
                }
                catch (Exception exception)
                {
                    ExceptionHandler.TraceHandledSystemExceptions(this, "SetAvailableGases", exception);
                }
            }
            _gasComboBox.Refresh();
        }

        /// <summary>
        /// Rebuilds the wire size combo box in limit order. An out-of-range value is traced and
        /// skipped, just as for gases and materials.
        /// </summary>
        public void SetAvailableWireSizes(DataLimit wireSizeLimit)
        {
            _wireSizeComboBox.Items.Clear();
            _availableWireSizes = wireSizeLimit;
            for (int i = 0; i < wireSizeLimit.Count; i++)
            {
                int j = wireSizeLimit[i] - 1;
                try
                {
                    _wireSizeComboBox.Items.Add(_wireSizeTexts[j].ToString());
                }
                catch (Exception exception)
                {
                    ExceptionHandler.TraceHandledSystemExceptions(this, "SetAvailableWireSizes", exception);
                }
            }
            _wireSizeComboBox.Refresh();
        }

        /// <summary>
        /// Places the method, material, gas and wire size rows, and the mode row when super pulse
        /// is available. In each row the label sits at Y, the picture at Y+20 and the combo box at
        /// Y+25.
        /// </summary>
        private void ArrangeModeControls(bool superPulseModeAvailable)
        {
            int comboBoxWidth = 500;
            int methodPositionY = 10;
            int materialPositionY = 85;
            int gasPositionY = 160;
            int wireSizePositionY = 236;
            // Make room for the mode selection.
            if (superPulseModeAvailable)
            {
                // Each row moves down by a smaller step, so the gaps between rows shrink while the
                // rows move down to make room for the mode row. Method goes 10 to 60, material 85
                // to 125, gas 160 to 190 and wire size 236 to 256. The mode list view keeps the
                // fixed position set in InitializeComponent, next to the mode picture at Y 20.
                methodPositionY += 50;
                materialPositionY += 40;
                gasPositionY += 30;
                wireSizePositionY += 20;
                _modeLabel.Bounds = new Rectangle(10, 0, 620, 20);
                _modePictureBox.Bounds = new Rectangle(10, 20, 40, 40);
            }
            // Show or hide mode selection.
            _modeLabel.Visible = superPulseModeAvailable;
            // When the mode row is hidden, its label and picture keep their old bounds; only the
            // visibility changes.
            _modePictureBox.Visible = superPulseModeAvailable;
            _modeListView.Visible = superPulseModeAvailable;
            // Arrange parameter location.
            _methodLabel.Bounds = new Rectangle(10, methodPositionY, 620, 20);
            _materialLabel.Bounds = new Rectangle(10, materialPositionY, 620, 20);
            _gasLabel.Bounds = new Rectangle(10, gasPositionY, 620, 20);
            _wireSizeLabel.Bounds = new Rectangle(10, wireSizePositionY, 620, 20);
            _methodPictureBox.Bounds = new Rectangle(10, methodPositionY+20, 40, 40);
            _materialPictureBox.Bounds = new Rectangle(10, materialPositionY+20, 40, 40);
            _gasPictureBox.Bounds = new Rectangle(10, gasPositionY+20, 40, 40);
            _wireSizePictureBox.Bounds = new Rectangle(10, wireSizePositionY+20, 40, 40);
            _methodComboBox.Bounds = new Rectangle(80, methodPositionY+25, comboBoxWidth, 30);
            _materialComboBox.Bounds = new Rectangle(80, materialPositionY+25, comboBoxWidth, 30);
            _gasComboBox.Bounds = new Rectangle(80, gasPositionY+25, comboBoxWidth, 30);
            _wireSizeComboBox.Bounds = new Rectangle(80, wireSizePositionY+25, comboBoxWidth, 30);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The IsDisposed guard makes a second call do nothing, including the base call. Each
            // child control is disposed and its field nulled, so the null checks also cover fields
            // that were never created.
            if (!IsDisposed)
            {
                if (disposing)
                {
                    if (this._modeLabel != null)
                    {
                        this._modeLabel.Dispose();
                        this._modeLabel = null;
                    }
                    if (this._methodLabel != null)
                    {
                        this._methodLabel.Dispose();
                        this._methodLabel = null;
                    }
                    if (this._materialLabel != null)
                    {
                        this._materialLabel.Dispose();
                        this._materialLabel = null;
                    }
                    if (this._gasLabel != null)
                    {
                        this._gasLabel.Dispose();
                        this._gasLabel = null;
                    }
                    if (this._wireSizeLabel != null)
                    {
                        this._wireSizeLabel.Dispose();
                        this._wireSizeLabel = null;
                    }
                    if (this._modePictureBox != null)
                    {
                        this._modePictureBox.Dispose();
                        this._modePictureBox = null;
                    }
                    if (this._methodPictureBox != null)
                    {
                        this._methodPictureBox.Dispose();
                        this._methodPictureBox = null;
                    }
                    if (this._materialPictureBox != null)
                    {
                        this._materialPictureBox.Dispose();
                        this._materialPictureBox = null;
                    }
                    if (this._gasPictureBox != null)
                    {
                        this._gasPictureBox.Dispose();
                        this._gasPictureBox = null;
                    }
                    if (this._wireSizePictureBox != null)
                    {
                        this._wireSizePictureBox.Dispose();
                        this._wireSizePictureBox = null;
                    }
                    if (this._methodComboBox != null)
                    {
                        this._methodComboBox.Dispose();
                        this._methodComboBox = null;
                    }
                    if (this._materialComboBox != null)
                    {
                        this._materialComboBox.Dispose();
                        this._materialComboBox = null;
                    }
                    if (this._gasComboBox != null)
                    {
                        this._gasComboBox.Dispose();
                        this._gasComboBox = null;
                    }
                    if (this._wireSizeComboBox != null)
                    {
                        this._wireSizeComboBox.Dispose();
                        this._wireSizeComboBox = null;
                    }
                    if (this._modeListView != null)
                    {
                        this._modeListView.Dispose();
                        this._modeListView = null;
                    }
                }
                base.Dispose(disposing);
            }
        }
            
        /// <summary>
        /// Like the other On...Changed methods, this raises the event only while EventsEnabled is
        /// true and at least one handler is attached; subclasses can override it.
        /// </summary>
        protected virtual void OnModeChanged(EventArgs e)
        {
            if (this._setupEventsEnabled)
            {
                if (this.ModeChanged != null)
                {
                    this.ModeChanged(this, e);
                }
            }
        }

        protected virtual void OnMethodChanged(EventArgs e)
        {
            if (this._setupEventsEnabled)
            {
                if (this.MethodChanged != null)
                {
                    this.MethodChanged(this, e);
                }
            }
        }

        protected virtual void OnMaterialChanged(EventArgs e)
        {
            if (this._setupEventsEnabled)
            {
                if (this.MaterialChanged != null)
                {
                    this.MaterialChanged(this,e);
                }
            }
        }

        protected virtual void OnGasChanged(EventArgs e)
        {
            if (this._setupEventsEnabled)
            {
                if (this.GasChanged != null)
                {
                    this.GasChanged(this,e);
                }
            }
        }

        protected virtual void OnWireSizeChanged(EventArgs e)
        {
            if (this._setupEventsEnabled)
            {
                if (this.WireSizeChanged != null)
                {
                    this.WireSizeChanged(this,e);
                }
            }
        }

        /// <summary>
        /// When the activated item is not checked, it is checked and the method returns without
        /// raising ModeChanged. When it is checked, ModeIndex is set to its position, which
        /// unchecks the other item and disables Action and Cancel, and then ModeChanged is raised.
        /// </summary>
        private void modeListView_ItemClick(object sender, EventArgs e)
        {
            DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem selectedItem = _modeListView.SelectedItem;
            if (!selectedItem.Checked)
            {
                selectedItem.Checked = true;
                return;
            }
            this.ModeIndex = _modeListView.Items.IndexOf(selectedItem);
            OnModeChanged(new EventArgs());
        }
    
        /// <summary>
        /// Any change of selection raises MethodChanged, including a change made through the
        /// MethodIndex setter, unless EventsEnabled is false.
        /// </summary>
        private void methodComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnMethodChanged(new EventArgs());
        }

        /// <summary>
        /// Raises MaterialChanged on any selection change, including one made by the MaterialIndex
        /// setter, subject to EventsEnabled.
        /// </summary>
        private void materialComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnMaterialChanged(new EventArgs());
        }

        /// <summary>
        /// Raises GasChanged on any selection change, including one made by the GasIndex setter,
        /// subject to EventsEnabled.
        /// </summary>
        private void gasComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnGasChanged(new EventArgs());
        }

        /// <summary>
        /// Raises WireSizeChanged on any selection change, including one made by the WireSizeIndex
        /// setter, subject to EventsEnabled.
        /// </summary>
        private void wireSizeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnWireSizeChanged(new EventArgs());
        }
    }              
}

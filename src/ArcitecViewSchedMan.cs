/*
 * Lists the schedules stored on an Arcitec unit and lets the user create, duplicate, delete and
 * edit them, keeping the list in step with the unit. When the dialog gets a parent, the manager is
 * opened on the active weld system's IO unit, and UpdateAvailableSchedules reads the unit and
 * fills the list view from a fixed pool of 99 list items indexed by schedule number. New and
 * Duplicate set an input mode and open a num pad prefilled with the first free number;
 * numPad_Closing validates the entry, restores a source schedule, settles the mode lock and saves,
 * cancelling the close on bad input. The list is reread whenever RAPID execution stops or the edit
 * view closes, and UpdateUserActionControls derives every menu state from communication, input
 * mode and selection.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DRAVEVIO.Robotics.AW.PowerSources.Arcitec.Device;
using DRAVEVIO.Robotics.AW.PowerSources.Controls;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
    public class ArcitecViewSchedMan : IntegratedPSArcitecBaseDialog
    {
        /// <summary>
        /// Records which num-pad operation is pending; only NoInput leaves the list and menu
        /// actions usable, and numPad_Closing branches on New versus Duplicate.
        /// </summary>
        private enum InputMode
        {
            NoInput,
            New,
            Duplicate
        }

        /// <summary>
        /// Highest schedule number: sizes the item pool, bounds the num-pad entry and caps how many
        /// list entries allow New.
        /// </summary>
        private const int MaxSchedules = 99;
        /// <summary>
        /// The list is narrowed by the num pad's offset from 640 so both fit; e.g. a num pad at
        /// Left 440 gives 642 - (640 - 440 + 2) = 440 pixels.
        /// </summary>
        private const int schedulesList_OriginalWidth = 642;
        private const int numPad_OriginalLeft = 640;

        private Controller _controller;
        private ArcitecViewDataModifier _dataModifierView;

        private InputMode _inputMode;
        private ArcitecManager _arcitecManager;

        private Process _process;

        // ------------- controls -------------
        private IntegratedPowerSourceNumPad _numPad;

        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem _newMenuItem;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem _deleteMenuItem;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem _duplicateMenuItem;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem _editMenuItem;

        private DRAVEVIO.Robotics.Tps.Windows.Forms.ListView _schedulesListView;

        /// <summary>
        /// Last successful read from the unit, or null after a failed read; GetFirstEmptySchedule,
        /// the duplicate checks and the menu enable rules all work on this copy rather than
        /// rereading.
        /// </summary>
        private ScheduleInformationList _lastReadExistingSchedulesList;
        /// <summary>
        /// Pool where index n holds the item for schedule n + 1; the same instances are reused on
        /// every refresh, so IndexOf maps an item back to its schedule number and restores
        /// selection.
        /// </summary>
        private ArrayList _scheduleItemsList;
        /// <summary>
        /// Index recorded on the previous activation; activating the same index again opens the
        /// edit view.
        /// </summary>
        private int _oldSelectedIndex;

        private bool _arcitecCommunicationEnabled;

        /// <summary>
        /// Derived from the item's position in the pool, not in the list view: the item of schedule
        /// 7 is at pool index 6 and yields 7 wherever it is shown. With no selection IndexOf gives
        /// -1, so the result is 0, which UpdateUserActionControls treats as nothing selected.
        /// </summary>
        private int SelectedScheduleNumber
        {
            get
            {
                var selectedIndex = _scheduleItemsList.IndexOf(_schedulesListView.SelectedItem);
                return selectedIndex + 1;
            }
        }

        public ArcitecViewSchedMan()
        {
            _arcitecManager = new ArcitecManager();
            _process = new Process();
            _controller = new Controller();

            InitializeComponent();

            _inputMode = InputMode.NoInput;
            _oldSelectedIndex = -1;

            _scheduleItemsList = new ArrayList();
            // Builds one item per schedule number up front; FillListWithSchedules only rewrites
            // their text and re-adds the ones that exist.
            for (int i = 0; i < MaxSchedules; ++i)
            {
                var scheduleNumber = i + 1;
                _scheduleItemsList.Add(new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem(" " + scheduleNumber));
            }
        }

        /// <summary>
        /// Builds the menu and a non-scrollable list of ten 60-pixel columns in SmallIcon view; the
        /// num pad's Closing and the edit view's Closed events route back into this dialog.
        /// </summary>
        private void InitializeComponent()
        {
            _dataModifierView = new ArcitecViewDataModifier();
            _numPad = new IntegratedPowerSourceNumPad();
            _newMenuItem = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            _deleteMenuItem = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            _duplicateMenuItem = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            _editMenuItem = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();

            _schedulesListView = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListView
            {
                Parent = this.MainPanel
            };

            // mainMenu
            Menu = new DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu();
            Menu.MenuItems.Add(_newMenuItem);
            Menu.MenuItems.Add(_deleteMenuItem);
            Menu.MenuItems.Add(_duplicateMenuItem);
            Menu.MenuItems.Add(_editMenuItem);

            ActionItemEnabled = true;
            ActionItem.Text = ResourceManager.GetString("ARCITEC_TXT_MENU_BTN_CLOSE");
            _numPad.Closing += new CancelEventHandler(numPad_Closing);
            _schedulesListView.SuspendLayout();
            _schedulesListView.Bounds = new System.Drawing.Rectangle(-1, -1, schedulesList_OriginalWidth, 324);
            _schedulesListView.SelectionEnabledOverScrollbuttons = true;
            _schedulesListView.ShowSelection = true;
            _schedulesListView.Scrollable = false;

            int amountOfColumns = 10;
            for (int n = 0; n < amountOfColumns; ++n)
                _schedulesListView.Columns.Add("Column", 60, System.Windows.Forms.HorizontalAlignment.Center);
            _schedulesListView.View = System.Windows.Forms.View.SmallIcon;
            _schedulesListView.ResumeLayout();
            _schedulesListView.ItemActivate += new System.EventHandler(schedulesListView_ItemActivate);

            _newMenuItem.Text = ResourceManager.GetString("ARCITEC_TXT_MENU_BTN_NEW");
            _newMenuItem.Click += New_Click;

            _deleteMenuItem.Text = ResourceManager.GetString("ARCITEC_TXT_MENU_BTN_DELETE");
            _deleteMenuItem.Click += Delete_Click;

            _duplicateMenuItem.Text = ResourceManager.GetString("ARCITEC_TXT_MENU_BTN_DUPLICATE");
            _duplicateMenuItem.Click += Duplicate_Click;

            _editMenuItem.Text = ResourceManager.GetString("ARCITEC_TXT_MENU_BTN_EDIT");
            _editMenuItem.Click += Edit_Click;

            _dataModifierView.Closed += _dataModifierView_Closed;
        }

        private void UpdateAvailableSchedules()
        {
            // The read result decides whether any action is enabled; on failure the list is filled
            // from null and therefore emptied.
            _arcitecCommunicationEnabled = ReadSchedulesFromUnit(out _lastReadExistingSchedulesList);

            FillListWithSchedules(_lastReadExistingSchedulesList);
        }

        /// <summary>
        /// Any exception from the read shows the communication-lost message and yields false with a
        /// null list.
        /// </summary>
        private bool ReadSchedulesFromUnit(out ScheduleInformationList existingSchedules)
        {
            existingSchedules = null;
            try
            {
                existingSchedules = _arcitecManager.GetAvailableSchedules();
            }
            catch (Exception)
            {
                DisplayCommunicationLostMessage();
                return false;
            }

            return true;
        }

        /// <summary>
        /// The selected item object is remembered before clearing; because the pool instances are
        /// re-added, IndexOf finds it again if that schedule still exists, otherwise the index
        /// becomes -1.
        /// </summary>
        private void FillListWithSchedules(ScheduleInformationList existingSchedules)
        {
            var selectedItem = _schedulesListView.SelectedItem;
            _schedulesListView.SuspendLayout();
            _schedulesListView.Items.Clear();

            if (existingSchedules != null && existingSchedules.Count > 0)
            {
                for (int n = 0; n < existingSchedules.Count; ++n)
                {
                    // StartNumber is 1-based, hence the minus one; a schedule spanning two numbers
                    // is shown once, under its start number.
                    int startScheduleNumber = existingSchedules[n].StartNumber - 1;
                    DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem item = (DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem)_scheduleItemsList[startScheduleNumber];
                    item.Text = " " + existingSchedules[n].ToString();
                    _schedulesListView.Items.Add(item);
                }
            }

            if (selectedItem != null)
                _schedulesListView.SelectedIndex = _schedulesListView.Items.IndexOf(selectedItem);

            _schedulesListView.ResumeLayout();
            _schedulesListView.Refresh();
        }

        /// <summary>
        /// Walks the list assuming ascending start numbers, each schedule using one number or two.
        /// E.g. {1}, {2-3}, {5}: candidate 1 passes the first, becomes 2; passes the second and
        /// becomes 4; 4 &lt; 5 so 4 is returned.
        /// </summary>
        private int GetFirstEmptySchedule()
        {
            int firstEmptyScheduleNum = 1;
            foreach (ScheduleInformation scheduleInfo in _lastReadExistingSchedulesList)
            {
                if (firstEmptyScheduleNum < scheduleInfo.StartNumber)
                    return firstEmptyScheduleNum;

                ++firstEmptyScheduleNum;
                if (scheduleInfo.EndNumber != scheduleInfo.StartNumber)
                    ++firstEmptyScheduleNum;
            }

            // After the last schedule the candidate can exceed 99, e.g. 100 after a pair at 98-99,
            // which yields -1 for a full memory.
            if (firstEmptyScheduleNum <= MaxSchedules)
                return firstEmptyScheduleNum;

            return -1;
        }

        /// <summary>
        /// Disables everything including the list while communication is lost, disables the menu
        /// and Close while a num-pad entry is pending, and otherwise enables actions from the
        /// cached list and selection.
        /// </summary>
        private void UpdateUserActionControls()
        {
            if (!_arcitecCommunicationEnabled)
            {
                _newMenuItem.Enabled = false;
                _deleteMenuItem.Enabled = false;
                _duplicateMenuItem.Enabled = false;
                _editMenuItem.Enabled = false;
                _schedulesListView.Enabled = false;
                return;
            }

            bool selectedItemOk = SelectedScheduleNumber > 0;
            bool inputMode = (_inputMode != InputMode.NoInput);

            _schedulesListView.Enabled = !inputMode;
            if (inputMode)
            {
                _newMenuItem.Enabled = false;
                _deleteMenuItem.Enabled = false;
                _duplicateMenuItem.Enabled = false;
                _editMenuItem.Enabled = false;
                base.ActionItem.Enabled = false;
                return;
            }

            // Counts list entries, not numbers; a two-number schedule counts once, so New can be
            // enabled with no free number, which ShowNumPad reports as memory full.
            _newMenuItem.Enabled = _lastReadExistingSchedulesList.Count < MaxSchedules;
            _deleteMenuItem.Enabled = selectedItemOk;
            // Duplicate needs room for a new schedule and a selected source.
            _duplicateMenuItem.Enabled = _newMenuItem.Enabled && selectedItemOk && (_lastReadExistingSchedulesList.Count != 0);
            _editMenuItem.Enabled = selectedItemOk;
            base.ActionItem.Enabled = true;
        }

        private void ShowNumPad()
        {
            int numScheduleToBeEnteredByUser = GetFirstEmptySchedule();

            // A result of -1 means no free number; the pending mode is dropped and the controls
            // restored before returning.
            if (numScheduleToBeEnteredByUser <= 0)
            {
                GTPUMessageBox.Show(this,
                    null,
                    ResourceManager.GetString("ARCITEC_TXT_MSG_SCHEDULE_MEMORY_FULL"),
                    this.Text,
                    MessageBoxIcon.Information,
                    MessageBoxButtons.OK);

                _inputMode = InputMode.NoInput;

                UpdateCaption();
                UpdateUserActionControls();

                return;
            }

            // The entry is prefilled and fully selected so typing replaces the suggested number.
            _numPad.ShowMe(this);
            _numPad.Target.Text = numScheduleToBeEnteredByUser.ToString();
            _numPad.Target.SelectAll();
            _numPad.Target.Focus();

            // Narrows the list so it is not covered by the num pad; RestoreViewAfterNumPadClose
            // returns it to full width.
            _schedulesListView.Width = schedulesList_OriginalWidth - (numPad_OriginalLeft - _numPad.Left + 2);
            SetListColumnsToEqualWidth();
            _schedulesListView.Refresh();
        }

        /// <summary>
        /// Ends the pending input and returns the list to full width; used after both successful
        /// and failed entries.
        /// </summary>
        private void RestoreViewAfterNumPadClose()
        {
            _inputMode = InputMode.NoInput;

            UpdateCaption();
            UpdateUserActionControls();

            _schedulesListView.Width = schedulesList_OriginalWidth;
            SetListColumnsToEqualWidth();
            _schedulesListView.Refresh();
        }

        private void SetListColumnsToEqualWidth()
        {
            _schedulesListView.SuspendLayout();

            // Ten columns share the width with integer division; at 642 pixels each column gets
            // 64.
            int width = _schedulesListView.Width / 10;
            for (int n = 0; n < _schedulesListView.Columns.Count; ++n)
            {
                _schedulesListView.Columns[n].Width = width;
            }

            _schedulesListView.ResumeLayout();
        }

        private void UpdateCaption()
        {
            // Formats the caption with the parent's text, so it needs a parent; the pending mode's
            // menu text is appended as a suffix.
            var caption = new StringBuilder(string.Format(ResourceManager.GetString("ARCITEC_TXT_CAPTION_SCHEDMAN"), this.Parent.Text));
            if (_inputMode == InputMode.New)
            {
                caption.Append(" - ");
                caption.Append(ResourceManager.GetString("ARCITEC_TXT_MENU_BTN_NEW"));
            }
            else if (_inputMode == InputMode.Duplicate)
            {
                caption.Append(" - ");
                caption.Append(ResourceManager.GetString("ARCITEC_TXT_MENU_BTN_DUPLICATE"));
            }

            this.Text = caption.ToString();
        }

        /// <summary>
        /// The execution-status handler is detached while the edit view is open and reattached in
        /// _dataModifierView_Closed; a failure shows the communication-lost message.
        /// </summary>
        private void ShowEditScheduleView()
        {
            try
            {
                _dataModifierView.ScheduleNumber = SelectedScheduleNumber;

                _controller.Rapid.ExecutionStatusChanged -= Rapid_ExecutionStatusChanged;
                _dataModifierView.ShowMe(this);
            }
            catch (Exception)
            {
                DisplayCommunicationLostMessage();
            }
        }

        /// <summary>
        /// Errors from Open are swallowed, so the communication state is decided only by the
        /// following schedule read.
        /// </summary>
        private void UpdateArcitecInfo(DRAVEVIO.Robotics.AW.PowerSources.WeldSystemDefinition wsu)
        {
            try
            {
                _arcitecManager.Open(wsu.IoUnitName);
            }
            catch (Exception)
            {
            }

            UpdateAvailableSchedules();

            // Starts with the first schedule selected and records it, so a first activation of
            // that item opens the edit view.
            if (_schedulesListView.Items.Count > 0)
            {
                _schedulesListView.SelectedIndex = 0;
                _oldSelectedIndex = 0;
                _schedulesListView.Refresh();
            }

            UpdateUserActionControls();
        }

        /// <summary>
        /// The num pad and edit view are disposed only when disposing; the manager, process and
        /// controller are released in both cases, the status handler being detached before the
        /// controller goes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {
                    if (_numPad != null)
                    {
                        _numPad.Dispose();
                        _numPad = null;
                    }
                    if (_dataModifierView != null)
                    {
                        _dataModifierView.Dispose();
                        _dataModifierView = null;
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

                if (_controller != null)
                {
                    _controller.Rapid.ExecutionStatusChanged -= Rapid_ExecutionStatusChanged;
                    _controller.Dispose();
                    _controller = null;
                }

                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Subscribes to RAPID status changes while parented and unsubscribes on removal, closing
        /// an open edit view; removing a newly built delegate works because delegates compare by
        /// target and method.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            if (this.Parent != null)
            {
                UpdateCaption();

                UpdateArcitecInfo(_process.ActiveWeldSystem.Definition);

                _controller.Rapid.ExecutionStatusChanged += new ExecutionStatusChangedEventHandler(Rapid_ExecutionStatusChanged);
            }
            else
            {
                if (_dataModifierView != null && _dataModifierView.Parent != null)
                {
                    _dataModifierView.CloseMe();
                }

                _controller.Rapid.ExecutionStatusChanged -= new ExecutionStatusChangedEventHandler(Rapid_ExecutionStatusChanged);
            }
        }

        /// <summary>
        /// Rereads the schedules; a selection that survived the refresh is kept, otherwise the
        /// first item is selected.
        /// </summary>
        private void RapidExecutionStopped(object sender, EventArgs e)
        {
            UpdateAvailableSchedules();
            if (_schedulesListView.Items.Count > 0 && _schedulesListView.SelectedItem == null)
            {
                _schedulesListView.SelectedIndex = 0;
                _oldSelectedIndex = 0;
                _schedulesListView.Refresh();
            }

            UpdateUserActionControls();
        }

        /// <summary>
        /// Only the Stopped status acts; Invoke runs the refresh on the dialog's thread and waits
        /// for it.
        /// </summary>
        private void Rapid_ExecutionStatusChanged(object sender, ExecutionStatusChangedEventArgs e)
        {
            if (e.NewStatus == ExecutionStatus.Stopped)
            {
                Invoke(new EventHandler(RapidExecutionStopped), new object[] { this, new EventArgs() });
            }
        }

        private void New_Click(object sender, EventArgs e)
        {
            _inputMode = InputMode.New;
            UpdateCaption();
            UpdateUserActionControls();
            ShowNumPad();
        }

        private void Delete_Click(object sender, EventArgs e)
        {
            GTPUMessageBox.Show(
                this,
                DeleteMsgBox_Closing,
                string.Format(ResourceManager.GetString("ARCITEC_TXT_MSG_CONFIRM_DELETE_SCHEDULE"), SelectedScheduleNumber.ToString()),
                this.Text,
                MessageBoxIcon.Warning,
                MessageBoxButtons.YesNo);
        }

        /// <summary>
        /// Only Yes deletes; a failed delete shows the message and leaves the list untouched.
        /// </summary>
        private void DeleteMsgBox_Closing(object sender, MessageBoxEventArgs me)
        {
            if (me.DialogResult == DialogResult.Yes)
            {
                try
                {
                    _arcitecManager.DeleteSchedule(SelectedScheduleNumber);
                }
                catch
                {
                    DisplayCommunicationLostMessage();
                    return;
                }

                // Keeps the same position after the refresh when still in range, else the one
                // before it; e.g. deleting the third of three items leaves two and selects index
                // 1.
                var selectedIndexAfterDelete = _schedulesListView.SelectedIndex;
                UpdateAvailableSchedules();

                _schedulesListView.SelectedIndex = -1;
                if (selectedIndexAfterDelete < _schedulesListView.Items.Count)
                    _schedulesListView.SelectedIndex = selectedIndexAfterDelete;
                else if ((selectedIndexAfterDelete = selectedIndexAfterDelete - 1) >= 0)
                    _schedulesListView.SelectedIndex = selectedIndexAfterDelete;
                else
                    _schedulesListView.SelectedIndex = -1; // the list is empty

                // Recording the new index means the next activation of that item opens the edit
                // view.
                _oldSelectedIndex = _schedulesListView.SelectedIndex;
                _schedulesListView.Refresh();

                UpdateUserActionControls();
            }
        }

        private void Duplicate_Click(object sender, EventArgs e)
        {
            _inputMode = InputMode.Duplicate;
            UpdateCaption();
            UpdateUserActionControls();
            ShowNumPad();
        }

        private void Edit_Click(object sender, EventArgs e)
        {
            ShowEditScheduleView();
        }

        /// <summary>
        /// Activating the recorded item again opens the edit view; activating another only records
        /// it and refreshes the caption and controls.
        /// </summary>
        private void schedulesListView_ItemActivate(object sender, EventArgs e)
        {
            if (_schedulesListView.SelectedIndex == _oldSelectedIndex)
            {
                ShowEditScheduleView();
            }
            else
            {
                _oldSelectedIndex = _schedulesListView.SelectedIndex;
                if (_inputMode == InputMode.Duplicate)
                {
                    UpdateCaption();
                }
                UpdateUserActionControls();
            }
        }

        /// <summary>
        /// Only OK is processed; any other result just restores the view. Bad input sets Cancel so
        /// the num pad stays open with its text selected for retyping.
        /// </summary>
        private void numPad_Closing(object sender, CancelEventArgs ce)
        {
            if (_numPad.DialogResult == DialogResult.OK)
            {
                int newScheduleAddress;
                try
                {
                    // A non-numeric entry throws here and is reported as an invalid number rather
                    // than out of range.
                    newScheduleAddress = int.Parse(_numPad.Target.Text);
                    if ((newScheduleAddress < 1) || (newScheduleAddress > MaxSchedules))
                    {
                        _numPad.Target.SelectAll();
                        _numPad.Target.Focus();
                        GTPUMessageBox.Show(
                            this,
                            null,
                            ResourceManager.GetString("ARCITEC_TXT_MSG_SCHEDULE_NUMBER_OUTSIDE_LIMIT"),
                            this.Text,
                            MessageBoxIcon.Error,
                            MessageBoxButtons.OK);
                        ce.Cancel = true;
                        return;
                    }
                }
                catch (Exception e)
                {
                    DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.TraceHandledSystemExceptions(this, "ArcitecViewSchedMan::numPad_Closing", e, " #1");
                    _numPad.Target.SelectAll();
                    _numPad.Target.Focus();
                    GTPUMessageBox.Show(
                        this,
                        null,
                        ResourceManager.GetString("ARCITEC_TXT_MSG_INVALID_SCHEDULE_NUMBER"),
                        this.Text,
                        MessageBoxIcon.Error,
                        MessageBoxButtons.OK);
                    ce.Cancel = true;
                    return;
                }

                try
                {
                    // In case of 'New' we need to restore the template schedule so that its header variables
                    // lower section are set to the default values
                    if (_inputMode == InputMode.New)
                    {
                        _arcitecManager.RestoreSchedule(newScheduleAddress);
                    }
                    else if (_inputMode == InputMode.Duplicate)
                    {
                        // Duplicate restores the selected schedule, whose data is then saved under
                        // the entered number.
                        _arcitecManager.RestoreSchedule(SelectedScheduleNumber);
                    }

                    // Read after the restore, so the lock reflects the template or the source
                    // schedule.
                    var scheduleLockVariable = _arcitecManager.GetDataInfo((int)ArcitecDataComponents.AttributeId.Mode);

                    var currentScheduleModeIsLocked = (_arcitecManager.Read(scheduleLockVariable) == "1");
                    // a check of effected schedule numbers are needed for the 'duplicate' case
                    ScheduleInformation existingSchedInfo;
                    bool found = false;
                    // A two-number source needs the entered number and the next one free;
                    // duplicating a pair 5-6 to 10 fails if a schedule starts at 11.
                    if (_inputMode == InputMode.Duplicate)
                    {
                        existingSchedInfo = _lastReadExistingSchedulesList.Find(SelectedScheduleNumber);
                        if (existingSchedInfo.EndNumber != existingSchedInfo.StartNumber)
                        {
                            existingSchedInfo = _lastReadExistingSchedulesList.Find(newScheduleAddress + 1);
                            if (existingSchedInfo != null)
                                found = true;
                        }
                    }

                    // Rejects a number already listed, keeping the num pad open.
                    if (found || _lastReadExistingSchedulesList.Find(newScheduleAddress) != null)
                    {
                        _numPad.Target.SelectAll();
                        _numPad.Target.Focus();
                        GTPUMessageBox.Show(
                            this,
                            null,
                            ResourceManager.GetString("ARCITEC_TXT_MSG_SCHEDULE_ALREADY_EXISTS"),
                            this.Text,
                            MessageBoxIcon.Error,
                            MessageBoxButtons.OK);
                        ce.Cancel = true;
                        return;
                    }

                    if (_inputMode == InputMode.New)
                    {
                        // A new schedule is always saved unlocked.
                        _arcitecManager.Write(scheduleLockVariable, "0"); // unlock schedule
                        _arcitecManager.SaveSchedule(newScheduleAddress);
                    }
                    else if (_inputMode == InputMode.Duplicate)
                    {
                        if (currentScheduleModeIsLocked)
                        {
                            // A locked source keeps its lock only on an odd target below 96;
                            // duplicating to 12 or 97 shows a message and saves unlocked, to 13 it
                            // stays locked.
                            if (((newScheduleAddress % 2 == 0) || (newScheduleAddress >= 96)))
                            {// if the duplicate 'to' number is even or one of the last schedule numbers, we can't duplicate the locked mode
                                GTPUMessageBox.Show(
                                    this,
                                    null,
                                    ResourceManager.GetString("ARCITEC_TXT_MSG_COULD_NOT_DUPLICATE_MODE"),
                                    this.Text,
                                    MessageBoxIcon.Information,
                                    MessageBoxButtons.OK);

                                _arcitecManager.Write(scheduleLockVariable, "0"); // unlock schedule
                            }
                        }

                        _arcitecManager.SaveSchedule(newScheduleAddress);
                    }
                }
                catch (Exception e)
                {
                    // Any unit failure ends the input and reports lost communication; Cancel stays
                    // false, so the num pad closes.
                    DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.TraceHandledSystemExceptions(this, "ArcitecViewSchedMan::numPad_Closing", e, " #3");
                    RestoreViewAfterNumPadClose();
                    DisplayCommunicationLostMessage();
                    return;
                }

                // Selects the new schedule through its pool item; if the refresh did not list it,
                // IndexOf gives -1.
                UpdateAvailableSchedules();
                _schedulesListView.SelectedIndex = -1;
                _schedulesListView.SelectedIndex = _schedulesListView.Items.IndexOf((DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem)_scheduleItemsList[newScheduleAddress - 1]);
                _oldSelectedIndex = _schedulesListView.SelectedIndex;
            }

            // Reached after a successful save and after any non-OK close.
            RestoreViewAfterNumPadClose();
        }

        /// <summary>
        /// Reattaches the handler detached in ShowEditScheduleView and rereads the schedules, since
        /// the edit may have changed them.
        /// </summary>
        private void _dataModifierView_Closed(object sender, EventArgs e)
        {
            _controller.Rapid.ExecutionStatusChanged += new ExecutionStatusChangedEventHandler(Rapid_ExecutionStatusChanged);

            UpdateAvailableSchedules();

            UpdateUserActionControls();
        }
    }
}

/*
 * Drives the backup and restore view end to end on a simulated controller. Each test loads the
 * test environment, opens the view from the desktop's fourth button, presses buttons and menus,
 * and answers message boxes. It then checks both the files on the simulated disk and the schedules
 * held by the simulated power source AW_PS1. The helpers share the _window field, so Open closes
 * any earlier desktop before showing a new one, and Dispose closes the last. Click, Answer and
 * Browse pump messages with Application.DoEvents so that work started by a click runs before the
 * next assertion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DRAVEVIO.Robotics.AW.DeviceNet;
using DRAVEVIO.Robotics.AW.PowerSources;
using DRAVEVIO.Robotics.AW.PowerSources.Arcitec;
using DRAVEVIO.Robotics.AW.PowerSources.Controls;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;
using TpsButton = DRAVEVIO.Robotics.Tps.Windows.Forms.Button;
using TpsListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;

namespace Arcitec.Tests
{
    /// <summary>
    /// xUnit creates a new instance for each test and calls Dispose after it, so a window a test
    /// leaves open is always closed before the next test.
    /// </summary>
    public class BackupRestoreTests : IDisposable
    {
        /// <summary>
        /// The desktop window from the latest Open, or null when none is shown.
        /// </summary>
        private Form _window;

        public void Dispose()
        {
            Close();
        }

        private void Close()
        {
            // Setting the field to null after disposing makes a second call do nothing.
            if (_window != null)
            {
                _window.Dispose();
                _window = null;
            }
        }

        /// <summary>Shows the desktop and opens Backup and restore from its button.</summary>
        private ArcitecViewBackupRestore Open()
        {
            // Closing first means a test that opens the view twice, as the restore test does, does
            // not leave its first desktop window behind.
            Close();
            // ShowDesktop hands the new window back through the out parameter into _window, and
            // index 3 picks the desktop's fourth button, which opens this view.
            return (ArcitecViewBackupRestore)TestEnvironment.OpenFromDesktop(TestEnvironment.ShowDesktop(out _window), 3);
        }

        /// <summary>The view of type T now shown directly over the owner.</summary>
        private static T Over<T>(Control owner) where T : Control
        {
            // First throws when no child of that type is shown, so a view that failed to open
            // fails the test here rather than later.
            return owner.Controls.OfType<T>().First();
        }

        private static void Click(MenuItem item)
        {
            item.PerformClick();
            // DoEvents lets the work posted by the click run before the caller checks the result.
            Application.DoEvents();
        }

        /// <summary>Answers the newest message box, which the view shows with its caption, and returns its text.</summary>
        private static string Answer(DialogResult answer)
        {
            // Last picks the most recently opened box, so when one answer leads to another box, as
            // the Yes on a lost link does, the next call answers the newer one.
            GTPUMessageBox box = GTPUMessageBox.Open.Last();
            Assert.Equal("Backup and restore", box.Caption);
            // The text is read before the click so the caller gets the message exactly as it was
            // shown.
            string text = box.Text;
            box.Click(answer);
            Application.DoEvents();
            return text;
        }

        /// <summary>The file view's Browse: the dialog, the name given to it and its OK.</summary>
        private static void Browse(ViewFileAccess fileView, string name)
        {
            // The first button on the file view opens its file dialog.
            TestEnvironment.Find<TpsButton>(fileView)[0].PerformClick();
            GTPUFileDialog dialog = Over<GTPUFileDialog>(fileView);
            TpsListView list = TestEnvironment.Find<TpsListView>(dialog)[0];
            // FindIndex gives -1 when no entry shows the name; the name is then typed into the
            // dialog instead, and either way the dialog's OK takes it.
            int index = list.Items.Cast<System.Windows.Forms.ListViewItem>().ToList().FindIndex(i => i.Text == name);
            if (index >= 0)
            {
                list.Tap(index);
            }
            else
            {
                dialog.FileName = name;
            }
            Click(dialog.ActionItem);
            // A null Parent shows that the dialog closed after its OK.
            Assert.Null(dialog.Parent);
        }

        private static string FileText(ViewFileAccess fileView)
        {
            return TestEnvironment.Find<TextBox>(fileView)[0].Text;
        }

        private static Dictionary<int, byte[]> Copy(IDictionary<int, byte[]> schedules)
        {
            // Cloning each array keeps the snapshot apart from later changes to the device, since
            // Clone copies every byte of a byte array.
            return schedules.ToDictionary(s => s.Key, s => (byte[])s.Value.Clone());
        }

        [Fact]
        public void BackupWritesEveryScheduleAndReplacesAnExistingFileAfterAYes()
        {
            TestEnvironment.Load();
            PowerSourceSimulator device = PowerSourceSimulator.For("AW_PS1");
            // The file exists before the view opens, so saving under its name must ask before
            // replacing it.
            File.WriteAllText(TestEnvironment.Disk("/HOME/backup.sid"), "old");
            ArcitecViewBackupRestore view = Open();
            TestEnvironment.Find<TpsCtrlPicButtonEx>(view)[0].PerformClick();
            ViewFileAccess save = Over<ViewFileAccess>(view);
            // The proposed name is backup_ followed by today's date in yyMMdd form.
            Assert.Equal("/HOME/backup_" + DateTime.Now.ToString("yyMMdd") + ".sid", FileText(save));

            // Browsing to the name without its extension still yields the full .sid path in the
            // text box.
            Browse(save, "backup");
            Assert.Equal("/HOME/backup.sid", FileText(save));
            Click(save.ActionItem);
            Assert.Equal("The file backup.sid already exists. Replace it?", Answer(DialogResult.No));
            // The No answer leaves the old text untouched.
            Assert.Equal("old", File.ReadAllText(TestEnvironment.Disk("/HOME/backup.sid")));

            // The link is lost before the Yes: a message, and the file stays.
            Click(save.ActionItem);
            // Stopping the I/O unit between the question and its Yes cuts the link just when the
            // backup would read the device.
            VirtualController.Current.FindIoUnit("AW_PS1").Running = false;
            Answer(DialogResult.Yes);
            // The lost link shows as a second box, answered here. The file keeps its old text, and
            // the unit is set running again for the next attempt.
            Assert.Equal("Communication with the power source on I/O unit AW_PS1 is lost.", Answer(DialogResult.OK));
            Assert.Equal("old", File.ReadAllText(TestEnvironment.Disk("/HOME/backup.sid")));
            VirtualController.Current.FindIoUnit("AW_PS1").Running = true;

            Click(save.ActionItem);
            Answer(DialogResult.Yes);
            // A successful save closes both the file view and the backup view.
            Assert.Null(save.Parent);
            Assert.Null(view.Parent);
            // The written file is parsed back with SidFileData. It must hold every schedule of the
            // device, in the same key order and with identical bytes.
            IScheduleBinaryContainer[] file = new SidFileData().GetScheduleData(File.ReadAllBytes(TestEnvironment.Disk("/HOME/backup.sid")));
            Assert.Equal(device.Schedules.Keys, file.Select(s => s.Number));
            Assert.All(file, s => Assert.Equal(device.Schedules[s.Number], s.BinaryData));
            // Schedule 3 is the first half of the pair 3-4, so its block is a two-byte header plus
            // two 104-byte instances: 2 + 2 × 104 = 210.
            Assert.Equal(210, file.Single(s => s.Number == 3).BinaryData.Length);
        }

        [Fact]
        public void BackupOfAnEmptyScheduleMemoryGivesItsMessage()
        {
            // The second function rewrites the power source's definition text, removing every
            // Schedule element so the device starts with none. Singleline lets .*? cross line
            // breaks inside an element.
            TestEnvironment.Load(null, ps => Regex.Replace(ps, "<Schedule .*?</Schedule>", "", RegexOptions.Singleline));
            ArcitecViewBackupRestore view = Open();
            TestEnvironment.Find<TpsCtrlPicButtonEx>(view)[0].PerformClick();
            ViewFileAccess save = Over<ViewFileAccess>(view);
            Click(save.ActionItem);
            Assert.Equal("The schedule memory is empty. There is nothing to back up.", Answer(DialogResult.OK));
            // The save view stays open over the backup view after the message, and no .sid file
            // appears in /HOME.
            Assert.Same(view, save.Parent);
            Assert.Empty(Directory.GetFiles(TestEnvironment.Disk("/HOME"), "*.sid"));
        }

        [Fact]
        public void RestoreReplacesTheScheduleMemoryWithTheBackup()
        {
            TestEnvironment.Load();
            // The snapshot is taken before the backup runs, so it holds exactly the schedules the
            // file will contain.
            Dictionary<int, byte[]> saved = Copy(PowerSourceSimulator.For("AW_PS1").Schedules);
            ArcitecViewBackupRestore backup = Open();
            TestEnvironment.Find<TpsCtrlPicButtonEx>(backup)[0].PerformClick();
            ViewFileAccess save = Over<ViewFileAccess>(backup);
            string path = FileText(save);
            Click(save.ActionItem);
            // The path is read before the click because the save view closes with it. The bytes
            // are kept in memory and written again after the next Load.
            byte[] file = File.ReadAllBytes(TestEnvironment.Disk(path));

            // Another device: other values in schedule 1, schedule 50 added, the pair 3-4 gone.
            TestEnvironment.Load(null, ps => ps.Replace("<Instance>4=2 20=195 21=75</Instance>", "<Instance>21=200</Instance>")
                .Replace("<Schedule number=\"10\">", "<Schedule number=\"50\"><Instance>21=20</Instance></Schedule><Schedule number=\"10\">")
                .Replace("<Schedule number=\"3\">", "<Schedule number=\"33\">"));
            PowerSourceSimulator device = PowerSourceSimulator.For("AW_PS1");
            // The keys now differ, with 50 and 33 added and 3 gone. Equal keys at the end
            // therefore show that the restore removed schedules absent from the backup, rather
            // than only adding to them.
            Assert.NotEqual(saved.Keys, device.Schedules.Keys);
            File.WriteAllBytes(TestEnvironment.Disk("/HOME/restore.sid"), file);
            ArcitecViewBackupRestore view = Open();
            TestEnvironment.Find<TpsCtrlPicButtonEx>(view)[1].PerformClick();
            ViewFileAccess open = Over<ViewFileAccess>(view);
            List<string> messages = new List<string>();
            IntegratedPowerSourceProgressWindow progress = null;
            // Each progress window added to the view is recorded with its first message. A single
            // recorded message at the end means one window served both the erase and the restore
            // phase.
            view.ControlAdded += (s, e) =>
            {
                progress = (IntegratedPowerSourceProgressWindow)e.Control;
                messages.Add(progress.Message);
            };
            // Open stays disabled until a file has been chosen.
            Assert.False(open.ActionItem.Enabled);
            Browse(open, "restore.sid");
            Assert.Equal("/HOME/restore.sid", FileText(open));
            Click(open.ActionItem);
            Assert.Equal(new[] { "Erasing schedule memory..." }, messages);
            Assert.Equal("Restoring schedules...", progress.Message);
            // The progress bar ends full, with both its maximum and its value equal to the number
            // of backed-up schedules.
            Assert.Equal(new[] { saved.Count, saved.Count }, new[] { progress.Maximum, progress.Value });
            Assert.Null(progress.Parent);
            Assert.Null(open.Parent);
            Assert.Null(view.Parent);
            Assert.Equal(saved.Keys, device.Schedules.Keys);
            // Every restored schedule matches its snapshot byte for byte.
            Assert.All(saved, s => Assert.Equal(s.Value, device.Schedules[s.Key]));
        }

        [Fact]
        public void RestoreRefusesCorruptUnknownAndUnsupportedFilesAndChangesNothing()
        {
            TestEnvironment.Load();
            PowerSourceSimulator device = PowerSourceSimulator.For("AW_PS1");
            Dictionary<int, byte[]> before = Copy(device.Schedules);
            List<byte> sid106 = new List<byte> { 0, 56, 0, 106, 1 };
            sid106.AddRange(new byte[53]);
            // A block cut short, a header without blocks (no version to read), a SID 1.06 file.
            string[] names = { "cut.sid", "empty.sid", "old.sid" };
            byte[][] contents = { new byte[] { 0, 110, 0, 120, 104, 1, 1, 2, 3 }, new byte[] { 0, 2, 0, 120 }, sid106.ToArray() };
            string[] messages = { "The SID file is corrupt.", "The SID file has an unknown version.", "The power source does not support this SID file format." };
            // All three files are written first, so each can be browsed to in turn within one open
            // view.
            for (int i = 0; i < 3; i++)
            {
                File.WriteAllBytes(TestEnvironment.Disk("/HOME/" + names[i]), contents[i]);
            }
            ArcitecViewBackupRestore view = Open();
            TestEnvironment.Find<TpsCtrlPicButtonEx>(view)[1].PerformClick();
            ViewFileAccess open = Over<ViewFileAccess>(view);
            for (int i = 0; i < 3; i++)
            {
                // Each refused file shows its own message, and the open view stays on screen for
                // the next file.
                Browse(open, names[i]);
                Click(open.ActionItem);
                Assert.Equal(messages[i], Answer(DialogResult.OK));
                Assert.Same(view, open.Parent);
            }
            // After all three refusals the device still holds exactly the starting schedules.
            Assert.Equal(before.Keys, device.Schedules.Keys);
            Assert.All(before, s => Assert.Equal(s.Value, device.Schedules[s.Key]));
        }

        [Fact]
        public void ExportWritesTheChosenSchedulesAsTextAndCsvInTheWeldSystemsUnits()
        {
            // Schedule 1 with user-defined material 1 and wire size 2.
            TestEnvironment.Load(c => c.Replace("SI_UNITS", "US_UNITS"), p => p.Replace("<Instance>4=2 20=195", "<Instance>2=5 4=6 20=195"));
            // The units swap in the configuration makes the export convert values, as the in/min
            // and inch rows below show.
            ArcitecViewBackupRestore view = Open();
            // The backup view's first menu item opens the export view.
            Click(view.Menu.MenuItems[0]);
            ArcitecViewExport export = Over<ArcitecViewExport>(view);
            TpsListView list = TestEnvironment.Find<TpsListView>(export)[0];
            // Pairs appear as a single entry, as in the Schedules list.
            Assert.Equal(new[] { "1", "2", "3-4", "10", "96", "97", "98", "99" }, list.Items.Cast<System.Windows.Forms.ListViewItem>().Select(i => i.Text));
            MenuItem all = export.Menu.MenuItems[0], none = export.Menu.MenuItems[1];
            Assert.False(export.ActionItem.Enabled);
            Click(all);
            Assert.True(list.Items.Cast<System.Windows.Forms.ListViewItem>().All(i => i.Checked));
            // All disables itself once every entry is checked, and None clears them and disables
            // export again.
            Assert.False(all.Enabled);
            Click(none);
            Assert.False(export.ActionItem.Enabled);
            // Tapping checks entries 0 and 2, schedules 1 and 3-4, which enables export.
            list.Tap(0);
            list.Tap(2);
            Assert.True(export.ActionItem.Enabled);

            // Filter index 1 writes export.txt and index 2 writes export.csv, both in /HOME.
            foreach (int type in new[] { 1, 2 })
            {
                Click(export.ActionItem);
                GTPUSaveFileDialog dialog = Over<GTPUSaveFileDialog>(export);
                dialog.FilterIndex = type;
                dialog.FileName = "export";
                Click(dialog.ActionItem);
            }
            string[] txt = File.ReadAllLines(TestEnvironment.Disk("/HOME/export.txt"));
            string[] csv = File.ReadAllLines(TestEnvironment.Disk("/HOME/export.csv"));
            // The pair 3-4 is exported under its first number, 3.
            Assert.Equal(new[] { "Schedule,1,,", "Schedule,3,," }, csv.Where(l => l.StartsWith("Schedule,")));
            Assert.Equal(new[] { "Instance,1,,", "Instance,2,," }, csv.Where(l => l.StartsWith("Instance,")));
            // Wire feed speeds 7.5, 9.0 and 5.0 m/min in inches per minute.
            Assert.Equal(new[] { "Wire feed speed,295.28,in/min,", "Wire feed speed,354.33,in/min,", "Wire feed speed,196.85,in/min," },
                csv.Where(l => l.StartsWith("Wire feed speed,")));
            // The Method row carries the method name after its label and a longer name with the
            // 4-point line later in the row.
            Assert.Contains(csv, l => l.StartsWith("Method,Short/spray arc,-,") && l.Contains("Short/spray arc, 4-point line"));
            // The standard wire size is given in inches under US units, while schedule 1's
            // user-defined entries appear by their names.
            Assert.Contains("Wire size,.045 in,-,", csv);
            Assert.Contains("Material,User material 1,-,User material 1", csv);
            Assert.Contains("Wire size,User wire size 2,-,", csv);
            Assert.Contains("Burnback time,0.10,s,", csv);

            // The same rows as text columns.
            Assert.Equal(new[] { "Wire feed speed", "295.28", "in/min" }, Regex.Split(txt[10].Trim(), " {2,}"));
        }
    }
}

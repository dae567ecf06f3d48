/*
 * Exercises schedule handling through the desktop's Schedules view on the simulated power source
 * AW_PS1: the list, New, Duplicate, Delete, the parameter editor and its setup view. The Desk
 * helper shows the desktop, opens the Schedules view from the first button and exposes its list
 * and menu. Each test builds a Desk in a using block so the window is disposed at the end. Results
 * are checked on the device through Stored, ScheduleValue and WorkingValue. Execution status is
 * switched to show the views holding back while a program runs and catching up when it stops.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.AW.DeviceNet;
using DRAVEVIO.Robotics.AW.PowerSources;
using DRAVEVIO.Robotics.AW.PowerSources.Arcitec;
using DRAVEVIO.Robotics.AW.PowerSources.Arcitec.Device;
using DRAVEVIO.Robotics.AW.PowerSources.Controls;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;
using ComboBox = DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox;
using ListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;

namespace Arcitec.Tests
{
    /// <summary>The Schedules view from the desktop, its editor and the setup.</summary>
    public class ScheduleTests
    {
        /// <summary>The desktop in a window with the Schedules view opened by its button.</summary>
        private sealed class Desk : IDisposable
        {
            public readonly Form Window;
            public readonly ArcitecViewSchedMan Schedules;
            public readonly ListView List;

            public Desk()
            {
                IntegratedPSViewArcitec view = TestEnvironment.ShowDesktop(out Window);
                Schedules = (ArcitecViewSchedMan)TestEnvironment.OpenFromDesktop(view, 0);
                List = TestEnvironment.Find<ListView>(Schedules)[0];
            }

            public List<string> Entries
            {
                // Entries are trimmed, so padded list text compares as plain numbers such as 3-4.
                get { return List.Items.Cast<System.Windows.Forms.ListViewItem>().Select(i => i.Text.Trim()).ToList(); }
            }

            public string Selected
            {
                // Null when no entry is selected.
                get { return List.SelectedItem == null ? null : List.SelectedItem.Text.Trim(); }
            }

            public void Menu(int item)
            {
                // Indexes follow the New, Delete and Duplicate constants, and 3 opens the editor.
                Schedules.Menu.MenuItems[item].PerformClick();
                Application.DoEvents();
            }

            /// <summary>Types the number into the open numpad and presses its OK.</summary>
            public IntegratedPowerSourceNumPad Enter(string number)
            {
                // Single throws unless exactly one numpad is open on the view.
                IntegratedPowerSourceNumPad numPad = TestEnvironment.Find<IntegratedPowerSourceNumPad>(Schedules).Single();
                // The number goes straight into the target text and is confirmed with OK. A
                // refused number leaves the numpad open, ready for another Enter.
                numPad.Target.Text = number;
                numPad.ActionItem.PerformClick();
                Application.DoEvents();
                return numPad;
            }

            /// <summary>Taps the schedule in the list and opens it with Edit.</summary>
            public ArcitecViewDataModifier Edit(int index)
            {
                // The tap selects the schedule, which Edit then acts on.
                List.Tap(index);
                Menu(3);
                return Schedules.Controls.OfType<ArcitecViewDataModifier>().Single();
            }

            public void Dispose()
            {
                Window.Dispose();
            }
        }

        /// <summary>
        /// Positions in the Schedules view's menu.
        /// </summary>
        private const int New = 0, Delete = 1, Duplicate = 2;
        /// <summary>
        /// Attribute ids as passed to the device's schedule and working values.
        /// </summary>
        private const int Voltage = 20, WireFeed = 21, Method = 1, CraterFill = 5, CreepStart = 6, HotStart = 7, Synergic = 8;

        private static PowerSourceSimulator Device
        {
            get { return PowerSourceSimulator.For("AW_PS1"); }
        }

        /// <summary>The editor's list as "name value unit".</summary>
        private static List<string> Parameters(ArcitecViewDataModifier edit)
        {
            return TestEnvironment.Find<ListView>(edit)[0].Items.Cast<System.Windows.Forms.ListViewItem>()
                .Select(i => i.Text + " " + i.SubItems[1].Text + " " + i.SubItems[2].Text).ToList();
        }

        private static int[] Stored(int schedule, int instance, params int[] ids)
        {
            // Each id is read from the schedule stored on the device, not from its working values.
            return ids.Select(id => Device.ScheduleValue(schedule, instance, id)).ToArray();
        }

        /// <summary>The pixels of an image, to tell whether two drawings differ.</summary>
        private static string Pixels(Image image)
        {
            Bitmap bitmap = (Bitmap)image;
            System.Text.StringBuilder pixels = new System.Text.StringBuilder();
            for (int y = 0; y < bitmap.Height; y++)
            {
                for (int x = 0; x < bitmap.Width; x++)
                {
                    // Every ARGB value is appended row by row, so two images compare equal only
                    // when their pixel sequences match.
                    pixels.Append(bitmap.GetPixel(x, y).ToArgb()).Append(',');
                }
            }
            return pixels.ToString();
        }

        [Fact]
        public void TheListShowsEverySchedulePairsAsOneAndFollowsRapidStopping()
        {
            TestEnvironment.Load();
            using (Desk desk = new Desk())
            {
                // Schedules 3 and 4 form the single entry 3-4, and the first entry is selected on
                // opening.
                Assert.Equal(new[] { "1", "2", "3-4", "10", "96", "97", "98", "99" }, desk.Entries);
                Assert.Equal("1", desk.Selected);

                // RAPID saves schedule 5 while it runs; the list shows it once execution stops.
                VirtualController.Current.SetExecutionStatus(ExecutionStatus.Running);
                // The manager works on the unit directly, outside the view, while execution is
                // marked as running.
                using (ArcitecManager rapid = new ArcitecManager())
                {
                    rapid.Open("AW_PS1");
                    rapid.RestoreSchedule(1);
                    rapid.SaveSchedule(5);
                }
                Application.DoEvents();
                Assert.DoesNotContain("5", desk.Entries);
                VirtualController.Current.SetExecutionStatus(ExecutionStatus.Stopped);
                Application.DoEvents();
                Assert.Equal(new[] { "1", "2", "3-4", "5", "10", "96", "97", "98", "99" }, desk.Entries);
                // The new entry takes its numeric place between 3-4 and 10, and the selection
                // stays on 1.
                Assert.Equal("1", desk.Selected);
            }
        }

        [Fact]
        public void NewProposesTheFirstFreeNumberChecksItAndSavesTheTemplateUnlocked()
        {
            TestEnvironment.Load();
            using (Desk desk = new Desk())
            {
                desk.Menu(New);
                IntegratedPowerSourceNumPad numPad = TestEnvironment.Find<IntegratedPowerSourceNumPad>(desk.Schedules).Single();
                // Numbers 1 to 4 are taken, with 3 and 4 as a pair, so the first free number is 5.
                Assert.Equal("5", numPad.Target.Text);
                Assert.Equal("Arcitec - Schedules - New", desk.Schedules.Text);
                // While the numpad is open the list is disabled and the title shows the mode.
                Assert.False(desk.List.Enabled);

                // Each refused number shows a message and keeps the numpad open. 100 is out of
                // range, x is not a number, and 4 is taken as the second half of 3-4.
                desk.Enter("100");
                Assert.Equal("The schedule number must be from 1 to 99.", TestEnvironment.Answer(DialogResult.OK));
                desk.Enter("x");
                Assert.Equal("Not a valid schedule number.", TestEnvironment.Answer(DialogResult.OK));
                desk.Enter("4");
                Assert.Equal("The schedule number is already in use.", TestEnvironment.Answer(DialogResult.OK));
                Assert.NotNull(numPad.Parent);

                desk.Enter("6");
                Assert.Null(numPad.Parent);
                // The new schedule is a single instance of 2 + 104 = 106 bytes, holding the
                // template's voltage 200, wire feed 80 and method 1.
                Assert.Equal(2 + 104, Device.Schedules[6].Length);
                Assert.Equal(new[] { 200, 80, 1 }, Stored(6, 1, Voltage, WireFeed, Method));
                // After the save the new schedule is selected, the plain title is back and the
                // list is enabled again.
                Assert.Equal("6", desk.Selected);
                Assert.Equal("Arcitec - Schedules", desk.Schedules.Text);
                Assert.True(desk.List.Enabled);
            }
        }

        [Fact]
        public void DuplicateCopiesTheScheduleAndUnlocksAPairThatCannotStayOne()
        {
            TestEnvironment.Load();
            using (Desk desk = new Desk())
            {
                // Entry 3 is schedule 10, and its copy as 7 has identical bytes.
                desk.List.Tap(3);
                desk.Menu(Duplicate);
                desk.Enter("7");
                Assert.Equal(Device.Schedules[10], Device.Schedules[7]);
                Assert.Equal("7", desk.Selected);

                // The pair 3-4 needs its next number free, and keeps super pulse only at an odd number.
                desk.List.Tap(2);
                desk.Menu(Duplicate);
                // 9 is refused because a copy of the pair would also take 10, which is in use.
                desk.Enter("9");
                Assert.Equal("The schedule number is already in use.", TestEnvironment.Answer(DialogResult.OK));
                desk.Enter("8");
                // 8 is accepted, but being even it keeps only the first instance, so the copy
                // equals the first 2 + 104 bytes of schedule 3.
                Assert.Equal("Super pulse needs an odd schedule number below 96. The copy is saved in normal mode.", TestEnvironment.Answer(DialogResult.OK));
                Assert.Equal(Device.Schedules[3].Take(2 + 104), Device.Schedules[8]);
                Assert.Equal("8", desk.Selected);

                desk.List.Tap(2);
                desk.Menu(Duplicate);
                desk.Enter("11");
                // 11 is odd and 12 is free, so the whole pair is copied and listed as 11-12.
                Assert.Equal(Device.Schedules[3], Device.Schedules[11]);
                Assert.Equal(new[] { "1", "2", "3-4", "7", "8", "10", "11-12", "96", "97", "98", "99" }, desk.Entries);
            }
        }

        [Fact]
        public void DeleteRemovesTheScheduleAfterYesOnly()
        {
            TestEnvironment.Load();
            using (Desk desk = new Desk())
            {
                // Entry 3 is schedule 10.
                desk.List.Tap(3);
                desk.Menu(Delete);
                // The No answer keeps the schedule; only the later Yes removes it.
                Assert.Equal("Delete schedule 10?", TestEnvironment.Answer(DialogResult.No));
                Assert.True(Device.Schedules.ContainsKey(10));
                desk.Menu(Delete);
                TestEnvironment.Answer(DialogResult.Yes);
                Assert.False(Device.Schedules.ContainsKey(10));
                Assert.Equal(new[] { "1", "2", "3-4", "96", "97", "98", "99" }, desk.Entries);
                // The selection moves to the entry that followed the deleted one.
                Assert.Equal("96", desk.Selected);
            }
        }

        [Fact]
        public void EditShowsTheUsedParametersInTheSystemsUnitsAndSavesEachChange()
        {
            // US units are configured, and the two view groups saved in the settings become the
            // choices in the editor's View menu.
            TestEnvironment.Load(c => c.Replace("SI_UNITS", "US_UNITS"), null);
            ApplicationSettingsHandler settings = new ApplicationSettingsHandler();
            PowerSourceApplicationSettings config = settings.GetConfig(17, 4);
            config.ViewGroups.Add(new ViewGroup("Basic") { VisibleKeys = new List<string> { "20", "21", "22", "26" } });
            config.ViewGroups.Add(new ViewGroup("Pulse") { VisibleKeys = new List<string> { "20", "32", "33", "34", "35" } });
            Assert.True(settings.Save());
            using (Desk desk = new Desk())
            {
                // Entry 2 is the pair 3-4, which opens at instance 1.
                ArcitecViewDataModifier edit = desk.Edit(2);
                ListView list = TestEnvironment.Find<ListView>(edit)[0];
                List<TpsCtrlDropDownMenu> dropDowns = TestEnvironment.Find<TpsCtrlDropDownMenu>(edit);
                MenuItem minus = edit.Menu.MenuItems[0], plus = edit.Menu.MenuItems[1], view = edit.Menu.MenuItems[3];
                Assert.Equal("Schedule 3, instance 1", edit.Text);
                // Although Basic lists 20, 21, 22 and 26, only voltage and wire feed speed appear
                // for this instance. Its stored wire feed of 90, i.e. 9.0 m/min, shows as 9.0 /
                // 0.0254 = 354.33 in/min.
                Assert.Equal(new[] { "Voltage 20 V", "Wire feed speed 354.33 in/min" }, Parameters(edit));
                Assert.Equal(new[] { "Basic", "Pulse" }, Enumerable.Range(0, view.MenuItems.Count).Select(i => view.MenuItems[i].Text));
                view.MenuItems[1].PerformClick();
                Assert.True(view.MenuItems[1].Checked);
                // Checking Pulse swaps the rows for that group's keys, each shown with its value
                // and unit.
                Assert.Equal(new[] { "Voltage 20 V", "Pulse current 380 A", "Pulse time 2 ms", "Base current 60 A", "Pulse frequency 120 Hz" }, Parameters(edit));
                view.MenuItems[0].PerformClick();

                // +/- step by the resolution within the limits; the numpad offers the limits in the system's units.
                list.Tap(0);
                // Two steps up and one down leave the voltage one raw step above 200, at 201. The
                // change is written to both the working value and the stored schedule at once.
                plus.PerformClick();
                plus.PerformClick();
                minus.PerformClick();
                Assert.Equal(201, Device.WorkingValue(1, Voltage));
                Assert.Equal(201, Device.ScheduleValue(3, 1, Voltage));
                list.Tap(1);
                // A second tap on the selected row opens the numpad. Its limits 59.06 and 984.25
                // in/min are 1.5 and 25 m/min divided by 0.0254.
                list.Tap(1);
                TpsCtrlNumPadWrapper numPad = TestEnvironment.Find<TpsCtrlNumPadWrapper>(edit).Single();
                Assert.Equal(new object[] { "354.33", 59.06f, 984.25f }, new object[] { numPad.Target.Text, numPad.Min, numPad.Max });
                numPad.Target.Text = "984.25";
                numPad.Ok();
                Assert.Null(numPad.Parent);
                // The entry of 984.25 in/min is stored as 250, i.e. 25.0 m/min, and + at the
                // maximum leaves it there.
                plus.PerformClick();
                Assert.Equal("Wire feed speed 984.25 in/min", Parameters(edit)[1]);
                Assert.Equal(250, Device.ScheduleValue(3, 1, WireFeed));

                // Crater fill on brings in its parameters; every drop-down writes the device and the schedule.
                dropDowns[3].Pick(1);
                // With crater fill on, its wire feed speed row appears: 157.48 in/min is 4.0
                // m/min.
                Assert.Equal("Crater fill wire feed speed 157.48 in/min", Parameters(edit)[2]);
                dropDowns[1].Pick(1);
                dropDowns[2].Pick(1);
                dropDowns[4].Pick(0);
                // Each drop-down stores its picked index plus one, so picks 1, 1, 1 and 0 give 2,
                // 2, 2 and 1.
                Assert.Equal(new[] { 2, 2, 2, 1 }, Stored(3, 1, CraterFill, CreepStart, HotStart, Synergic));
                // 393.7 in/min is 10.0 m/min.
                Assert.Equal("Hot start wire feed speed 393.7 in/min", Parameters(edit)[3]);

                // The second instance of the super-pulse schedule.
                dropDowns[0].Pick(1);
                // The first drop-down switches the editor to the pair's second instance.
                Assert.Equal("Schedule 3, instance 2", edit.Text);
                Assert.Equal("Voltage 17 V", Parameters(edit)[0]);
                list.Tap(0);
                plus.PerformClick();
                // Raw 170 shows as 17 V, and one step up stores 171.
                Assert.Equal(171, Device.ScheduleValue(3, 2, Voltage));

                // Cancel puts both instances back to their values from before the editor opened,
                // even though each change had already been written.
                edit.CancelItem.PerformClick();
                Application.DoEvents();
                Assert.Null(edit.Parent);
                Assert.Equal(new[] { 200, 90, 1, 1, 1, 2 }, Stored(3, 1, Voltage, WireFeed, CraterFill, CreepStart, HotStart, Synergic));
                Assert.Equal(170, Device.ScheduleValue(3, 2, Voltage));
            }
        }

        [Fact]
        public void EditClosesTheNumpadWhenRapidStartsAndRefreshesWhenItStops()
        {
            TestEnvironment.Load();
            using (Desk desk = new Desk())
            {
                // Schedule 1's wire feed of 7.5 m/min shows as 7.5 × 1000 / 60 = 125 mm/s under SI
                // units.
                ArcitecViewDataModifier edit = desk.Edit(0);
                Assert.Equal("Wire feed speed 125 mm/s", Parameters(edit)[1]);
                ListView list = TestEnvironment.Find<ListView>(edit)[0];
                list.Tap(1);
                list.Tap(1);
                TpsCtrlNumPadWrapper numPad = TestEnvironment.Find<TpsCtrlNumPadWrapper>(edit).Single();
                // When execution starts, the open numpad closes while the third menu item stays
                // enabled.
                VirtualController.Current.SetExecutionStatus(ExecutionStatus.Running);
                Application.DoEvents();
                Assert.Null(numPad.Parent);
                Assert.True(edit.Menu.MenuItems[2].Enabled);

                // RAPID welds with schedule 1 and changes its wire feed speed.
                using (ArcitecManager rapid = new ArcitecManager())
                {
                    rapid.Open("AW_PS1");
                    rapid.RestoreSchedule(1);
                    // The manager writes 9 to schedule 1's wire feed speed while the editor is
                    // showing it.
                    rapid.Write(rapid.GetDataInfo(WireFeed), "9");
                    rapid.SaveSchedule(1);
                }
                // The editor keeps the old value while execution runs and reloads when it stops: 9
                // m/min is 150 mm/s, and the editor stays open.
                Assert.Equal("Wire feed speed 125 mm/s", Parameters(edit)[1]);
                VirtualController.Current.SetExecutionStatus(ExecutionStatus.Stopped);
                Application.DoEvents();
                Assert.Equal("Wire feed speed 150 mm/s", Parameters(edit)[1]);
                Assert.NotNull(edit.Parent);
            }
        }

        [Fact]
        public void SetupChoosesFromTheDeviceLimitsKeepsOnOkAndRestoresOnCancel()
        {
            TestEnvironment.Load();
            using (Desk desk = new Desk())
            {
                ArcitecViewDataModifier edit = desk.Edit(0);
                TpsCtrlPicButtonEx setupButton = TestEnvironment.Find<TpsCtrlPicButtonEx>(edit).Single();
                // The setup button's image follows the method, so its pixels are kept for
                // comparison after changes.
                string shortArc = Pixels(setupButton.UpImage);
                setupButton.PerformClick();
                ArcitecViewSetup setup = edit.Controls.OfType<ArcitecViewSetup>().Single();
                ListView mode = TestEnvironment.Find<ListView>(setup).Single();
                List<ComboBox> boxes = TestEnvironment.Find<ComboBox>(setup);
                Func<int, string[]> choices = i => boxes[i].Items.Cast<string>().ToArray();
                // The mode list is off for schedule 1, whereas the later schedule 5, odd with 6
                // free, has it on.
                Assert.False(mode.Enabled);
                Assert.Equal(new[] { "Short/spray arc", "Pulse", "Controlled short arc" }, choices(0));
                Assert.Equal(new[] { "Fe (Mild steel)", "CrNi (Stainless steel)", "AlMg (Aluminium AlMg)", "AlSi (Aluminium AlSi)", "User material 1" }, choices(1));
                Assert.Equal("1.0 mm", boxes[3].Text);

                // Each choice is written; the next ones offer what the device's synergic lines allow.
                boxes[0].SelectedIndex = 1;
                // Each choice reaches the working value at once; index 1 is method 2.
                Assert.Equal(2, Device.WorkingValue(1, Method));
                Assert.Equal(new[] { "CO2" }, choices(2));
                // After the method change, only the gases and wire sizes the device's lines allow
                // for it are offered.
                Assert.Equal(new[] { "1.0 mm", "1.2 mm" }, choices(3));
                boxes[3].SelectedIndex = 1;
                setup.ActionItem.PerformClick();
                Assert.Null(setup.Parent);
                // OK copies the setup's choices into stored schedule 1.
                Assert.Equal(new[] { 2, 1, 2, 3 }, Stored(1, 1, 1, 2, 3, 4));
                string pulse = Pixels(setupButton.UpImage);
                // The new method changes the button's image and brings in the pulse parameters.
                Assert.NotEqual(shortArc, pulse);
                Assert.Contains("Pulse current 350 A", Parameters(edit));

                setupButton.PerformClick();
                boxes[0].SelectedIndex = 2;
                boxes[1].SelectedIndex = 1;
                // Choices made during setup reach the stored schedule too, as method 3 shows.
                // Cancel then restores both the stored values and the image.
                Assert.Equal(3, Device.ScheduleValue(1, 1, Method));
                setup.CancelItem.PerformClick();
                Assert.Equal(new[] { 2, 1, 2, 3 }, Stored(1, 1, 1, 2, 3, 4));
                Assert.Equal(pulse, Pixels(setupButton.UpImage));
                edit.ActionItem.PerformClick();
                // The editor's OK keeps method 2.
                Assert.Equal(2, Device.ScheduleValue(1, 1, Method));

                // A new odd schedule with its next number free may become super pulse.
                desk.Menu(New);
                // 5 is odd and 6 is free, so the new schedule may become a pair.
                desk.Enter("5");
                // Entry 3 is now schedule 5, after 1, 2 and 3-4.
                edit = desk.Edit(3);
                TestEnvironment.Find<TpsCtrlPicButtonEx>(edit).Single().PerformClick();
                setup = edit.Controls.OfType<ArcitecViewSetup>().Single();
                mode = TestEnvironment.Find<ListView>(setup).Single();
                Assert.True(mode.Enabled);
                mode.Tap(1);
                // Tapping the second mode sets the device's mode to 1.
                Assert.Equal(1, Device.Mode);
                Assert.Equal("Schedule 5, instance 1", setup.Text);
                setup.ActionItem.PerformClick();
                // Back in the editor, the instance drop-down is shown for the new pair.
                Assert.True(TestEnvironment.Find<TpsCtrlDropDownMenu>(edit)[0].Visible);
                edit.ActionItem.PerformClick();
                Application.DoEvents();
                // Saving writes both instances, 2 + 2 × 104 = 210 bytes, and the list shows them
                // as 5-6.
                Assert.Equal(2 + 2 * 104, Device.Schedules[5].Length);
                Assert.Contains("5-6", desk.Entries);
            }
        }
    }
}

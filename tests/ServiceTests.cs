/*
 * Drives the Arcitec power source desktop in a simulated controller through its service functions
 * and schedule views, then checks the device simulator and the settings file written to disk. Each
 * test calls TestEnvironment.Load, shows the desktop in a window and disposes that window when its
 * block ends. OpenService and OpenEditor open views by the desktop's button index and call
 * Application.DoEvents so the UI has settled before the caller looks at it. Message boxes are
 * answered through TestEnvironment.Answer, and Saved reads the settings file back with an XPath so
 * the assertions check what was stored, not only what a view shows.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using DRAVEVIO.Robotics.AW.DeviceNet;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Processes.Arc;
using DRAVEVIO.Robotics.AW.PowerSources;
using DRAVEVIO.Robotics.AW.PowerSources.Arcitec;
using DRAVEVIO.Robotics.AW.PowerSources.Arcitec.Device;
using DRAVEVIO.Robotics.AW.PowerSources.Controls;
using DRAVEVIO.Robotics.AW.Tps;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;
using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;
using TpsButton = DRAVEVIO.Robotics.Tps.Windows.Forms.Button;
using TabControl = DRAVEVIO.Robotics.Tps.Windows.Forms.TabControl;
using TpsListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;

namespace Arcitec.Tests
{
    /// <summary>
    /// Each test builds its own desktop after a fresh Load, so no state is shared between the
    /// facts.
    /// </summary>
    public class ServiceTests
    {
        /// <summary>The service functions view from the desktop's button, on its tab.</summary>
        private static ArcitecViewServiceFunctions OpenService(IntegratedPSViewArcitec desktop, int tab)
        {
            // Desktop button index 2 opens the service functions; the cast throws if that button
            // opens any other view.
            ArcitecViewServiceFunctions view = (ArcitecViewServiceFunctions)TestEnvironment.OpenFromDesktop(desktop, 2);
            // Tab 1 holds the device info and reset or address buttons, and tab 2 holds the
            // buttons for view groups, special properties and tuning.
            TestEnvironment.Find<TabControl>(view)[0].SelectedIndex = tab;
            // Lets the tab change be processed before the caller inspects the controls on the
            // selected tab.
            Application.DoEvents();
            return view;
        }

        /// <summary>The schedule editor on an entry of the list, from the desktop's schedules view.</summary>
        private static ArcitecViewDataModifier OpenEditor(IntegratedPSViewArcitec desktop, int entry = 0)
        {
            // Desktop button index 0 opens the schedules list.
            ArcitecViewSchedMan schedules = (ArcitecViewSchedMan)TestEnvironment.OpenFromDesktop(desktop, 0);
            // Selects the list entry whose schedule the editor opens; entry 3 is schedule 10 in
            // the loaded data, as the special-properties test asserts on the editor title.
            TestEnvironment.Find<TpsListView>(schedules)[0].Tap(entry);
            // Menu item 3 opens the editor as a child of the schedules view, which is why it is
            // searched for inside that view.
            schedules.Menu.MenuItems[3].PerformClick();
            Application.DoEvents();
            return TestEnvironment.Find<ArcitecViewDataModifier>(schedules)[0];
        }

        [Fact]
        public void InfoResetAndAddressChange()
        {
            TestEnvironment.Load();
            Form window;
            IntegratedPSViewArcitec desktop = TestEnvironment.ShowDesktop(out window);
            using (window)
            {
                // A unit that does not answer gives no device info and no service tab.
                VirtualController.Current.FindIoUnit("AW_PS1").Running = false;
                // Opened while the unit is stopped, so the view is built without any device
                // answer.
                ArcitecViewServiceFunctions view = OpenService(desktop, 1);
                Assert.False(TestEnvironment.Find<TabControl>(view)[0].SelectedTab.Enabled);
                // Row 1 is the first of the value rows read below, so "-" stands in that row when
                // nothing was read.
                Assert.Equal("-", TestEnvironment.Find<TpsListView>(view)[0].Items[1].Text);
                // Closes the view before the unit runs again, so the next OpenService builds a
                // view that queries the device.
                view.ActionItem.PerformClick();
                VirtualController.Current.FindIoUnit("AW_PS1").Running = true;

                view = OpenService(desktop, 1);
                PowerSourceSimulator device = PowerSourceSimulator.For("AW_PS1");
                List<string> info = new List<string>();
                // Collects every row; the odd rows carry the values compared below and the even
                // rows are not checked.
                foreach (System.Windows.Forms.ListViewItem item in TestEnvironment.Find<TpsListView>(view)[0].Items)
                {
                    info.Add(item.Text);
                }
                // info[13] is "21", the same address that the numpad shows first and that the
                // address message later names in "from 21 to 30".
                Assert.Equal(new[] { "Arcitec 17", "17", "4", "2.05 B", "1.12 A", "AW_PS1", "21" },
                    new[] { info[1], info[3], info[5], info[7], info[9], info[11], info[13] });
                Assert.True(TestEnvironment.Find<TabControl>(view)[0].SelectedTab.Enabled);
                // buttons[0] is the reset button and buttons[1] the address button, as used below.
                List<TpsButton> buttons = TestEnvironment.Find<TpsButton>(view);

                // No leaves the working data as it is, Yes sets it back to the defaults.
                using (ArcitecManager manager = new ArcitecManager())
                {
                    manager.Open("AW_PS1");
                    manager.RestoreSchedule(3);
                }
                // Mode 1 and the working value 90 come from the restored schedule; the reset is
                // expected to change them to 0 and 80.
                Assert.Equal(1, device.Mode);
                buttons[0].PerformClick();
                TestEnvironment.Answer(DialogResult.No);
                Assert.Equal(1, device.Mode);
                Assert.Equal(90, device.WorkingValue(1, 21));
                buttons[0].PerformClick();
                TestEnvironment.Answer(DialogResult.Yes);
                Assert.Equal(0, device.Mode);
                Assert.Equal(80, device.WorkingValue(1, 21));

                // The numpad starts at the current address; the same address, one outside 0-63
                // and a non-number are refused and keep the numpad open; Yes sends the new address.
                buttons[1].PerformClick();
                IntegratedPowerSourceNumPad numPad = TestEnvironment.Find<IntegratedPowerSourceNumPad>(view)[0];
                Assert.Equal("21", numPad.Target.Text);
                // Sending the unchanged address gives a message that names 21 and leaves the
                // numpad open.
                numPad.ActionItem.PerformClick();
                Assert.Contains("21", GTPUMessageBox.Open[0].Text);
                TestEnvironment.Answer(DialogResult.OK);
                // 64 is one above the range 0 to 63 and -1 is one below it; both give the range
                // message.
                foreach (string refused in new[] { "64", "-1" })
                {
                    numPad.Target.Text = refused;
                    numPad.ActionItem.PerformClick();
                    Assert.Contains("0 to 63", GTPUMessageBox.Open[0].Text);
                    TestEnvironment.Answer(DialogResult.OK);
                }
                // A non-number shows no message box at all, yet the numpad stays open because its
                // Parent is still set.
                numPad.Target.Text = "x";
                numPad.ActionItem.PerformClick();
                Assert.Empty(GTPUMessageBox.Open);
                Assert.NotNull(numPad.Parent);
                numPad.Target.Text = "30";
                numPad.ActionItem.PerformClick();
                // A valid new address closes the numpad before the confirmation appears, so its
                // Parent is null.
                Assert.Null(numPad.Parent);
                Assert.Contains("from 21 to 30", GTPUMessageBox.Open[0].Text);
                TestEnvironment.Answer(DialogResult.Yes);
                // Answering Yes writes 30 to the simulated device.
                Assert.Equal(30, device.Address);
            }
        }

        [Fact]
        public void ViewMenuGroupsAreEditedSavedAndShownInTheScheduleEditor()
        {
            TestEnvironment.Load();
            Form window;
            IntegratedPSViewArcitec desktop = TestEnvironment.ShowDesktop(out window);
            using (window)
            {
                ArcitecViewServiceFunctions view = OpenService(desktop, 2);
                // Button 2 on tab 2 opens the view group editor, which starts with no groups after
                // a fresh Load.
                TestEnvironment.Find<TpsButton>(view)[2].PerformClick();
                ViewDataMaskingMenuOptions masking = TestEnvironment.Find<ViewDataMaskingMenuOptions>(view)[0];
                TpsListView groups = TestEnvironment.Find<TpsListView>(masking)[0];
                Assert.Equal(0, groups.Items.Count);

                // New: the alpha pad proposes a name; an empty name is refused.
                masking.Menu.MenuItems[0].PerformClick();
                // The same AlphaPad instance is used for every name below: New and Rename show it
                // again instead of creating a new one.
                AlphaPad pad = TestEnvironment.Find<AlphaPad>(masking)[0];
                Assert.Equal("View 1", pad.SelectedText);
                pad.SelectedText = "";
                pad.ActionItem.PerformClick();
                // An empty name keeps the pad open, so no group is added.
                Assert.NotNull(pad.Parent);
                pad.SelectedText = "Weld";
                pad.ActionItem.PerformClick();
                masking.Menu.MenuItems[0].PerformClick();
                // After one group named "Weld", the next proposal is "View 2"; the proposal does
                // not depend on the earlier group's name.
                Assert.Equal("View 2", pad.SelectedText);
                pad.ActionItem.PerformClick();
                // Groups are listed in the order they were created.
                Assert.Equal(new[] { "Weld", "View 2" }, Texts(groups));

                // Edit: the numeric parameters, the group's visible ones checked; a tap checks one, Cancel undoes it.
                groups.Tap(0);
                // Menu item 1 edits the selected group, here "Weld" from Tap(0).
                masking.Menu.MenuItems[1].PerformClick();
                ViewMenuOptionsAttributeList attributes = TestEnvironment.Find<ViewMenuOptionsAttributeList>(masking)[0];
                TpsListView keys = TestEnvironment.Find<TpsListView>(attributes)[0];
                Assert.Equal("Voltage", keys.Items[0].Text);
                // The list holds 14 parameters; the first two, ticked below, are saved as keys 20
                // and 21.
                Assert.Equal(14, keys.Items.Count);
                keys.Tap(0);
                keys.Tap(1);
                // Accepting keeps the ticks in the group; reopening at the next step shows Voltage
                // and the second key ticked and the third one clear.
                attributes.ActionItem.PerformClick();
                masking.Menu.MenuItems[1].PerformClick();
                Assert.Equal(new[] { true, true, false }, new[] { keys.Items[0].Checked, keys.Items[1].Checked, keys.Items[2].Checked });
                keys.Tap(1);
                // Cancel drops the untick of the second key, which the saved keys "20" and "21"
                // confirm further down.
                attributes.CancelItem.PerformClick();

                // Down, Up, Rename and Delete from the context menu of the group held.
                masking.Menu.MenuItems[3].PerformClick();
                Assert.Equal(new[] { "View 2", "Weld" }, Texts(groups));
                masking.Menu.MenuItems[2].PerformClick();
                Assert.Equal(new[] { "Weld", "View 2" }, Texts(groups));
                // View 2 is selected while Weld is held, so Rename (context item 2) acts on the
                // held group, not the selected one.
                groups.Tap(1);
                groups.Hold(0);
                groups.ContextMenu.MenuItems[2].PerformClick();
                pad.SelectedText = "Main";
                pad.ActionItem.PerformClick();
                Assert.Equal(new[] { "Main", "View 2" }, Texts(groups));
                groups.Tap(1);
                groups.Hold(1);
                Assert.Null(attributes.Parent); // a hold on the selected group does not open it
                // Context item 0 deletes the held group, View 2, leaving only Main.
                groups.ContextMenu.MenuItems[0].PerformClick();
                Assert.Equal(new[] { "Main" }, Texts(groups));
                // Accepting the view writes the settings file, which Saved then reads back.
                masking.ActionItem.PerformClick();
                Assert.Equal(new[] { "Main" }, Saved("//ViewGroup/@name"));
                Assert.Equal(new[] { "20", "21" }, Saved("//ViewGroup/Key"));

                // Cancel drops the changes: the settings are loaded again from the file.
                TestEnvironment.Find<TpsButton>(view)[2].PerformClick();
                masking.Menu.MenuItems[0].PerformClick();
                pad.ActionItem.PerformClick();
                Assert.Equal(2, groups.Items.Count);
                masking.CancelItem.PerformClick();
                TestEnvironment.Find<TpsButton>(view)[2].PerformClick();
                Assert.Equal(new[] { "Main" }, Texts(groups));
                masking.CancelItem.PerformClick();
            }

            // After a restart the next handler loads the file: the schedule editor's View menu is the group.
            Controller.Load(Path.Combine(TestEnvironment.Folder, "controller.xml"));
            desktop = TestEnvironment.ShowDesktop(out window);
            using (window)
            {
                ArcitecViewDataModifier editor = OpenEditor(desktop);
                // The View menu is the last item of the editor's menu, and it holds one entry for
                // each saved group.
                MenuItem viewMenu = editor.Menu.MenuItems[editor.Menu.MenuItems.Count - 1];
                Assert.Equal("View", viewMenu.Text);
                Assert.Equal(new[] { "Main" }, MenuTexts(viewMenu));
                Assert.True(viewMenu.MenuItems[0].Checked);
                // Only the group's parameters, keys 20 and 21, are listed in the editor.
                Assert.Equal(new[] { "Voltage", "Wire feed speed" }, Texts(TestEnvironment.Find<TpsListView>(editor)[0]));
            }
        }

        [Fact]
        public void SpecialPropertiesShowOrHideTheEditorsDropDowns()
        {
            TestEnvironment.Load();
            Form window;
            IntegratedPSViewArcitec desktop = TestEnvironment.ShowDesktop(out window);
            using (window)
            {
                ArcitecViewServiceFunctions view = OpenService(desktop, 2);
                // Button 3 on tab 2 opens the special properties, both ticked after a fresh Load.
                TestEnvironment.Find<TpsButton>(view)[3].PerformClick();
                ViewSpecialAttributeList special = TestEnvironment.Find<ViewSpecialAttributeList>(view)[0];
                TpsListView list = TestEnvironment.Find<TpsListView>(special)[0];
                Assert.Equal(new[] { "Creep start", "Hot start" }, Texts(list));
                Assert.True(list.Items[0].Checked && list.Items[1].Checked);
                // Unticking Hot start is saved as "False" in the second Info setting, in list
                // order.
                list.Tap(1);
                special.ActionItem.PerformClick();
                Assert.Equal(new[] { "True", "False" }, Saved("//Setting[@kind='Info']/@value"));
                // Closing the service view and processing events before the editor is opened from
                // the schedules view.
                view.ActionItem.PerformClick();
                Application.DoEvents();

                // Schedule 10 has hot start on: the editor hides the hot start drop-down and turns it off.
                Assert.Equal(2, PowerSourceSimulator.For("AW_PS1").ScheduleValue(10, 1, 7));
                ArcitecViewDataModifier editor = OpenEditor(desktop, 3);
                Assert.Contains("10", editor.Text);
                List<TpsCtrlDropDownMenu> dropDowns = TestEnvironment.Find<TpsCtrlDropDownMenu>(editor);
                Assert.True(dropDowns[1].Visible);
                Assert.False(dropDowns[2].Visible);
                // Opening the schedule leaves 1 in the working data where schedule 10 held 2.
                Assert.Equal(1, PowerSourceSimulator.For("AW_PS1").WorkingValue(1, 7));
            }
        }

        [Fact]
        public void TuningAttributesAreWhatTheTuningPluginOffers()
        {
            TestEnvironment.Load();
            Form window;
            IntegratedPSViewArcitec desktop = TestEnvironment.ShowDesktop(out window);
            using (window)
            {
                ArcitecViewServiceFunctions view = OpenService(desktop, 2);
                // Button 4 on tab 2 opens the tuning list with five parameters.
                TestEnvironment.Find<TpsButton>(view)[4].PerformClick();
                ViewTuningAttributeList tuning = TestEnvironment.Find<ViewTuningAttributeList>(view)[0];
                TpsListView list = TestEnvironment.Find<TpsListView>(tuning)[0];
                Assert.Equal(new[] { "Voltage", "Wire feed speed", "Arc dynamics", "Pulse current", "Base current" }, Texts(list));
                list.Tap(0);
                list.Tap(2);
                tuning.ActionItem.PerformClick();
                // Ticking list positions 0 and 2 saves the keys 20 and 29.
                Assert.Equal(new[] { "20", "29" }, Saved("//TuningKey"));
                // A plugin made after the save offers the same two keys as variable names.
                using (ITune plugin = desktop.CreateTuningPlugin())
                {
                    Assert.Equal(new[] { "20", "29" }, System.Array.ConvertAll(plugin.QueryVariables(), v => v.Name));
                }
            }
        }

        /// <summary>The texts that the XPath selects in the saved settings file.</summary>
        private static string[] Saved(string xpath)
        {
            // The file is loaded again on each call, so the result reflects the latest write; an
            // XPath with no match gives an empty array.
            XmlDocument doc = new XmlDocument();
            doc.Load(TestEnvironment.Disk(ApplicationSettingsHandler.FileName));
            List<string> texts = new List<string>();
            foreach (XmlNode node in doc.SelectNodes(xpath))
            {
                // For an attribute node InnerText is its value, so "//ViewGroup/@name" yields the
                // group names.
                texts.Add(node.InnerText);
            }
            return texts.ToArray();
        }

        /// <summary>
        /// Reads only the direct subitems of the menu, not deeper levels.
        /// </summary>
        private static string[] MenuTexts(MenuItem menu)
        {
            List<string> texts = new List<string>();
            for (int i = 0; i < menu.MenuItems.Count; i++)
            {
                texts.Add(menu.MenuItems[i].Text);
            }
            return texts.ToArray();
        }

        /// <summary>
        /// Takes the Windows Forms base type so the Tps list views found in these tests can be
        /// passed in.
        /// </summary>
        private static string[] Texts(System.Windows.Forms.ListView list)
        {
            List<string> texts = new List<string>();
            foreach (System.Windows.Forms.ListViewItem item in list.Items)
            {
                texts.Add(item.Text);
            }
            return texts.ToArray();
        }
    }
}

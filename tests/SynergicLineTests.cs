/*
 * Exercises the synergic line editor against a simulated power source on I/O unit AW_PS1. The
 * editor builds its graph and its material, gas and wire-size choices from point schedules 96 to
 * 99. The tests cover creating and replacing user lines, listing and deleting them, and saving and
 * opening .syl files. Each scenario reloads the environment, often passing TestEnvironment.Load a
 * function that rewrites the loaded data text with string replacements, then opens a fresh editor
 * in a new window. Menu items are found by their text through Item, which walks the whole menu
 * tree, and message boxes are read and dismissed with TestEnvironment.Answer, whose return value
 * is the message text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DRAVEVIO.Robotics.AW.DeviceNet;
using DRAVEVIO.Robotics.AW.PowerSources;
using DRAVEVIO.Robotics.AW.PowerSources.Arcitec;
using DRAVEVIO.Robotics.AW.PowerSources.Arcitec.Device;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;
using ComboBox = DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox;
using ListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;

namespace Arcitec.Tests
{
    /// <summary>The synergic line editor from the desktop's Synergic lines button.</summary>
    public class SynergicLineTests
    {
        /// <summary>
        /// Looks the simulator up on each access instead of holding one instance across the several
        /// Load calls in a test.
        /// </summary>
        private static PowerSourceSimulator Device
        {
            get { return PowerSourceSimulator.For("AW_PS1"); }
        }

        /// <summary>The desktop in a window, its Synergic lines button clicked; returns the editor.</summary>
        private static GTPUMasterDialog OpenEditor(out Form window)
        {
            // Desktop button index 1 opens the editor; IsType fails the test if another view
            // opens.
            GTPUMasterDialog editor = TestEnvironment.OpenFromDesktop(TestEnvironment.ShowDesktop(out window), 1);
            Assert.IsType<ArcitecViewSynergicLineEditor>(editor);
            return editor;
        }

        /// <summary>The material, gas and wire-size choices.</summary>
        private static List<ComboBox> Choices(Control editor)
        {
            return TestEnvironment.Find<ComboBox>(editor);
        }

        /// <summary>
        /// Returns the first item with that text in depth-first order; an unknown text throws,
        /// naming the text, and so fails the test.
        /// </summary>
        private static MenuItem Item(GTPUMasterDialog view, string text)
        {
            foreach (MenuItem item in Flatten(view.Menu.MenuItems))
            {
                if (item.Text == text) return item;
            }
            throw new ArgumentException(text);
        }

        /// <summary>
        /// Pre-order walk: each item is yielded before its own subitems, at any depth.
        /// </summary>
        private static IEnumerable<MenuItem> Flatten(MenuItemCollection items)
        {
            for (int i = 0; i < items.Count; i++)
            {
                yield return items[i];
                foreach (MenuItem sub in Flatten(items[i].MenuItems)) yield return sub;
            }
        }

        private static GraphCtrl Graph(Control editor)
        {
            return TestEnvironment.Find<GraphCtrl>(editor)[0];
        }

        private static List<string> Texts(ComboBox box)
        {
            // Compares the items by their ToString text, as the combo shows them.
            return box.Items.Cast<object>().Select(o => o.ToString()).ToList();
        }

        [Fact]
        public void EditorShowsTheMethodPointsAndChoicesOfTheLineInSchedules96To99()
        {
            TestEnvironment.Load();
            Form window;
            GTPUMasterDialog editor = OpenEditor(out window);
            using (window)
            {
                // With all four point schedules present, opening shows no message.
                Assert.Empty(GTPUMessageBox.Open);
                List<string> labels = TestEnvironment.Find<Label>(editor).ConvertAll(l => l.Text);
                Assert.Contains("Short/spray arc", labels);
                GraphCtrl graph = Graph(editor);
                // x: wire feed speed (m/min), y: voltage (V) of schedules 96..99.
                Assert.Equal(new[] { 3.0f, 6.0f, 10.0f, 15.0f }, graph.Points.Cast<PointF>().Select(p => p.X));
                Assert.Equal(new[] { 16.0f, 19.0f, 24.0f, 29.0f }, graph.Points.Cast<PointF>().Select(p => p.Y));
                Assert.Equal("Wire feed speed", graph.AxesX.Text);
                Assert.Equal("Voltage", graph.AxesY.Text);
                List<ComboBox> choices = Choices(editor);
                Assert.Equal(new[] { "Fe", "CrNi", "AlMg", "AlSi", "User material 1", "User material 2" }, Texts(choices[0]));
                Assert.Equal(new[] { "Ar+CO2", "CO2", "Ar", "User gas 1", "User gas 2" }, Texts(choices[1]));
                Assert.Equal(new[] { "0.8 mm", "1.0 mm", "1.2 mm", "1.6 mm", "User wire size 1", "User wire size 2" }, Texts(choices[2]));
                // All three choices are enabled while the line's points are complete.
                Assert.True(choices.All(c => c.Enabled));
            }

            // A two-point method (Pulse) in schedule 96 reads only 96 and 97.
            TestEnvironment.Load(null, p => p.Replace("<Instance>4=2 20=160", "<Instance>1=2 4=2 20=160").Replace("<Schedule number=\"99\">", "<Schedule number=\"95\">"));
            editor = OpenEditor(out window);
            using (window)
            {
                Assert.Empty(GTPUMessageBox.Open);
                Assert.Contains("Pulse", TestEnvironment.Find<Label>(editor).ConvertAll(l => l.Text));
                Assert.Equal(new[] { 3.0f, 6.0f }, Graph(editor).Points.Cast<PointF>().Select(p => p.X));
            }

            // A missing point schedule: its message, no choices.
            TestEnvironment.Load(null, p => p.Replace("<Schedule number=\"98\">", "<Schedule number=\"95\">"));
            editor = OpenEditor(out window);
            using (window)
            {
                Assert.Equal("Schedule 98 is missing. It holds a point of the synergic line.", TestEnvironment.Answer(DialogResult.OK));
                Assert.True(Choices(editor).All(c => !c.Enabled));
                Assert.False(Item(editor, "Create line").Enabled);
                Assert.False(Item(editor, "Save as...").Enabled);
            }

            // The link lost before the editor opens: its message.
            TestEnvironment.Load();
            IntegratedPSViewArcitec desktop = TestEnvironment.ShowDesktop(out window);
            using (window)
            {
                // The unit is stopped after the desktop is shown; the button is clicked directly
                // because no editor opens for OpenEditor's type check.
                VirtualController.Current.FindIoUnit("AW_PS1").Running = false;
                TestEnvironment.Find<TpsCtrlPicButtonEx>(desktop)[1].PerformClick();
                Assert.Equal("Communication with the power source on I/O unit AW_PS1 is lost.", TestEnvironment.Answer(DialogResult.OK));
            }
        }

        [Fact]
        public void CreateMakesAUserLineForAUserDefinedChoiceAndShowsTheDevicesAnswer()
        {
            TestEnvironment.Load();
            Form window;
            GTPUMasterDialog editor = OpenEditor(out window);
            using (window)
            {
                MenuItem create = Item(editor, "Create line");
                List<ComboBox> choices = Choices(editor);
                // Create is disabled while every choice is a built-in entry and becomes enabled
                // when any one is user-defined.
                Assert.False(create.Enabled);
                choices[0].SelectedIndex = 5; // User material 2
                Assert.True(create.Enabled);
                choices[0].SelectedIndex = 1;
                Assert.False(create.Enabled);
                choices[2].SelectedIndex = 4; // User wire size 1
                Assert.True(create.Enabled);
                create.PerformClick();
                Assert.Equal("The synergic line is created.", TestEnvironment.Answer(DialogResult.OK));
                // Traced from the choices: User material 2 (combo index 5) gives Material 2 and
                // User wire size 1 (index 4) gives WireSize 5 on the device.
                Assert.Contains(Device.Lines, l => l.User && l.Method == 1 && l.Material == 2 && l.Gas == 1 && l.WireSize == 5);
                // Kept so the replace below can be shown not to add a line.
                int lines = Device.Lines.Count;

                // It exists: Yes replaces it (delete, then create).
                create.PerformClick();
                // Yes deletes the existing line and creates it again, so the count stays the same.
                Assert.Equal("The synergic line already exists. Replace it?", TestEnvironment.Answer(DialogResult.Yes));
                Assert.Equal("The synergic line is created.", TestEnvironment.Answer(DialogResult.OK));
                Assert.Equal(lines, Device.Lines.Count);
                Assert.Contains(Device.Lines, l => l.User && l.Material == 2 && l.WireSize == 5);
                // No leaves the device unchanged.
                create.PerformClick();
                TestEnvironment.Answer(DialogResult.No);
                Assert.Equal(lines, Device.Lines.Count);
            }

            // The device loses schedule 99 while the view is open: the points are missing.
            TestEnvironment.Load();
            editor = OpenEditor(out window);
            using (window)
            using (ArcitecManager other = new ArcitecManager())
            {
                other.Open("AW_PS1");
                other.DeleteSchedule(99);
                // Combo index 3 is User gas 1, which enables Create.
                Choices(editor)[1].SelectedIndex = 3;
                Item(editor, "Create line").PerformClick();
                Assert.Equal("The points of the line are missing. Store them in schedules 96 to 99 first.", TestEnvironment.Answer(DialogResult.OK));
            }

            // Replacing the line that the working data uses: the device refuses the delete.
            TestEnvironment.Load(null, p => p.Replace("position=\"1\" values=\"lines\" default=\"1\"", "position=\"1\" values=\"lines\" default=\"5\"")
                .Replace("position=\"3\" values=\"lines\" default=\"1\"", "position=\"3\" values=\"lines\" default=\"2\""));
            editor = OpenEditor(out window);
            using (window)
            {
                Choices(editor)[0].SelectedIndex = 4;
                Choices(editor)[2].SelectedIndex = 1;
                Item(editor, "Create line").PerformClick();
                TestEnvironment.Answer(DialogResult.Yes);
                // Yes is answered to the replace question, but the delete fails and the line with
                // Material 5 remains on the device.
                Assert.Equal("The existing synergic line could not be replaced.", TestEnvironment.Answer(DialogResult.OK));
                Assert.Contains(Device.Lines, l => l.User && l.Material == 5);
            }

            // Too many user lines: the one of the data file is all the device takes.
            TestEnvironment.Load(null, p => p.Replace("maxUserLines=\"5\"", "maxUserLines=\"1\""));
            editor = OpenEditor(out window);
            using (window)
            {
                Choices(editor)[1].SelectedIndex = 3;
                Item(editor, "Create line").PerformClick();
                Assert.Equal("No more user-defined lines can be created.", TestEnvironment.Answer(DialogResult.OK));
            }

            // Points whose wire feed speed does not rise: out of range.
            TestEnvironment.Load(null, p => p.Replace("20=290 21=150", "20=290 21=90"));
            editor = OpenEditor(out window);
            using (window)
            {
                Choices(editor)[1].SelectedIndex = 3;
                Item(editor, "Create line").PerformClick();
                Assert.Equal("The line cannot be calculated: its points are out of range.", TestEnvironment.Answer(DialogResult.OK));
                // Only the user line from the data file remains; nothing was created.
                Assert.Equal(1, Device.Lines.Count(l => l.User));
            }
        }

        [Fact]
        public void UserDefinedLinesListsTheDevicesUserLinesAndDeletesOne()
        {
            // Working data: Controlled short arc, Stainless steel, CO2, user wire size 2, a user line; one user line per method.
            TestEnvironment.Load(null, p => p
                .Replace("position=\"0\" values=\"1-3\" default=\"1\"", "position=\"0\" values=\"1-3\" default=\"3\"")
                .Replace("position=\"1\" values=\"lines\" default=\"1\"", "position=\"1\" values=\"lines\" default=\"2\"")
                .Replace("position=\"2\" values=\"lines\" default=\"1\"", "position=\"2\" values=\"lines\" default=\"2\"")
                .Replace("position=\"3\" values=\"lines\" default=\"1\"", "position=\"3\" values=\"lines\" default=\"6\"")
                .Replace("<!-- User lines. -->", "<Line method=\"2\" material=\"1\" gas=\"4\" wireSize=\"3\" user=\"true\" />"
                    + "<Line method=\"3\" material=\"2\" gas=\"2\" wireSize=\"6\" user=\"true\" />"));
            Form window;
            GTPUMasterDialog editor = OpenEditor(out window);
            using (window)
            {
                Item(editor, "User-defined lines").PerformClick();
                Application.DoEvents();
                // The lines view is opened on top of the editor as its first child control.
                GTPUMasterDialog linesView = (GTPUMasterDialog)editor.Controls[0];
                Assert.IsType<ViewUserDefinedLines>(linesView);
                ListView list = TestEnvironment.Find<ListView>(linesView)[0];
                // Each row becomes its columns joined with " | ": method, material, gas, wire
                // size.
                List<string> rows = list.Items.Cast<System.Windows.Forms.ListViewItem>()
                    .Select(i => string.Join(" | ", i.SubItems.Cast<System.Windows.Forms.ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToList();
                Assert.Equal(new[] { "Controlled short arc | Stainless steel | CO2 | User wire size 2", "Pulse | Mild steel | User gas 1 | 1.2 mm",
                    "Short/spray arc | User material 1 | Ar+CO2 | 1.0 mm" }, rows.OrderBy(r => r));
                // Record 1 of the working data holds the four defaults set above at keys 1 to 4.
                Assert.Equal(new[] { 3, 2, 2, 6 }, new[] { 1, 2, 3, 4 }.Select(id => Device.WorkingValue(1, id)));

                MenuItem delete = Item(linesView, "Delete");
                // Delete stays disabled until a row is selected.
                Assert.False(delete.Enabled);
                int pulse = rows.IndexOf("Pulse | Mild steel | User gas 1 | 1.2 mm");
                list.Tap(pulse);
                Assert.True(delete.Enabled);
                delete.PerformClick();
                Assert.Equal("Delete the selected user-defined synergic line?", TestEnvironment.Answer(DialogResult.Yes));
                // After Yes no further message appears, and the Pulse line is gone from the
                // device.
                Assert.Empty(GTPUMessageBox.Open);
                Assert.DoesNotContain(Device.Lines, l => l.Method == 2 && l.Gas == 4);
                Assert.Equal(2, list.Items.Count);
                // Deleting clears the selection, which disables Delete again.
                Assert.False(delete.Enabled);

                // The line that the working data uses stays.
                list.Tap(list.Items.Cast<System.Windows.Forms.ListViewItem>().ToList().FindIndex(i => i.Text == "Controlled short arc"));
                delete.PerformClick();
                TestEnvironment.Answer(DialogResult.Yes);
                // The question is answered Yes, then the refusal message appears and the row and
                // the device line stay.
                Assert.Equal("The line is in use by the current settings and cannot be deleted.", TestEnvironment.Answer(DialogResult.OK));
                Assert.Equal(2, list.Items.Count);
                Assert.Contains(Device.Lines, l => l.Method == 3 && l.WireSize == 6);
            }
        }

        /// <summary>A point schedule of the Pulse method: schedule 96's bytes with method 2, voltage and wire feed speed (raw).</summary>
        private static byte[] PulsePoint(int voltage, int wireFeedSpeed)
        {
            // Cloned so the device's own schedule 96 array is not changed.
            byte[] data = (byte[])Device.Schedules[96].Clone();
            data[2] = 2;
            // Two-byte values are written at offsets 10 and 12; the rest of schedule 96 is kept.
            BitConverter.GetBytes((ushort)voltage).CopyTo(data, 2 + 8);
            BitConverter.GetBytes((ushort)wireFeedSpeed).CopyTo(data, 2 + 10);
            return data;
        }

        [Fact]
        public void SaveAsWritesTheLineToASylFileAndOpenWritesItsPointsBack()
        {
            TestEnvironment.Load();
            // The expected default file name is built from today's date in yyMMdd form.
            string name = "/HOME/synergic_line_" + DateTime.Now.ToString("yyMMdd") + ".syl";
            Dictionary<int, byte[]> points;
            Form window;
            GTPUMasterDialog editor = OpenEditor(out window);
            using (window)
            {
                List<ComboBox> choices = Choices(editor);
                // Selects User material 2, User gas 1 and User wire size 1.
                choices[0].SelectedIndex = 5;
                choices[1].SelectedIndex = 3;
                choices[2].SelectedIndex = 4;
                Item(editor, "Save as...").PerformClick();
                GTPUSaveFileDialog save = (GTPUSaveFileDialog)editor.Controls[0];
                // The dialog shows the default name with the "HOME:" prefix; accepting it closes
                // the dialog.
                Assert.Equal("HOME:" + name, save.FileName);
                save.ActionItem.PerformClick();
                Assert.Null(save.Parent);
                // A snapshot of the device's points, compared with the file here and with the
                // device after the last Open.
                points = Enumerable.Range(96, 4).ToDictionary(n => n, n => Device.Schedules[n]);
                XmlDocument file = new XmlDocument();
                file.Load(TestEnvironment.Disk(name));
                XmlNode line = file.SelectSingleNode("/SynergicLines/SynergicLineData");
                Assert.Contains("Method:    (01)", line.PreviousSibling.Value);
                // The file indexes are one above the combo indexes: material 5 gives 6, gas 3
                // gives 4 and wire size 4 gives 5.
                Assert.Equal(new[] { "1", "6", "4", "5" }, new[] { "MethodIndex", "MaterialIndex", "GasIndex", "WireSizeIndex" }.Select(n => line[n].InnerText));
                // Data96 to Data99 hold the four schedules in Base64.
                Assert.Equal(points, points.ToDictionary(p => p.Key, p => Convert.FromBase64String(line["Data" + p.Key].InnerText)));

                // Open a Pulse line (Mild steel, CO2, 1.2 mm): after Yes its two points replace 96 and 97.
                byte[] point96 = PulsePoint(170, 50), point97 = PulsePoint(250, 120);
                // Kept to show that opening a two-point line leaves schedule 98 unchanged.
                byte[] point98 = Device.Schedules[98];
                // A two-point Pulse file with method 2 and indexes 1, 2 and 3, which show as Fe,
                // CO2 and 1.2 mm.
                File.WriteAllText(TestEnvironment.Disk("/HOME/pulse.syl"), "<SynergicLines>\n <SynergicLineData>\n  <MethodIndex>2</MethodIndex>\n"
                    + "  <MaterialIndex>1</MaterialIndex>\n  <GasIndex>2</GasIndex>\n  <WireSizeIndex>3</WireSizeIndex>\n  <Data96>"
                    + Convert.ToBase64String(point96) + "</Data96>\n  <Data97>" + Convert.ToBase64String(point97) + "</Data97>\n </SynergicLineData>\n</SynergicLines>\n");
                Item(editor, "Open...").PerformClick();
                GTPUOpenFileDialog open = (GTPUOpenFileDialog)editor.Controls[0];
                open.FileName = "HOME:/HOME/pulse.syl";
                open.ActionItem.PerformClick();
                // The replace question is asked because schedules 96 to 99 exist on the device.
                Assert.Equal("Schedules 96 to 99 already exist. Replace them?", TestEnvironment.Answer(DialogResult.Yes));
                Assert.Null(open.Parent);
                Assert.Equal(point96, Device.Schedules[96]);
                Assert.Equal(point97, Device.Schedules[97]);
                Assert.Equal(point98, Device.Schedules[98]);
                Assert.Contains("Pulse", TestEnvironment.Find<Label>(editor).ConvertAll(l => l.Text));
                // The raw wire feed speeds 50 and 120 appear on the graph as 5.0 and 12.0.
                Assert.Equal(new[] { 5.0f, 12.0f }, Graph(editor).Points.Cast<PointF>().Select(p => p.X));
                Assert.Equal(new[] { "Fe", "CO2", "1.2 mm" }, choices.Select(c => c.Text));
                Assert.Contains("Mild steel", TestEnvironment.Find<Label>(editor).ConvertAll(l => l.Text));

                // Save As of the two-point line writes its two points only.
                Item(editor, "Save as...").PerformClick();
                save = (GTPUSaveFileDialog)editor.Controls[0];
                save.FileName = "HOME:/HOME/pulse2.syl";
                save.ActionItem.PerformClick();
                file.Load(TestEnvironment.Disk("/HOME/pulse2.syl"));
                line = file.SelectSingleNode("/SynergicLines/SynergicLineData");
                Assert.Equal(point97, Convert.FromBase64String(line["Data97"].InnerText));
                // Only the two points of the line are written, so Data98 is absent.
                Assert.Null(line["Data98"]);

                // A file that is not a synergic line file.
                File.WriteAllText(TestEnvironment.Disk("/HOME/notes.syl"), "not a synergic line");
                // The earlier open dialog reference is used again: the editor shows the same
                // dialog instance for a second Open.
                Item(editor, "Open...").PerformClick();
                open.FileName = "HOME:/HOME/notes.syl";
                open.ActionItem.PerformClick();
                // The replace question is answered Yes before the file is read; the failure
                // message then leaves the dialog open on the editor and schedule 96 unchanged.
                TestEnvironment.Answer(DialogResult.Yes);
                Assert.Equal("The synergic line file could not be opened.", TestEnvironment.Answer(DialogResult.OK));
                Assert.Same(editor, open.Parent);
                Assert.Equal(point96, Device.Schedules[96]);
                open.CancelItem.PerformClick();
                Assert.Null(open.Parent);
            }

            // A device without point schedules: the saved file opens without a question and sets its line.
            string saved = File.ReadAllText(TestEnvironment.Disk(name));
            // Every schedule numbered from 90 is renumbered to the 80s, so the device has no point
            // schedules at all.
            TestEnvironment.Load(null, p => p.Replace("<Schedule number=\"9", "<Schedule number=\"8"));
            File.WriteAllText(TestEnvironment.Disk("/HOME/line.syl"), saved);
            editor = OpenEditor(out window);
            using (window)
            {
                Assert.Equal("Schedule 96 is missing. It holds a point of the synergic line.", TestEnvironment.Answer(DialogResult.OK));
                Item(editor, "Open...").PerformClick();
                GTPUOpenFileDialog open = (GTPUOpenFileDialog)editor.Controls[0];
                open.FileName = "HOME:/HOME/line.syl";
                open.ActionItem.PerformClick();
                // With no point schedules to overwrite there is no question; the dialog closes and
                // schedules 96 to 99 are written.
                Assert.Empty(GTPUMessageBox.Open);
                Assert.Null(open.Parent);
                Assert.Equal(points, Device.Schedules.Where(s => s.Key >= 96));
                // The choices are set from the file's indexes, and Create is enabled because they
                // are user-defined entries.
                Assert.Equal(new[] { "User material 2", "User gas 1", "User wire size 1" }, Choices(editor).Select(c => c.Text));
                Assert.True(Item(editor, "Create line").Enabled);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DRAVEVIO.Robotics.AW.PowerSources;
using DRAVEVIO.Robotics.AW.PowerSources.Arcitec;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Arcitec.Tests
{
    /// <summary>Loads the virtual controller and its power source afresh from copies of the stubs' data.</summary>
    static class TestEnvironment
    {
        public static string Folder { get; private set; }

        public static string Load()
        {
            return Load(null, null);
        }

        /// <summary>Loads copies of controller.xml and powersource.xml, each first changed by its edit when given.</summary>
        public static string Load(Func<string, string> editController, Func<string, string> editPowerSource)
        {
            Directory.CreateDirectory("/temp");
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            Folder = Path.Combine(Path.GetTempPath(), "arcitec-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Copy(Path.Combine(baseDir, "controller.xml"), Path.Combine(Folder, "controller.xml"), editController);
            Copy(Path.Combine(baseDir, "powersource.xml"), Path.Combine(Folder, "powersource.xml"), editPowerSource);
            Controller.Load(Path.Combine(Folder, "controller.xml"));
            return Folder;
        }

        /// <summary>The local path of a file on the controller's disk.</summary>
        public static string Disk(string controllerPath)
        {
            return VirtualController.Current.LocalPath(controllerPath);
        }

        /// <summary>Shows the view in a 640x390 window, as the host does.</summary>
        public static Form Show(Control view)
        {
            Form window = new Form();
            window.ClientSize = new Size(640, 390);
            view.Dock = DockStyle.Fill;
            view.Parent = window;
            window.Show();
            Application.DoEvents();
            return window;
        }

        /// <summary>The desktop as the host starts it: IsCompatible recorded as the weld system's IoState, shown, activated.</summary>
        public static IntegratedPSViewArcitec ShowDesktop(out Form window)
        {
            WeldSystem weldSystem = new Process().ActiveWeldSystem;
            IntegratedPSViewArcitec desktop = new IntegratedPSViewArcitec();
            weldSystem.IoState = desktop.IsCompatible(weldSystem.Definition);
            window = Show(desktop);
            desktop.Activate();
            return desktop;
        }

        /// <summary>Clicks the desktop's picture button and gives the view it shows over the desktop.</summary>
        public static GTPUMasterDialog OpenFromDesktop(IntegratedPSViewArcitec desktop, int button)
        {
            Find<TpsCtrlPicButtonEx>(desktop)[button].PerformClick();
            Application.DoEvents();
            return (GTPUMasterDialog)desktop.Controls[0];
        }

        /// <summary>Clicks the answer on the one message box shown and gives its text.</summary>
        public static string Answer(DialogResult answer)
        {
            GTPUMessageBox box = Assert.Single(GTPUMessageBox.Open);
            box.Click(answer);
            Application.DoEvents();
            return box.Text;
        }

        /// <summary>Every control of type T under the root, in the order they were added.</summary>
        public static List<T> Find<T>(Control root) where T : Control
        {
            List<T> found = new List<T>();
            foreach (Control child in root.Controls)
            {
                if (child is T)
                {
                    found.Add((T)child);
                }
                found.AddRange(Find<T>(child));
            }
            return found;
        }

        private static void Copy(string from, string to, Func<string, string> edit)
        {
            string text = File.ReadAllText(from);
            File.WriteAllText(to, edit == null ? text : edit(text));
        }
    }
}

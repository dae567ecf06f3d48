/*
 * The start: does the host's part for the plug-in. It loads the stand-in controller from the
 * stubs' data (controller.xml beside this program), creates IntegratedPSViewArcitec, asks it
 * IsCompatible for the active weld system, records the answer as that weld system's IoState,
 * puts the view in a 640x390 window, activates it and runs the message loop.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DRAVEVIO.Robotics.AW.PowerSources;
using DRAVEVIO.Robotics.AW.PowerSources.Arcitec;

namespace ArcitecStart
{
    static class Start
    {
        [STAThread]
        static void Main(string[] args)
        {
            Directory.CreateDirectory("/temp");
            WeldSystem weldSystem = new Process().ActiveWeldSystem;
            IntegratedPSViewArcitec view = new IntegratedPSViewArcitec();
            weldSystem.IoState = view.IsCompatible(weldSystem.Definition);

            Form window = new Form();
            window.ClientSize = new Size(640, 390);
            window.Text = "Arcitec - " + weldSystem.Definition.IoUnitName + " (" + weldSystem.IoState + ")";
            view.Dock = DockStyle.Fill;
            view.Parent = window;
            view.Activate();
            Application.Run(window);
        }
    }
}

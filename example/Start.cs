/*
 * The start: does the host's part for the plug-in. It loads the stand-in controller from the
 * stubs' data (controller.xml beside this program), creates IntegratedPSViewArcitec, asks it
 * IsCompatible for the active weld system, records the answer as that weld system's IoState,
 * puts the view in a 640x390 window, activates it and runs the message loop.
 * With the arguments "tune <value>" it runs the view's tuning plug-in instead, as the host's tuning
 * window does: query, start, new weld segment, read, write the value to the first variable, and
 * prints the variables, the value read back and the schedule's value in the power source; with no
 * tuning attributes chosen it says where to choose them and ends.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using DRAVEVIO.Robotics.AW.ArcWelding;
using DRAVEVIO.Robotics.AW.DeviceNet;
using DRAVEVIO.Robotics.AW.PowerSources;
using DRAVEVIO.Robotics.AW.PowerSources.Arcitec;
using DRAVEVIO.Robotics.AW.PowerSources.Arcitec.Device;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Processes.Arc;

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
            if (args.Length == 2 && args[0] == "tune")
            {
                Tune(view, weldSystem.Definition.IoUnitName, double.Parse(args[1], CultureInfo.InvariantCulture));
                return;
            }

            Form window = new Form();
            window.ClientSize = new Size(640, 390);
            window.Text = "Arcitec - " + weldSystem.Definition.IoUnitName + " (" + weldSystem.IoState + ")";
            view.Dock = DockStyle.Fill;
            view.Parent = window;
            view.Activate();
            Application.Run(window);
        }

        static void Tune(IntegratedPSViewArcitec view, string ioUnitName, double value)
        {
            using (ITune tune = view.CreateTuningPlugin())
            {
                TuningVariable[] variables = tune.QueryVariables();
                if (variables.Length == 0)
                {
                    Console.WriteLine("No tuning attributes are chosen. Choose them in the desktop under Service functions, Customize, Edit tuning parameters.");
                    return;
                }

                tune.Start();
                tune.NewWeldSegment();
                WeldData weldData = new WeldData();
                weldData.FillFromString(new Controller().Rapid.GetRapidData("InternalWeld_R").Value.ToString());
                int schedule = weldData.MainArc.Schedule;
                Console.WriteLine("Schedule {0} of the weld data:", schedule);
                foreach (TuningVariable v in variables)
                {
                    Console.WriteLine("  {0,-5} {1,-20} {2} {3}{4}", v.Name, v.NameToDisplay, v.Value, v.Unit, v.Enabled ? "" : " (disabled)");
                }

                TuningVariable first;
                tune.ReadVariable(variables[0].Name, out first);
                first.Value = value;
                tune.WriteVariable(first);
                tune.ReadVariable(first.Name, out first);
                Console.WriteLine("Wrote {0} to {1}, read back {2} {3}", value, first.NameToDisplay, first.Value, first.Unit);
                ArcitecManager manager = new ArcitecManager();
                manager.Open(ioUnitName);
                ArcitecDataInfo dataInfo = manager.GetDataInfo(first.Name);
                Console.WriteLine("Schedule {0} in the power source: attribute {1} = {2} (raw, resolution {3})", schedule, dataInfo.AttributeId,
                    PowerSourceSimulator.For(ioUnitName).ScheduleValue(schedule, 1, dataInfo.AttributeId), dataInfo.Resolution);
                tune.Stop();
            }
        }
    }
}

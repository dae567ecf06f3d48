/*
 * Covers the power source's desktop view. IsCompatible checks the configured I/O unit and passes
 * the controller's unit system on to the device. The four desktop buttons each open their own view
 * and return to the desktop when that view closes. Each part starts from a fresh
 * TestEnvironment.Load with its own configuration edits.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DRAVEVIO.Robotics.AW.PowerSources;
using DRAVEVIO.Robotics.AW.PowerSources.Arcitec;
using DRAVEVIO.Robotics.AW.DeviceNet;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;

namespace Arcitec.Tests
{
    public class DesktopTests
    {
        [Fact]
        public void IsCompatibleIdentifiesThePowerSourceAndSetsItsUnits()
        {
            TestEnvironment.Load(c => c.Replace("SI_UNITS", "US_UNITS"), null);
            WeldSystem weldSystem = new Process().ActiveWeldSystem;
            using (IntegratedPSViewArcitec view = new IntegratedPSViewArcitec())
            {
                Assert.Equal(IOState.Ok, view.IsCompatible(weldSystem.Definition));
            }
            Assert.Equal(1, PowerSourceSimulator.For("AW_PS1").MeasurementSystem);

            // Asked from another thread, the shown view checks on its own thread, once, and answers.
            TestEnvironment.Load(c => c.Replace("SI_UNITS", "US_UNITS"), null);
            IntegratedPSViewArcitec shown = new IntegratedPSViewArcitec();
            using (TestEnvironment.Show(shown))
            {
                IOState state = IOState.Error;
                // The worker calls IsCompatible on a view shown on this thread, so the check has
                // to wait until this thread pumps messages.
                System.Threading.Thread worker = new System.Threading.Thread(() => state = shown.IsCompatible(weldSystem.Definition));
                worker.Start();
                // After 300 ms the worker is still waiting and the device is untouched, which
                // shows the check does not run on the worker.
                Assert.False(worker.Join(300));
                Assert.Equal(0, PowerSourceSimulator.For("AW_PS1").MeasurementSystem);
                // Pumping messages lets the queued check run, and the loop ends as soon as the
                // worker returns.
                while (worker.IsAlive)
                {
                    Application.DoEvents();
                }
                Assert.Equal(IOState.Ok, state);
                Assert.Equal(1, PowerSourceSimulator.For("AW_PS1").MeasurementSystem);
            }

            // A different vendor id in the configuration makes the unit look like another device.
            TestEnvironment.Load(c => c.Replace("VendorId=\"4699\"", "VendorId=\"4700\""), null);
            using (IntegratedPSViewArcitec view = new IntegratedPSViewArcitec())
            {
                Assert.Equal(IOState.ApparentlyWrongUnitName, view.IsCompatible(new Process().ActiveWeldSystem.Definition));
            }
        }

        [Fact]
        public void DesktopButtonsOpenTheirViewsAndCloseBackToTheDesktop()
        {
            TestEnvironment.Load();
            Form window;
            IntegratedPSViewArcitec view = TestEnvironment.ShowDesktop(out window);
            using (window)
            {
                Assert.Equal("Arcitec", view.Text);
                List<TpsCtrlPicButtonEx> buttons = TestEnvironment.Find<TpsCtrlPicButtonEx>(view);
                Assert.Equal(4, buttons.Count);
                List<string> labels = TestEnvironment.Find<Label>(view).ConvertAll(l => l.Text);
                Assert.Subset(new HashSet<string>(labels), new HashSet<string> { "Schedules", "Synergic lines", "Service functions", "Backup and restore" });

                System.Type[] views = { typeof(ArcitecViewSchedMan), typeof(ArcitecViewSynergicLineEditor), typeof(ArcitecViewServiceFunctions), typeof(ArcitecViewBackupRestore) };
                for (int i = 0; i < 4; i++)
                {
                    Assert.True(buttons[i].Enabled);
                    // Button i opens the view of the i-th type in views.
                    GTPUMasterDialog shown = TestEnvironment.OpenFromDesktop(view, i);
                    Assert.IsType(views[i], shown);
                    // The view's action item closes it. DoEvents lets the close finish before the
                    // view is checked as removed and disposed.
                    shown.ActionItem.PerformClick();
                    Application.DoEvents();
                    Assert.Null(shown.Parent);
                    Assert.True(shown.IsDisposed);
                }
            }
        }
    }
}

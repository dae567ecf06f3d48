/*
 * Checks ArcitecManager against the simulated power source of unit AW_PS1. Each test calls Open,
 * which reloads the test data through TestEnvironment.Load, with each XML text optionally passed
 * through an edit function, then disposes the manager of any earlier Open and opens a new one.
 * Helpers resolve a key to its data info and turn results into short strings, such as the
 * comma-joined keys that a write reports as changed, so one Assert.Equal checks a whole list in
 * order. Device reads the simulator directly to see which raw values reached the device. xUnit
 * builds a new instance of this class for each test and calls Dispose after it.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using DRAVEVIO.Robotics.AW.DeviceNet;
using DRAVEVIO.Robotics.AW.PowerSources;
using DRAVEVIO.Robotics.AW.PowerSources.Arcitec;
using DRAVEVIO.Robotics.AW.PowerSources.Arcitec.Device;
using Xunit;
using Ret = DRAVEVIO.Robotics.AW.PowerSources.Arcitec.Device.ArcitecManager.CreateSynergicLineRetValue;
using DelRet = DRAVEVIO.Robotics.AW.PowerSources.Arcitec.Device.ArcitecManager.DeleteSynergicLineRetValue;

namespace Arcitec.Tests
{
    /// <summary>ArcitecManager on the simulated power source of IO unit AW_PS1 (stubs' controller.xml and powersource.xml).</summary>
    public class ArcitecManagerTests : IDisposable
    {
        private const string Unit = "AW_PS1";
        private ArcitecManager _manager;

        public ArcitecManagerTests()
        {
            // Sets the invariant culture so that any culture-dependent formatting or parsing on
            // this thread uses '.' decimals, as in asserted texts such as "19.5".
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        public void Dispose()
        {
            // Open also calls this, so a test that opens twice closes the first manager before
            // making the second; until Open replaces it, _manager still refers to the disposed
            // manager.
            if (_manager != null) _manager.Dispose();
        }

        /// <summary>
        /// Looked up again on every use; assertions read it to see the raw values stored on the
        /// device rather than what the manager reports.
        /// </summary>
        private static PowerSourceSimulator Device { get { return PowerSourceSimulator.For(Unit); } }

        /// <summary>Loads fresh data (each optionally edited) and opens the unit.</summary>
        private IOState Open(Func<string, string> editController = null, Func<string, string> editPowerSource = null)
        {
            // Load comes first so that the new manager opens against the fresh, possibly edited
            // data. Each edit function gets the whole XML text and returns the changed text, as
            // the Replace calls in the last test do.
            TestEnvironment.Load(editController, editPowerSource);
            Dispose();
            _manager = new ArcitecManager();
            // The state is returned rather than asserted, so that tests of failing opens can check
            // it; Opened asserts IOState.Ok instead.
            return _manager.Open(Unit);
        }

        private ArcitecManager Opened()
        {
            Assert.Equal(IOState.Ok, Open());
            return _manager;
        }

        /// <summary>
        /// Keys in list order; for example, a write that also moves the gas gives "1,3".
        /// </summary>
        private static string Keys(ArcitecDataInfoList list)
        {
            return string.Join(",", list.Cast<ArcitecDataInfo>().Select(d => d.Key));
        }

        /// <summary>
        /// The discrete values by index, for example "1,2,3".
        /// </summary>
        private static string Values(DataLimit limit)
        {
            return string.Join(",", Enumerable.Range(0, limit.Count).Select(i => limit[i]));
        }

        private string Read(string key) { return _manager.Read(_manager.GetDataInfo(key)); }
        private ArcitecDataInfoList Write(string key, string value) { return _manager.Write(_manager.GetDataInfo(key), value); }
        private DataLimit Limit(string key) { return _manager.GetLimit(_manager.GetDataInfo(key)); }

        /// <summary>
        /// A single schedule prints as its number and a pair as start-end, for example "3-4", all
        /// joined by spaces.
        /// </summary>
        private string Schedules()
        {
            return string.Join(" ", _manager.GetAvailableSchedules().Cast<ScheduleInformation>()
                .Select(s => s.StartNumber == s.EndNumber ? s.StartNumber.ToString() : s.StartNumber + "-" + s.EndNumber));
        }

        /// <summary>
        /// What restoring a schedule, activating an instance or switching the mode reports: every
        /// defined key.
        /// </summary>
        private const string AllKeys = "1,2,3,4,5,6,7,8,20,21,22,23,24,25,26,27,28,29,32,33,34,35";

        [Fact]
        public void UsedDataInfoFollowsTheDefinedAttributesAndTheRules()
        {
            ArcitecManager m = Opened();
            m.RestoreSchedule(1); // short arc, no crater fill, hot start off
            // Compared with schedule 1, schedule 2 adds keys 22-24 and 32-35, and schedule 10 adds
            // 26-28.
            Assert.Equal("1,2,3,4,5,6,7,8,20,21,25,29", Keys(m.UsedDataInfo));
            m.RestoreSchedule(2); // pulse with pulse crater fill
            Assert.Equal("1,2,3,4,5,6,7,8,20,21,22,23,24,25,29,32,33,34,35", Keys(m.UsedDataInfo));
            m.RestoreSchedule(10); // hot start on
            Assert.Equal("1,2,3,4,5,6,7,8,20,21,25,26,27,28,29", Keys(m.UsedDataInfo));
        }

        [Fact]
        public void WriteChangesTheDeviceAndListsTheSideEffects()
        {
            ArcitecManager m = Opened();
            Assert.Equal(AllKeys, Keys(m.RestoreSchedule(1)));
            Assert.Equal("19.5", Read("20"));

            // A write that moves nothing else reports only its own key. The value 24.5 reaches the
            // device as 245, so key 20 is stored in tenths, while key 29 below goes through
            // unscaled, -7 as -7.
            Assert.Equal("20", Keys(Write("20", "24.5")));
            Assert.Equal(245, Device.WorkingValue(1, 20));
            Assert.Equal("24.5", Read("20"));
            Assert.Equal("24.5", m.ReadAbsolute(m.GetDataInfo("20")));
            Assert.Equal("29", Keys(Write("29", "-7")));
            Assert.Equal(-7, Device.WorkingValue(1, 29));

            // Method 2 has no line for gas 1 with material 1: the gas moves to the first one that has.
            Assert.Equal("1,3", Keys(Write("1", "2")));
            Assert.Equal("2", Read("3"));
            // Material 3 with method 2 has only gas 3 and wire size 3.
            Assert.Equal("2,3,4", Keys(Write("2", "3")));
        }

        [Fact]
        public void ModeAttributeSwitchesToTwoInstances()
        {
            ArcitecManager m = Opened();
            m.RestoreSchedule(1);
            Assert.Equal(1, m.GetInstanceCount());
            // Writing attribute 1000 as 1 sets the device mode and doubles the instances, and the
            // write reports every key.
            Assert.Equal(AllKeys, Keys(Write("1000", "1")));
            Assert.Equal(1, Device.Mode);
            // GetDataInfo also accepts the attribute id as a number.
            Assert.Equal("1", m.ReadAbsolute(m.GetDataInfo(1000)));
            Assert.Equal(2, m.GetInstanceCount());

            // Instance 2 has its own values.
            Assert.Equal(AllKeys, Keys(m.ActivateInstance(2)));
            Assert.True(m.IsStoredInActiveInstance(m.GetDataInfo("21")));
            Assert.Equal("21", Keys(Write("21", "6.1")));
            // Only instance 2 changes: 6.1 is stored there as 61, while instance 1 keeps 75, which
            // reads back as 7.5 after switching.
            Assert.Equal(61, Device.WorkingValue(2, 21));
            Assert.Equal(75, Device.WorkingValue(1, 21));
            Assert.Equal("6.1", Read("21"));
            m.ActivateInstance(1);
            Assert.Equal("7.5", Read("21"));
            // An attribute kept in instance 2 (singletonIndex 2), written while instance 1 is active.
            ArcitecDataInfo singleton = new ArcitecDataInfo(new PsAttribute { Key = "21", AttributeId = 21, Resolution = 0.1f, SignalType = Signal.Continous, DataType = TypeCode.UInt16, SingletonIndex = 2 });
            // Reads and writes of the singleton go to instance 2 whatever instance is active: it
            // reads 6.3 while key 21 of the active instance 1 still reads 7.5.
            m.Write(singleton, "6.3");
            Assert.Equal("6.3", m.Read(singleton));
            Assert.Equal("7.5", Read("21"));

            // Mode 0 goes back to a single instance.
            Write("1000", "0");
            Assert.Equal(0, Device.Mode);
            Assert.Equal(1, m.GetInstanceCount());
        }

        [Fact]
        public void ErrorPathsOfInstancesAndWrites()
        {
            ArcitecManager m = Opened();
            m.RestoreSchedule(1);
            // Schedule 1 has one instance, so 2 is out of range; 0 is refused too, because
            // instances count from 1.
            Assert.Throws<ApplicationException>(() => m.ActivateInstance(2));
            Assert.Throws<ApplicationException>(() => m.ActivateInstance(0));

            // Outside the continuous limits (8..45 V), and a material that method 1 has no line for.
            Assert.Throws<DeviceNetException>(() => Write("20", "45.1"));
            Assert.Throws<DeviceNetException>(() => Write("2", "6"));
            // Neither refused write changed the voltage: it still reads 19.5.
            Assert.Equal("19.5", Read("20"));
        }

        [Fact]
        public void LimitsComeFromTheDeviceAndItsSynergicLines()
        {
            ArcitecManager m = Opened();
            m.RestoreSchedule(10);
            DataLimit voltage = Limit("20");
            Assert.False(voltage.IsDiscrete);
            // The third argument is the precision, so the values must match to 3 decimal places.
            Assert.Equal(8f, voltage.Min, 3);
            Assert.Equal(45f, voltage.Max, 3);
            Assert.Equal(5f, Limit("24").Max, 3);
            Assert.Equal(-50f, Limit("29").Min, 3);
            // An attribute defined with resolution 0 keeps the raw limits.
            Assert.Equal(-50f, m.GetLimit(new ArcitecDataInfo(new PsAttribute { AttributeId = 29, SignalType = Signal.Continous, DataType = TypeCode.Int16 })).Min, 3);
            Assert.Equal("1,2,3", Values(Limit("1")));
            Assert.Equal("1,2,3", Values(Limit("5")));
            Assert.Equal("1,2", Values(Limit("6")));
            Assert.Equal("1,2", Values(Limit("8")));
            Assert.Equal("1,2", Values(Limit("1000")));

            // Method 1: every material with a line (5 is the user material of the user line).
            Assert.Equal("1,2,3,4,5", Values(Limit("2")));
            Assert.Equal("1,2", Values(Limit("3")));
            Assert.Equal("1,2,3", Values(Limit("4")));
            // The lists narrow with the working data: gas 2 leaves wire sizes 2 and 4, and method
            // 3 leaves materials 1 and 2, gas 1 and wire size 2.
            Write("3", "2");
            Assert.Equal("2,4", Values(Limit("4")));
            Write("1", "3");
            Assert.Equal("1,2", Values(Limit("2")));
            Assert.Equal("1", Values(Limit("3")));
            Assert.Equal("2", Values(Limit("4")));

            // A new user line with user gas 4 and user wire size 6 is offered at once.
            Assert.Equal(Ret.Ok, m.CreateSynergicLine(3, 1, 4, 6));
            Assert.Equal("1,4", Values(Limit("3")));
            Write("3", "4");
            Assert.Equal("6", Values(Limit("4")));
        }

        [Fact]
        public void TwoInstanceScheduleRoundTripAndPairing()
        {
            ArcitecManager m = Opened();
            m.RestoreSchedule(3);
            // Schedule 3 is the pair 3-4, so restoring it gives two instances, with key 21 at 9.0
            // and 5.0.
            Assert.Equal(2, m.GetInstanceCount());
            Assert.Equal("9.0", Read("21"));
            m.ActivateInstance(2);
            Assert.Equal("5.0", Read("21"));
            Write("21", "5.5");
            // Saved while two instances are active, schedule 5 becomes the pair 5-6 in the list
            // below.
            m.SaveSchedule(5);
            m.SaveSchedule(12); // an even number: no pair
            Assert.Equal("1 2 3-4 5-6 10 12 96 97 98 99", Schedules());

            m.RestoreSchedule(1);
            Assert.Equal(1, m.GetInstanceCount());
            // Restoring 5 brings back both instances with the edited 5.5, and key 32 as stored.
            Assert.Equal(AllKeys, Keys(m.RestoreSchedule(5)));
            Assert.Equal(2, m.GetInstanceCount());
            Assert.Equal("9.0", Read("21"));
            Assert.Equal(AllKeys, Keys(m.ActivateInstance(2)));
            Assert.Equal("5.5", Read("21"));
            Assert.Equal("260", Read("32"));
        }

        [Fact]
        public void SynergicLinesAreCreatedAndDeletedWithEachRefusal()
        {
            ArcitecManager m = Opened();
            Assert.Equal(Ret.Error_SynergicLineExist, m.CreateSynergicLine(1, 1, 1, 1)); // ROM
            Assert.Equal(Ret.Error_SynergicLineExist, m.CreateSynergicLine(1, 5, 1, 2)); // user
            Assert.Equal(Ret.Ok, m.CreateSynergicLine(1, 6, 1, 2));
            Assert.Contains(Device.Lines, l => l.User && l.Method == 1 && l.Material == 6 && l.Gas == 1 && l.WireSize == 2);
            // Counting the data's own user line (1,5,1,2) and the four lines made here, the next
            // one is refused.
            for (byte wireSize = 3; wireSize <= 5; wireSize++)
            {
                Assert.Equal(Ret.Ok, m.CreateSynergicLine(1, 6, 1, wireSize));
            }
            Assert.Equal(Ret.Error_TooManyUserLines, m.CreateSynergicLine(1, 6, 1, 6));
            // Deletes the four new lines again, leaving only the data's own user line.
            for (byte wireSize = 2; wireSize <= 5; wireSize++)
            {
                Assert.Equal(DelRet.Ok, m.DeleteSynergicLine(1, 6, 1, wireSize));
            }

            // The points do not rise in wire feed speed.
            byte[] point96;
            m.GetScheduleData(96, out point96);
            // Schedules 96 and 97 now hold the same bytes.
            m.SetScheduleData(97, point96);
            Assert.Equal(Ret.Error_CalculationOutOfRange, m.CreateSynergicLine(1, 6, 2, 2));
            // Method 2 needs 96 and 97 only; the others 98 and 99 as well.
            m.DeleteSchedule(99);
            // With 99 gone, method 1 reports the missing data first, while method 2 still reaches
            // the calculation and fails on the equal points.
            Assert.Equal(Ret.Error_MissingDataStoredIn96_97_98_99, m.CreateSynergicLine(1, 6, 2, 2));
            Assert.Equal(Ret.Error_CalculationOutOfRange, m.CreateSynergicLine(2, 6, 2, 2));

            Assert.Equal(DelRet.Error_RomBasedLine, m.DeleteSynergicLine(1, 1, 1, 1));
            // Method 2 never got a line for material 6, gas 1 and wire size 2.
            Assert.Equal(DelRet.Error_LineNotFound, m.DeleteSynergicLine(2, 6, 1, 2));
            // The working data uses a user line.
            m.RestoreSchedule(1);
            Write("2", "5");
            // Material 5 puts the working data on the user line (1,5,1,2), which then can't be
            // deleted. Switching back to material 1 frees that line, and once it is deleted no
            // user line is left.
            Assert.Equal(DelRet.Error_UsedAsMainSettings, m.DeleteSynergicLine(1, 5, 1, 2));
            Write("2", "1");
            Assert.Equal(DelRet.Ok, m.DeleteSynergicLine(1, 5, 1, 2));
            Assert.DoesNotContain(Device.Lines, l => l.User);
        }

        [Fact]
        public void OpenFailsForAWrongVendorAnUnknownIdentifierAndAStoppedUnit()
        {
            // A vendor id other than 4699, or a power-source identifier other than 17, gives
            // ApparentlyWrongUnitName.
            Assert.Equal(IOState.ApparentlyWrongUnitName, Open(c => c.Replace("VendorId=\"4699\"", "VendorId=\"4700\"")));
            Assert.Equal(IOState.ApparentlyWrongUnitName, Open(null, p => p.Replace("identifier=\"17\"", "identifier=\"11\"")));
            // The identifier read from the device is kept even though the open failed.
            Assert.Equal(11, _manager.PowerSourceIdentifier);
            // A unit marked as not running gives NotConfigured instead.
            Assert.Equal(IOState.NotConfigured, Open(c => c.Replace("running=\"true\"", "running=\"false\"")));
        }
    }
}

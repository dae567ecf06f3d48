using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using DRAVEVIO.Robotics.AW.DeviceNet;
using DRAVEVIO.Robotics.AW.PowerSources;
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
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        public void Dispose()
        {
            if (_manager != null) _manager.Dispose();
        }

        private static PowerSourceSimulator Device { get { return PowerSourceSimulator.For(Unit); } }

        /// <summary>Loads fresh data (each optionally edited) and opens the unit.</summary>
        private IOState Open(Func<string, string> editController = null, Func<string, string> editPowerSource = null)
        {
            TestEnvironment.Load(editController, editPowerSource);
            Dispose();
            _manager = new ArcitecManager();
            return _manager.Open(Unit);
        }

        private ArcitecManager Opened()
        {
            Assert.Equal(IOState.Ok, Open());
            return _manager;
        }

        private static string Keys(ArcitecDataInfoList list)
        {
            return string.Join(",", list.Cast<ArcitecDataInfo>().Select(d => d.Key));
        }

        private static string Values(DataLimit limit)
        {
            return string.Join(",", Enumerable.Range(0, limit.Count).Select(i => limit[i]));
        }

        private string Read(string key) { return _manager.Read(_manager.GetDataInfo(key)); }
        private ArcitecDataInfoList Write(string key, string value) { return _manager.Write(_manager.GetDataInfo(key), value); }
        private DataLimit Limit(string key) { return _manager.GetLimit(_manager.GetDataInfo(key)); }

        private string Schedules()
        {
            return string.Join(" ", _manager.GetAvailableSchedules().Cast<ScheduleInformation>()
                .Select(s => s.StartNumber == s.EndNumber ? s.StartNumber.ToString() : s.StartNumber + "-" + s.EndNumber));
        }

        private const string AllKeys = "1,2,3,4,5,6,7,8,20,21,22,23,24,25,26,27,28,29,32,33,34,35";

        [Fact]
        public void OpenIdentifiesThePowerSourceAndDescribesItsData()
        {
            ArcitecManager m = Opened();
            Assert.Equal("Arcitec 17", m.ProductName);
            Assert.Equal("Arcitec 17", m.DeviceNetProductName);
            Assert.Equal(4711u, m.SerialNumber);
            Assert.Equal(17, m.PowerSourceIdentifier);
            Assert.Equal(4, m.ProductCode);
            ArcitecManager.PowerSourceSetup setup = m.GetSetup();
            Assert.Equal(new[] { 2, 3, 4, 3, 4, 2, 2, 2 }, new[] { setup.MaxModes, setup.MaxMethods, setup.MaxMaterials,
                setup.MaxGases, setup.MaxWireSizes, setup.MaxUserMaterials, setup.MaxUserGases, setup.MaxUserWireSizes });
            Assert.Equal(AllKeys + ",1000", Keys(m.AllDataInfo));
            Assert.Equal(21, m.GetDataInfo("21").AttributeId);
            Assert.True(m.GetDataInfo(1000).IsVirtual);
            Assert.Null(m.GetDataInfo(30));
            Assert.True(m.IsSidFormatSupported("1.20"));
            Assert.False(m.IsSidFormatSupported("1.10"));
            Assert.Equal("20,21,29,32,34", string.Join(",", m.GetTuningParamKeys()));
            Assert.Equal("20,21,22,23,24,25,26,27,28,29,32,33,34,35", string.Join(",", m.GetNumericParamKeys()));

            Assert.Equal(ArcitecManager.MeasurementSystem.Metric, m.MeasurementSys);
            m.MeasurementSys = ArcitecManager.MeasurementSystem.Us;
            Assert.Equal(ArcitecManager.MeasurementSystem.Us, m.MeasurementSys);
            Assert.Equal(1, Device.MeasurementSystem);
        }

        [Fact]
        public void UsedDataInfoFollowsTheDefinedAttributesAndTheRules()
        {
            ArcitecManager m = Opened();
            m.RestoreSchedule(1); // short arc, no crater fill, hot start off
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

            Assert.Equal("20", Keys(Write("20", "24.5")));
            Assert.Equal(245, Device.WorkingValue(1, 20));
            Assert.Equal("24.5", Read("20"));
            Assert.Equal("24.5", m.ReadAbsolute(m.GetDataInfo("20")));
            Assert.Equal("29", Keys(Write("29", "-7")));
            Assert.Equal(-7, Device.WorkingValue(1, 29));

            // Method 2 has no line for gas 1 with material 1: the gas moves to the first one that has.
            Assert.Equal("1,3", Keys(Write("1", "2")));
            Assert.Equal("2", Read("3"));
            Assert.Equal(2, Device.WorkingValue(1, 3));
            // Material 3 with method 2 has only gas 3 and wire size 3.
            Assert.Equal("2,3,4", Keys(Write("2", "3")));
            Assert.Equal(new[] { 2, 3, 3, 3 }, Enumerable.Range(1, 4).Select(id => Device.WorkingValue(1, id)));
        }

        [Fact]
        public void ModeAttributeSwitchesToTwoInstances()
        {
            ArcitecManager m = Opened();
            m.RestoreSchedule(1);
            Assert.Equal(1, m.GetInstanceCount());
            Assert.Equal(AllKeys, Keys(Write("1000", "1")));
            Assert.Equal(1, Device.Mode);
            Assert.Equal("1", m.ReadAbsolute(m.GetDataInfo(1000)));
            Assert.Equal(2, m.GetInstanceCount());

            // Instance 2 has its own values.
            Assert.Equal(AllKeys, Keys(m.ActivateInstance(2)));
            Assert.True(m.IsStoredInActiveInstance(m.GetDataInfo("21")));
            Assert.Equal("21", Keys(Write("21", "6.1")));
            Assert.Equal(61, Device.WorkingValue(2, 21));
            Assert.Equal(75, Device.WorkingValue(1, 21));
            Assert.Equal("6.1", Read("21"));
            m.ActivateInstance(1);
            Assert.Equal("7.5", Read("21"));

            Write("1000", "0");
            Assert.Equal(0, Device.Mode);
            Assert.Equal(1, m.GetInstanceCount());
        }

        [Fact]
        public void ErrorPathsOfInstancesAndWrites()
        {
            ArcitecManager m = Opened();
            m.RestoreSchedule(1);
            Assert.Throws<ApplicationException>(() => m.ActivateInstance(2));
            Assert.Throws<ApplicationException>(() => m.ActivateInstance(0));

            // Outside the continuous limits (8..45 V), and a material that method 1 has no line for.
            DeviceNetException e = Assert.Throws<DeviceNetException>(() => Write("20", "45.1"));
            Assert.Equal(0x09, e.GeneralStatus);
            Assert.Throws<DeviceNetException>(() => Write("2", "6"));
            Assert.Equal(195, Device.WorkingValue(1, 20));
            Assert.Equal(1, Device.WorkingValue(1, 2));
            Assert.Equal("19.5", Read("20"));
        }

        [Fact]
        public void LimitsComeFromTheDeviceAndItsSynergicLines()
        {
            ArcitecManager m = Opened();
            m.RestoreSchedule(10);
            DataLimit voltage = Limit("20");
            Assert.False(voltage.IsDiscrete);
            Assert.Equal(8f, voltage.Min, 3);
            Assert.Equal(45f, voltage.Max, 3);
            Assert.Equal(5f, Limit("24").Max, 3);
            Assert.Equal(-50f, Limit("29").Min, 3);
            Assert.Equal("1,2,3", Values(Limit("1")));
            Assert.Equal("1,2,3", Values(Limit("5")));
            Assert.Equal("1,2", Values(Limit("6")));
            Assert.Equal("1,2", Values(Limit("8")));
            Assert.Equal("1,2", Values(Limit("1000")));

            // Method 1: every material with a line (5 is the user material of the user line).
            Assert.Equal("1,2,3,4,5", Values(Limit("2")));
            Assert.Equal("1,2", Values(Limit("3")));
            Assert.Equal("1,2,3", Values(Limit("4")));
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
        public void SchedulesAreReadWrittenDeletedRestoredAndSaved()
        {
            ArcitecManager m = Opened();
            Assert.Equal("1 2 3-4 10 96 97 98 99", Schedules());
            byte[] data;
            m.GetScheduleData(1, out data);
            Assert.Equal(106, data.Length);
            Assert.Equal(new byte[] { 0, 120, 1, 1, 1, 2 }, data.Take(6));
            Assert.Equal(75, BitConverter.ToUInt16(data, 2 + 10)); // attribute 21 at position 10
            m.GetScheduleData(3, out data);
            Assert.Equal(210, data.Length);

            m.SetScheduleData(20, data);
            Assert.Equal("1 2 3-4 10 20 96 97 98 99", Schedules());
            Assert.Equal(data, Device.Schedules[20]);
            m.DeleteSchedule(20);
            m.DeleteSchedule(1);
            Assert.Equal("2 3-4 10 96 97 98 99", Schedules());
            Assert.False(Device.Schedules.ContainsKey(1));
            Assert.Throws<DeviceNetException>(() => m.DeleteSchedule(1));

            // An unused number restores the defaults; saving stores them.
            Write("20", "30");
            Assert.Equal(AllKeys, Keys(m.RestoreSchedule(50)));
            Assert.Equal("20.0", Read("20"));
            Assert.Equal(200, Device.WorkingValue(1, 20));
            Write("7", "2");
            m.SaveSchedule(50);
            Assert.Equal(106, Device.Schedules[50].Length);
            Assert.Equal(2, Device.ScheduleValue(50, 1, 7));
            Assert.Equal(0x21, Device.Schedules[50][2 + 5]); // hot start 2 in the high nibble, creep start 1 in the low one
        }

        [Fact]
        public void TwoInstanceScheduleRoundTripAndPairing()
        {
            ArcitecManager m = Opened();
            m.RestoreSchedule(3);
            Assert.Equal(2, m.GetInstanceCount());
            Assert.Equal("9.0", Read("21"));
            m.ActivateInstance(2);
            Assert.Equal("5.0", Read("21"));
            Write("21", "5.5");
            m.SaveSchedule(5);
            m.SaveSchedule(12); // an even number: no pair
            Assert.Throws<DeviceNetException>(() => m.SaveSchedule(95)); // 96 is taken
            Assert.Equal(210, Device.Schedules[5].Length);
            Assert.Equal(55, Device.ScheduleValue(5, 2, 21));
            Assert.Equal(90, Device.ScheduleValue(5, 1, 21));
            Assert.Equal("1 2 3-4 5-6 10 12 96 97 98 99", Schedules());

            m.RestoreSchedule(1);
            Assert.Equal(1, m.GetInstanceCount());
            Assert.Equal(AllKeys, Keys(m.RestoreSchedule(5)));
            Assert.Equal(2, m.GetInstanceCount());
            Assert.Equal("9.0", Read("21"));
            Assert.Equal(AllKeys, Keys(m.ActivateInstance(2)));
            Assert.Equal("5.5", Read("21"));
            Assert.Equal("260", Read("32"));
        }

        [Fact]
        public void AddressVersionsAndGeneralReset()
        {
            ArcitecManager m = Opened();
            Assert.Equal(21, m.GetAddress());
            m.SetAddress(33);
            Assert.Equal(33, Device.Address);
            Assert.Equal(21, m.GetAddress()); // the configured address
            Assert.Throws<DeviceNetException>(() => m.SetAddress(64));

            // The 8-byte buffer (welding unit) and the 3-byte buffer (power source).
            int major, minor;
            char revision;
            m.GetWdlSoftwareVersion(out major, out minor, out revision);
            Assert.Equal(new object[] { 2, 5, 'B' }, new object[] { major, minor, revision });
            Assert.Equal("2.05 B", m.GetWdlSoftwareVersion());
            m.GetPsSoftwareVersion(out major, out minor, out revision);
            Assert.Equal(new object[] { 1, 12, 'A' }, new object[] { major, minor, revision });
            Assert.Equal("1.12 A", m.GetPsSoftwareVersion());

            m.RestoreSchedule(3);
            m.GeneralReset();
            Assert.Equal(0, Device.Mode);
            Assert.Equal(80, Device.WorkingValue(1, 21));
            Assert.Equal(80, Device.WorkingValue(2, 21));
        }

        [Fact]
        public void SynergicLinesAreCreatedAndDeletedWithEachRefusal()
        {
            ArcitecManager m = Opened();
            Assert.Equal(Ret.Error_SynergicLineExist, m.CreateSynergicLine(1, 1, 1, 1)); // ROM
            Assert.Equal(Ret.Error_SynergicLineExist, m.CreateSynergicLine(1, 5, 1, 2)); // user
            Assert.Equal(Ret.Ok, m.CreateSynergicLine(1, 6, 1, 2));
            Assert.Contains(Device.Lines, l => l.User && l.Method == 1 && l.Material == 6 && l.Gas == 1 && l.WireSize == 2);
            for (byte wireSize = 3; wireSize <= 5; wireSize++)
            {
                Assert.Equal(Ret.Ok, m.CreateSynergicLine(1, 6, 1, wireSize));
            }
            Assert.Equal(Ret.Error_TooManyUserLines, m.CreateSynergicLine(1, 6, 1, 6));
            Assert.Equal(DelRet.Ok, m.DeleteSynergicLine(0xFF, 6, 0xFF, 0xFF)); // wildcards
            Assert.Equal(1, Device.Lines.Count(l => l.User));

            // The points do not rise in wire feed speed.
            byte[] point96;
            m.GetScheduleData(96, out point96);
            m.SetScheduleData(97, point96);
            Assert.Equal(Ret.Error_CalculationOutOfRange, m.CreateSynergicLine(1, 6, 2, 2));
            // Method 2 needs 96 and 97 only; the others 98 and 99 as well.
            m.DeleteSchedule(99);
            Assert.Equal(Ret.Error_MissingDataStoredIn96_97_98_99, m.CreateSynergicLine(1, 6, 2, 2));
            Assert.Equal(Ret.Error_CalculationOutOfRange, m.CreateSynergicLine(2, 6, 2, 2));

            Assert.Equal(DelRet.Error_RomBasedLine, m.DeleteSynergicLine(1, 1, 1, 1));
            Assert.Equal(DelRet.Error_LineNotFound, m.DeleteSynergicLine(2, 6, 1, 2));
            // The working data uses a user line.
            m.RestoreSchedule(1);
            Write("2", "5");
            Assert.Equal(DelRet.Error_UsedAsMainSettings, m.DeleteSynergicLine(1, 5, 1, 2));
            Write("2", "1");
            Assert.Equal(DelRet.Ok, m.DeleteSynergicLine(1, 5, 1, 2));
            Assert.DoesNotContain(Device.Lines, l => l.User);
        }

        [Fact]
        public void OpenFailsForAWrongVendorAnUnknownIdentifierAndAStoppedUnit()
        {
            Assert.Equal(IOState.ApparentlyWrongUnitName, Open(c => c.Replace("VendorId=\"4699\"", "VendorId=\"4700\"")));
            Assert.Equal(IOState.ApparentlyWrongUnitName, Open(null, p => p.Replace("identifier=\"17\"", "identifier=\"11\"")));
            Assert.Equal(11, _manager.PowerSourceIdentifier);
            Assert.Equal(IOState.NotConfigured, Open(c => c.Replace("running=\"true\"", "running=\"false\"")));
        }
    }
}

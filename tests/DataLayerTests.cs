using System;
using System.Collections.Generic;
using System.IO;
using DRAVEVIO.Robotics.AW.PowerSources;
using DRAVEVIO.Robotics.AW.PowerSources.Arcitec;
using Xunit;

namespace Arcitec.Tests
{
    public class DataLayerTests
    {
        public DataLayerTests()
        {
            TestEnvironment.Load();
        }

        [Fact]
        public void LogicExpressionEvaluatesLeftToRightAndGroupsParentheses()
        {
            Dictionary<string, bool> values = new Dictionary<string, bool> { { "a", true }, { "b", false }, { "c", false } };
            LogicExpression plain = new LogicExpression("{a} OR {b} AND {c}");
            Assert.Equal(new List<string> { "a", "b", "c" }, plain.Symbols);
            Assert.False(plain.Calc(values));
            Assert.True(new LogicExpression("{a} OR ({b} AND {c})").Calc(values));
            Assert.True(new LogicExpression("({b} AND {c}) OR {a}").Calc(values));
            Assert.Throws<ApplicationException>(() => new LogicExpression("{a} AND {x}").Calc(values));
        }

        /// <summary>One 1.20 instance: method, material, gas, wire size, crater fill, creep/hot start packed, synergy, then the 16-bit values.</summary>
        private static byte[] Instance(byte method, byte craterFill, byte creepStart, byte hotStart, ushort voltage, ushort wireFeedSpeed)
        {
            byte[] data = new byte[104];
            data[0] = method; data[1] = 1; data[2] = 2; data[3] = 3; data[4] = craterFill;
            data[5] = (byte)(creepStart | hotStart << 4); data[6] = 2;
            BitConverter.GetBytes(voltage).CopyTo(data, 8);
            BitConverter.GetBytes(wireFeedSpeed).CopyTo(data, 10);
            BitConverter.GetBytes((ushort)250).CopyTo(data, 32);
            return data;
        }

        private static byte[] Schedule(params byte[][] instances)
        {
            List<byte> data = new List<byte> { 0, 120 };
            foreach (byte[] instance in instances)
            {
                data.AddRange(instance);
            }
            return data.ToArray();
        }

        private static Dictionary<int, ISidComponent> ById(ISidSchedule schedule, int instance)
        {
            Dictionary<int, ISidComponent> items = new Dictionary<int, ISidComponent>();
            foreach (ISidComponent item in schedule.Items)
            {
                if (item.Instance == instance)
                {
                    items.Add(item.AttributeId, item);
                }
            }
            return items;
        }

        [Fact]
        public void ScheduleBufferViewerParsesOneAndTwoInstanceSchedules()
        {
            using (IScheduleBufferViewer viewer = new ScheduleBufferViewer())
            {
                ISidSchedule single = viewer.GetItems(Schedule(Instance(2, 1, 2, 1, 245, 85)));
                Dictionary<int, ISidComponent> items = ById(single, 0);
                Assert.Equal("ARCITEC_TXT_PARAM_20", items[20].Name);
                Assert.Equal("24.5", items[20].Value);
                Assert.Equal("ARCITEC_TXT_UNIT_VOLTAGE", items[20].Unit);
                Assert.Equal("8.5", items[21].NativeValue);
                Assert.Equal("m/min", items[21].NativeUnitSymbol);
                Assert.Equal("ARCITEC_TXT_DATA_VALUE_0001_02", items[1].Value);
                Assert.Equal("ARCITEC_TXT_DATA_VALUE_0001_02E", items[1].Information);
                Assert.Equal("ARCITEC_TXT_DATA_VALUE_0006_02", items[6].Value);
                Assert.Equal("", items[6].Information);
                Assert.Equal("ARCITEC_TXT_DATA_VALUE_0007_01", items[7].Value);
                Assert.Equal("250", items[32].Value);
                Assert.False(items.ContainsKey(22));

                ISidSchedule pair = viewer.GetItems(Schedule(Instance(2, 1, 1, 1, 200, 70), Instance(1, 2, 1, 2, 300, 100)));
                Assert.Equal(2, pair.NumberOfInstances);
                Assert.True(ById(pair, 1).ContainsKey(32));
                Dictionary<int, ISidComponent> second = ById(pair, 2);
                Assert.False(second.ContainsKey(32));
                Assert.Equal("30.0", second[20].Value);
                Assert.Equal("0.0", second[22].Value);
                Assert.True(second.ContainsKey(26));

                Assert.Throws<ScheduleDataFormatException>(() => viewer.GetItems(new byte[107]));
            }
        }

        [Fact]
        public void SidFileIsWrittenAndReadBackThroughTheController()
        {
            IScheduleBinaryContainer[] schedules =
            {
                new ScheduleBinaryContainer(1, Schedule(Instance(1, 1, 1, 1, 200, 70))),
                new ScheduleBinaryContainer(3, Schedule(Instance(2, 1, 1, 1, 200, 70), Instance(1, 2, 1, 2, 300, 100)))
            };
            ArcitecSidFileAccess.BackupSidFile("/HOME/all.sid", schedules);
            Assert.Equal(4 + 106 + 210, new FileInfo(TestEnvironment.Disk("/HOME/all.sid")).Length);

            IScheduleBinaryContainer[] read;
            string version;
            ArcitecSidFileAccess.RestoreSidFile("/HOME/all.sid", out read, out version);
            Assert.Equal("1.20", version);
            Assert.Equal(new[] { 1, 3 }, Array.ConvertAll(read, s => s.Number));
            Assert.Equal(schedules[1].BinaryData, read[1].BinaryData);

            byte[] file = File.ReadAllBytes(TestEnvironment.Disk("/HOME/all.sid"));
            File.WriteAllBytes(TestEnvironment.Disk("/HOME/cut.sid"), new List<byte>(file).GetRange(0, 200).ToArray());
            Assert.Throws<SidDataCorruptException>(() => ArcitecSidFileAccess.RestoreSidFile("/HOME/cut.sid", out read, out version));
        }

        [Fact]
        public void SynergicLineFileKeepsTwoAndFourPointLines()
        {
            byte[][] points = { Schedule(Instance(1, 1, 1, 1, 150, 30)), Schedule(Instance(1, 1, 1, 1, 200, 60)), Schedule(Instance(1, 1, 1, 1, 250, 90)), Schedule(Instance(1, 1, 1, 1, 300, 120)) };
            SynergicLineData four = new SynergicLineData { MethodIndex = 1, MaterialIndex = 5, GasIndex = 2, WireSizeIndex = 3, ScheduleData96 = points[0], ScheduleData97 = points[1], ScheduleData98 = points[2], ScheduleData99 = points[3] };
            SynergicLineData two = new SynergicLineData { MethodIndex = 2, MaterialIndex = 1, GasIndex = 4, WireSizeIndex = 6, ScheduleData96 = points[0], ScheduleData97 = points[1], ScheduleData98 = points[2] };
            ArcitecSynergicDataFileAccess access = new ArcitecSynergicDataFileAccess();
            Assert.True(access.SaveSynergicLineData("/HOME/lines.syl", new List<SynergicLineData> { four, two }));

            List<SynergicLineData> lines;
            Assert.True(access.OpenSynergicLineData("/HOME/lines.syl", out lines));
            Assert.Equal(2, lines.Count);
            Assert.Equal(new[] { 1, 5, 2, 3 }, new[] { lines[0].MethodIndex, lines[0].MaterialIndex, lines[0].GasIndex, lines[0].WireSizeIndex });
            Assert.Equal(points[3], lines[0].ScheduleData99);
            Assert.Equal(points[1], lines[1].ScheduleData97);
            Assert.Null(lines[1].ScheduleData98);
            Assert.False(access.OpenSynergicLineData("/HOME/missing.syl", out lines));
        }
    }
}

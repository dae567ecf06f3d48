/*
 * Checks two pieces of the data layer without any view. The first is the LogicExpression
 * evaluator; the second is ScheduleBufferViewer, which turns a raw schedule buffer into named
 * items for each instance. The helpers build these buffers by hand as a two-byte header followed
 * by 104-byte instances, so each test controls every byte the viewer reads. The constructor loads
 * the test environment before every test, since xUnit creates a new instance for each one.
 */
using System;
using System.Collections.Generic;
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
            // Read left to right, (true OR false) AND false gives false, whereas giving AND
            // precedence would have given true.
            Assert.False(plain.Calc(values));
            Assert.True(new LogicExpression("{a} OR ({b} AND {c})").Calc(values));
            Assert.True(new LogicExpression("({b} AND {c}) OR {a}").Calc(values));
            // (false OR false) is false, so the AND is false whatever its right side gives.
            Assert.False(new LogicExpression("({b} OR {c}) AND ({c} OR {a})").Calc(values));
            // A symbol with no entry in the values makes Calc throw.
            Assert.Throws<ApplicationException>(() => new LogicExpression("{a} AND {x}").Calc(values));
        }

        /// <summary>One 1.20 instance: method, material, gas, wire size, crater fill, creep/hot start packed, synergy, then the 16-bit values.</summary>
        private static byte[] Instance(byte method, byte craterFill, byte creepStart, byte hotStart, ushort voltage, ushort wireFeedSpeed)
        {
            byte[] data = new byte[104];
            data[0] = method; data[1] = 1; data[2] = 2; data[3] = 3; data[4] = craterFill;
            // Creep start fills the low four bits and hot start the high four. For example,
            // creepStart 2 with hotStart 1 packs to 2 | 16 = 18.
            data[5] = (byte)(creepStart | hotStart << 4); data[6] = 2;
            // BitConverter writes in the machine's byte order, placing the 16-bit values at
            // offsets 8, 10 and 32.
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
                    // Add throws on a repeated attribute id, so a duplicate item within one
                    // instance fails the test.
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
                // The items of a single-instance schedule carry instance 0, while those of a pair
                // carry 1 and 2, as the ById calls rely on.
                ISidSchedule single = viewer.GetItems(Schedule(Instance(2, 1, 2, 1, 245, 85)));
                Dictionary<int, ISidComponent> items = ById(single, 0);
                Assert.Equal("ARCITEC_TXT_PARAM_20", items[20].Name);
                // Raw values are shown in tenths: 245 appears as 24.5 and 85 as 8.5 m/min.
                Assert.Equal("24.5", items[20].Value);
                Assert.Equal("ARCITEC_TXT_UNIT_VOLTAGE", items[20].Unit);
                Assert.Equal("8.5", items[21].NativeValue);
                Assert.Equal("m/min", items[21].NativeUnitSymbol);
                Assert.Equal("ARCITEC_TXT_DATA_VALUE_0001_02", items[1].Value);
                Assert.Equal("ARCITEC_TXT_DATA_VALUE_0001_02E", items[1].Information);
                Assert.Equal("ARCITEC_TXT_DATA_VALUE_0006_02", items[6].Value);
                // Item 6 has an empty information text, unlike item 1.
                Assert.Equal("", items[6].Information);
                Assert.Equal("ARCITEC_TXT_DATA_VALUE_0007_01", items[7].Value);
                Assert.Equal("250", items[32].Value);
                // Item 22 is absent from this single instance but present, with 0.0, in the pair's
                // second instance.
                Assert.False(items.ContainsKey(22));
                Assert.Equal(1, single.NumberOfInstances);

                ISidSchedule pair = viewer.GetItems(Schedule(Instance(2, 1, 1, 1, 200, 70), Instance(1, 2, 1, 2, 300, 100)));
                Assert.Equal(2, pair.NumberOfInstances);
                Assert.True(ById(pair, 1).ContainsKey(32));
                Dictionary<int, ISidComponent> second = ById(pair, 2);
                // Offset 32 holds 250 in both instances, yet only the pair's first instance lists
                // item 32.
                Assert.False(second.ContainsKey(32));
                Assert.Equal("30.0", second[20].Value);
                Assert.Equal("0.0", second[22].Value);
                Assert.True(second.ContainsKey(26));

                // 107 bytes do not split into the header and whole 104-byte instances, and
                // GetItems throws.
                Assert.Throws<ScheduleDataFormatException>(() => viewer.GetItems(new byte[107]));
            }
        }
    }
}

/*
 * Stand-in for the power source device: a simulated Arcitec power source on the DeviceNet bus.
 * One instance per IO unit that names a data file (controller.xml's powerSource attribute); it
 * starts from that file (powersource.xml), keeps its state in memory for the process and starts
 * afresh whenever the controller configuration is (re)loaded. DeviceNetAccess hands it each
 * explicit message; it answers the requests of ArcitecManager/ArcitecAccess:
 *   0x01/1/6,7,8 identity: serial number, product name (length-prefixed), identifier
 *   0x03/1/1     DeviceNet address (set)
 *   0x64/1/2     measurement system (get/set); 0x64/1/0x14 power-source version (3 bytes);
 *   0x64/1/0x32  create/delete a user synergic line
 *   0x65         schedule memory: 0/0xFF and 0/0xFE bit maps; get/set/delete a schedule (instance = number)
 *   0x66         working data: 0/2 mode; 1..2/id attribute values; 1/number restore (0x15) and save (0x16)
 *   0x67         limits: 0/2 modes; 1..2/255 defined attributes; 1..2/id min/max or allowed values
 *   0x68/1/3,4   software version query, general reset
 * Schedules use the SID 1.20 layout: 2 version bytes, then 104 bytes per instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Xml;
using DRAVEVIO.Robotics.Controllers;

namespace DRAVEVIO.Robotics.AW.DeviceNet
{
    /// <summary>A synergic line: the method, material, gas and wire size it serves.</summary>
    public class SynergicLine
    {
        public SynergicLine(int method, int material, int gas, int wireSize, bool user)
        {
            Method = method; Material = material; Gas = gas; WireSize = wireSize; User = user;
        }
        public int Method { get; private set; }
        public int Material { get; private set; }
        public int Gas { get; private set; }
        public int WireSize { get; private set; }
        /// <summary>False for a ROM line.</summary>
        public bool User { get; private set; }

        internal bool Is(int method, int material, int gas, int wireSize)
        {
            return Method == method && Material == material && Gas == gas && WireSize == wireSize;
        }
    }

    /// <summary>The simulated power source attached to one IO unit.</summary>
    public class PowerSourceSimulator
    {
        // General error codes of a refused request.
        private const byte PathUnknown = 0x05, ServiceNotSupported = 0x08, InvalidValue = 0x09,
            StateConflict = 0x0C, NotEnoughData = 0x13, AttributeNotSupported = 0x14, TooMuchData = 0x15,
            NoSuchObject = 0x16;
        private const byte Get = 0x0E, Set = 0x10;
        private const int InstanceSize = 104, LastSchedule = 99, FirstPointSchedule = 96;
        // Attribute ids that the device's own rules use.
        private const int Method = 1, Material = 2, Gas = 3, WireSize = 4, WireFeedSpeed = 21;
        private static readonly byte[] SidVersion = { 0x00, 120 };

        private static readonly Dictionary<string, PowerSourceSimulator> _attached = new Dictionary<string, PowerSourceSimulator>();

        private class Attribute
        {
            public int Id, Position, Mask, Shift, Min, Max, Default;
            public bool Word, Signed, Discrete, FromLines;

            public byte[] Bytes(int value)
            {
                return Word ? new[] { (byte)value, (byte)(value >> 8) } : new[] { (byte)value };
            }
            public int FromBytes(byte[] data, int index)
            {
                if (!Word) return (data[index] & Mask) >> Shift;
                int value = data[index] | (data[index + 1] << 8);
                return Signed ? (short)value : value;
            }
            public void ToBytes(byte[] data, int index, int value)
            {
                if (Word) { data[index] = (byte)value; data[index + 1] = (byte)(value >> 8); }
                else data[index] = (byte)((data[index] & ~Mask) | ((value << Shift) & Mask));
            }
        }

        private readonly List<Attribute> _attributes = new List<Attribute>();
        private readonly List<SynergicLine> _lines = new List<SynergicLine>();
        private readonly SortedDictionary<int, byte[]> _schedules = new SortedDictionary<int, byte[]>();
        private readonly Dictionary<int, int>[] _working = new Dictionary<int, int>[3]; // index = instance 1, 2
        private byte _mode, _address, _measurementSystem;
        private readonly byte _identifier;
        private readonly string _productName;
        private string _request; // the message being answered, for error texts
        private readonly uint _serialNumber;
        private readonly int _wduVersion, _psVersion, _maxUserLines, _methods, _materials, _gases, _wireSizes;
        private readonly char _wduRevision, _psRevision;

        static PowerSourceSimulator()
        {
            VirtualController.Loaded += delegate { _attached.Clear(); };
        }

        /// <summary>The power source attached to the IO unit (created from its data file on first use), or null.</summary>
        public static PowerSourceSimulator For(string ioUnitName)
        {
            PowerSourceSimulator device;
            if (!_attached.TryGetValue(ioUnitName, out device))
            {
                IoUnitConfig unit = VirtualController.Current.FindIoUnit(ioUnitName);
                if (unit == null || unit.PowerSourceFile == null) return null;
                device = new PowerSourceSimulator(unit.PowerSourceFile);
                _attached[ioUnitName] = device;
            }
            return device;
        }

        private PowerSourceSimulator(string dataFile)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(dataFile);
            XmlElement root = doc.DocumentElement;
            _identifier = (byte)Int(root, "identifier");
            _productName = root.GetAttribute("productName");
            _serialNumber = (uint)Int(root, "serialNumber");
            _address = (byte)Int(root, "address");
            _measurementSystem = (byte)Int(root, "measurementSystem");
            _wduVersion = Int(root, "wduVersion");
            _wduRevision = root.GetAttribute("wduRevision")[0];
            _psVersion = Int(root, "psVersion");
            _psRevision = root.GetAttribute("psRevision")[0];
            _methods = Int(root, "methods");
            _materials = Int(root, "materials") + Int(root, "userMaterials");
            _gases = Int(root, "gases") + Int(root, "userGases");
            _wireSizes = Int(root, "wireSizes") + Int(root, "userWireSizes");
            _maxUserLines = Int(root, "maxUserLines");
            foreach (XmlElement e in root.SelectNodes("Attribute"))
            {
                string type = e.GetAttribute("type");
                Attribute a = new Attribute { Id = Int(e, "id"), Position = Int(e, "position"), Default = Int(e, "default") };
                a.Word = type != "byte";
                a.Signed = type == "int";
                a.Mask = e.HasAttribute("mask") ? Int(e, "mask") : 0xFF;
                a.Shift = e.HasAttribute("shift") ? Int(e, "shift") : 0;
                string values = e.GetAttribute("values");
                a.Discrete = values != "";
                a.FromLines = values == "lines";
                if (values.Contains("-"))
                {
                    a.Min = int.Parse(values.Split('-')[0]);
                    a.Max = int.Parse(values.Split('-')[1]);
                }
                else if (!a.FromLines)
                {
                    a.Min = Int(e, "min");
                    a.Max = Int(e, "max");
                }
                _attributes.Add(a);
            }
            foreach (XmlElement e in root.SelectNodes("Line"))
            {
                _lines.Add(new SynergicLine(Int(e, "method"), Int(e, "material"), Int(e, "gas"), Int(e, "wireSize"),
                    e.GetAttribute("user") == "true"));
            }
            foreach (XmlElement e in root.SelectNodes("Schedule"))
            {
                List<byte> data = new List<byte>(SidVersion);
                foreach (XmlElement instance in e.SelectNodes("Instance"))
                {
                    Dictionary<int, int> values = Defaults();
                    foreach (string pair in instance.InnerText.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                    {
                        values[int.Parse(pair.Split('=')[0])] = int.Parse(pair.Split('=')[1]);
                    }
                    data.AddRange(Encode(values));
                }
                _schedules[Int(e, "number")] = data.ToArray();
            }
            Reset();
        }

        private static int Int(XmlElement e, string name)
        {
            string text = e.GetAttribute(name);
            return text.StartsWith("0x")
                ? int.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture)
                : int.Parse(text, CultureInfo.InvariantCulture);
        }

        #region Read-only views for tests

        public byte Address { get { return _address; } }
        public byte MeasurementSystem { get { return _measurementSystem; } }
        /// <summary>0 normal, 1 super pulse.</summary>
        public byte Mode { get { return _mode; } }
        /// <summary>Raw working-data value of an attribute in instance 1 or 2.</summary>
        public int WorkingValue(int instance, int attributeId) { return _working[instance][attributeId]; }
        /// <summary>Stored schedules by number (bytes in the SID 1.20 layout; the second number of a pair is not a key).</summary>
        public IDictionary<int, byte[]> Schedules { get { return new ReadOnlyDictionary<int, byte[]>(_schedules); } }
        public IList<SynergicLine> Lines { get { return _lines.AsReadOnly(); } }
        /// <summary>Raw value of an attribute in a stored schedule's instance (1 or 2).</summary>
        public int ScheduleValue(int number, int instance, int attributeId)
        {
            return Decode(_schedules[number], instance)[attributeId];
        }

        #endregion

        /// <summary>Answers one explicit message; a refusal throws DeviceNetException with the general error code.</summary>
        internal byte[] Handle(byte service, byte classId, byte instance, byte attributeId, byte[] payload)
        {
            _request = string.Format("service 0x{0:X2} at {1:X2}/{2:X2}/{3:X2}", service, classId, instance, attributeId);
            switch (classId)
            {
                case 0x01: return Identity(service, instance, attributeId);
                case 0x03:
                    Expect(service == Set && instance == 1 && attributeId == 1, PathUnknown);
                    _address = Value(payload, 0, 63);
                    return new byte[0];
                case 0x64: return WeldUnit(service, instance, attributeId, payload);
                case 0x65: return ScheduleMemory(service, instance, attributeId, payload);
                case 0x66: return WorkingData(service, instance, attributeId, payload);
                case 0x67: return Limits(service, instance, attributeId);
                case 0x68: return ServiceFunction(service, instance, attributeId, payload);
                default: throw Refuse(PathUnknown);
            }
        }

        private void Expect(bool condition, byte generalStatus)
        {
            if (!condition) throw Refuse(generalStatus);
        }

        private DeviceNetException Refuse(byte generalStatus)
        {
            string reason;
            switch (generalStatus)
            {
                case PathUnknown: reason = "path destination unknown"; break;
                case ServiceNotSupported: reason = "service not supported"; break;
                case InvalidValue: reason = "invalid attribute value"; break;
                case StateConflict: reason = "object state conflict"; break;
                case NotEnoughData: reason = "not enough data"; break;
                case AttributeNotSupported: reason = "attribute not supported"; break;
                case TooMuchData: reason = "too much data"; break;
                default: reason = "object does not exist"; break;
            }
            return new DeviceNetException(generalStatus, "Power source refused " + _request + ": " + reason);
        }

        /// <summary>Checks that the payload has exactly the given length.</summary>
        private void Expect(byte[] payload, int length)
        {
            Expect(payload.Length >= length, NotEnoughData);
            Expect(payload.Length <= length, TooMuchData);
        }

        /// <summary>A one-byte payload within min..max.</summary>
        private byte Value(byte[] payload, int min, int max)
        {
            Expect(payload, 1);
            Expect(payload[0] >= min && payload[0] <= max, InvalidValue);
            return payload[0];
        }

        private byte[] Identity(byte service, byte instance, byte attributeId)
        {
            Expect(service == Get && instance == 1, PathUnknown);
            switch (attributeId)
            {
                case 6: return new[] { (byte)_serialNumber, (byte)(_serialNumber >> 8), (byte)(_serialNumber >> 16), (byte)(_serialNumber >> 24) };
                case 7: return new[] { (byte)_productName.Length }.Concat(_productName.Select(c => (byte)c)).ToArray();
                case 8: return new[] { _identifier };
                default: throw Refuse(AttributeNotSupported);
            }
        }

        private byte[] WeldUnit(byte service, byte instance, byte attributeId, byte[] payload)
        {
            Expect(instance == 1, PathUnknown);
            if (attributeId == 0x02 && service == Get) return new[] { _measurementSystem };
            if (attributeId == 0x02 && service == Set)
            {
                _measurementSystem = Value(payload, 0, 1);
                return new byte[0];
            }
            // major*100 + minor in the device's (little-endian) order, then the revision letter.
            if (attributeId == 0x14 && service == Get) return new[] { (byte)_psVersion, (byte)(_psVersion >> 8), (byte)_psRevision };
            if (attributeId == 0x32 && service == Set)
            {
                Expect(payload, 5);
                if (payload[0] == 0xFF) return new[] { CreateLine(payload[4], payload[1], payload[2], payload[3]) };
                if (payload[0] == 0x00) return new[] { DeleteLine(payload[4], payload[1], payload[2], payload[3]) };
                throw Refuse(InvalidValue);
            }
            throw Refuse(AttributeNotSupported);
        }

        private byte[] ServiceFunction(byte service, byte instance, byte attributeId, byte[] payload)
        {
            Expect(service == Set && instance == 1 && (attributeId == 3 || attributeId == 4), PathUnknown);
            Expect(payload, 6);
            if (attributeId == 3)
            {
                // Bytes 2-3: major*100 + minor, high byte first; byte 5: revision letter.
                return new byte[] { 0, 0, (byte)(_wduVersion >> 8), (byte)_wduVersion, 0, (byte)_wduRevision, 0, 0 };
            }
            Reset();
            return new byte[0];
        }

        #region Working data and limits

        private Dictionary<int, int> Defaults()
        {
            return _attributes.ToDictionary(a => a.Id, a => a.Default);
        }

        /// <summary>Working data back to defaults, normal mode.</summary>
        private void Reset()
        {
            _working[1] = Defaults();
            _working[2] = Defaults();
            _mode = 0;
        }

        private Attribute Find(int attributeId)
        {
            Attribute a = _attributes.Find(x => x.Id == attributeId);
            if (a == null) throw Refuse(AttributeNotSupported);
            return a;
        }

        /// <summary>[id][value bytes] for every attribute of instance 1, then of instance 2.</summary>
        private byte[] WholeWorkingData()
        {
            List<byte> reply = new List<byte>();
            for (int instance = 1; instance <= 2; instance++)
            {
                foreach (Attribute a in _attributes)
                {
                    reply.Add((byte)a.Id);
                    reply.AddRange(a.Bytes(_working[instance][a.Id]));
                }
            }
            return reply.ToArray();
        }

        private byte[] WorkingData(byte service, byte instance, byte attributeId, byte[] payload)
        {
            if (service == 0x15 || service == 0x16)
            {
                Expect(instance == 1 && attributeId >= 1 && attributeId <= LastSchedule, NoSuchObject);
                Expect(payload, 0);
                if (service == 0x16)
                {
                    Store(attributeId, SaveBytes());
                    return new byte[0];
                }
                byte[] schedule;
                if (_schedules.TryGetValue(attributeId, out schedule))
                {
                    _working[1] = Decode(schedule, 1);
                    _working[2] = schedule.Length > 2 + InstanceSize ? Decode(schedule, 2) : Defaults();
                    _mode = (byte)(schedule.Length > 2 + InstanceSize ? 1 : 0);
                }
                else
                {
                    Reset();
                }
                return WholeWorkingData();
            }
            if (instance == 0 && attributeId == 2)
            {
                if (service == Get) return new[] { _mode };
                Expect(service == Set, ServiceNotSupported);
                _mode = Value(payload, 0, 1);
                return WholeWorkingData();
            }
            Expect(instance == 1 || instance == 2, NoSuchObject);
            Attribute a = Find(attributeId);
            if (service == Get) return a.Bytes(_working[instance][a.Id]);
            Expect(service == Set, ServiceNotSupported);
            Expect(payload, a.Word ? 2 : 1);
            int value = a.Word ? a.FromBytes(payload, 0) : payload[0];
            Expect(Allowed(instance, a).Contains(value), InvalidValue);
            _working[instance][a.Id] = value;
            List<byte> reply = new List<byte> { (byte)a.Id };
            reply.AddRange(a.Bytes(value));
            // A new method, material or gas moves a dependent material, gas or wire size that no
            // longer has a synergic line to the first one that has.
            foreach (Attribute dependent in _attributes.Where(x => x.FromLines && x.Id > a.Id))
            {
                List<int> allowed = Allowed(instance, dependent);
                if (allowed.Count > 0 && !allowed.Contains(_working[instance][dependent.Id]))
                {
                    _working[instance][dependent.Id] = allowed[0];
                    reply.Add((byte)dependent.Id);
                    reply.AddRange(dependent.Bytes(allowed[0]));
                }
            }
            return reply.ToArray();
        }

        /// <summary>Allowed values, ascending: min..max, or those of the synergic lines for the instance's settings.</summary>
        private List<int> Allowed(int instance, Attribute a)
        {
            if (!a.FromLines) return Enumerable.Range(a.Min, a.Max - a.Min + 1).ToList();
            Dictionary<int, int> w = _working[instance];
            IEnumerable<SynergicLine> lines = _lines.Where(l => l.Method == w[Method]);
            if (a.Id == Material) return lines.Select(l => l.Material).Distinct().OrderBy(v => v).ToList();
            lines = lines.Where(l => l.Material == w[Material]);
            if (a.Id == Gas) return lines.Select(l => l.Gas).Distinct().OrderBy(v => v).ToList();
            return lines.Where(l => l.Gas == w[Gas]).Select(l => l.WireSize).Distinct().OrderBy(v => v).ToList();
        }

        private byte[] Limits(byte service, byte instance, byte attributeId)
        {
            Expect(service == Get, ServiceNotSupported);
            if (instance == 0 && attributeId == 2)
            {
                return BitMap(new[] { 1, 2 }, 2); // the modes, numbered from 1: normal, super pulse
            }
            Expect(instance == 1 || instance == 2, NoSuchObject);
            if (attributeId == 255) return BitMap(_attributes.Select(a => a.Id), 6);
            Attribute attribute = Find(attributeId);
            if (attribute.Discrete) return BitMap(Allowed(instance, attribute), 2);
            return attribute.Bytes(attribute.Min).Concat(attribute.Bytes(attribute.Max)).ToArray();
        }

        /// <summary>Position p (1-based) is bit (p-1)%8 of byte length-1-(p-1)/8: the last byte holds 1-8.</summary>
        private static byte[] BitMap(IEnumerable<int> positions, int length)
        {
            byte[] map = new byte[length];
            foreach (int p in positions)
            {
                map[length - 1 - (p - 1) / 8] |= (byte)(1 << ((p - 1) % 8));
            }
            return map;
        }

        #endregion

        #region Schedule memory

        private byte[] Encode(Dictionary<int, int> values)
        {
            byte[] data = new byte[InstanceSize];
            foreach (Attribute a in _attributes) a.ToBytes(data, a.Position, values[a.Id]);
            return data;
        }

        private Dictionary<int, int> Decode(byte[] schedule, int instance)
        {
            int offset = 2 + (instance - 1) * InstanceSize;
            return _attributes.ToDictionary(a => a.Id, a => a.FromBytes(schedule, offset + a.Position));
        }

        /// <summary>The working data as a schedule: instance 1, and instance 2 in super pulse.</summary>
        private byte[] SaveBytes()
        {
            List<byte> data = new List<byte>(SidVersion);
            data.AddRange(Encode(_working[1]));
            if (_mode == 1) data.AddRange(Encode(_working[2]));
            return data.ToArray();
        }

        /// <summary>A super-pulse schedule at an odd number below 96 also takes the next number.</summary>
        private bool IsPair(int number)
        {
            byte[] data;
            return _schedules.TryGetValue(number, out data) && data.Length > 2 + InstanceSize
                && number % 2 == 1 && number < FirstPointSchedule;
        }

        /// <summary>Stores a schedule; a super-pulse pair needs its next number free.</summary>
        private void Store(int number, byte[] data)
        {
            Expect(data.Length == 2 + InstanceSize || data.Length == 2 + 2 * InstanceSize, InvalidValue);
            Expect(data[0] == SidVersion[0] && data[1] == SidVersion[1], InvalidValue);
            Expect(!IsPair(number - 1), StateConflict);
            bool pair = data.Length > 2 + InstanceSize && number % 2 == 1 && number < FirstPointSchedule;
            Expect(!pair || !_schedules.ContainsKey(number + 1), StateConflict);
            _schedules[number] = (byte[])data.Clone();
        }

        private byte[] ScheduleMemory(byte service, byte instance, byte attributeId, byte[] payload)
        {
            if (instance == 0)
            {
                Expect(service == Get && (attributeId == 0xFF || attributeId == 0xFE), AttributeNotSupported);
                IEnumerable<int> used = _schedules.Keys;
                if (attributeId == 0xFF) used = used.Concat(used.Where(IsPair).Select(n => n + 1)).ToList();
                return BitMap(used, 13);
            }
            Expect(instance <= LastSchedule && attributeId == 0, NoSuchObject);
            switch (service)
            {
                case 0x01:
                    Expect(_schedules.ContainsKey(instance), NoSuchObject);
                    return (byte[])_schedules[instance].Clone();
                case 0x02:
                    Store(instance, payload);
                    return new byte[0];
                case 0x09:
                    Expect(_schedules.ContainsKey(instance), NoSuchObject);
                    _schedules.Remove(instance);
                    return new byte[0];
                default:
                    throw Refuse(ServiceNotSupported);
            }
        }

        #endregion

        #region Synergic lines

        private byte CreateLine(int method, int material, int gas, int wireSize)
        {
            Expect(method >= 1 && method <= _methods && material >= 1 && material <= _materials
                && gas >= 1 && gas <= _gases && wireSize >= 1 && wireSize <= _wireSizes, InvalidValue);
            // The points: schedules 96 and 97, and 98 and 99 too unless the method is the two-point method 2;
            // their wire feed speed must rise from point to point.
            int[] points = method == 2 ? new[] { 96, 97 } : new[] { 96, 97, 98, 99 };
            if (!points.All(_schedules.ContainsKey)) return 1;
            if (_lines.Any(l => l.Is(method, material, gas, wireSize))) return 2;
            if (_lines.Count(l => l.User) >= _maxUserLines) return 3;
            for (int n = 1; n < points.Length; n++)
            {
                if (ScheduleValue(points[n], 1, WireFeedSpeed) <= ScheduleValue(points[n - 1], 1, WireFeedSpeed)) return 4;
            }
            _lines.Add(new SynergicLine(method, material, gas, wireSize, true));
            return 0;
        }

        /// <summary>Deletes the user line of that method, material, gas and wire size.</summary>
        private byte DeleteLine(int method, int material, int gas, int wireSize)
        {
            Func<SynergicLine, bool> matches = l => l.Is(method, material, gas, wireSize);
            List<SynergicLine> found = _lines.Where(l => l.User && matches(l)).ToList();
            if (found.Count == 0) return (byte)(_lines.Any(matches) ? 2 : 3);
            for (int instance = 1; instance <= 1 + _mode; instance++)
            {
                Dictionary<int, int> w = _working[instance];
                if (found.Any(l => l.Is(w[Method], w[Material], w[Gas], w[WireSize]))) return 1;
            }
            _lines.RemoveAll(found.Contains);
            return 0;
        }

        #endregion
    }
}

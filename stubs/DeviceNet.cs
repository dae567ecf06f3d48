/*
 * Stand-in for the DeviceNet driver (AW.DeviceNet) and the device access interface (AW.Devices).
 * DeviceNetAccess carries each explicit message (service, class, instance, attribute, payload) to
 * the simulated power source attached to its unit name ("/FCI1:/" + IO unit name) and decodes the
 * reply. A device error reply becomes a DeviceNetException with the device's general error code.
 */
using System;
using System.Globalization;
using System.Text;
using DRAVEVIO.Robotics.Controllers;

namespace DRAVEVIO.Robotics.AW.DeviceNet
{
    /// <summary>A failed explicit message: the device's general error code, or 0 when the driver itself failed.</summary>
    public class DeviceNetException : Exception
    {
        public DeviceNetException(byte generalStatus, string message)
            : base(string.Format("{0} (general status 0x{1:X2})", message, generalStatus))
        {
            GeneralStatus = generalStatus;
        }

        public byte GeneralStatus { get; private set; }
    }

    /// <summary>Explicit messaging with the device behind one DeviceNet unit.</summary>
    public class DeviceNetAccess : IDisposable
    {
        private const string UnitPrefix = "/FCI1:/";
        private bool _disposed;

        /// <summary>Byte order that the caller sets (ArcitecAccess: little endian); the simulated power source's
        /// data is little endian, and that is how this stand-in reads and writes it.</summary>
        public bool BigEndian { get; set; }

        /// <summary>"/FCI1:/" followed by the IO unit name.</summary>
        public string UnitName { get; set; }

        /// <summary>The identity object's serial number (class 1, instance 1, attribute 6).</summary>
        public uint SerialNumber
        {
            get
            {
                byte[] data = GetData(0x0E, CreateStringPath(0x01, 0x01, 0x06), 4);
                return (uint)(ToUInt(data, 0) | (ToUInt(data, 2) << 16));
            }
        }

        /// <summary>A logical path: 8-bit class, instance and attribute segments, e.g. "20 66 24 01 30 14".</summary>
        public static string CreateStringPath(byte classId, byte instanceId, byte attributeId)
        {
            return string.Format("20 {0:X2} 24 {1:X2} 30 {2:X2}", classId, instanceId, attributeId);
        }

        public byte[] GetData(byte service, string path, int expectedLength)
        {
            return GetData(service, path, null, expectedLength);
        }

        /// <summary>Sends the message and returns the reply; expectedLength above 0 must match it, -1 and 0 take any.</summary>
        public byte[] GetData(byte service, string path, byte[] sendData, int expectedLength)
        {
            byte[] reply = Send(service, path, sendData);
            if (expectedLength > 0 && reply.Length != expectedLength)
            {
                throw new DeviceNetException(0, string.Format("Reply to {0} has {1} bytes, {2} expected", path, reply.Length, expectedLength));
            }
            return reply;
        }

        public void SetData(byte service, string path, byte[] data)
        {
            Send(service, path, data);
        }

        /// <summary>The reply's bytes as characters, one per byte.</summary>
        public string GetString(byte service, string path)
        {
            byte[] reply = Send(service, path, null);
            StringBuilder text = new StringBuilder();
            foreach (byte b in reply)
            {
                text.Append((char)b);
            }
            return text.ToString();
        }

        public byte GetUSInt(byte service, string path)
        {
            return GetData(service, path, 1)[0];
        }

        public ushort GetUInt(byte service, string path)
        {
            return ToUInt(GetData(service, path, 2), 0);
        }

        public short GetInt(byte service, string path)
        {
            return (short)ToUInt(GetData(service, path, 2), 0);
        }

        public ushort[] GetUIntArray(byte service, string path, int count)
        {
            ushort[] values;
            ParseToUInt(GetData(service, path, 2 * count), 0, count, out values);
            return values;
        }

        public short[] GetIntArray(byte service, string path, int count)
        {
            short[] values;
            ParseToInt(GetData(service, path, 2 * count), 0, count, out values);
            return values;
        }

        public void SetUSInt(byte service, string path, byte value)
        {
            Send(service, path, new byte[] { value });
        }

        public void SetUSInt(byte service, string path, byte value, ref byte[] received)
        {
            received = Send(service, path, new byte[] { value });
        }

        public void SetUInt(byte service, string path, ushort value, ref byte[] received)
        {
            received = Send(service, path, FromUInt(value));
        }

        public void SetInt(byte service, string path, short value, ref byte[] received)
        {
            received = Send(service, path, FromUInt((ushort)value));
        }

        /// <summary>Decodes count 16-bit values from start in the device's byte order.</summary>
        public void ParseToUInt(byte[] buffer, int start, int count, out ushort[] values)
        {
            values = new ushort[count];
            for (int n = 0; n < count; n++)
            {
                values[n] = ToUInt(buffer, start + 2 * n);
            }
        }

        public void ParseToInt(byte[] buffer, int start, int count, out short[] values)
        {
            values = new short[count];
            for (int n = 0; n < count; n++)
            {
                values[n] = (short)ToUInt(buffer, start + 2 * n);
            }
        }

        public void Dispose()
        {
            _disposed = true;
        }

        private ushort ToUInt(byte[] buffer, int index)
        {
            return (ushort)(buffer[index] | (buffer[index + 1] << 8));
        }

        private byte[] FromUInt(ushort value)
        {
            return new byte[] { (byte)value, (byte)(value >> 8) };
        }

        /// <summary>Carries one explicit message to the power source attached to UnitName.</summary>
        private byte[] Send(byte service, string path, byte[] payload)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("DeviceNetAccess");
            }
            string ioUnit = UnitName != null && UnitName.StartsWith(UnitPrefix) ? UnitName.Substring(UnitPrefix.Length) : null;
            IoUnitConfig unit = ioUnit == null ? null : VirtualController.Current.FindIoUnit(ioUnit);
            PowerSourceSimulator device = unit != null && unit.Running ? PowerSourceSimulator.For(ioUnit) : null;
            if (device == null)
            {
                throw new DeviceNetException(0, "No connection to unit " + UnitName);
            }
            string[] segments = (path ?? "").Split(' ');
            if (segments.Length != 6 || segments[0] != "20" || segments[2] != "24" || segments[4] != "30")
            {
                throw new DeviceNetException(0, "Not a class/instance/attribute path: " + path);
            }
            return device.Handle(service, ParseHex(segments[1]), ParseHex(segments[3]), ParseHex(segments[5]),
                payload ?? new byte[0]);
        }

        private static byte ParseHex(string text)
        {
            return byte.Parse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }
    }
}

namespace DRAVEVIO.Robotics.AW.Devices
{
    /// <summary>A byte-stream device.</summary>
    public interface IDeviceAccess
    {
        string DeviceName { get; set; }
        bool Open();
        bool Close();
        bool Read(int bytesToRead, out byte[] readData);
        bool Write(byte[] data);
    }
}

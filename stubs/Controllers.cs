/*
 * Stand-in for the robot controller's API (Controllers.*). One virtual controller per process,
 * shared by every new Controller(), loaded from a configuration file (controller.xml beside this
 * assembly, or the file named by the environment variable ARCITEC_CONTROLLER, or Controller.Load).
 * It holds the operating mode, the RAPID execution state and data, mechanical units, IO units with
 * their configuration properties, signals, weld systems and a folder that plays the controller's
 * file system. Changing a signal, RAPID data, the execution state or the operating mode raises the
 * matching event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;

namespace DRAVEVIO.Robotics.Controllers
{
    public enum ControllerOperatingMode { Auto, ManualReducedSpeed, ManualFullSpeed }

    public delegate void OperatingModeChangedEventHandler(object sender, OperatingModeChangedEventArgs e);

    public class OperatingModeChangedEventArgs : EventArgs
    {
        public OperatingModeChangedEventArgs(ControllerOperatingMode newMode, DateTime time)
        {
            NewOperatingMode = newMode;
        }
        public ControllerOperatingMode NewOperatingMode { get; private set; }
    }

    public class GeneralException : Exception
    {
        public GeneralException(Exception inner, string location, string text, object data)
            : base(location + ": " + text, inner)
        {
        }
    }

    /// <summary>An IO unit of the configuration: its name, whether it runs, and its properties.</summary>
    public class IoUnitConfig
    {
        public string Name;
        public bool Running;
        public Dictionary<string, string> Properties = new Dictionary<string, string>();
        /// <summary>Full path of the simulated device's data file, or null.</summary>
        public string PowerSourceFile;
    }

    public class WeldSystemConfig
    {
        public string MechUnit;
        public int Number;
        public string IoUnit;
        public string ProductCode;
        public string Units;
    }

    /// <summary>The state of the one virtual controller.</summary>
    public class VirtualController
    {
        private static VirtualController _current;

        public ControllerOperatingMode OperatingMode;
        public ExecutionStatus ExecutionStatus;
        public string ConfigDirectory;
        public string DiskRoot;
        public string RemoteDirectory;
        public readonly Dictionary<string, string> RapidData = new Dictionary<string, string>();
        public readonly List<MechanicalUnit> MechanicalUnits = new List<MechanicalUnit>();
        public readonly List<IoUnitConfig> IoUnits = new List<IoUnitConfig>();
        public readonly Dictionary<string, Signal> Signals = new Dictionary<string, Signal>();
        public readonly List<WeldSystemConfig> WeldSystems = new List<WeldSystemConfig>();

        public event OperatingModeChangedEventHandler OperatingModeChanged;
        public event ExecutionStatusChangedEventHandler ExecutionStatusChanged;
        internal event EventHandler<DataValueChangedEventArgs> RapidDataChanged;

        /// <summary>Raised after a configuration was loaded, so that attached parts start afresh.</summary>
        public static event EventHandler Loaded;

        public static VirtualController Current
        {
            get
            {
                if (_current == null)
                {
                    string path = Environment.GetEnvironmentVariable("ARCITEC_CONTROLLER");
                    if (string.IsNullOrEmpty(path))
                    {
                        path = Path.Combine(Path.GetDirectoryName(typeof(VirtualController).Assembly.Location), "controller.xml");
                    }
                    Load(path);
                }
                return _current;
            }
        }

        public static void Load(string path)
        {
            VirtualController vc = new VirtualController();
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlElement root = doc.DocumentElement;
            vc.ConfigDirectory = Path.GetDirectoryName(Path.GetFullPath(path));
            vc.OperatingMode = (ControllerOperatingMode)Enum.Parse(typeof(ControllerOperatingMode), root.GetAttribute("operatingMode"));
            vc.ExecutionStatus = (ExecutionStatus)Enum.Parse(typeof(ExecutionStatus), root.GetAttribute("executionStatus"));
            vc.DiskRoot = Path.Combine(vc.ConfigDirectory, root.GetAttribute("disk"));
            vc.RemoteDirectory = root.GetAttribute("remoteDirectory");
            Directory.CreateDirectory(vc.DiskRoot + vc.RemoteDirectory);
            foreach (XmlElement e in root.SelectNodes("RapidData"))
            {
                vc.RapidData[e.GetAttribute("name")] = e.GetAttribute("value");
            }
            foreach (XmlElement e in root.SelectNodes("MechanicalUnit"))
            {
                vc.MechanicalUnits.Add(new MechanicalUnit(e.GetAttribute("name"),
                    (MechanicalUnitType)Enum.Parse(typeof(MechanicalUnitType), e.GetAttribute("type")), e.GetAttribute("task")));
            }
            foreach (XmlElement e in root.SelectNodes("IoUnit"))
            {
                IoUnitConfig unit = new IoUnitConfig();
                foreach (XmlAttribute a in e.Attributes)
                {
                    unit.Properties[a.Name] = a.Value;
                }
                unit.Name = e.GetAttribute("name");
                unit.Running = e.GetAttribute("running") == "true";
                if (e.HasAttribute("powerSource"))
                {
                    unit.PowerSourceFile = Path.Combine(vc.ConfigDirectory, e.GetAttribute("powerSource"));
                }
                vc.IoUnits.Add(unit);
            }
            foreach (XmlElement e in root.SelectNodes("Signal"))
            {
                Signal signal = e.GetAttribute("type") == "Analog" ? (Signal)new AnalogSignal() : new DigitalSignal();
                signal.Name = e.GetAttribute("name");
                signal.Unit = e.GetAttribute("unit");
                signal.Mapping = e.GetAttribute("mapping");
                signal.Value = float.Parse(e.GetAttribute("value"), System.Globalization.CultureInfo.InvariantCulture);
                vc.Signals[signal.Name] = signal;
            }
            foreach (XmlElement e in root.SelectNodes("WeldSystem"))
            {
                WeldSystemConfig ws = new WeldSystemConfig();
                ws.MechUnit = e.GetAttribute("mechUnit");
                ws.Number = int.Parse(e.GetAttribute("number"));
                ws.IoUnit = e.GetAttribute("ioUnit");
                ws.ProductCode = e.GetAttribute("productCode");
                ws.Units = e.GetAttribute("units");
                vc.WeldSystems.Add(ws);
            }
            _current = vc;
            if (Loaded != null)
            {
                Loaded(vc, EventArgs.Empty);
            }
        }

        public IoUnitConfig FindIoUnit(string name)
        {
            return IoUnits.Find(delegate(IoUnitConfig u) { return u.Name == name; });
        }

        public void SetOperatingMode(ControllerOperatingMode mode)
        {
            OperatingMode = mode;
            if (OperatingModeChanged != null)
            {
                OperatingModeChanged(this, new OperatingModeChangedEventArgs(mode, DateTime.Now));
            }
        }

        public void SetExecutionStatus(ExecutionStatus status)
        {
            ExecutionStatus = status;
            if (ExecutionStatusChanged == null)
            {
                return;
            }
            // The controller tells each subscriber on its own: one that fails (a view not on screen has
            // no window to Invoke on) neither stops the others nor reaches the one that changed the state.
            foreach (ExecutionStatusChangedEventHandler handler in ExecutionStatusChanged.GetInvocationList())
            {
                try
                {
                    handler(this, new ExecutionStatusChangedEventArgs(status));
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine("ExecutionStatusChanged subscriber failed: " + ex.Message);
                }
            }
        }

        public void SetRapidData(string name, string value)
        {
            RapidData[name] = value;
            if (RapidDataChanged != null)
            {
                RapidDataChanged(name, new DataValueChangedEventArgs());
            }
        }

        public void SetSignal(string name, float value)
        {
            Signals[name].Set(value);
        }

        /// <summary>Maps a controller path, with or without a 5-character volume prefix, to the disk folder.</summary>
        public string LocalPath(string controllerPath)
        {
            string path = controllerPath.Replace('\\', '/');
            if (path.Length > 5 && path[4] == ':')
            {
                path = path.Substring(5);
            }
            return DiskRoot + (path.StartsWith("/") ? path : "/" + path);
        }
    }

    public class Controller : IDisposable
    {
        private VirtualController _vc = VirtualController.Current;

        public static void Load(string configPath)
        {
            VirtualController.Load(configPath);
        }

        public FileSystem FileSystem { get { return new FileSystem(_vc); } }
        public Rapid Rapid { get { return new Rapid(_vc); } }
        public IOSystem IOSystem { get { return new IOSystem(_vc); } }
        public MotionSystem MotionSystem { get { return new MotionSystem(_vc); } }
        public ControllerOperatingMode OperatingMode { get { return _vc.OperatingMode; } }
        /// <summary>
        /// This stub returns the local computer's current time. A controller API reports the robot
        /// controller's own clock.
        /// </summary>
        public DateTime DateTime { get { return DateTime.Now; } }

        public event OperatingModeChangedEventHandler OperatingModeChanged
        {
            add { _vc.OperatingModeChanged += value; }
            remove { _vc.OperatingModeChanged -= value; }
        }

        public void Dispose()
        {
        }
    }
}

namespace DRAVEVIO.Robotics.Controllers.FileSystemDomain
{
    public class ControllerFileSystemInfo
    {
        public ControllerFileSystemInfo(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public class ControllerDirectoryInfo : ControllerFileSystemInfo
    {
        public ControllerDirectoryInfo(string name) : base(name) { }
    }

    public class FileSystem : IDisposable
    {
        private VirtualController _vc;

        internal FileSystem(VirtualController vc) { _vc = vc; }

        public string RemoteDirectory
        {
            get { return _vc.RemoteDirectory; }
            set { _vc.RemoteDirectory = value; }
        }

        public void PutFile(string localFile, string remoteFile)
        {
            File.Copy(localFile, _vc.LocalPath(remoteFile), true);
        }

        public void GetFile(string remoteFile, string localFile)
        {
            File.Copy(_vc.LocalPath(remoteFile), localFile, true);
        }

        public bool Exists(string path)
        {
            return File.Exists(_vc.LocalPath(path)) || Directory.Exists(_vc.LocalPath(path));
        }

        public ControllerFileSystemInfo[] GetFilesAndDirectories(string dir)
        {
            List<ControllerFileSystemInfo> infos = new List<ControllerFileSystemInfo>();
            string local = _vc.LocalPath(dir);
            foreach (string d in Directory.GetDirectories(local))
            {
                infos.Add(new ControllerDirectoryInfo(Path.GetFileName(d)));
            }
            foreach (string f in Directory.GetFiles(local))
            {
                infos.Add(new ControllerFileSystemInfo(Path.GetFileName(f)));
            }
            return infos.ToArray();
        }

        public void Dispose()
        {
        }
    }
}

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    public enum ExecutionStatus { Stopped, Running }

    public delegate void ExecutionStatusChangedEventHandler(object sender, ExecutionStatusChangedEventArgs e);

    public class ExecutionStatusChangedEventArgs : EventArgs
    {
        public ExecutionStatusChangedEventArgs(ExecutionStatus status) { NewStatus = status; }
        public ExecutionStatus NewStatus { get; private set; }
    }

    public delegate void DataValueChangedEventHandler(object sender, DataValueChangedEventArgs e);

    public class DataValueChangedEventArgs : EventArgs
    {
    }

    public class Rapid : IDisposable
    {
        private VirtualController _vc;

        internal Rapid(VirtualController vc) { _vc = vc; }

        public RapidData GetRapidData(params string[] path)
        {
            // This stub looks the data up by the last path element only and ignores any task or
            // module names before it. Two RAPID data with the same name in different modules or
            // tasks therefore share one entry. A controller API resolves the symbol along the
            // whole path.
            return new RapidData(_vc, path[path.Length - 1]);
        }

        public event ExecutionStatusChangedEventHandler ExecutionStatusChanged
        {
            add { _vc.ExecutionStatusChanged += value; }
            remove { _vc.ExecutionStatusChanged -= value; }
        }

        public void Dispose()
        {
        }
    }

    public class RapidData : IDisposable
    {
        private VirtualController _vc;
        private string _name;
        private DataValueChangedEventHandler _valueChanged;

        internal RapidData(VirtualController vc, string name)
        {
            _vc = vc;
            _name = name;
            _vc.RapidDataChanged += OnRapidDataChanged;
        }

        public object Value { get { return _vc.RapidData[_name]; } }

        public event DataValueChangedEventHandler ValueChanged
        {
            add { _valueChanged += value; }
            remove { _valueChanged -= value; }
        }

        private void OnRapidDataChanged(object name, DataValueChangedEventArgs e)
        {
            if ((string)name == _name && _valueChanged != null)
            {
                _valueChanged(this, e);
            }
        }

        public void Dispose()
        {
            _vc.RapidDataChanged -= OnRapidDataChanged;
        }
    }
}

namespace DRAVEVIO.Robotics.Controllers.IOSystemDomain
{
    public enum IOFilterTypes { Analog, Digital }

    public delegate void SignalChangedEventHandler(object sender, SignalChangedEventArgs e);

    public class SignalState
    {
        public SignalState(float value) { Value = value; }
        public float Value { get; private set; }
    }

    public class SignalChangedEventArgs : EventArgs
    {
        public SignalChangedEventArgs(SignalState state) { NewSignalState = state; }
        public SignalState NewSignalState { get; private set; }
    }

    public class Signal : IDisposable
    {
        public string Name;
        public string Unit;
        public string Mapping;
        public float Value;

        public event SignalChangedEventHandler Changed;

        internal void Set(float value)
        {
            Value = value;
            if (Changed != null)
            {
                Changed(this, new SignalChangedEventArgs(new SignalState(value)));
            }
        }

        public void Dispose()
        {
        }
    }

    public class DigitalSignal : Signal
    {
    }

    public class AnalogSignal : Signal
    {
    }

    public class IOSystem : IDisposable
    {
        private VirtualController _vc;

        internal IOSystem(VirtualController vc) { _vc = vc; }

        public Signal GetSignal(string name)
        {
            return _vc.Signals[name];
        }

        public void Dispose()
        {
        }
    }
}

namespace DRAVEVIO.Robotics.Controllers.MotionDomain
{
    public enum MechanicalUnitType { TcpRobot, SingleAxis }

    public class MechanicalUnit : IDisposable
    {
        public MechanicalUnit(string name, MechanicalUnitType type, string task)
        {
            Name = name;
            Type = type;
            Task = task;
        }
        public string Name { get; private set; }
        public MechanicalUnitType Type { get; private set; }
        public string Task { get; private set; }

        public void Dispose()
        {
        }
    }

    public class MechanicalUnitCollection : List<MechanicalUnit>
    {
    }

    public class MotionSystem : IDisposable
    {
        private VirtualController _vc;

        internal MotionSystem(VirtualController vc) { _vc = vc; }

        public MechanicalUnitCollection GetMechanicalUnits()
        {
            MechanicalUnitCollection units = new MechanicalUnitCollection();
            units.AddRange(_vc.MechanicalUnits);
            return units;
        }

        public void Dispose()
        {
        }
    }
}

/*
 * Stand-in for the pendant's host framework around power-source plug-ins (AW.PowerSources and the
 * small host namespaces beside it): the weld system context, the plug-in interfaces, application
 * settings kept in a file on the controller, unit conversion, text formatting and the controller
 * helpers. Written from the plug-in's calls; it answers from the virtual controller (Controllers.cs).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Processes.Arc;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace DRAVEVIO.Robotics.AW.PowerSources
{
    /// <summary>Ok, OK, Success and OnLine are one value: the unit answers.</summary>
    public enum IOState
    {
        Ok = 0,
        OK = Ok,
        Success = Ok,
        OnLine = Ok,
        NoUnit,
        NotConfigured,
        ApparentlyWrongUnitName,
        Error
    }

    public enum LocaleUnits
    {
        US,
        US_UNITS = US,
        LOC_US = US,
        SI,
        SI_UNITS = SI,
        LOC_METRIC = SI,
        Ie,
        EUROPEAN_UNITS = Ie,
        LOC_DISPLAY = Ie
    }

    public class WeldSystemDefinition
    {
        public string MechUnitName;
        public int Number;
        public string IoUnitName { get; set; }
        public string ProductCode { get; set; }
        public string Units { get; set; }
    }

    public class WeldSystem
    {
        public WeldSystem(WeldSystemDefinition definition)
        {
            Definition = definition;
            IoState = IOState.NotConfigured;
        }
        public WeldSystemDefinition Definition { get; private set; }
        /// <summary>Recorded by the host from the view's IsCompatible answer.</summary>
        public IOState IoState { get; set; }
    }

    public class WeldSystemEventArgs : EventArgs
    {
        public WeldSystemEventArgs(WeldSystem weldSystem) { WeldSystem = weldSystem; }
        public WeldSystem WeldSystem { get; private set; }
    }

    public delegate IOState IsCompatibleDelegate(WeldSystemDefinition definition);

    public interface IIntegratedPSView
    {
        IOState IsCompatible(WeldSystemDefinition definition);
        ITune CreateTuningPlugin();
        bool UserControlsEnabled { set; }
        void Activate();
        void Deactivate();
    }

    /// <summary>The weld systems of the controller configuration, one WeldSystem object each per configuration.</summary>
    public class WeldUnitMap : IEnumerable
    {
        private static object _loadedFrom;
        private static List<WeldSystem> _systems;

        internal static List<WeldSystem> Systems
        {
            get
            {
                VirtualController vc = VirtualController.Current;
                if (_loadedFrom != vc)
                {
                    _systems = new List<WeldSystem>();
                    foreach (WeldSystemConfig c in vc.WeldSystems)
                    {
                        WeldSystemDefinition d = new WeldSystemDefinition();
                        d.MechUnitName = c.MechUnit;
                        d.Number = c.Number;
                        d.IoUnitName = c.IoUnit;
                        d.ProductCode = c.ProductCode;
                        d.Units = c.Units;
                        _systems.Add(new WeldSystem(d));
                    }
                    _loadedFrom = vc;
                }
                return _systems;
            }
        }

        public WeldSystemDefinition GetWeldSystem(string mechUnitName, int weldSystem)
        {
            WeldSystem found = Systems.Find(delegate(WeldSystem w) { return w.Definition.MechUnitName == mechUnitName && w.Definition.Number == weldSystem; });
            return found == null ? null : found.Definition;
        }

        public IEnumerator GetEnumerator()
        {
            foreach (WeldSystem w in Systems)
            {
                yield return w.Definition;
            }
        }
    }

    public class IntegratedPowerSourceConfig : IDisposable
    {
        public WeldUnitMap WeldUnitMap { get { return new WeldUnitMap(); } }
        public void Dispose() { }
    }

    /// <summary>The process context: the weld system that the RAPID data nActWeldSystem names.</summary>
    public class Process : IDisposable
    {
        public WeldSystem ActiveWeldSystem
        {
            get
            {
                int number = int.Parse(VirtualController.Current.RapidData["nActWeldSystem"]);
                return WeldUnitMap.Systems.Find(delegate(WeldSystem w) { return w.Definition.Number == number; });
            }
        }
        public void Dispose() { }
    }

    public class IntegratedPowerSourceBaseDialog : GTPUMasterDialog
    {
        private RapidData _activeWeldSystemData;

        public IntegratedPowerSourceBaseDialog()
        {
            _activeWeldSystemData = new Controller().Rapid.GetRapidData("nActWeldSystem");
            _activeWeldSystemData.ValueChanged += delegate(object sender, DataValueChangedEventArgs e)
            {
                OnActiveWeldSystemChanged(this, new WeldSystemEventArgs(ActiveWeldSystem));
            };
        }

        protected WeldSystem ActiveWeldSystem
        {
            get
            {
                using (Process process = new Process())
                {
                    return process.ActiveWeldSystem;
                }
            }
        }

        protected virtual void OnActiveWeldSystemChanged(object sender, WeldSystemEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            _activeWeldSystemData.Dispose();
            base.Dispose(disposing);
        }
    }

    public class ScheduleInformation
    {
        public ScheduleInformation(int startNumber, int endNumber)
        {
            StartNumber = startNumber;
            EndNumber = endNumber;
        }
        public int StartNumber { get; private set; }
        public int EndNumber { get; private set; }
        public override string ToString()
        {
            return StartNumber == EndNumber ? StartNumber.ToString() : StartNumber + "-" + EndNumber;
        }
    }

    public class ScheduleInformationList : IEnumerable
    {
        private List<ScheduleInformation> _list = new List<ScheduleInformation>();
        public void Add(ScheduleInformation info) { _list.Add(info); }
        public int Count { get { return _list.Count; } }
        public ScheduleInformation this[int index] { get { return _list[index]; } }
        /// <summary>The entry that holds the number, as its start or its end, or null.</summary>
        public ScheduleInformation Find(int scheduleNumber)
        {
            return _list.Find(delegate(ScheduleInformation s) { return s.StartNumber <= scheduleNumber && scheduleNumber <= s.EndNumber; });
        }
        public IEnumerator GetEnumerator() { return _list.GetEnumerator(); }
    }

    public interface IScheduleBinaryContainer
    {
        int Number { get; }
        byte[] BinaryData { get; }
    }

    public interface ISidFileData
    {
        string GetVersion(byte firstPart, byte secondPart);
        IScheduleBinaryContainer[] GetScheduleData(byte[] sidFileData);
        byte[] CreateSidFileData(IScheduleBinaryContainer[] scheduleDatas);
    }

    public interface ISidComponent
    {
        int AttributeId { get; }
        string ValueResourcePrefix { get; }
        string Name { get; set; }
        string Value { get; set; }
        string Unit { get; set; }
        string Information { get; set; }
        int Instance { get; }
        string NativeUnitSymbol { get; }
        string NativeValue { get; }
    }

    public interface ISidComponentList : IEnumerable
    {
        ISidComponent this[int index] { get; set; }
        int Count { get; }
        ISidComponent Find(int attributeId);
    }

    public interface ISidSchedule
    {
        ISidComponentList Items { get; }
        int NumberOfInstances { get; }
    }

    public interface IScheduleBufferViewer : IDisposable
    {
        ISidSchedule GetItems(byte[] scheduleData);
    }

    public interface IResourceHelper
    {
        void GetValueResourceId(int attribute, int valueIndex, string culture, string prefix, out string resourceId, out string extendedResourceId);
        bool GetParamResourceId(string paramId, out string resourceId);
        bool GetUnitResourceId(string unit, out string resourceId);
    }

    public interface IFormatterHelper
    {
        string FormatAsTxt(int columns, List<string> items);
        string FormatAsCsv(int columns, List<string> items);
    }

    /// <summary>Lays a flat list out in rows of N columns.</summary>
    public class FormatterHelper : IFormatterHelper
    {
        public string FormatAsTxt(int columns, List<string> items)
        {
            int[] widths = new int[columns];
            for (int i = 0; i < items.Count; i++)
            {
                widths[i % columns] = Math.Max(widths[i % columns], items[i].Length);
            }
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < items.Count; i++)
            {
                bool last = i % columns == columns - 1 || i == items.Count - 1;
                text.Append(last ? items[i] : items[i].PadRight(widths[i % columns] + 2));
                if (last)
                {
                    text.Append("\r\n");
                }
            }
            return text.ToString();
        }

        public string FormatAsCsv(int columns, List<string> items)
        {
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < items.Count; i++)
            {
                string item = items[i].IndexOfAny(new char[] { ',', '"' }) >= 0 ? "\"" + items[i].Replace("\"", "\"\"") + "\"" : items[i];
                text.Append(item);
                text.Append(i % columns == columns - 1 || i == items.Count - 1 ? "\r\n" : ",");
            }
            return text.ToString();
        }
    }

    /// <summary>Converts the power source's units to the weld system's units and back.</summary>
    public class ConversionHelper
    {
        private bool Factor(string unitSymbol, LocaleUnits units, out float factor, out string convertedUnit)
        {
            factor = 1;
            convertedUnit = unitSymbol;
            if (units == LocaleUnits.US)
            {
                switch (unitSymbol)
                {
                    case "m/min": factor = 1000f / 25.4f; convertedUnit = "ipm"; break;
                    case "mm/s": factor = 60f / 25.4f; convertedUnit = "ipm"; break;
                    case "kJ/mm": factor = 25.4f; convertedUnit = "kJ/inch"; break;
                }
            }
            else if (units == LocaleUnits.SI && unitSymbol == "m/min")
            {
                factor = 1000f / 60f;
                convertedUnit = "mm/s";
            }
            return factor != 1;
        }

        public float Convert(float value, string unitSymbol, LocaleUnits units, out string convertedUnit)
        {
            return Convert(value, unitSymbol, units, out convertedUnit, false);
        }

        /// <summary>With reverse true the value is in the converted unit and comes back in unitSymbol.</summary>
        public float Convert(float value, string unitSymbol, LocaleUnits units, out string convertedUnit, bool reverse)
        {
            float factor;
            if (!Factor(unitSymbol, units, out factor, out convertedUnit))
            {
                return value;
            }
            return (float)Math.Round(reverse ? value / factor : value * factor, 2);
        }

        public string GetConvertedUnit(string unitSymbol, LocaleUnits units)
        {
            float factor;
            string convertedUnit;
            Factor(unitSymbol, units, out factor, out convertedUnit);
            return convertedUnit;
        }
    }

    public enum SettingsKind { Boolean, Info }

    public class Setting
    {
        public Setting(string name, string title, object value, SettingsKind kind, bool visible)
        {
            Name = name;
            Title = title;
            Value = value;
            SettingsKind = kind;
            Visible = visible;
        }
        public string Name { get; private set; }
        public string Title { get; private set; }
        public object Value { get; set; }
        public SettingsKind SettingsKind { get; private set; }
        public bool Visible { get; private set; }

        public bool GetValue(out bool value)
        {
            value = Value is bool && (bool)Value;
            return Value is bool;
        }
    }

    public class Settings : IEnumerable
    {
        private List<Setting> _items = new List<Setting>();

        protected virtual List<Setting> GetDefaultSettings()
        {
            return new List<Setting>();
        }

        /// <summary>Fills the proxy with its defaults, sharing the stored Setting objects and storing missing defaults.</summary>
        public void SyncToProxy(Settings proxy)
        {
            foreach (Setting setting in proxy.GetDefaultSettings())
            {
                Setting stored = Find(setting.Name);
                if (stored == null)
                {
                    _items.Add(setting);
                    stored = setting;
                }
                proxy._items.Add(stored);
            }
        }

        public Setting Find(string name)
        {
            return _items.Find(delegate(Setting s) { return s.Name == name; });
        }

        internal void Add(Setting setting)
        {
            _items.Add(setting);
        }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }

    public class ViewGroup
    {
        public ViewGroup(string name)
        {
            Name = name;
            VisibleKeys = new List<string>();
        }
        public string Name { get; set; }
        public List<string> VisibleKeys { get; set; }
    }

    public class PowerSourceApplicationSettings
    {
        internal int PowerSourceIdentifier;
        internal int ProductCode;
        private List<string> _tuningKeys = new List<string>();
        private Settings _settings = new Settings();
        private List<ViewGroup> _viewGroups = new List<ViewGroup>();
        public List<string> TuningKeys { get { return _tuningKeys; } }
        public Settings Settings { get { return _settings; } }
        public List<ViewGroup> ViewGroups { get { return _viewGroups; } }
    }

    /// <summary>
    /// The application settings of the power sources, per power source id and product code, in the
    /// file HOME:/IntegratedPowerSource.xml on the controller; empty defaults when there is none.
    /// Every handler works on one store per controller (a view changes it through its own handler,
    /// another handler saves it or reloads it); the first handler for a controller loads the file.
    /// </summary>
    public class ApplicationSettingsHandler
    {
        public const string FileName = "HOME:/IntegratedPowerSource.xml";
        private static readonly List<PowerSourceApplicationSettings> _configs = new List<PowerSourceApplicationSettings>();
        private static VirtualController _loadedFor;

        public ApplicationSettingsHandler()
        {
            if (_loadedFor != VirtualController.Current)
            {
                Load();
            }
        }

        /// <summary>Reads the store again from the file, dropping unsaved changes.</summary>
        public void Load()
        {
            _configs.Clear();
            _loadedFor = VirtualController.Current;
            string path = VirtualController.Current.LocalPath(FileName);
            if (!File.Exists(path))
            {
                return;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            foreach (XmlElement e in doc.DocumentElement.SelectNodes("PowerSource"))
            {
                PowerSourceApplicationSettings config = new PowerSourceApplicationSettings();
                config.PowerSourceIdentifier = int.Parse(e.GetAttribute("id"));
                config.ProductCode = int.Parse(e.GetAttribute("productCode"));
                foreach (XmlElement k in e.SelectNodes("TuningKey"))
                {
                    config.TuningKeys.Add(k.InnerText);
                }
                foreach (XmlElement s in e.SelectNodes("Setting"))
                {
                    SettingsKind kind = (SettingsKind)Enum.Parse(typeof(SettingsKind), s.GetAttribute("kind"));
                    bool flag;
                    object value = bool.TryParse(s.GetAttribute("value"), out flag) ? (object)flag : s.GetAttribute("value");
                    config.Settings.Add(new Setting(s.GetAttribute("name"), s.GetAttribute("title"), value, kind, s.GetAttribute("visible") == "True"));
                }
                foreach (XmlElement g in e.SelectNodes("ViewGroup"))
                {
                    ViewGroup group = new ViewGroup(g.GetAttribute("name"));
                    foreach (XmlElement k in g.SelectNodes("Key"))
                    {
                        group.VisibleKeys.Add(k.InnerText);
                    }
                    config.ViewGroups.Add(group);
                }
                _configs.Add(config);
            }
        }

        public bool Save()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement("ApplicationSettings");
                doc.AppendChild(root);
                foreach (PowerSourceApplicationSettings config in _configs)
                {
                    XmlElement e = Append(root, "PowerSource", null);
                    e.SetAttribute("id", config.PowerSourceIdentifier.ToString());
                    e.SetAttribute("productCode", config.ProductCode.ToString());
                    foreach (string key in config.TuningKeys)
                    {
                        Append(e, "TuningKey", key);
                    }
                    foreach (Setting setting in config.Settings)
                    {
                        XmlElement s = Append(e, "Setting", null);
                        s.SetAttribute("name", setting.Name);
                        s.SetAttribute("title", setting.Title);
                        s.SetAttribute("value", Convert.ToString(setting.Value, CultureInfo.InvariantCulture));
                        s.SetAttribute("kind", setting.SettingsKind.ToString());
                        s.SetAttribute("visible", setting.Visible.ToString());
                    }
                    foreach (ViewGroup group in config.ViewGroups)
                    {
                        XmlElement g = Append(e, "ViewGroup", null);
                        g.SetAttribute("name", group.Name);
                        foreach (string key in group.VisibleKeys)
                        {
                            Append(g, "Key", key);
                        }
                    }
                }
                doc.Save(VirtualController.Current.LocalPath(FileName));
                return true;
            }
            catch (Exception ex)
            {
                Diagnostics.Debug.WriteLine(ex, this, "Save");
                return false;
            }
        }

        private static XmlElement Append(XmlElement parent, string name, string text)
        {
            XmlElement e = parent.OwnerDocument.CreateElement(name);
            if (text != null)
            {
                e.InnerText = text;
            }
            parent.AppendChild(e);
            return e;
        }

        public PowerSourceApplicationSettings GetConfig(int powerSourceIdentifier, int productCode)
        {
            PowerSourceApplicationSettings config = _configs.Find(delegate(PowerSourceApplicationSettings c)
            {
                return c.PowerSourceIdentifier == powerSourceIdentifier && c.ProductCode == productCode;
            });
            if (config == null)
            {
                config = new PowerSourceApplicationSettings();
                config.PowerSourceIdentifier = powerSourceIdentifier;
                config.ProductCode = productCode;
                _configs.Add(config);
            }
            return config;
        }
    }

    /// <summary>Answers from the IO configuration of the virtual controller.</summary>
    public class ConfigurationDatabaseHelper : IDisposable
    {
        public enum EioTypeName { DeviceTypes, IoUnit }

        public string ReadProperty(EioTypeName type, string instanceName, string propertyName)
        {
            IoUnitConfig unit = VirtualController.Current.FindIoUnit(instanceName);
            string value;
            return unit != null && unit.Properties.TryGetValue(propertyName, out value) ? value : null;
        }

        /// <summary>The names of the signals of the filter's type mapped on each given bit range of the unit.</summary>
        public List<string> GetSignalNames(IOFilterTypes filter, string ioUnitName, params string[] mappings)
        {
            List<string> names = new List<string>();
            foreach (string mapping in mappings)
            {
                string name = string.Empty;
                foreach (Signal signal in VirtualController.Current.Signals.Values)
                {
                    if (signal.Unit == ioUnitName && signal.Mapping == mapping && (signal is AnalogSignal) == (filter == IOFilterTypes.Analog))
                    {
                        name = signal.Name;
                    }
                }
                names.Add(name);
            }
            return names;
        }

        public void Dispose() { }
    }

    public class IOSystemHelper : IDisposable
    {
        public bool IsIOUnitRunning(string ioUnitName)
        {
            IoUnitConfig unit = VirtualController.Current.FindIoUnit(ioUnitName);
            return unit != null && unit.Running;
        }

        public void Dispose() { }
    }

    public static class FileSystemHelper
    {
        public static string GetAssemblyDirectory(Assembly assembly)
        {
            return Path.GetDirectoryName(assembly.Location);
        }
    }

    /// <summary>Follows the controller: InAuto, InProduction (RAPID running) and its change event.</summary>
    public class ExecutionHelper : IDisposable
    {
        private Controller _controller = new Controller();
        private Rapid _rapid;

        public bool InAuto { get { return _controller.OperatingMode == ControllerOperatingMode.Auto; } }
        public bool InProduction { get { return VirtualController.Current.ExecutionStatus == ExecutionStatus.Running; } }
        public event EventHandler ProductionModeChanged;

        public void Activate()
        {
            if (_rapid == null)
            {
                _rapid = _controller.Rapid;
                _rapid.ExecutionStatusChanged += OnExecutionStatusChanged;
            }
        }

        public void Deactivate()
        {
            if (_rapid != null)
            {
                _rapid.ExecutionStatusChanged -= OnExecutionStatusChanged;
                _rapid = null;
            }
        }

        private void OnExecutionStatusChanged(object sender, ExecutionStatusChangedEventArgs e)
        {
            if (ProductionModeChanged != null)
            {
                ProductionModeChanged(this, EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            Deactivate();
        }
    }
}

namespace DRAVEVIO.Robotics.AW.Diagnostics
{
    public static class Debug
    {
        public static void WriteLine(Exception ex, object source, string location)
        {
            WriteLine(ex, source, location, "");
        }

        public static void WriteLine(Exception ex, object source, string location, string extraInfo)
        {
            System.Diagnostics.Trace.WriteLine(string.Format("{0}.{1}: {2} {3}", source, location, ex.Message, extraInfo));
        }
    }
}

namespace DRAVEVIO.Robotics.Diagnostics
{
    public static class Trace
    {
        public static void WriteLine(string text)
        {
            System.Diagnostics.Trace.WriteLine(text);
        }
    }
}

namespace DRAVEVIO.Robotics.Dcl
{
    public static class ExceptionHelp
    {
        public static void ReThrowException(object source, string location, Exception ex)
        {
            throw new ApplicationException(source + "." + location, ex);
        }
    }
}

namespace DRAVEVIO.Robotics.Tps.Resources
{
    /// <summary>Texts and images of a resource assembly; an unknown text id gives the id itself, an unknown image null.</summary>
    public class TpsResourceManager : System.Resources.ResourceManager
    {
        private Assembly _assembly;

        public TpsResourceManager(string baseName, Assembly assembly) : base(baseName, assembly)
        {
            _assembly = assembly;
        }

        public override string GetString(string name)
        {
            return base.GetString(name) ?? name;
        }

        public System.Drawing.Image GetImage(string name)
        {
            Stream stream = _assembly.GetManifestResourceStream(name);
            return stream == null ? null : System.Drawing.Image.FromStream(stream);
        }
    }

    public static class ExceptionHandler
    {
        public static void TraceHandledSystemExceptions(object source, string location, Exception ex)
        {
            TraceHandledSystemExceptions(source, location, ex, "");
        }

        public static void TraceHandledSystemExceptions(object source, string location, Exception ex, string extraInfo)
        {
            System.Diagnostics.Trace.WriteLine(string.Format("{0}.{1}: {2} {3}", source, location, ex.Message, extraInfo));
        }
    }
}

namespace DRAVEVIO.Robotics.Taf.Base
{
    public interface ITacActivation
    {
        void Activate();
        void Deactivate();
    }

    public static class TafAssembly
    {
        /// <summary>Loads the assembly from beside the application.</summary>
        public static Assembly Load(string fileName)
        {
            return Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName));
        }
    }
}

namespace DRAVEVIO.Robotics.AW.ArcWelding
{
    public enum TuningDomain { WeldData }

    public class TuningVariable
    {
        public string Name { get; set; }
        public string NameToDisplay { get; set; }
        public string Unit { get; set; }
        public bool Enabled { get; set; }
        public double Value { get; set; }
        public double OriginalValue { get; set; }
        public double Increment { get; set; }
        public TuningDomain Domain { get; set; }
        public bool AvailableOffLine { get; set; }
        public bool UsingOriginalValue { get; set; }
    }
}

namespace DRAVEVIO.Robotics.Processes.Arc
{
    using DRAVEVIO.Robotics.AW.ArcWelding;

    /// <summary>The host's tuning plug-in base: the tuning window calls these.</summary>
    public abstract class ITune : IDisposable
    {
        public abstract void Dispose();
        public abstract TuningVariable[] QueryVariables();
        public abstract void Start();
        public abstract void NewWeldSegment();
        public abstract void Stop();
        public abstract void ReadVariable(string varName, out TuningVariable variable);
        public abstract void WriteVariable(TuningVariable variable);
    }

    public struct ArcData
    {
        public int Schedule { get; set; }
    }

    /// <summary>
    /// The RAPID weld data record: [weld_speed, org_weld_speed, [main arc: schedule, ...], [...]].
    /// A value type: the weld monitor fills a field of it that it never creates.
    /// </summary>
    public struct WeldData
    {
        public float WeldSpeed { get; private set; }
        public ArcData MainArc { get; private set; }

        public void FillFromString(string rapidValue)
        {
            string[] parts = rapidValue.Replace("[", "").Replace("]", "").Split(',');
            WeldSpeed = float.Parse(parts[0], CultureInfo.InvariantCulture);
            ArcData mainArc = new ArcData();
            mainArc.Schedule = (int)float.Parse(parts[2], CultureInfo.InvariantCulture);
            MainArc = mainArc;
        }
    }
}

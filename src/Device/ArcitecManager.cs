/*
 * Connects to a welding power source behind a DeviceNet unit and keeps a local cache of its
 * attribute values. Open reads the vendor id, product code and address from the configuration and
 * checks that the unit is running. InitPowerSource then identifies the machine and builds the
 * attribute list, the rule table and one cache entry per attribute and instance. Read answers from
 * that cache. Write and RestoreSchedule send a request, then parse the reply into the cache and
 * into per-instance lists of changed attributes, which ActivateInstance hands back later. Limits,
 * schedules, synergic lines and versions go straight to the device through ArcitecAccess, so Open
 * must succeed first and Dispose ends all device access.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DRAVEVIO.Robotics.AW.DeviceNet;
using DRAVEVIO.Robotics.AW.Diagnostics;
using DRAVEVIO.Robotics.AW.PowerSources;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec.Device
{
  /// <summary>
  /// The interface between a robot program and an Arcitec type of power source.
  /// Types of power sources that are supported are LRC, MigRob/Aristo MIG 500
  /// and Aristo MIG 400.
  /// </summary>
  public class ArcitecManager : IDisposable
  {
    /// <summary>
    /// Identifies the type of the connected power source.
    /// </summary>
    public enum PowerSourceType
    {
      /// <summary>
      /// InitPowerSource casts the number returned by ArcitecAccess.GetPowerSourceIdentifier to
      /// this enum, and PowerSourceIdentifier casts it back, so these values must match the numbers
      /// the device reports.
      /// </summary>
      UnknownOrNone = -1,
      LRC = 20,
      MigRobOrAristoMig500 = 17,
      AristoMig400 = 11
    }

    /// <summary>
    /// The current measurement system
    /// </summary>
    public enum MeasurementSystem : byte
    {
      /// <summary>
      /// MeasurementSys casts the device byte straight to this enum, so byte 0 reads as Metric,
      /// byte 1 as Us, and any other byte as an unnamed value.
      /// </summary>
      Metric, // Millimeter, meters (mm/s or m/min or m/s)
      Us // Inches (in/s or in/min or ipm)
    }

    /// <summary>
    /// CreateSynergicLine casts the first reply byte straight to this type, so a reply byte outside
    /// this set comes through as an unnamed value.
    /// </summary>
    public enum CreateSynergicLineRetValue : byte
    {
      Ok = 0x00,
      Error_MissingDataStoredIn96_97_98_99 = 0x01,
      Error_SynergicLineExist = 0x02,
      Error_TooManyUserLines = 0x03,
      Error_CalculationOutOfRange = 0x04,
      Warning_Dip_SpraylineMissing = 0x05
    }

    /// <summary>
    /// DeleteSynergicLine casts the first reply byte straight to this type, exactly like the create
    /// reply.
    /// </summary>
    public enum DeleteSynergicLineRetValue : byte
    {
      Ok = 0x00,
      Error_UsedAsMainSettings = 0x01,
      Error_RomBasedLine = 0x02,
      Error_LineNotFound = 0x03
    }

    /// <summary>
    /// This struct is used to keep configuration specific for Mig power sources.
    /// </summary>
    public struct PowerSourceSetup
    {
      /// <summary>
      /// 2 if the power source supports modes, otherwise 1.
      /// </summary>
      public int MaxModes;

      /// <summary>
      /// Maximum number of methods.
      /// </summary>
      public int MaxMethods;

      /// <summary>
      /// Maximum number of materials.
      /// </summary>
      public int MaxMaterials;

      /// <summary>
      /// Maximum number of gases.
      /// </summary>
      public int MaxGases;

      /// <summary>
      /// Maximum number of wire sizes.
      /// </summary>
      public int MaxWireSizes;

      /// <summary>
      /// Maximum number of user defined materials.
      /// </summary>
      public int MaxUserMaterials;

      /// <summary>
      /// Maximum number of user defined gases.
      /// </summary>
      public int MaxUserGases;

      /// <summary>
      /// Maximum number of user defined wire sizes.
      /// </summary>
      public int MaxUserWireSizes;
    };

    /// <summary>
    /// The maximum number of instances within the power source.
    /// </summary>
    private const int MaxInstances = 2;

    #region Member Variables

    /// <summary>
    /// Dispose(bool) sets this once, so later Dispose calls skip all cleanup.
    /// </summary>
    private bool _isDisposed;
    /// <summary>
    /// Channel for every device request, and owned by this manager; Dispose disposes it and sets it
    /// to null, after which any member that talks to the device fails.
    /// </summary>
    private ArcitecAccess _arcitecAccess;
    /// <summary>
    /// InitPowerSource uses this to look up the PowerSourceInfo for an identifier and product code;
    /// Dispose disposes it.
    /// </summary>
    private ArcitecSetup _arcitecSetup;
    /// <summary>
    /// Every attribute of the identified machine, enabled or not, rebuilt on each InitPowerSource;
    /// reply buffers are matched against these AttributeIds.
    /// </summary>
    private ArcitecDataInfoList _allDataInfos;
    /// <summary>
    /// Holds the list most recently built by UsedDataInfo.
    /// </summary>
    private ArcitecDataInfoList _currentDataInfos;
    /// <summary>
    /// Value cache keyed by GetAttributeHashKey, for example "02_Key": one bundle per attribute for
    /// instances 1 and 2, but only instance 1 for virtual attributes.
    /// </summary>
    private Dictionary<string, ArcitecDataBundle> _values;
    /// <summary>
    /// Active instance, 1-based. InitPowerSource, RestoreSchedule, a Write to a virtual attribute
    /// and ActivateInstance set it, and it must stay within 1..MaxInstances because it indexes
    /// _lastModifiedDataInfo as _instance - 1.
    /// </summary>
    private int _instance;
    /// <summary>
    /// One list per instance at index instance - 1, holding the attributes changed by the most
    /// recently parsed reply for that instance.
    /// </summary>
    private ArcitecDataInfoList[] _lastModifiedDataInfo;
    private PowerSourceInfo _powerSourceInfo;
    private PowerSourceSetup _powerSourceSetup;
    /// <summary>
    /// Maps rule names to LogicExpression objects, filled from the configuration; UsedDataInfo
    /// evaluates them.
    /// </summary>
    private Dictionary<string, LogicExpression> _rules;
    /// <summary>
    /// Product code read from the configuration in Open; InitPowerSource uses it to choose mode
    /// support, and MeasurementSys accepts only code 4.
    /// </summary>
    private int _productCode;
    private PowerSourceType _powerSource;
    /// <summary>
    /// Address read from the configuration in Open; SetAddress writes only to the device and leaves
    /// this field unchanged.
    /// </summary>
    private byte _address;

    #endregion

    /// <summary>
    /// Retrieves the product name of the IO Unit or empty string
    /// </summary>
    public string ProductName
    {
      // Comes from the PowerSourceInfo that InitPowerSource selected, not from the device.
      get { return _powerSourceInfo.Name; }
    }

    /// <summary>
    /// Retrieves the type of identified power source or NONE if none could be identified.
    /// </summary>
    public PowerSourceType IdentifiedPowerSource
    {
      // Stays UnknownOrNone until InitPowerSource reads the identifier, and keeps that identifier
      // even if the configuration lookup then fails.
      get { return _powerSource; }
    }

    /// <summary>
    /// Retrieve all enabled parameters regardless if they are available
    /// in the configuration or not.
    /// </summary>
    public ArcitecDataInfoList AllDataInfo
    {
      get
      {
        try
        {
          // Each call builds a new list of the enabled entries, so adding to or removing from the
          // result leaves _allDataInfos unchanged; the ArcitecDataInfo objects inside are the same
          // ones.
          ArcitecDataInfoList dataInfoList = new ArcitecDataInfoList();
          foreach (ArcitecDataInfo dataInfo in _allDataInfos)
          {
            if (dataInfo.Enabled)
            {
              dataInfoList.Add(dataInfo);
            }
          }
          return dataInfoList;
        }
        catch (Exception e)
        {
          Debug.WriteLine(e, this, "AllDataInfo");
          throw e;
        }
      }
    }

    /// <summary>
    /// Includes attributes retrieved from the configuration and those really
    /// used by the power source.
    /// </summary>
    public ArcitecDataInfoList UsedDataInfo
    {
      get
      {
        try
        {
          // Reads a 6-byte bitmap from class 0x67, the active instance and attribute 255, and
          // turns it into 1-based bit positions. An attribute counts as defined only when its
          // AttributeId is one of those positions.
          List<int> bitPositionNumbers = GetBitPositionNumbers(_arcitecAccess.GetData(0x0E,
            DeviceNetAccess.CreateStringPath((byte) ArcitecAccess.ArcitecObjects.WeldDataLimitObject, (byte) _instance, (byte) ArcitecAccess.OperatingWeldDataObject_WeldDataLimitObject.ParameterBitMask), 6));
          // These two lists are filled in step, so index n in one pairs with index n in the other
          // below.
          List<int> definedAttributes = new List<int>();
          List<ArcitecDataInfo> definedAttributeDataInfo = new List<ArcitecDataInfo>();
          foreach (ArcitecDataInfo dataInfo in _allDataInfos)
          {
            int attributeId = dataInfo.AttributeId;
            if (bitPositionNumbers.Contains(attributeId))
            {
              definedAttributes.Add(attributeId);
              definedAttributeDataInfo.Add(dataInfo);
            }
          }
          ArcitecDataInfoList dataInfoList = new ArcitecDataInfoList();
          Dictionary<string, bool> ruleValues = new Dictionary<string, bool>();
          // Each rule symbol becomes a boolean that is true when the cached text of its attribute
          // in the active instance equals symbol.Value exactly. A missing cache key throws
          // KeyNotFoundException, and the catch below then turns it into an empty result.
          foreach (AttributeRuleSymbol symbol in _powerSourceInfo.AttributeRuleSymbols)
          {
            ArcitecDataBundle bundle = _values[GetAttributeHashKey(symbol.Key, _instance)];
            ruleValues.Add(symbol.Name, bundle.Value == symbol.Value);
          }
          for (int n = 0; n < definedAttributes.Count; n++)
          {
            ArcitecDataInfo dataInfo = definedAttributeDataInfo[n];
            string ruleKey = dataInfo.Rule;
            bool isUsed = true;
            // Disabled attributes are always dropped; an enabled attribute with no rule name, or
            // with a name not in _rules, is kept.
            if (!dataInfo.Enabled)
            {
              isUsed = false;
            }
            else if(!String.IsNullOrEmpty(ruleKey) &&  _rules.ContainsKey(ruleKey))
            {
              isUsed = _rules[ruleKey].Calc(ruleValues);
            }
            if (isUsed)
            {
              dataInfoList.Add(dataInfo);
            }
          }
          // Stored only after the whole list is evaluated. Unlike the other members, any failure
          // here is logged and ends in a new empty list instead of an exception.
          _currentDataInfos = dataInfoList;
          return dataInfoList;
        }
        catch (Exception e)
        {
          Debug.WriteLine(e, this, "UsedDataInfo");
        }
        return new ArcitecDataInfoList();
      }
    }

    /// <summary>
    /// Returns the product code.
    /// </summary>
    public int ProductCode
    {
      get { return _productCode; }
    }

    /// <summary>
    /// Returns the product specific integer identifier, or -1 if no type be determined.
    /// Use this value in scripts to determinate which power source type you are speaking to
    /// if you want to write additional code to tweak beyond this interface.
    /// </summary>
    public int PowerSourceIdentifier
    {
      get { return (int) _powerSource; }
    }

    /// <summary>
    /// Retrieves the product name of the wire feeder or empty string as known by IO device.
    /// </summary>
    public string DeviceNetProductName
    {
      get
      {
        // The first character of the returned string is dropped, so the string must hold at least
        // one character, otherwise Remove throws.
        string productName = _arcitecAccess.GetString(0x0E,
          DeviceNetAccess.CreateStringPath(0x01, 0x01, 0x07));

        return productName.Remove(0,1);
      }
    }

    /// <summary>
    /// Retrieves the serial number of the welding machine as known by IO device.
    /// </summary>
    public uint SerialNumber
    {
      get { return _arcitecAccess.SerialNumber; }
    }

    /// <summary>
    /// Retrieves measurement system from welding machine.
    /// </summary>
    public MeasurementSystem MeasurementSys
    {
      get
      {
        // Only product code 4 is accepted; every other code throws before any bus traffic.
        if (_productCode != 4)
        {
          throw new InvalidOperationException(
            "Method MeasurementSystem is not supported with this power source");
        }
        // Reads a single byte and casts it to MeasurementSystem without a range check.
        return (MeasurementSystem) _arcitecAccess.GetUSInt(0x0E,
          DeviceNetAccess.CreateStringPath((byte) ArcitecAccess.ArcitecObjects.WeldUnitObject, 0x01, 0x02));
      }
      set
      {
        if (_productCode != 4)
        {
          throw new InvalidOperationException(
            "Method MeasurementSystem is not supported with this power source");
        }
        // The setter writes with service 0x10, while the getter reads with 0x0E; both use the same
        // path.
        _arcitecAccess.SetUSInt(0x10,
          DeviceNetAccess.CreateStringPath((byte) ArcitecAccess.ArcitecObjects.WeldUnitObject, 0x01, 0x02), (byte) value);
      }
    }

    /// <summary>
    /// Builds empty containers only and sends nothing to the device. Giving each of the
    /// MaxInstances slots its own list means index instance - 1 is always valid for instances 1 and
    /// 2.
    /// </summary>
    public ArcitecManager()
    {
      try
      {
        _arcitecAccess = new ArcitecAccess();
        _arcitecSetup = new ArcitecSetup();

        _allDataInfos = new ArcitecDataInfoList();
        _currentDataInfos = new ArcitecDataInfoList();
        _values = new Dictionary<string, ArcitecDataBundle>();
        _lastModifiedDataInfo = new ArcitecDataInfoList[MaxInstances];
        for (int n = 0; n < MaxInstances; n++)
        {
          _lastModifiedDataInfo[n] = new ArcitecDataInfoList();
        }
        _powerSource = PowerSourceType.UnknownOrNone;
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Dispose(false) takes the same path as Dispose(true), since the disposing flag is not read.
    /// </summary>
    ~ArcitecManager()
    {
      Dispose(false);
    }

    /// <summary>
    /// Open IO unit, check if unit is a power source, check which type of power source and finally
    /// declaring available parameters etc.
    /// </summary>
    /// <param name="ioUnitName">Name of the configured device net unit.</param>
    /// <returns>
    /// <seealso cref="IOState.Ok"/> if power source could be identified or
    /// <seealso cref="IOState.ApparentlyWrongUnitName"/> if the IO unit could not be used.
    /// </returns>
    public IOState Open(string ioUnitName)
    {
      try
      {
        using (ConfigurationDatabaseHelper db = new ConfigurationDatabaseHelper())
        {
          // The property read here is VendorId, and only the exact string "4699" passes the check
          // below.
          string vendorId =
            db.ReadProperty(ConfigurationDatabaseHelper.EioTypeName.DeviceTypes,
              ioUnitName, "VendorId");

          if (vendorId != "4699")
          {
            return IOState.ApparentlyWrongUnitName;
          }
          // Int32.Parse throws on missing or non-numeric text, and the catch maps that to
          // ApparentlyWrongUnitName. The byte cast keeps only the low 8 bits, so an Address of 300
          // becomes 44.
          _productCode =
            Int32.Parse(db.ReadProperty(ConfigurationDatabaseHelper.EioTypeName.DeviceTypes,
              ioUnitName, "ProductCode"));
          _address =
            (byte) Int32.Parse(db.ReadProperty(ConfigurationDatabaseHelper.EioTypeName.DeviceTypes,
              ioUnitName, "Address"));
        }
        // The unit name must be set before InitPowerSource, because identification goes through
        // _arcitecAccess.
        _arcitecAccess.UnitName = "/FCI1:/" + ioUnitName;
        using (IOSystemHelper ioh = new IOSystemHelper())
        {
          // A unit that is configured but not running returns NotConfigured before any device
          // access.
          if (!ioh.IsIOUnitRunning(ioUnitName))
          {
            return IOState.NotConfigured;
          }
        }
        // The product code and address read above are already stored even if this step fails.
        return InitPowerSource();
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "ConnectIO", "ioUnitName=" + ioUnitName);
        return IOState.ApparentlyWrongUnitName;
      }
    }

    /// <summary>
    /// Retrieves a list of keys that reveal which parameters that are tunable, e.g.
    /// can be controlled with a parameter in a dialog box. Not all power sources
    /// support tuning.
    /// </summary>
    /// <returns>a list of Arcitec attribute names</returns>
    public List<string> GetTuningParamKeys()
    {
      try
      {
        List<string> dataList = new List<string>();
        // Keys come from the configured attribute list, not from the device, and only attributes
        // that are both Enabled and TuningEnabled count.
        foreach (PsAttribute attribute in _powerSourceInfo.Attributes)
        {
          if (attribute.Enabled && attribute.TuningEnabled)
          {
            dataList.Add(attribute.Key);
          }
        }
        return dataList;
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "GetTuningParamKeys");
        throw e;
      }
    }

    /// <summary>
    /// Retrieves a list of keys that reveal which parameters that are of
    /// numeric type and may change value during weld. Not all power sources
    /// support tuning.
    /// </summary>
    /// <returns>a list of Arcitec attribute names</returns>
    public List<string> GetNumericParamKeys()
    {
      try
      {
        List<string> dataList = new List<string>();
        foreach (PsAttribute attribute in _powerSourceInfo.Attributes)
        {
          // Selects the enabled attributes whose SignalType is Signal.Continous; the result holds
          // keys, not attribute ids.
          if (attribute.Enabled && attribute.SignalType == Signal.Continous)
          {
            dataList.Add(attribute.Key);
          }
        }
        return dataList;
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "GetNumericParamKeys");
        throw e;
      }
    }

    /// <summary>
    /// Read method and power source type information in one call
    /// </summary>
    /// <returns>data structure of above information</returns>
    public PowerSourceSetup GetSetup()
    {
      // Returns a copy of the struct that InitPowerSource filled; before a successful init every
      // field is 0.
      return _powerSourceSetup;
    }

    /// <summary>
    /// Determine if a product is using a certain sid version.
    /// </summary>
    /// <param name="sidVersion">the version to compare with, e.g. "V01.2.0"</param>
    /// <returns>true if the SID is a matching one</returns>
    public bool IsSidFormatSupported(string sidVersion)
    {
      // Plain string equality, so case and every character must match; "V01.2.0" does not match
      // "v01.2.0".
      return _powerSourceInfo.SupportedSidFormat == sidVersion;
    }

    /// <summary>
    /// Access to information about an Arcitec attribute.
    /// </summary>
    /// <param name="key">the "Arcitec dataInfo" key</param>
    /// <returns>a data information object</returns>
    public ArcitecDataInfo GetDataInfo(string key)
    {
      // Returns the configuration object from _allDataInfos, while the int overload returns the
      // DataInfo held in the cache bundle for the resolved instance.
      ArcitecDataInfo dataInfo = _allDataInfos.GetDataInfo(key);
      if(dataInfo == null)
      {
        return null;// No such data.
      }
      return dataInfo;
    }

    /// <summary>
    /// Access to information about an Arcitec attribute.
    /// </summary>
    /// <param name="attributeId">the "dataInfo" attribute ID</param>
    /// <returns>a data information object</returns>
    public ArcitecDataInfo GetDataInfo(int attributeId)
    {
      try
      {
        ArcitecDataInfo dataInfo = null;
        ArcitecDataInfo correctDataInfo = _allDataInfos.GetDataInfo(attributeId);
        if (correctDataInfo == null)
        {
          return null; // Attribute does not exist.
        }
        // Picks the instance: virtual attributes always use 1, a singleton uses its SingletonIndex
        // when instance separation is on, and everything else uses the active instance. For
        // example, a singleton with SingletonIndex 2, separation on and instance 1 active resolves
        // to key "02_<Key>".
        int instance;
        if (correctDataInfo.IsVirtual)
        {
          instance = 1;
        }
        else if (correctDataInfo.IsSingleton && GetInstanceCount() > 1)
        {
          instance = correctDataInfo.SingletonIndex;
        }
        else
        {
          instance = _instance;
        }
        string attributeHashKey = GetAttributeHashKey(correctDataInfo.Key, instance);
        if (_values.ContainsKey(attributeHashKey))
        {
          dataInfo = _values[attributeHashKey].DataInfo;
        }
        // Returns null both when the id is unknown and when no cache entry exists for the resolved
        // instance.
        return dataInfo;
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "GetDataInfo");
        throw e;
      }
    }

    /// <summary>
    /// Check if an attribute is stored in the active instance or not.
    /// </summary>
    /// <param name="dataInfo">the "dataInfo" attribute</param>
    /// <returns>true if it is used, false if not used (e.g. other instance has the data)</returns>
    public bool IsStoredInActiveInstance(ArcitecDataInfo dataInfo)
    {
      try
      {
        // With separation off there is only one instance, so every attribute counts as stored in
        // it.
        if (dataInfo.IsSingleton && GetInstanceCount() > 1)
        {
          return dataInfo.SingletonIndex == _instance;
        }
        return true;
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "IsStoredInActiveInstance");
        throw e;
      }
    }

    /// <summary>
    /// Retrieves number of instances.
    /// </summary>
    /// <returns>2 if instance separation is activated or 1 if not.</returns>
    public int GetInstanceCount()
    {
      try
      {
        // Instance separation comes from the cached value of attribute 1000, not from the device,
        // and only the exact text "1" gives 2. If attribute 1000 is not configured, GetDataInfo
        // returns null, Read returns "" and the count is 1.
        return Read(GetDataInfo((int) ArcitecDataComponents.AttributeId.Mode)) == "1" ? MaxInstances : 1;
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "GetInstanceCount");
        throw e;
      }
    }

    /// <summary>
    /// Read a value from device
    /// </summary>
    /// <param name="dataInfo">attribute of a power source</param>
    /// <returns>a value from the device</returns>
    public string Read(ArcitecDataInfo dataInfo)
    {
      try
      {
        // A null attribute reads as an empty string instead of throwing, which is what lets
        // GetInstanceCount cope with a missing attribute 1000.
        if (dataInfo == null)
        {
          return "";
        }
        // Uses the same instance rule as GetDataInfo(int), so both always address the same cache
        // entry.
        int instance;
        if (dataInfo.IsVirtual)
        {
          instance = 1;
        }
        else if (dataInfo.IsSingleton && GetInstanceCount() > 1)
        {
          instance = dataInfo.SingletonIndex;
        }
        else
        {
          instance = _instance;
        }
        string attributeHashKey = GetAttributeHashKey(dataInfo.Key, instance);
        // Never touches the device; the cached text changes only when a reply is parsed or
        // UpdateBufferWithAbsoluteValue runs, and a missing key gives "".
        return _values.ContainsKey(attributeHashKey) ? _values[attributeHashKey].Value : "";
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "Read");
        throw e;
      }
    }

    /// <summary>
    /// Read value from device and take resolution into account. This is useful
    /// if one want to set value to power source.
    /// </summary>
    /// <param name="dataInfo">attribute of a power source</param>
    /// <returns>value treated as being given by user in the UI with appropriate measurement system</returns>
    /// <exception cref="ApplicationException">If attribute does not exist.</exception>
    public string ReadAbsolute(ArcitecDataInfo dataInfo)
    {
      try
      {
        float resolution = dataInfo.Resolution;
        string value = string.Empty;
        // Ids above 0x100 do not fit the byte attribute of a path, so they are mapped one by one;
        // only 1000 is known, read from class 0x66 instance 0 attribute 2, and any other id
        // throws.
        if (dataInfo.AttributeId > ArcitecDataComponents.MaxNumberofPhysicalAttributes)
        {
          // Virtual parameters
          switch (dataInfo.AttributeId)
          {
            case (int) ArcitecDataComponents.AttributeId.Mode:
              value = ReadRaw(dataInfo.PhysicalType, 0x0E, DeviceNetAccess.CreateStringPath((byte) ArcitecAccess.ArcitecObjects.OperatingWeldDataObject, 0x00, (byte) ArcitecAccess.OperatingWeldDataObject_WeldDataLimitObject_class.Process));
              break;
            default:
              throw new ApplicationException(String.Format(
                "Attribute {0} does not exist", dataInfo.AttributeId));
          }
        }
        else if (dataInfo.IsSingleton && GetInstanceCount() > 1)
        {
          // A singleton is read from its SingletonIndex instance when separation is on, matching
          // the cache key rule in Read.
          value = ReadRaw(dataInfo.PhysicalType, 0x0E, DeviceNetAccess.CreateStringPath((byte) ArcitecAccess.ArcitecObjects.OperatingWeldDataObject, (byte) dataInfo.SingletonIndex, (byte) dataInfo.AttributeId));
        }
        else
        {
          value = ReadRaw(dataInfo.PhysicalType, 0x0E, DeviceNetAccess.CreateStringPath((byte) ArcitecAccess.ArcitecObjects.OperatingWeldDataObject, (byte) _instance, (byte) dataInfo.AttributeId));
        }
        // A resolution of 0 returns the raw device number as it is. Otherwise the raw number is
        // multiplied by the resolution and formatted with ValueFormat: raw "125" with resolution
        // 0.1 and format "0.0" gives "12.5".
        if (resolution != 0)
        {
          value = (float.Parse(value)*resolution).ToString(dataInfo.ValueFormat);
        }
        return value;
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "ReadAbsolute");
        throw e;
      }
    }

    /// <summary>
    ///  Write a value to power source.
    /// </summary>
    /// <param name="dataInfo">attribute of the type to write</param>
    /// <param name="newValue">value to write</param>
    /// <returns>list of all attributes modified as a side effect of the write operation</returns>
    public ArcitecDataInfoList Write(ArcitecDataInfo dataInfo, string newValue)
    {
      try
      {
        if (dataInfo == null)
        {
          return new ArcitecDataInfoList();
        }
        float resolution = dataInfo.Resolution;
        // newValue is in user units and is parsed with the current culture. Dividing by the
        // resolution and rounding gives the raw integer: "12.5" with 0.1 becomes 125. Math.Round
        // rounds exact halves to the even neighbour.
        float value = float.Parse(newValue);
        if (resolution != 0)
        {
          value = (float) Math.Round(value/resolution);
        }
        // WriteRaw parses this text again as a byte, ushort or short, depending on PhysicalType.
        string sendValue = value.ToString();
        byte[] receivedData;

        // A virtual attribute is written at its own VirtualLocation, and its reply is parsed as a
        // restore buffer, whose first block is instance 1. _instance is therefore set to 1 before
        // parsing, so the returned list belongs to instance 1.
        if (dataInfo.IsVirtual)
        {
          WriteRaw(dataInfo.PhysicalType, 0x10, DeviceNetAccess.CreateStringPath(dataInfo.VirtualLocation.ClassId,
            dataInfo.VirtualLocation.InstanceId,
            dataInfo.VirtualLocation.AttributeId), sendValue, out receivedData);
          _instance = 1;
          return ParseAndUpdateModifiedParameters(receivedData, true);
        }
        if (dataInfo.IsSingleton && GetInstanceCount() > 1)
        {
          WriteRaw(dataInfo.PhysicalType, 0x10, DeviceNetAccess.CreateStringPath((byte) ArcitecAccess.ArcitecObjects.OperatingWeldDataObject,
            (byte) dataInfo.SingletonIndex,
            (byte) dataInfo.AttributeId), sendValue, out receivedData);
          // The reply belongs to the SingletonIndex instance, where Read looks for the value, so
          // it is parsed as that instance and the active instance is put back afterwards.
          int activeInstance = _instance;
          _instance = dataInfo.SingletonIndex;
          try
          {
            return ParseAndUpdateModifiedParameters(receivedData, false);
          }
          finally
          {
            _instance = activeInstance;
          }
        }
        else
        {
          // The reply buffer lists the attributes the device changed in response, and the cache
          // for the active instance is updated from it.
          WriteRaw(dataInfo.PhysicalType, 0x10, DeviceNetAccess.CreateStringPath((byte) ArcitecAccess.ArcitecObjects.OperatingWeldDataObject, (byte) _instance,
            (byte) dataInfo.AttributeId), sendValue, out receivedData);
          return ParseAndUpdateModifiedParameters(receivedData, false);
        }
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "Write");
        throw e;
      }
    }

    /// <summary>
    /// Retrieve limit for numeric value or lists as short values e.g.
    /// 'Rel_4; Rel_7; Rel11'
    /// </summary>
    /// <param name="dataInfo">attribute of the power source</param>
    /// <returns>a object which reveal limit for continues values or special list type</returns>
    public DataLimit GetLimit(ArcitecDataInfo dataInfo)
    {
      try
      {
        // Only continuous signals are read as a min/max pair; every other SignalType is read as a
        // list of allowed values.
        bool continous = dataInfo.SignalType == Signal.Continous;
        // The virtual threshold here is >= 0x100.
        if (dataInfo.AttributeId >= ArcitecDataComponents.MaxNumberofPhysicalAttributes)
        {
          // Virtual parameters
          switch (dataInfo.AttributeId)
          {
            case (int) ArcitecDataComponents.AttributeId.Mode:
              // The limit for attribute 1000 is always read as a bit list from class 0x67 instance
              // 0 attribute 2, whatever its SignalType.
              return ReadLimit(dataInfo.PhysicalType, 0x0E, DeviceNetAccess.CreateStringPath((byte) ArcitecAccess.ArcitecObjects.WeldDataLimitObject, 0x00, (byte) ArcitecAccess.OperatingWeldDataObject_WeldDataLimitObject_class.Process), false, dataInfo.Resolution);
            default:
              throw new ApplicationException(String.Format(
                "Attribute {0} does not exist", dataInfo.AttributeId));
          }
        }
        // Singletons take their limits from their SingletonIndex instance when separation is on,
        // the same rule Write follows.
        if (dataInfo.IsSingleton && GetInstanceCount() > 1)
        {
          return ReadLimit(dataInfo.PhysicalType, 0x0E, DeviceNetAccess.CreateStringPath((byte) ArcitecAccess.ArcitecObjects.WeldDataLimitObject,
            (byte) dataInfo.SingletonIndex,
            (byte) dataInfo.AttributeId), continous, dataInfo.Resolution);
        }
        return ReadLimit(dataInfo.PhysicalType, 0x0E, DeviceNetAccess.CreateStringPath((byte) ArcitecAccess.ArcitecObjects.WeldDataLimitObject,
          (byte) _instance, (byte) dataInfo.AttributeId), continous, dataInfo.Resolution);
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "GetLimit");
        throw e;
      }
    }

    /// <summary>
    /// Retrieve a list of schedules found in power source.
    /// Each element in the list contains a schedule number.
    /// </summary>
    /// <returns>list of the available schedules</returns>
    public ScheduleInformationList GetAvailableSchedules()
    {
      try
      {
        ScheduleInformationList scheduleInfoList = new ScheduleInformationList();
        // Reads a 13-byte bitmap of schedule numbers from attribute 0xFF. When modes are supported
        // it also reads a second 13-byte bitmap from 0xFE, and both are decoded into 1-based
        // positions in ascending order.
        List<int> availableSchedules = GetBitPositionNumbers(_arcitecAccess.GetData(0x0E,
          DeviceNetAccess.CreateStringPath((byte) ArcitecAccess.ArcitecObjects.WeldScheduleMemoryObject_class, 0x00, (byte) ArcitecAccess.WeldScheduleMemoryObject_class.WeldDataMemoryMap), 13));
        List<int> modeDependentSchedules = null;
        if (_powerSourceSetup.MaxModes > 1)
        {
          modeDependentSchedules = GetBitPositionNumbers(_arcitecAccess.GetData(0x0E,
            DeviceNetAccess.CreateStringPath((byte) ArcitecAccess.ArcitecObjects.WeldScheduleMemoryObject_class, 0x00, (byte) ArcitecAccess.WeldScheduleMemoryObject_class.RecallWeldDataMemoryMap), 13));
        }
        for (int n = 0;
             n < availableSchedules.Count;
             n++)
        {
          int idNumber = availableSchedules[n];
          int nextNumber = idNumber + 1;
          bool modeDependentNumber = false;
          // A number n is paired with n + 1 when n + 1 is also available but is missing from the
          // second bitmap; the pair becomes one entry and n + 1 is skipped. For example, available
          // {3,4,7} with second bitmap {7} gives (3,4) and (7,7). Without modes the second list is
          // null and no numbers are paired.
          if (availableSchedules.Contains(nextNumber) && modeDependentSchedules != null &&
              !modeDependentSchedules.Contains(nextNumber))
          {
            modeDependentNumber = true;
          }
          scheduleInfoList.Add(new ScheduleInformation(idNumber, modeDependentNumber ? idNumber + 1 : idNumber));
          if (modeDependentNumber)
          {
            // Skipping works only because the list is ascending, so n + 1 is the next element.
            n++;
          }
        }
        return scheduleInfoList;
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "GetAvailableSchedules");
        throw e;
      }
    }

    /// <summary>
    /// Will give a buffer filled with information about the requested schedule.
    /// </summary>
    /// <param name="number">as obtained from <see cref="GetAvailableSchedules"/></param>
    /// <param name="data">the data of the schedule</param>
    public void GetScheduleData(int number, out byte[] data)
    {
      try
      {
        // Passes -1 as the expected length, with service 0x01 and attribute 0; the whole reply
        // becomes the schedule data.
        data = _arcitecAccess.GetData(0x01, DeviceNetAccess.CreateStringPath((byte) ArcitecAccess.ArcitecObjects.WeldScheduleMemoryObject_class, (byte) number, 0x00), -1);
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "GetScheduleData");
        throw e;
      }
    }

    /// <summary>
    /// Replace the data for a schedule and also make possible to replace one (reset schedule) to system defaults.
    /// </summary>
    /// <param name="number">as obtained from <see cref="GetAvailableSchedules"/> but typically it has been retrieved from ScheduleInformation.ScheduleNumber</param>
    /// <param name="data">the schedule data</param>
    public void SetScheduleData(int number, byte[] data)
    {
      try
      {
        // Sent with service 0x02 to the same path GetScheduleData reads.
        _arcitecAccess.SetData(0x02, DeviceNetAccess.CreateStringPath((byte) ArcitecAccess.ArcitecObjects.WeldScheduleMemoryObject_class, (byte) number, 0x00), data);
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "SetScheduleData");
        throw e;
      }
    }

    /// <summary>
    /// Restores a schedule from power source memory into device memory. The active instance
    /// will be changed due to it will be the one which will be stored in.
    /// </summary>
    /// <param name="number">as obtained from <see cref="GetAvailableSchedules"/> but typically it has been retrieved from ScheduleInformation.ScheduleNumber</param>
    /// <returns>the list of changed attributes as a side effect</returns>
    public ArcitecDataInfoList RestoreSchedule(int number)
    {
      try
      {
        // _instance must be 1 before parsing, because ParseAndUpdateModifiedParameters starts a
        // restore buffer at instance 1 and returns the list for _instance - 1.
        _instance = 1;
        // The schedule number goes in the attribute position of class 0x66 instance 1, not in the
        // instance position.
        byte[] buffer = _arcitecAccess.GetData(0x15, DeviceNetAccess.CreateStringPath((byte) ArcitecAccess.ArcitecObjects.OperatingWeldDataObject, 0x01, (byte) number), -1);
        return ParseAndUpdateModifiedParameters(buffer, true);
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "RestoreSchedule");
        throw e;
      }
    }

    /// <summary>
    /// Save a schedule from device memory to power source memory.
    /// </summary>
    /// <param name="number">as obtained from <see cref="GetAvailableSchedules"/> but typically it has been retrieved from ScheduleInformation.ScheduleNumber</param>
    public void SaveSchedule(int number)
    {
      try
      {
        // Sends no payload; the schedule number alone in the attribute position selects the
        // schedule.
        _arcitecAccess.SetData(0x16, DeviceNetAccess.CreateStringPath((byte) ArcitecAccess.ArcitecObjects.OperatingWeldDataObject, 0x01, (byte) number), null);
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "SaveSchedule");
        throw e;
      }
    }

    /// <summary>
    /// Activate a certain instance. One instance is activated per default.
    /// When an instance is activated you will eventually get the changed attributes
    /// as a side effect from the following write operations so you can keep your
    /// internal value-storage updated.
    /// </summary>
    /// <param name="instance">either 1 or 2</param>
    /// <returns>list of changed parameters as a side effect</returns>
    /// <exception cref="ApplicationException">parameter instance is out of range</exception>
    public ArcitecDataInfoList ActivateInstance(int instance)
    {
      try
      {
        // GetInstanceCount reads from the cache, so with separation off only 1 is accepted, and
        // the message calls GetInstanceCount a second time.
        if (instance < 1 || instance > GetInstanceCount())
        {
          throw new ApplicationException(
            String.Format("instance parameter is out of range. instance=={0}, range=1-{1}", instance,
              GetInstanceCount()));
        }
        _instance = instance;
        // Returns what the most recently parsed reply recorded for this instance, so the caller
        // can update its own values after switching.
        return (ArcitecDataInfoList) _lastModifiedDataInfo[_instance - 1].Clone();
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "ActivateInstance");
        throw e;
      }
    }

    /// <summary>
    /// Set address of the IO board
    /// </summary>
    /// <param name="address">the new address</param>
    public void SetAddress(byte address)
    {
      try
      {
        // Writes only to the device; _address keeps the configured value, so GetAddress still
        // returns it.
        _arcitecAccess.SetUSInt(0x10, DeviceNetAccess.CreateStringPath((byte) ArcitecAccess.ArcitecObjects.DeviceNetObject, 0x01, 0x01), address);
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "SetAddress");
        throw e;
      }
    }

    /// <summary>
    /// Get address of the IO board
    /// </summary>
    /// <returns>the address read from the configuration</returns>
    public byte GetAddress()
    {
      return _address;
    }

    /// <summary>
    /// Delete the contents of a custom made schedule in power source (not for system defaults schedules)
    /// Calling <see cref="GetAvailableSchedules"/> after release should turn out with at least one schedule less than before
    /// </summary>
    /// <param name="number">as obtained from <see cref="GetAvailableSchedules"/> but typically it has been retrieved from ScheduleInformation.ScheduleNumber</param>
    public void DeleteSchedule(int number)
    {
      try
      {
        // Service 0x09 with no payload, aimed at the schedule's instance in class 0x65.
        _arcitecAccess.SetData(0x09, DeviceNetAccess.CreateStringPath((byte) ArcitecAccess.ArcitecObjects.WeldScheduleMemoryObject_class, (byte) number, 0x00), null);
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "DeleteSchedule");
        throw e;
      }
    }

    /// <summary>
    /// Get software version of WDL.
    /// </summary>
    /// <param name="major">out value</param>
    /// <param name="minor">out value</param>
    /// <param name="revision">out value</param>
    public void GetWdlSoftwareVersion(out int major, out int minor, out char revision)
    {
      try
      {
        // Sends six zero bytes and expects an 8-byte reply; ParseVersionBuffer tells this layout
        // apart from the 3-byte one by its length.
        byte[] sendData = new byte[6];
        byte[] buffer = _arcitecAccess.GetData(0x10, DeviceNetAccess.CreateStringPath((byte) ArcitecAccess.ArcitecObjects.ServiceFunctionObject, 0x01, (byte) ArcitecAccess.ServiceFunctionObject.SoftwareVersionNumber), sendData, 8);
        ParseVersionBuffer(buffer, out major, out minor, out revision);
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "GetWdlSoftwareVersion");
        throw e;
      }
    }

    /// <summary>
    /// Get software version of WDL.
    /// </summary>
    /// <returns>major.minor revision</returns>
    public string GetWdlSoftwareVersion()
    {
      try
      {
        int major, minor;
        char revision;
        GetWdlSoftwareVersion(out major, out minor, out revision);
        // The minor number is padded to two digits: major 2, minor 5 and revision 'B' give "2.05
        // B".
        return String.Format("{0}.{1} {2}", major, minor.ToString("00"), revision);
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "GetWdlSoftwareVersion");
        throw e;
      }
    }

    /// <summary>
    /// Get software version of power source.
    /// </summary>
    /// <param name="major">out value</param>
    /// <param name="minor">out value</param>
    /// <param name="revision">out value</param>
    public void GetPsSoftwareVersion(out int major, out int minor, out char revision)
    {
      try
      {
        // Expects a 3-byte reply, which ParseVersionBuffer reads in its short layout.
        byte[] buffer = _arcitecAccess.GetData(0x0E, DeviceNetAccess.CreateStringPath((byte) ArcitecAccess.ArcitecObjects.WeldUnitObject, 0x01, (byte) ArcitecAccess.WeldUnitObject.PSSoftwareVersion), 3);
        ParseVersionBuffer(buffer, out major, out minor, out revision);
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "GetPsSoftwareVersion");
        throw e;
      }
    }

    /// <summary>
    /// Get software version of power source.
    /// </summary>
    /// <returns>major.minor revision</returns>
    public string GetPsSoftwareVersion()
    {
      try
      {
        int major, minor;
        char revision;
        GetPsSoftwareVersion(out major, out minor, out revision);
        return String.Format("{0}.{1} {2}", major, minor.ToString("00"), revision);
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "GetPsSoftwareVersion");
        throw e;
      }
    }

    /// <summary>
    /// A generic reset procedure used to reset object status in the power source.
    /// </summary>
    public void GeneralReset()
    {
      try
      {
        // The payload is six zero bytes, sent with service 0x10 to attribute 4 of class 0x68
        // instance 1.
        byte[] sendData = new byte[6];
        _arcitecAccess.SetData(0x10, DeviceNetAccess.CreateStringPath((byte) ArcitecAccess.ArcitecObjects.ServiceFunctionObject, 0x01, (byte) ArcitecAccess.ServiceFunctionObject.GeneralReset), sendData);
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "GeneralReset");
        throw e;
      }
    }

    /// <summary>
    /// Creates a new ("user") method/gas/material/wire setting, AKA synergic line.
    /// </summary>
    /// <param name="method">see possible range in parameter InfoMethod</param>
    /// <param name="material">see possible range in parameter InfoMaterial</param>
    /// <param name="gas">see possible range in parameter InfoGas</param>
    /// <param name="wireSize">see possible range in parameter InfoWireSize</param>
    /// <returns>indication of success or reason for failure</returns>
    public CreateSynergicLineRetValue CreateSynergicLine(byte method, byte material, byte gas, byte wireSize)
    {
      try
      {
        // The payload order is fixed: 0xFF first, then material, gas, wire size and method.
        // DeleteSynergicLine sends the same layout to the same path with 0x00 first, so that first
        // byte alone chooses create or delete.
        byte[] sendData = new byte[5];
        sendData[0] = 0xFF;
        sendData[1] = material;
        sendData[2] = gas;
        sendData[3] = wireSize;
        sendData[4] = method;

        // Only the first reply byte is read, and it is cast to CreateSynergicLineRetValue.
        byte[] retVal = _arcitecAccess.GetData(0x10, DeviceNetAccess.CreateStringPath((byte) ArcitecAccess.ArcitecObjects.WeldUnitObject, 0x01, (byte) ArcitecAccess.WeldUnitObject.OwnSynergicLine), sendData, 1);
        return (CreateSynergicLineRetValue) retVal[0];
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "CreateSynergicLine");
        throw e;
      }
    }

    /// <summary>
    /// Deletes a ("user") method/gas/material/wire setting, AKA synergic line.
    /// </summary>
    /// <param name="method">see possible range in parameter InfoMethod, 0xFF=All/wildcard</param>
    /// <param name="material">see possible range in parameter InfoMaterial, 0xFF=All/wildcard</param>
    /// <param name="gas">see possible range in parameter InfoGas, 0xFF=All/wildcard</param>
    /// <param name="wireSize">see possible range in parameter InfoWireSize, 0xFF=All/wildcard</param>
    /// <returns>indication of success or reason for failure</returns>
    public DeleteSynergicLineRetValue DeleteSynergicLine(byte method, byte material, byte gas, byte wireSize)
    {
      try
      {
        // Same layout as CreateSynergicLine, but with 0x00 in the first byte; a field set to 0xFF
        // is the wildcard.
        byte[] sendData = new byte[5];
        sendData[0] = 0x00;
        sendData[1] = material;
        sendData[2] = gas;
        sendData[3] = wireSize;
        sendData[4] = method;

        byte[] retVal = _arcitecAccess.GetData(0x10, DeviceNetAccess.CreateStringPath((byte) ArcitecAccess.ArcitecObjects.WeldUnitObject, 0x01, (byte) ArcitecAccess.WeldUnitObject.OwnSynergicLine), sendData, 1);
        return (DeleteSynergicLineRetValue) retVal[0];
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "DeleteSynergicLine");
        throw e;
      }
    }

    private IOState InitPowerSource()
    {
      try
      {
        // Every (re)initialisation returns to instance 1, whatever was active before.
        _instance = 1; // Use instance 1 until another instance is activated.

        _powerSource = (PowerSourceType) _arcitecAccess.GetPowerSourceIdentifier();
        // The configuration must know this identifier and product code together; otherwise Open
        // reports ApparentlyWrongUnitName.
        if (!_arcitecSetup.GetPowerSourceInfo((int) _powerSource, _productCode, out _powerSourceInfo))
        {
          return IOState.ApparentlyWrongUnitName;
        }
        bool modeSupport = false;
        // Product code 1 has no modes and code 4 always has them. Code 2 has modes only for
        // MigRobOrAristoMig500, so LRC and any other type stay false. Any other code rejects the
        // unit. MaxModes becomes 2 or 1, and GetAvailableSchedules reads it.
        switch (ProductCode)
        {
          case 1:
            modeSupport = false;
            break;
          case 2:
            switch (_powerSource)
            {
              case PowerSourceType.LRC:
                modeSupport = false;
                break;
              case PowerSourceType.MigRobOrAristoMig500:
                modeSupport = true;
                break;
            }
            break;
          case 4:
            modeSupport = true;
            break;
          default:
            return IOState.ApparentlyWrongUnitName;
        }
        _powerSourceSetup = new PowerSourceSetup();
        _powerSourceSetup.MaxModes = modeSupport ? 2 : 1;
        _powerSourceSetup.MaxMethods = _powerSourceInfo.MaxMethods;
        _powerSourceSetup.MaxMaterials = _powerSourceInfo.MaxMaterials;
        _powerSourceSetup.MaxGases = _powerSourceInfo.MaxGases;
        _powerSourceSetup.MaxWireSizes = _powerSourceInfo.MaxWireSizes;
        _powerSourceSetup.MaxUserMaterials = _powerSourceInfo.UserMaterials;
        _powerSourceSetup.MaxUserGases = _powerSourceInfo.UserGases;
        _powerSourceSetup.MaxUserWireSizes = _powerSourceInfo.UserWireSizes;
        // Rebuilt on each init, so reopening drops the attribute objects of the previous machine.
        _allDataInfos = new ArcitecDataInfoList();
        foreach (PsAttribute attribute in _powerSourceInfo.Attributes)
        {
          _allDataInfos.Add(new ArcitecDataInfo(attribute));
        }
        _rules = new Dictionary<string, LogicExpression>();
        foreach (AttributeRule rule in _powerSourceInfo.AttributeRules)
        {
          // Dictionary.Add throws on a duplicate rule name, and the catch turns that into
          // NotConfigured.
          _rules.Add(rule.Name, rule.LogicExpression);
        }
        _values.Clear();
        // Creates keys "01_<Key>" and "02_<Key>" for every attribute, and only "01_<Key>" for
        // virtual ones. A duplicate Key throws and the whole init fails.
        foreach (ArcitecDataInfo dataInfo in _allDataInfos)
        {
          for (int instance = 1; instance <= MaxInstances; instance++)
          {
            if (!dataInfo.IsVirtual || instance <= 1)
            {
              ArcitecDataBundle bundle = new ArcitecDataBundle(dataInfo);
              string attributeHashKey = GetAttributeHashKey(dataInfo.Key, instance);
              _values.Add(attributeHashKey, bundle);
            }
          }
        }
        // Old change lists would refer to attribute objects that were just replaced, so they are
        // emptied.
        for (int n = 0; n < MaxInstances; n++)
        {
          _lastModifiedDataInfo[n].Clear();
        }
        return IOState.Ok;
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "InitPowerSource");
        // Init failures return NotConfigured, while a failed configuration lookup returns
        // ApparentlyWrongUnitName.
        return IOState.NotConfigured;
      }
    }

    private void ParseVersionBuffer(byte[] buffer, out int major, out int minor, out char revision)
    {
      try
      {
        byte[] data = new byte[2];
        // In the 8-byte layout, bytes 2-3 are copied and swapped before parsing, and the revision
        // is byte 5. In the 3-byte layout, bytes 0-1 are taken as they are and the revision is
        // byte 2. Any other length throws.
        if (buffer.Length == 8)
        {
          Array.Copy(buffer, 2, data, 0, 2);
          Array.Reverse(data, 0, 2);
          revision = (char) buffer[5];
        }
        else if (buffer.Length == 3)
        {
          Array.Copy(buffer, 0, data, 0, data.Length);
          revision = (char) buffer[2];
        }
        else
        {
          throw new ApplicationException("Version buffer size is not valid");
        }
        ushort[] parsedValues;
        // Those two bytes hold one 16-bit number equal to major*100 + minor; 205 gives major 2 and
        // minor 5.
        _arcitecAccess.ParseToUInt(data, 0, 1, out parsedValues);
        major = parsedValues[0]/100;
        minor = parsedValues[0]%100;
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "ParseVersionBuffer");
        throw e;
      }
    }

    private List<int> GetBitPositionNumbers(byte[] buffer)
    {
      // Reverses the caller's array in place, so the last byte supplies positions 1-8, least
      // significant bit first, and the byte before it supplies 9-16. For example, {0x01,0x00,0x05}
      // becomes {0x05,0x00,0x01}, giving positions 1, 3 and 17. An empty buffer gives an empty
      // list.
      Array.Reverse(buffer, 0, buffer.Length);
      BitArray bits = new BitArray(buffer);
      List<int> valueList = new List<int>();
      for (int n = 0; n < bits.Count; n++)
      {
        if (bits.Get(n))
        {
          valueList.Add(n + 1);
        }
      }
      return valueList;
    }

    private ArcitecDataInfoList ParseAndUpdateModifiedParameters(byte[] buffer, bool bufferFromRestoreScheduleCall)
    {
      try
      {
        // An empty reply changes no values. After a restore every instance's list is cleared;
        // otherwise only the active instance's list is.
        if (buffer.Length == 0)
        {
          if (bufferFromRestoreScheduleCall)
          {
            foreach (ArcitecDataInfoList list in _lastModifiedDataInfo)
            {
              list.Clear();
            }
          }
          else
          {
            _lastModifiedDataInfo[_instance - 1].Clear();
          }
        }
        else
        {
          int pointer = 0;
          // The buffer is a run of [attribute id][value bytes] records. Each time the first id
          // appears again, a new instance block starts: its list is cleared and actualInstance
          // moves up by one.
          int firstHandled = buffer[pointer];
          // actualInstance ends up as the 1-based instance of the current block. A restore starts
          // at 0, so its first block becomes instance 1. Otherwise the first block is the active
          // instance: with _instance 2 it starts at 1 and becomes 2.
          int actualInstance = bufferFromRestoreScheduleCall ? 0 : _instance - 1;
          while (pointer < buffer.Length)
          {
            int attributeId = buffer[pointer++];
            if (attributeId == firstHandled)
            {
              _lastModifiedDataInfo[actualInstance++].Clear();
            }
            bool isFirstMatch = true;
            string parsedValue = "";
            string handledValue = "";
            int bytesRead = 0;
            // Every cached attribute with this id gets the same value, but isFirstMatch lets the
            // value bytes be consumed only once. An id with no cached attribute uses up only its
            // id byte.
            foreach (ArcitecDataInfo dataInfo in _allDataInfos)
            {
              if (dataInfo.AttributeId == attributeId)
              {
                string attributeHashKey = GetAttributeHashKey(dataInfo.Key, actualInstance);
                if (_values.ContainsKey(attributeHashKey))
                {
                  ArcitecDataBundle bundle = _values[attributeHashKey];
                  ArcitecDataInfo correctDataInfo = bundle.DataInfo;
                  if (isFirstMatch)
                  {
                    // bytesRead depends on the PhysicalType of the first matching attribute: 1 for
                    // Byte, 2 for UInt16 and Int16.
                    ParseDataBuffer(correctDataInfo.PhysicalType, buffer, pointer, out parsedValue, out bytesRead);
                    pointer += bytesRead;
                    isFirstMatch = false;
                  }
                  if(bytesRead == 0)
                  {
                    throw new ApplicationException("bytesRead==0. bufferFromRestoreScheduleCall=" + bufferFromRestoreScheduleCall);
                  }
                  // Scaling matches ReadAbsolute, so the cache always holds user-unit text: raw
                  // "125" with resolution 0.1 and format "0.0" is stored as "12.5".
                  float resolution = correctDataInfo.Resolution;
                  if (resolution != 0)
                  {
                    handledValue = (float.Parse(parsedValue)*resolution).ToString(
                      correctDataInfo.ValueFormat);
                  }
                  else
                  {
                    handledValue = parsedValue;
                  }
                  bundle.Value = handledValue;
                  // actualInstance is 1-based here, hence the - 1 when indexing the per-instance
                  // lists.
                  _lastModifiedDataInfo[actualInstance - 1].Add(correctDataInfo);
                }
              }
            }
          }
          if (bufferFromRestoreScheduleCall)
          {
            // After a restore, the attribute cached under key "1000" for instance 1 is read again
            // from the device through ReadAbsolute.
            UpdateBufferWithAbsoluteValue("1000", 1);
          }
        }
        // Returns the list itself for the active instance, not a copy, so the next parse changes
        // what the caller holds.
        return _lastModifiedDataInfo[_instance - 1];
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "ParseAndUpdateModifiedParameters");
        throw e;
      }
    }

    private void UpdateBufferWithAbsoluteValue(string key, int instance)
    {
      string attributeHashKey = GetAttributeHashKey(key, instance);
      // The dictionary indexer throws KeyNotFoundException when the key is absent, before the null
      // check is reached.
      ArcitecDataBundle bundle = _values[attributeHashKey];
      if (bundle != null)
      {
        bundle.Value = ReadAbsolute(bundle.DataInfo);
      }
    }

    private void ParseDataBuffer(TypeCode typeCode, byte[] buffer,
      int startIndex, out string parsedValue, out int bytesRead)
    {
      parsedValue = String.Empty;
      bytesRead = 0;
      try
      {
        // Byte uses one byte, while UInt16 and Int16 use two decoded by ArcitecAccess; every other
        // type throws, so a normal return always has bytesRead above 0.
        switch (typeCode)
        {
          case TypeCode.Byte:
            parsedValue = buffer[startIndex].ToString();
            bytesRead = 1;
            break;
          case TypeCode.UInt16:
            ushort[] shortValue;
            _arcitecAccess.ParseToUInt(buffer, startIndex, 1, out shortValue);
            parsedValue = shortValue[0].ToString();
            bytesRead = 2;
            break;
          case TypeCode.Int16:
            short[] intValue;
            _arcitecAccess.ParseToInt(buffer, startIndex, 1, out intValue);
            parsedValue = intValue[0].ToString();
            bytesRead = 2;
            break;
          default:
            throw new ApplicationException("Unknown data type");
        }
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "ParseDataBuffer");
        throw e;
      }
    }

    private string GetAttributeHashKey(string key, int instance)
    {
      // The instance is padded to two digits ahead of the key: instance 1 with key "Wire" gives
      // "01_Wire". Every cache access must build its key here so the format stays the same.
      return String.Format("{0}_{1}", instance.ToString("00"), key);
    }

    private string ReadRaw(TypeCode typeCode, byte serviceCode, string deviceNetPath)
    {
      string value = string.Empty;
      try
      {
        // Returns the raw integer as decimal text; callers apply the resolution.
        switch (typeCode)
        {
          case TypeCode.Byte:
            value = _arcitecAccess.GetUSInt(serviceCode, deviceNetPath).ToString();
            break;
          case TypeCode.UInt16:
            value = _arcitecAccess.GetUInt(serviceCode, deviceNetPath).ToString();
            break;
          case TypeCode.Int16:
            value = _arcitecAccess.GetInt(serviceCode, deviceNetPath).ToString();
            break;
          default:
            throw new ApplicationException("Unknown data type");
        }
        return value;
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "ReadRaw");
        throw e;
      }
    }

    private void WriteRaw(TypeCode typeCode, byte serviceCode, string deviceNetPath,
      string data, out byte[] receivedData)
    {
      receivedData = null;
      try
      {
        // data must be integer text in range for the physical type. FormatException and
        // OverflowException are logged and rethrown, as other failures are.
        switch (typeCode)
        {
          case TypeCode.Byte:
            _arcitecAccess.SetUSInt(0x10, deviceNetPath, byte.Parse(data), ref receivedData);
            break;
          case TypeCode.UInt16:
            _arcitecAccess.SetUInt(0x10, deviceNetPath, ushort.Parse(data), ref receivedData);
            break;
          case TypeCode.Int16:
            _arcitecAccess.SetInt(0x10, deviceNetPath, short.Parse(data), ref receivedData);
            break;
          default:
            throw new ApplicationException("Unknown data type");
        }
      }
      catch (FormatException fe)
      {
        Debug.WriteLine(fe, this, "WriteRaw");
        throw fe;
      }
      catch (OverflowException oe)
      {
        Debug.WriteLine(oe, this, "WriteRaw");
        throw oe;
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "WriteRaw");
        throw e;
      }
    }

    private DataLimit ReadLimit(TypeCode typeCode, byte serviceCode,
      string deviceNetPath, bool continous, float resolution)
    {
      try
      {
        DataLimit limit;
        // A non-continuous limit is the reply decoded into a list of allowed bit positions, with
        // length 0 passed as the expected size.
        if (!continous)
        {
          limit = new DataLimit(GetBitPositionNumbers(_arcitecAccess.GetData(serviceCode, deviceNetPath, 0)));
        }
        else
        {
          float min = 0;
          float max = 0;
          // Continuous limits are two values of the physical type, min then max, each multiplied
          // by the resolution. UInt16 {50, 300} with resolution 0.1 gives 5 to 30, and resolution
          // 0 keeps the raw values, as ReadAbsolute does.
          switch (typeCode)
          {
            case TypeCode.Byte:
              byte[] range = _arcitecAccess.GetData(0x0E, deviceNetPath, 2);
              min = range[0];
              max = range[1];
              break;
            case TypeCode.UInt16:
              ushort[] uintRange = _arcitecAccess.GetUIntArray(0x0E, deviceNetPath, 2);
              min = uintRange[0];
              max = uintRange[1];
              break;
            case TypeCode.Int16:
              short[] intRange = _arcitecAccess.GetIntArray(0x0E, deviceNetPath, 2);
              min = intRange[0];
              max = intRange[1];
              break;
            default:
              throw new ApplicationException("Unknown data type");
          }
          limit = resolution != 0 ? new DataLimit(min*resolution, max*resolution) : new DataLimit(min, max);
        }
        return limit;
      }
      catch (Exception e)
      {
        Debug.WriteLine(e, this, "ReadLimit");
        throw e;
      }
    }

    /// <summary>
    /// Do not call this method. It is part of the .NET dispose pattern. Call <see cref="Dispose()"/> instead
    /// </summary>
    /// <param name="disposing">true when called from <see cref="Dispose()"/></param>
    protected void Dispose(bool disposing)
    {
      // Both owned objects are disposed and set to null only on the first call; later calls,
      // including the finalizer's, do nothing.
      if (!_isDisposed)
      {
        if (null != _arcitecAccess)
        {
          _arcitecAccess.Dispose();
          _arcitecAccess = null;
        }
        if (_arcitecSetup != null)
        {
          _arcitecSetup.Dispose();
          _arcitecSetup = null;
        }
        _isDisposed = true;
      }
    }

    /// <summary>
    /// Release all resources.
    /// </summary>
    public void Dispose()
    {
      // Public entry point; after it the manager can no longer reach the device.
      Dispose(true);
    }
  }
}

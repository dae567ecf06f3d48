using System;
using System.Collections.Generic;
using System.Xml;
using System.Reflection;
using DRAVEVIO.Robotics.AW.PowerSources;
using DRAVEVIO.Robotics.AW.Diagnostics;
using System.Globalization;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
    class ArcitecSetup : IDisposable
    {
        private bool _isDisposed;
        private static List<PowerSourceInfo> _PowerSourceInfos;
        private static List<SidDataParser> _SidDataParsers;

        private static int _RefCount = 0;
        private static readonly object _RefCountLock = new object();
        public ArcitecSetup()
        {
            lock (_RefCountLock)
            {
                if (_RefCount++ == 0)
                {
                    _PowerSourceInfos = new List<PowerSourceInfo>();
                    _SidDataParsers = new List<SidDataParser>();
                    ReadSetupInformation();            
                }
            }
        }
        ~ArcitecSetup()
        {
            Dispose(false);
        }

        public bool GetPowerSourceInfo(int powerSourceCode, int productCode, out PowerSourceInfo powerSourceInfo)
        {
            powerSourceInfo = _PowerSourceInfos.Find(delegate(PowerSourceInfo target) {
                return (target.PowerSourceId == powerSourceCode) && ((target.ProductCode == productCode));
            });
            return powerSourceInfo != null;
        }
        public bool GetSidDataParser(string version, out SidDataParser parser)
        {
            parser = null;
            foreach (SidDataParser sidDataParser in _SidDataParsers)
            {
                if (sidDataParser.Version == version)
                {
                    parser = sidDataParser;
                    return true;
                }
            }
            return false;
        }        

        #region IDisposable 
        public void Dispose()
        {
            Dispose(true);
        }
        private void Dispose(bool disposing)
        {
            lock (_RefCountLock)
            {
                if (!_isDisposed)
                {
                    if (--_RefCount <= 0)
                    {
                        _PowerSourceInfos = null;
                        _RefCount = 0;
                    }
                    _isDisposed = true;
                }
            }
        }
        #endregion
        
        #region Read setup.
        private void ReadSetupInformation()
        {
            try
            {
                using (XmlTextReader reader = new XmlTextReader(FileSystemHelper.GetAssemblyDirectory(Assembly.GetExecutingAssembly())+"\\ArcitecData.xml"))
                {
                    if (reader != null)
                    {
                        reader.XmlResolver = null;
                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                switch (reader.Name)
                                {
                                    case "PowerSource":
                                        ParseXmlPowerSourceNode(reader.ReadSubtree());
                                        break;
                                    case "SidFormat":
                                        ParseXmlSidFormatNode(reader.ReadSubtree());
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e, this, "ReadSetupInformation");
            }
        }
        private void ParseXmlSidFormatNode(XmlReader reader)
        {
            try
            {
                if (reader != null)
                {
                    reader.MoveToContent();
                    string version = reader.GetAttribute("version");
                    SidByteOrder byteOrder = 
                        reader.GetAttribute("byteOrder").ToUpper()=="BIGENDIAN" ? SidByteOrder.BigEndian : SidByteOrder.LittleEndian;
                    int instanceSize = int.Parse(reader.GetAttribute("instanceSize"));
                    List<SidAttribute> attributes = new List<SidAttribute>();
                    List<AttributeRule> rules = new List<AttributeRule>();
                    List<AttributeRuleSymbol> symbols = new List<AttributeRuleSymbol>();
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            switch (reader.Name)
                            {
                                case "SidAttribute":
                                    attributes.Add(ReadSidAttribute(reader));
                                    break;
                                case "AttributeRuleItem":
                                    symbols.Add(ReadAttributeRuleSymbol(reader));
                                    break;
                                case "AttributeRule":
                                    rules.Add(ReadAttributeRule(reader));
                                    break;
                            }
                        }
                    }
                    _SidDataParsers.Add(new SidDataParser(version, byteOrder, instanceSize, attributes, rules, symbols));
                }
                }
            catch (Exception e)
            {
                Debug.WriteLine(e, this, "ParseXmlSidFormatNode");
                throw e;
            }
        }
        private SidAttribute ReadSidAttribute(XmlReader reader)
        {
            try
            {
                SidAttribute attribute = new SidAttribute();
                attribute.Key = reader.GetAttribute("key");
                attribute.AttributeId = int.Parse(reader.GetAttribute("attributeId"));
                attribute.ResourceId = reader.GetAttribute("resourceId");
                attribute.ValueResourceIdPrefix = reader.GetAttribute("valueResourceIdPrefix") != null ? reader.GetAttribute("valueResourceIdPrefix") : "";
                attribute.DataType = GetTypeCode(reader.GetAttribute("dataType"));
                attribute.Unit = reader.GetAttribute("unit");
                attribute.SignalType = GetSignal(reader.GetAttribute("signalType"));

                string value = string.Empty;
                if (attribute.MaskEnabled = TryGetAttribute(reader,"mask",out value))
                {
                    attribute.Mask = ParseMaskValue(value);
                }
                if (attribute.ShiftEnabled = TryGetAttribute(reader,"shift",out value))
                {
                    attribute.Shift = int.Parse(value);
                }
                if (attribute.OffsetEnabled = TryGetAttribute(reader,"offset", out value))
                {
                    attribute.Offset = int.Parse(reader.GetAttribute("offset"));
                }
                string valueFormat = "0";
                if (attribute.ResolutionEnabled = TryGetAttribute(reader, "resolution",out value))
                {
                    attribute.Resolution = float.Parse(value, CultureInfo.InvariantCulture);
                    int index = value.IndexOf('.');
                    //lets generate the string format.
                    if (index > 0)
                    {
                        valueFormat = string.Format("0.{0}", new string('0',value.Length - index - 1));
                    }
                    else
                    {
                        valueFormat = "0";
                    }
                }
                attribute.ValueFormat = valueFormat;

                attribute.Position = int.Parse(reader.GetAttribute("position"));
                if (TryGetAttribute(reader, "rule", out value))
                {
                    attribute.Rule = value;
                }
                else
                {
                    attribute.Rule = string.Empty;
                }
                if (TryGetAttribute(reader, "instance", out value))
                {
                    attribute.Instance = int.Parse(value);
                }
                else
                {
                    attribute.Instance = -1;
                }
                attribute.Enabled = GetBoolean(reader.GetAttribute("enabled"));
                return attribute;
            }
            catch (Exception e)
            {
                Debug.WriteLine(e, this, "ReadSidAttribute");
                throw e;
            }
        }
        private UInt32 ParseMaskValue(string value)
        {
            if (value == "")
            {
                return UInt32.MaxValue;
            }
            NumberStyles valueStyle;
            if (value.StartsWith("0x"))
            {
                valueStyle = NumberStyles.HexNumber;
                value = value.Remove(0, 2);
            }
            else
            {
                valueStyle = NumberStyles.Number;
            }
            return UInt32.Parse(value, valueStyle);
        }
        private void ParseXmlPowerSourceNode(XmlReader reader)
        {
            try
            {
                List<PsAttribute> attributes = new List<PsAttribute>();
                List<AttributeRule> attributeRules = new List<AttributeRule>();
                List<AttributeRuleSymbol> attributeRuleSymbols = new List<AttributeRuleSymbol>();
                PowerSourceInfo remoteInfo = null;
                if (reader != null)
                {
                    reader.MoveToContent();
                    remoteInfo = ReadPowerSourceInfo(reader);
                    
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            switch (reader.Name)
                            {
                                case "PsAttribute":
                                    attributes.Add(ReadPsAttribute(reader));
                                    break;
                                case "AttributeRuleItem":
                                    attributeRuleSymbols.Add(ReadAttributeRuleSymbol(reader));
                                    break;
                                case "AttributeRule":
                                    attributeRules.Add(ReadAttributeRule(reader));
                                    break;
                            }
                        }
                    }
                    //Validate
                    //Each Attribute.rule must have a corresponding rulename.
                    foreach(PsAttribute attribute in attributes)
                    {
                        if (!string.IsNullOrEmpty(attribute.Rule))
                        {
                            if (attributeRules.Exists(target => target.Name == attribute.Rule) == false)
                            {
                                throw new ApplicationException("Attribute is referring to unknown rule. attribute.Rule="+attribute.Rule);
                            }
                        }
                    }
                    //Each logic expression symbol must have a corresponding rule symbol.
                    foreach (AttributeRule rule in attributeRules)
                    {
                        foreach (string expressionSymbol in rule.LogicExpression.Symbols)
                        {
                            if (attributeRuleSymbols.Exists(target => target.Name == expressionSymbol) == false)
                            {
                                throw new ApplicationException("Rule is referring to unknown rule symbol. rule.name="+rule.Name);
                            }
                        }
                    }
                    //Each rulesymbol should have a attribute key.
                    foreach (AttributeRuleSymbol symbol in attributeRuleSymbols)
                    {
                        if (attributes.Exists(target => target.Key == symbol.Key) == false)
                        {
                            throw new ApplicationException("Rule symbol is referring to unknown attribute key. symbol.name="+symbol.Name);
                        }
                    }
                    remoteInfo.AttributeRules = new AttributeRule[attributeRules.Count];
                    attributeRules.CopyTo(remoteInfo.AttributeRules);
                    remoteInfo.AttributeRuleSymbols = new AttributeRuleSymbol[attributeRuleSymbols.Count];
                    attributeRuleSymbols.CopyTo(remoteInfo.AttributeRuleSymbols);                    
                    remoteInfo.Attributes = new PsAttribute[attributes.Count];
                    attributes.CopyTo(remoteInfo.Attributes);
                    _PowerSourceInfos.Add(remoteInfo);
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e, this, "ParseXmlPowerSourceNode");
                throw e;
            }
        }
        #region PowerSourceInfo
        private PowerSourceInfo ReadPowerSourceInfo(XmlReader reader)
        {
            try
            {
                PowerSourceInfo remoteInfo = new PowerSourceInfo();
                if (reader != null)
                {
                    remoteInfo.PowerSourceId = int.Parse(reader.GetAttribute("powerSourceCode"));
                    remoteInfo.ProductCode = int.Parse(reader.GetAttribute("productCode"));
                    remoteInfo.Name = reader.GetAttribute("name");
                    remoteInfo.MaxMethods = int.Parse(reader.GetAttribute("method"));
                    remoteInfo.MaxMaterials = int.Parse(reader.GetAttribute("material"));
                    remoteInfo.MaxGases = int.Parse(reader.GetAttribute("gas"));
                    remoteInfo.MaxWireSizes = int.Parse(reader.GetAttribute("wireSize"));
                    remoteInfo.UserMaterials = int.Parse(reader.GetAttribute("userMaterial"));
                    remoteInfo.UserGases = int.Parse(reader.GetAttribute("userGas"));
                    remoteInfo.UserWireSizes = int.Parse(reader.GetAttribute("userWireSize"));
                    remoteInfo.SupportedSidFormat = reader.GetAttribute("sidFormat");
                }
                return remoteInfo;
            }
            catch (Exception e)
            {
                Debug.WriteLine(e, this, "ReadPowerSourceInfo");
                throw e;
            }
        }
        #endregion
        #region PsAttribute
        private PsAttribute ReadPsAttribute(XmlReader reader)
        {
            try
            {
                PsAttribute attribute = new PsAttribute();
                if (reader != null)
                {
                    attribute.Key = reader.GetAttribute("key");
                    attribute.AttributeId = int.Parse(reader.GetAttribute("attributeId"));
                    attribute.ValueResourceIdPrefix = reader.GetAttribute("valueResourceIdPrefix") != null ? reader.GetAttribute("valueResourceIdPrefix") : "";
                    string value;
                    if (TryGetAttribute(reader, "resolution", out value))
                    {
                        attribute.Resolution = float.Parse(value, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        attribute.Resolution = 1;
                    }
                    attribute.Unit = reader.GetAttribute("unit");
                    attribute.SignalType = GetSignal(reader.GetAttribute("signalType"));
                    attribute.DataType = GetTypeCode(reader.GetAttribute("physicalType"));
                    attribute.VirtualAddress = null;
                    if (TryGetAttribute(reader, "classID", out value))
                    {
                        byte classVA = (byte)int.Parse(value);
                        if (TryGetAttribute(reader,"instanceID",out value))
                        {
                            byte instanceVA = (byte)int.Parse(value);
                            if (TryGetAttribute(reader, "attributeID", out value))
                            {
                                byte attributeVA = (byte)int.Parse(value);
                                attribute.VirtualAddress = new PsAttributeAddress(classVA, instanceVA, attributeVA);
                            }
                        }
                    }
                    attribute.Rule = reader.GetAttribute("rule");
                    attribute.TuningEnabled = GetBoolean(reader.GetAttribute("tuning"));
                    if (TryGetAttribute(reader, "enabled", out value))
                    {
                        attribute.Enabled = GetBoolean(value);
                    }
                    else
                    {
                        attribute.Enabled = true;
                    }
                    if (TryGetAttribute(reader, "singletonIndex", out value))
                    {
                        attribute.SingletonIndex = int.Parse(value);
                    }
                    else
                    {
                        attribute.SingletonIndex = 0;
                    }
                }
                return attribute;
            }
            catch (Exception e)
            {
                Debug.WriteLine(e, this, "ReadPSAttribute");
                throw e;
            }
        }
        #endregion
        #region AttributeRule
        private AttributeRule ReadAttributeRule(XmlReader reader)
        {
            try
            {
                AttributeRule attributeSetRule = new AttributeRule();
                if (reader != null)
                {
                    attributeSetRule.Name = reader.GetAttribute("name");
                    attributeSetRule.LogicExpression = new LogicExpression(reader.GetAttribute("expression"));  
                }
                return attributeSetRule;
            }
            catch (Exception e)
            {
                Debug.WriteLine(e, this, "ReadPSAttributeRule");
                throw e;
            }
        }
        #endregion
        #region AttributeRuleSymbol
        private AttributeRuleSymbol ReadAttributeRuleSymbol(XmlReader reader)
        {
            try
            {
                AttributeRuleSymbol ruleSymbol = new AttributeRuleSymbol();
                ruleSymbol.Name = reader.GetAttribute("name");
                ruleSymbol.Key = reader.GetAttribute("key");
                ruleSymbol.Value = reader.GetAttribute("value");
                return ruleSymbol;
            }
            catch (Exception e)
            {
                Debug.WriteLine(e, this, "ReadPSAttributeRuleSymbol");
                throw e;
            }
        }
        #endregion
        #region GetValues
        private bool TryGetAttribute(XmlReader reader, string attributeName, out string value)
        {
            try
            {
                value = reader.GetAttribute(attributeName);
                return !string.IsNullOrEmpty(value);
            }
            catch (Exception e)
            {
                Debug.WriteLine(e, this, "TryGetAttribute");
                throw e;
            }
        }
        private Signal GetSignal(string signalString)
        {
            switch (signalString.Trim().ToLower())
            {
                case "discrete":
                    return Signal.Discrete;
                case "continous":
                    return Signal.Continous;
                default:
                    throw new ApplicationException(string.Format("GetSignal:Attribute signal type:{0} is not a valid type", signalString));
            }
        }
        private TypeCode GetTypeCode(string typeString)
        {
            switch (typeString.Trim().ToLower())
            {
                case "byte":
                    return TypeCode.Byte;
                case "uint":
                    return TypeCode.UInt16;
                case "int":
                    return TypeCode.Int16;
                default:
                    throw new ApplicationException(string.Format("Attribute signal type:{0} is not a valid type", typeString));
            }
        }
        private bool GetBoolean(string boolString)
        {
            switch (boolString.Trim().ToLower())
            {
                case "false":
                    return false;
                case "true":
                    return true;
                default:
                    throw new ApplicationException(string.Format("Attribute signal type:{0} is not a valid type", boolString));
            }
        }
    
        #endregion
        #endregion
    }
}

#region
using System;
using System.Collections.Generic;
using System.Globalization;
#endregion
namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
    #region SidDataParser
    internal class SidDataParser
    {
        #region Private fields
        private string _version;
        private SidByteOrder _byteOrder;
        private int _instanceSize;
        private List<SidAttribute> _sidAttributes;
        private List<AttributeRule> _sidRules;
        private List<AttributeRuleSymbol> _sidRuleSymbols;
        #endregion
        #region Properties
        public string Version
        {
            get
            {
                return _version;
            }
        }
        #endregion
        #region Public methods
        public SidDataParser(string version, SidByteOrder byteOrder, int instanceSize, List<SidAttribute> attributes, List<AttributeRule> rules, List<AttributeRuleSymbol> ruleSymbols)
        {
            _version = version;
            _byteOrder = byteOrder;
            _instanceSize = instanceSize;
            _sidAttributes = attributes;
            _sidRules = rules;
            _sidRuleSymbols = ruleSymbols;
        }
        public List<SidDataResult> Parse(byte[] data, int instance)
        {
            #region Get raw values for wanted attributes.
            List<SidDataResult> results = new List<SidDataResult>();
            List<SidAttribute> attributes = new List<SidAttribute>();
            List<string> values = new List<string>();
            Dictionary<string, SidAttribute> keysAndAttributes = new Dictionary<string, SidAttribute>();
            Dictionary<string, string> keysAndValues = new Dictionary<string,string>();
            for (int i = 0; i < _sidAttributes.Count; i++)
            {
                SidAttribute attribute = _sidAttributes[i];
                if ((attribute.Instance == -1)||(attribute.Instance == instance))
                {
                    string value = GetValue(data, attribute);
                    attributes.Add(attribute);
                    values.Add(value);

                    string key = attribute.Key;
                    keysAndValues.Add(key, value);
                    keysAndAttributes.Add(key,attribute);
                }
            }
            #endregion
            #region Get True/False of rule symbols.
            Dictionary<string, bool> symbolValues = new Dictionary<string, bool>();
            foreach (AttributeRuleSymbol symbol in _sidRuleSymbols)
            {
                string key = symbol.Key;
                if(keysAndValues.ContainsKey(key))
                {
                    SidAttribute attribute = keysAndAttributes[key];
                    string expectedValue = FormatValue(symbol.Value, attribute.DataType, attribute.ValueFormat);
                    bool result = keysAndValues[key] == expectedValue;
                    symbolValues.Add(symbol.Name, result);       
                }
                else
                {
                    symbolValues.Add(symbol.Name,false);
                }
            }
            #endregion            
            #region Get True/False of rules.
            Dictionary<string, bool> ruleValues = new Dictionary<string, bool>();
            ruleValues.Add("",true);
            foreach (AttributeRule rule in _sidRules)
            {
                ruleValues.Add(rule.Name, rule.LogicExpression.Calc(symbolValues));
            }
            #endregion
            #region Create and return final results
            for (int i = 0; i < attributes.Count; i++)
            {
                SidAttribute attribute = attributes[i];
                SidDataResult result = new SidDataResult(attribute.Key, attribute.ResourceId, attribute.ValueResourceIdPrefix, attribute.AttributeId,values[i], attribute.Unit, attribute.SignalType == Signal.Discrete);
                if ((attribute.Rule != null) && (ruleValues[attribute.Rule]) && (attribute.Enabled))
                {
                    results.Add(result);
                }
            }
            return results;
            #endregion
        }
        #endregion
        #region Private methods
        private string FormatValue(string value, TypeCode dataType, string valueFormat)
        {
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
            switch (dataType)
            {
                case TypeCode.Byte:
                    return byte.Parse(value, valueStyle, CultureInfo.InvariantCulture).ToString(valueFormat,CultureInfo.InvariantCulture);
                case TypeCode.UInt16:
                    return UInt16.Parse(value, valueStyle, CultureInfo.InvariantCulture).ToString(valueFormat, CultureInfo.InvariantCulture);
                case TypeCode.Int16:
                    return Int16.Parse(value, valueStyle, CultureInfo.InvariantCulture).ToString(valueFormat, CultureInfo.InvariantCulture);
                default:
                    throw new ApplicationException("Unknown data type: " + dataType.ToString());
            }
        }
        private string GetValue(byte[] source, SidAttribute sidAttribute)
        {
            int index = sidAttribute.Position;
            bool isLittleEndian = _byteOrder == SidByteOrder.LittleEndian;
            string valueFormat = sidAttribute.ValueFormat;
            TypeCode dataType = sidAttribute.DataType;

            #region Converting bytes to value data type
            int rawValue;
            switch (dataType)
            {
                case TypeCode.Byte:
                    rawValue = source[index];
                    break;
                case TypeCode.UInt16:
                    rawValue = BitConverter.ToUInt16(GetSubBuffer(source, index, 2, isLittleEndian),0);
                    break;
                case TypeCode.Int16:
                    rawValue = BitConverter.ToInt16(GetSubBuffer(source, index, 2, isLittleEndian), 0);
                    break;
                default:
                    throw new ApplicationException("Unknown data type: "+dataType.ToString());
            }
            #endregion
            #region Mask and Shifting
            if (sidAttribute.MaskEnabled)
            {
                rawValue = (int) (rawValue & sidAttribute.Mask);
            }
            if (sidAttribute.ShiftEnabled)
            {
                if (sidAttribute.Shift > 0)
                {
                    rawValue = rawValue >> sidAttribute.Shift;
                }
                else
                {
                    rawValue = rawValue << -sidAttribute.Shift;
                }
            }
            #endregion
            #region resolution and offset
            float result;
            if (sidAttribute.ResolutionEnabled)
            {
                result = rawValue*sidAttribute.Resolution;
            }
            else
            {
                result = rawValue;
            }
            if (sidAttribute.OffsetEnabled)
            {
                result += sidAttribute.Offset;
            }
            #endregion
            return result.ToString(valueFormat, CultureInfo.InvariantCulture);
        }
        private static byte[] GetSubBuffer(byte[] source, int bufferIndex, int length, bool isLittleEndian)
        {
            byte[] data = new byte[length];
            Array.Copy(source, bufferIndex, data, 0, data.Length);
            if (BitConverter.IsLittleEndian != isLittleEndian)
            {
                Array.Reverse(data, 0, data.Length);
            }
            return data;
        }
        #endregion
    }
    #endregion
}

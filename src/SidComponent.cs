/*
 * Carries one parsed SID field for display. The readable parts (Name, Value, Unit, Information)
 * are resource ids or display text built by ScheduleBufferViewer, while NativeUnitSymbol and
 * NativeValue keep the parser's raw text. Because this is a struct, SidComponentList hands out
 * boxed copies of it, so setting a property on an item taken from the list leaves the stored item
 * unchanged unless it is written back through the indexer.
 */
namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
    /// <summary>
    /// This type holds information about a specific field in the data part of the SID file.
    /// </summary>
    public struct SidComponent : ISidComponent
    {
        /// <summary>
        /// SID attribute id that SidComponentList.Find matches on.
        /// </summary>
        private int _attributeId;
        /// <summary>
        /// Prefix that ArcitecResourceHelper puts in front of the two-digit value index when it
        /// builds a value resource id.
        /// </summary>
        private string _valueResourcePrefix;        

        /// <summary>
        /// Holds the parameter name's resource id, such as ARCITEC_TXT_PARAM_ followed by the
        /// upper-cased parser resource id.
        /// </summary>
        private string _name;
        /// <summary>
        /// For discrete attributes this is a value resource id. Otherwise it is the number text
        /// exactly as the parser produced it.
        /// </summary>
        private string _value;
        /// <summary>
        /// Unit resource id, or the raw unit text when ArcitecResourceHelper knows no id for that
        /// unit.
        /// </summary>
        private string _unit;
        /// <summary>
        /// Extended value resource id for discrete values. It is empty for continuous values and
        /// for attributes 4 to 8.
        /// </summary>
        private string _information;

        /// <summary>
        /// Raw unit text from the parser, kept beside the translated Unit.
        /// </summary>
        private string _nativeUnitSymbol;
        /// <summary>
        /// Raw parsed value text, kept beside Value, which may have been replaced by a resource id.
        /// </summary>
        private string _nativeValue;

        /// <summary>
        /// 0 when the schedule has one instance, and otherwise the 1-based instance the field came
        /// from.
        /// </summary>
        private int _instance;

        /// <summary>
        /// The attribute id.
        /// </summary>
        public int AttributeId
        {
            get { return _attributeId; }
            set { _attributeId = value; }
        }


        /// <summary>
        /// Resource prefix.
        /// </summary>
        public string ValueResourcePrefix
        {
            get { return _valueResourcePrefix; }
            set { _valueResourcePrefix = value; }
        }


        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }


        /// <summary>
        /// Gets or sets the unit.
        /// </summary>
        public string Unit
        {
            get { return _unit; }
            set { _unit = value; }
        }


        /// <summary>
        /// Gets or sets the resource Id used to retrieve the value information from resource file.
        /// Empty if value has no information in resource file.
        /// </summary>
        public string Information
        {
            get { return _information; }
            set { _information = value; }
        }


        /// <summary>
        /// Get or set the instance.
        /// </summary>
        public int Instance
        {
            get { return _instance; }
            set { _instance = value; }
        }


        /// <summary>
        /// Get or set the native unit symbol.
        /// </summary>
        public string NativeUnitSymbol
        {
            get { return _nativeUnitSymbol; }
            set { _nativeUnitSymbol = value; }
        }


        /// <summary>
        /// Get or set the native value.
        /// </summary>
        public string NativeValue
        {
            get { return _nativeValue; }
            set { _nativeValue = value; }
        }

        /// <summary>
        /// Creates a new sid data item.
        /// </summary>
        /// <param name="attributeId">The value for the <see cref="AttributeId"/> property.</param>
        /// <param name="valueResourcePrefix">The value for the <see cref="ValueResourcePrefix"/> property.</param>
        /// <param name="name">The value for the <see cref="Name"/> property.</param>
        /// <param name="value">The value for the <see cref="Value"/> property.</param>
        /// <param name="unit">The value for the <see cref="Unit"/> property.</param>
        /// <param name="information">The value for the <see cref="Information"/> property.</param>
        /// <param name="instance">The value for the <see cref="Instance"/> property.</param>
        /// <param name="nativeUnitSymbol">The value for the <see cref="NativeUnitSymbol"/> property.</param>
        /// <param name="nativeValue">The value for the <see cref="NativeValue"/> property.</param>
        public SidComponent(int attributeId, string valueResourcePrefix, string name, string value, string unit, string information, int instance, string nativeUnitSymbol, string nativeValue)        
        {
            // The argument order is not the field order: information comes before instance, and
            // the two native strings come last.
            _attributeId = attributeId;
            _valueResourcePrefix = valueResourcePrefix;
            _name = name;
            _value = value;
            _unit = unit;
            _information = information;
            _instance = instance;

            _nativeUnitSymbol = nativeUnitSymbol;
            _nativeValue = nativeValue;
        }        
    }
}

/*
 * Intermediate record that a SidDataParser returns for each parsed field and ScheduleBufferViewer
 * turns into a SidComponent. IsDiscrete decides that step: when it is true, Value must be integer
 * text that becomes a value index for ArcitecResourceHelper, and when it is false, Value is shown
 * as it stands with empty information.
 */
namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
    /// <summary>
    /// This type holds an intermediate value during the parsing operation.
    /// </summary>
    public struct SidDataResult
    {
        /// <summary>
        /// The SID parameter key used when looking up the <see cref="ResourceId"/>.
        /// </summary>
        public string Key;


        /// <summary>
        /// The resource id of the parameter name.
        /// </summary>
        public string ResourceId;


        /// <summary>
        /// The SID attribute id.
        /// </summary>
        public int AttributeId;


        /// <summary>
        /// The prefix used when retrieving the readable value from the resource file.
        /// Will be used when building the resource id that is used to retrieve the value.
        /// </summary>
        public string ValueResourceIdPrefix;

        /// <summary>
        /// The result value, either a number or a resource id
        /// </summary>
        public string Value;


        /// <summary>
        /// The unit text to be appended to the value.
        /// </summary>
        public string Unit;


        /// <summary>
        /// Flag indicating whether the Value property contains a resource id or a number.
        /// </summary>
        public bool IsDiscrete;

        /// <summary>
        /// Creates a new intermediate value.
        /// </summary>
        /// <param name="key">The value for the <see cref="Key"/> property.</param>
        /// <param name="resourceId">The value for the <see cref="ResourceId"/> property.</param>
        /// <param name="valueResourceIdPrefix">The value for the <see cref="ValueResourceIdPrefix"/> property.</param>
        /// <param name="attributeId">The value for the <see cref="AttributeId"/> property.</param>
        /// <param name="value">The value for the <see cref="Value"/> property (either a real value or a resource id string).</param>
        /// <param name="unit">The value for the <see cref="Unit"/> property.</param>
        /// <param name="isDiscrete">The value for the <see cref="IsDiscrete"/> property.</param>
        public SidDataResult(string key, string resourceId, string valueResourceIdPrefix, int attributeId, string value, string unit, bool isDiscrete)
        {
            // The constructor takes valueResourceIdPrefix before attributeId, which differs from
            // the field order, so callers must follow the parameter list.
            Key = key;
            // ScheduleBufferViewer passes this through GetParamResourceId, which upper-cases it
            // and adds ARCITEC_TXT_PARAM_.
            ResourceId = resourceId;
            AttributeId = attributeId;
            ValueResourceIdPrefix = valueResourceIdPrefix;
            Value = value;
            // This raw unit symbol is later stored as NativeUnitSymbol and also translated through
            // GetUnitResourceId.
            Unit = unit;
            IsDiscrete = isDiscrete;
        }
    }
}

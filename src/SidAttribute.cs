using System;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
    /// <summary>
    /// This class holds information about a specific field in the data part of the SID file.
    /// A list of SidAttributes can be used to create a new SidDataParser.
    /// </summary>
    public class SidAttribute
    {
        /// <summary>
        /// The parameter key. Used with <see cref="ArcitecResourceHelper.GetParamResourceId"/>.
        /// </summary>
        public string Key;

        /// <summary>
        /// The SID attribute id.
        /// </summary>
        public int AttributeId;

        /// <summary>
        /// The resource id of the parameter name.
        /// </summary>
        public string ResourceId;

        /// <summary>
        /// The prefix used when retrieving the readable value from the resource file.
        /// Will be used when building the resource id that is used to retrieve the value.
        /// </summary>
        public string ValueResourceIdPrefix;

        /// <summary>
        /// The data type of the attribute.
        /// </summary>
        public TypeCode DataType;

        /// <summary>
        /// Optional unit to append after the attribute value.
        /// </summary>
        public string Unit;

        /// <summary>
        /// An option identifier for for special bit patterns contained in this attribute.
        /// </summary>
        public Signal SignalType;

        /// <summary>
        /// Flag that tells if the <see cref="Mask"/> property should be applied.
        /// </summary>
        public bool MaskEnabled;

        /// <summary>
        /// Consider only the bits with a value of one when determining the value in question. 
        /// </summary>
        public uint Mask;

        /// <summary>
        /// Flag that tells if the <see cref="Shift"/> property should be applied.
        /// </summary>
        public bool ShiftEnabled;

        /// <summary>
        /// Number of bits used to right shift the value.
        /// </summary>
        public int Shift;

        /// <summary>
        /// Flag that tells if the <see cref="Resolution"/> property should be applied.
        /// </summary>
        public bool ResolutionEnabled;

        /// <summary>
        /// Converts the value to floating point by multiplying the value with this factor.
        /// </summary>
        public float Resolution;

        /// <summary>
        /// Flag that tells if the <see cref="Offset"/> property should be applied.
        /// </summary>
        public bool OffsetEnabled;

        /// <summary>
        /// Offset value.
        /// </summary>
        public int Offset;

        /// <summary>
        /// An option value if formatting needed when converting from the binary value with .NET ToString conventions (e.g. 'F' or 'P').
        /// </summary>
        public string ValueFormat;

        /// <summary>
        /// The position in the SID data part.
        /// </summary>
        public int Position;

        /// <summary>
        /// An option grouping value that refers to a specific rule in schedule settings.
        /// </summary>
        public string Rule;

        /// <summary>
        /// The instance this atrribute belongs to.
        /// </summary>
        public int Instance;

        /// <summary>
        /// Setting this atribute to false will result in a parameter not to be parsed, e.g. ignored from the output.
        /// </summary>
        public bool Enabled;
    }
}

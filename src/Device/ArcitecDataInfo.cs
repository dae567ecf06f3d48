using System;
using System.Globalization;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec.Device
{
    /// <summary>
    /// Sets all attributes of a device to make it independent from device. 
    /// </summary>
    public class ArcitecDataInfo
    {
        #region Data members
        private PsAttribute _psAttributeInfo;
        private string _valueFormat;
        #endregion

        #region Properties
        /// <summary>
        /// The welding data attribute key.
        /// </summary>
        public string Key
        {
            get
            {
                return _psAttributeInfo.Key;
            }
        }
        /// <summary>
        /// The attribute number to use when getting from the power source.  
        /// </summary>
        public int AttributeId
        {
            get
            {
                return _psAttributeInfo.AttributeId;
            }
        }

        /// <summary>
        /// The resource id (at this moment only apply to discrete limits.
        /// </summary>
        public string ValueResourceIdPrefix
        {
            get
            {
                return _psAttributeInfo.ValueResourceIdPrefix;
            }
        }

        /// <summary>
        /// The resolution used.
        /// </summary>
        public float Resolution
        {
            get
            {
                return _psAttributeInfo.Resolution;
            }
        }

        public Signal SignalType
        {
            get
            {
                return _psAttributeInfo.SignalType;
            }
        }

        /// <summary>
        /// The type to use when reading values from the power source.
        /// </summary>
        public TypeCode PhysicalType
        {
            get
            {
                return _psAttributeInfo.DataType;
            }
        }

        /// <summary>
        /// Format used when converting to string.
        /// </summary>
        public string ValueFormat
        {
            get { return _valueFormat; }
        }

        /// <summary>
        /// Is this attribute valid for an "Adjust Weld Data" job on a power source.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return _psAttributeInfo.Enabled;
            }
        }

        /// <summary>
        /// A rule to help determine the configuration of related attributes.
        /// </summary>
        public string Rule
        {
            get
            {
                return _psAttributeInfo.Rule;
            }
        }

        /// <summary>
        /// The singleton index of an attribute, if > 0
        /// </summary>
        public int SingletonIndex
        {
            get { return _psAttributeInfo.SingletonIndex; }
        }

        /// <summary>
        /// If TRUE, attribute is singleton
        /// </summary>
        public bool IsSingleton
        {
            get { return !(SingletonIndex == 0); }
        }

        /// <summary>
        /// If TRUE, Attribute has virtual location for reading/writing
        /// </summary>
        public bool IsVirtual
        {
            get { return _psAttributeInfo.VirtualAddress != null; }
        }

        public PsAttributeAddress VirtualLocation
        {
            get { return _psAttributeInfo.VirtualAddress; }
        }

        public string UnitSymbol
        {
            get
            {
                return _psAttributeInfo.Unit;
            }
        }
        #endregion

        #region Constructor
        public ArcitecDataInfo(PsAttribute psAttrib)
        {
            _psAttributeInfo = psAttrib;

            // Determine the value format using the resolution (144 Value format 0.0)
            string sResolution = psAttrib.Resolution.ToString(CultureInfo.InvariantCulture);

            int iDecimalPoint = sResolution.IndexOf('.');
            if (iDecimalPoint > 0)
            {
                _valueFormat = String.Format("0.{0}", new string('0', sResolution.Length - iDecimalPoint - 1));
            }
            else
            {
                _valueFormat = "0";
            }

        }
        #endregion
    }
}

/*
 * Builds the text-resource keys used to show SID parameters, units and discrete values. Value ids
 * join the zero-padded attribute, an optional prefix and the two-digit value index, and the
 * shorter overloads forward to the full one with empty culture and prefix. Unit ids come from a
 * fixed table of unit symbols.
 */
using System;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
    /// <summary>
    /// Special helper class for Arcitec to be able to support arcitec specific transformation
    /// methods when retriving resource id etc.
    /// </summary>
    public class ArcitecResourceHelper : IResourceHelper
    {
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public ArcitecResourceHelper()
        {
        }

        #region IResourceHelper Members

        /// <summary>
        /// Build value resource id from attribute data according to a specific rule.
        /// </summary>
        /// <param name="attribute">Attribute id.</param>
        /// <param name="valueIndex">Attribute value.</param>
        /// <param name="culture">The culture.</param>
        /// <param name="prefix">The prefix links the value resource to the attribute that defines it.</param>
        /// <param name="resourceId">The built resource id.</param>
        /// <param name="extendedResourceId">Alternative built resource id for extended values.</param>
        public void GetValueResourceId(int attribute, int valueIndex, string culture, string prefix, out string resourceId, out string extendedResourceId)
        {
            // Padding gives fixed widths: attribute 3 becomes "0003" and value 5 becomes "05".
            // Numbers wider than that are written in full.
            string attr = attribute.ToString("0000");
            string ind = valueIndex.ToString("00");
            
            // A null culture throws NullReferenceException here; callers pass "" when there is no
            // culture.
            culture = culture.ToUpper();

            string var = "";

            culture = culture.ToUpper();

            // Only culture "US" (in any case) together with attribute 2 or 4 inserts "US_" before
            // the attribute number.
            if (culture == "US")
            {
                if (attribute == 2 || attribute == 4)//Start Method
                {
                    var = culture + "_";
                }                
            }
            // Example: attribute 3, value 5, prefix "X" gives ARCITEC_TXT_DATA_VALUE_0003_X05, and
            // the extended id adds a trailing E. With culture "us" and attribute 2 the id is
            // ARCITEC_TXT_DATA_VALUE_US_0002_X05.
            resourceId = string.Format("ARCITEC_TXT_DATA_VALUE_{0}{1}_{2}{3}", var, attr, prefix, ind);

            extendedResourceId = string.Format("ARCITEC_TXT_DATA_VALUE_{0}{1}_{2}{3}E", var , attr, prefix, ind);
            
            // Gas pre and/or post purge/burn back time: disabled until resources are finished
            switch (attribute)
            {
                // Attributes 1 and 3 keep their extended id, while attributes 4 to 8 get an empty
                // one. ScheduleBufferViewer stores that empty id as the component's Information.
                case 1: break;
                case 3: break;
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                    extendedResourceId = "";
                    break;
            }
        }


        /// <summary>
        /// Build value resource id without prefix.
        /// </summary>
        public void GetValueResourceId(int attribute, int valueIndex, string culture, out string resourceId, out string extendedResourceId)
        {
            // Forwards with an empty prefix, so the key has nothing between the underscore and the
            // value index.
            GetValueResourceId(attribute, valueIndex, culture, "", out resourceId, out extendedResourceId);
        }


        /// <summary>
        /// Build value resource id without culture and prefix.
        /// </summary>
        public void GetValueResourceId(int attribute, int valueIndex, out string resourceId, out string extendedResourceId)
        {
            GetValueResourceId(attribute, valueIndex, "", out resourceId, out extendedResourceId);
        }


        /// <summary>
        /// Build value resource id without culture and prefix.
        /// </summary>
        public void GetValueResourceId(int attribute, int valueIndex, out string resourceId)
        {
            // Discards the extended id and uses no culture and no prefix.
            string dummy;
            GetValueResourceId(attribute, valueIndex, "", out resourceId, out dummy);
        }

        /// <summary>
        /// Build parameter resource id.
        /// </summary>
        public bool GetParamResourceId(string paramId, out string resourceId)
        {
            // Always succeeds; "wfs" becomes ARCITEC_TXT_PARAM_WFS. A null paramId throws
            // NullReferenceException.
            resourceId = string.Format("ARCITEC_TXT_PARAM_{0}", paramId.ToUpper());
            return true;
        }

        /// <summary>
        /// Build unit resource id.
        /// </summary>
        public bool GetUnitResourceId(string unit, out string resourceId)
        {
            // Matching is exact and case-sensitive, so "v" does not match "V".
            switch (unit)
            {
                case "m/min":
                    resourceId = string.Format("ARCITEC_TXT_UNIT_{0}", "M_PER_MIN");
                    return true;
                case "mm/s":
                    resourceId = string.Format("ARCITEC_TXT_UNIT_{0}", "MM_PER_S");
                    return true;
                case "ipm":
                    resourceId = string.Format("ARCITEC_TXT_UNIT_{0}", "INCH_PER_MIN");
                    return true;
                case "V":
                    resourceId = string.Format("ARCITEC_TXT_UNIT_{0}", "VOLTAGE");
                    return true;
                case "s":
                    resourceId = string.Format("ARCITEC_TXT_UNIT_{0}", "SECONDS");
                    return true;
                case "ms":
                    resourceId = string.Format("ARCITEC_TXT_UNIT_{0}", "MILLI_SECONDS");
                    return true;
                case "%":
                    resourceId = string.Format("ARCITEC_TXT_UNIT_{0}", "PERCENTAGE");
                    return true;
                case "A":
                    resourceId = string.Format("ARCITEC_TXT_UNIT_{0}", "AMPERE");
                    return true;
                case "Hz":
                    resourceId = string.Format("ARCITEC_TXT_UNIT_{0}", "HERTZ");
                    return true;
                case "kJ/mm":
                    resourceId = string.Format("ARCITEC_TXT_UNIT_{0}", "KILOJOULE_PER_MM");
                    return true;
                case "kJ/inch":
                    resourceId = string.Format("ARCITEC_TXT_UNIT_{0}", "KILOJOULE_PER_INCH");
                    return true;
                // An unknown unit is passed through as its own text, and false marks that no
                // resource id exists for it.
                default:
                    resourceId = unit;
                    return false;
            }
        }

        #endregion
    }
}

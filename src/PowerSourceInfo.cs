/*
 * Plain data holder describing one power source: identification, how many methods, materials,
 * gases and wire sizes it offers (both in total and user-defined), the SID format it accepts, and
 * its attribute definitions and rules. All members are public fields with no validation, so any
 * consistency between the counts and the arrays has to be kept by whoever fills them.
 */
using System;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
    /// <summary>
    /// This type holds power source specific information such as IDs and limits.
    /// </summary>
    public class PowerSourceInfo
    {
        /// <summary>
        /// The power source id from the Device Code.
        /// </summary>
        /// <remarks>See Device Code table in power source protocol reference manual.</remarks>
        public int PowerSourceId;

        /// <summary>
        /// The product code.
        /// </summary>
        public int ProductCode;

        /// <summary>
        /// The product Name from the Device Name.
        /// </summary>
        /// <remarks>See Device Name table in power source protocol reference manual.</remarks>
        public string Name;

        /// <summary>
        /// The maximum number of Arc methods.
        /// </summary>
        public int MaxMethods;

        /// <summary>
        /// The maximum number of Arc materials.
        /// </summary>
        public int MaxMaterials;

        /// <summary>
        /// The maximum number of Arc gases.
        /// </summary>
        public int MaxGases;

        /// <summary>
        /// The maximum number of Arc wire sizes.
        /// </summary>
        public int MaxWireSizes;

        /// <summary>
        /// The user-defined number of Arc materials.
        /// </summary>
        public int UserMaterials;

        /// <summary>
        /// The user-defined number of Arc gases.
        /// </summary>
        public int UserGases;

        /// <summary>
        /// The user-defined number of Arc wire sizes.
        /// </summary>
        public int UserWireSizes;

        /// <summary>
        /// The power source SID format number in MAJOR.MINOR string format.
        /// </summary>
        /// <remarks>See File Format Version number in SID Reference manual.</remarks>
        public string SupportedSidFormat;

        /// <summary>
        /// A list of attributes and their properties.
        /// </summary>
        public PsAttribute[] Attributes;

        /// <summary>
        /// A list of attributes that are dependant on each other.
        /// </summary>
        public AttributeRule[] AttributeRules;

        /// <summary>
        /// A list of attribute rule symbols.
        /// </summary>
        public AttributeRuleSymbol[] AttributeRuleSymbols;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public PowerSourceInfo()
        {
        }
        
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="powerSourceId">The value for <see cref="PowerSourceId"/> property.</param>
        /// <param name="productCode">The value for <see cref="ProductCode"/> property.</param>
        public PowerSourceInfo(int powerSourceId, int productCode)
        {
            // Only the two ids are set; names, counts and the attribute arrays stay null or 0
            // until assigned.
            PowerSourceId = powerSourceId;
            ProductCode = productCode;
        }
    }
}

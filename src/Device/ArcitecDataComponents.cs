namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec.Device
{
    public class ArcitecDataComponents
    {
        #region Class Publicants
        /// <summary> Maximum number of attributes defined
        /// </summary>
        public const int MaxNumberofPhysicalAttributes = 256;
        #endregion Class Publicants

        #region Publicants

        /// <summary>
        /// Define all attributes Id that can be used to get data 
        /// Mask(x+1 then hexadecimal the x) signify the bit that is set when reading the weld data
        /// </summary>
        public enum AttributeId
        {
            Method = 1,             // 1
            Material = 2,           // 2
            Gas = 3,                // 4
            WireSize = 4,           // 8
            CraterFilling = 5,      // 10
            CreepStart = 6,         // 20
            HotStart = 7,           // 40
            Synergy = 8,            // 80
            Voltage = 20,           // 100000
            WireFeedSpeed = 21,     // 200000
            FinalWireFeedSpeed = 22,// 400000
            FinalVoltage = 23,      // 800000
            CraterFillTime = 24,    // 1000000
            BurnbackTime = 25,      // 2000000
            HotStartWireFeedSpeed = 26, // 4000000
            HotStartVoltage = 27,   // 8000000
            HotStartTime = 28,      // 10000000
            DynamicProperties = 29, // 20000000
            RegulatorType = 30,     // 40000000
            FinalPulse = 31,        // 80000000

            PulseCurrent = 32,      // 100000000
            PulseTime = 33,         // 200000000
            BackgroundCurrent = 34, // 400000000
            Frequency = 35,         // 800000000
            Ka = 36,            // 1000000000
            Slope = 37,             // 2000000000
            Ki = 38,                // 4000000000
            FinalPulseCurrent = 39,     // 8000000000
            FinalBackgroundCurrent = 40,// 10000000000
            FinalFrequency = 41,        // 20000000000
            PhaseWeldTime = 42,         // 40000000000
            TouchSenseCurrent = 43,     // 80000000000


            Mode = 1000,
        }
 
        /// <summary>
        /// Define all supported process modes
        /// </summary>
        public enum ModeValues
        {
            MigMag = 0, //Function mode 0 standard MIG MAG
            MigMagSuperPulse = 1,
        }

        #endregion
    }
}

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec.Device
{
    using DRAVEVIO.Robotics.AW.DeviceNet;

    internal class ArcitecAccess : DeviceNetAccess
    {
        #region Arcitec Objects
        //
        // Summary:
        //     Object address to all different Objects
        public enum ArcitecObjects : byte
        {
            //
            // Summary:
            //     Device Object address.
            DeviceNetObject = 0x03,

            //
            // Summary:
            //     WeldUnit Object address.
            WeldUnitObject = 0x64,

            //
            // Summary:
            //     WeldSchedule Object address.
            WeldScheduleMemoryObject_class = 0x65,

            //
            // Summary:
            //     OperatingWeldData object address.
            OperatingWeldDataObject = 0x66,

            //
            // Summary:
            //     WeldDataLimit object address.
            WeldDataLimitObject = 0x67,

            //
            // Summary:
            //     ServiceFunction object address.
            ServiceFunctionObject = 0x68,

            //
            // Summary:
            //     WireFeedConfiguration object address.
            WireFeedConfigurationObject = 0x69,
        }
        #endregion

        #region WeldScheduleMemory_class
        //
        // Summary:
        //     Object address
        public enum WeldScheduleMemoryObject_class : byte
        {
            //
            // Summary:
            //     Address to a specific weld data
            RecallWeldDataMemoryMap = 0xFE,

            //
            // Summary:
            //     Address to number of weld ID in the weld data memory
            WeldDataMemoryMap = 0xFF,
        }
        #endregion WeldScheduleMemory_class

        #region WeldUnitObject class

        //
        // Summary:
        //     Object address
        public enum WeldUnitObject : byte
        {
            //
            // Summary:
            //     Address to Individual Weld Digital Signals.
            PulseMeasure = 0x01,

            //
            // Summary:
            //     Address to the WeldDataUnit software version.
            WDUSoftwareVersion = 10,

            //
            // Summary:
            //     Address to the PowerSourceUnit software Version.
            PSSoftwareVersion = 20,

            //
            // Summary:
            //     Address to Synergic curve.
            OwnSynergicLine = 50,

            //
            // Summary:
            //     Address to Weld Data Unit Error Number (WDU).
            WDUErrorMask = 0x7C,
        }
        #endregion WeldUnitObject class

        #region OperatingWeldDataObject_WeldDataLimitObject
        //
        // Summary:
        //     Object address.
        public enum OperatingWeldDataObject_WeldDataLimitObject : byte
        {
            //
            // Summary:
            //     all Process Key Parameters are addressed to get or set all
            //     parameteres  of the active weld data.

            ParameterBitMask = 0xff,
        }
        #endregion OperatingWeldDataObject_WeldDataLimitObject

        #region OperatingWeldDataObject_WeldDataLimitObject_class
        //
        // Summary:
        //     Object address.
        public enum OperatingWeldDataObject_WeldDataLimitObject_class : byte
        {
            //
            // Summary:
            //     all Process Key Parameters are addressed to get/set the all
            //     attributes of the active weld data.
            Process = 0x02,
        }
        #endregion OperatingWeldDataObject_WeldDataLimitObject_class

        #region ServiceFunctionObject class

        //
        // Summary:
        //     Object address.
        public enum ServiceFunctionObject : byte
        {
            //
            // Summary:
            //     Address to the Software Version.
            SoftwareVersionNumber = 0x03,

            //
            // Summary:
            //     Address to execute a general reset.
            GeneralReset = 0x04,
        }
        #endregion ServiceFunctionObject class




        /// <summary>
        /// Initializes a new instance of the <see cref="ArcitecAccess"/> class. 
        /// </summary>
        public ArcitecAccess()
        {
            base.BigEndian = false; // default
        }

        /// <summary>
        /// Get the power source identifier. No caching for this value.
        /// </summary>
        public byte GetPowerSourceIdentifier()
        {
            return GetUSInt(14,
                DeviceNetAccess.CreateStringPath(1, 
                1,
                8));
        }
    }
}

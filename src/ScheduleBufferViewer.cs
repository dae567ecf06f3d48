/*
 * Turns a raw schedule buffer into display-ready SID items. The buffer's length together with its
 * version byte selects the instance layout, ArcitecSetup supplies a SidDataParser for that
 * version, and each instance slice is parsed and then mapped through ArcitecResourceHelper into
 * SidComponent values. The results from all instances are concatenated into one SidSchedule. The
 * ArcitecSetup created in the constructor is owned here and released by Dispose or the finalizer.
 */
using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
    /// <summary>
    /// This class parses schedule data to get Arcitec and Master SID-data.
    /// </summary>
    public class ScheduleBufferViewer : IScheduleBufferViewer, IDisposable
    {
        private ArcitecSetup _arcitecSetup;

        private bool _isDisposed;

        /// <summary>
        /// Creates a new ScheduleBufferViewer.
        /// </summary>
        public ScheduleBufferViewer()
        {
            _arcitecSetup = new ArcitecSetup();            
        }

        /// <summary>
        /// The finalizer.
        /// </summary>
        ~ScheduleBufferViewer()
        {
            Dispose(false);
        }

        /// <summary>
        /// Parses the supplied schedule data to SID-data.
        /// </summary>
        public ISidSchedule GetItems(byte[] scheduleData)
        {
            Int32 noOfInstances;
            Int32 instanceSiceInByte;
            Int32 dataSize = scheduleData.Length;
            // The version is the second byte divided by 100. The en-US culture makes sure the
            // separator is a point whatever the device locale, so for example a byte of 110 gives
            // "1.10" and matches the comparisons below. A buffer too short to hold it has no
            // version and is rejected below.
            string version = dataSize < 2 ? "" : (scheduleData[1] / 100F).ToString("0.00", new System.Globalization.CultureInfo("en-US"));

            // Every layout is 2 version bytes followed by fixed-size instances: 120 = 2 + 2 × 59,
            // 61 = 2 + 59, 55 = 2 + 53, 106 = 2 + 104 and 210 = 2 + 2 × 104. Any other pairing of
            // length and version is rejected.
            if ((dataSize == 120) && ("1.10" == version))
            {
                // MASTER TP version 1.9.1
                noOfInstances = 2;
                instanceSiceInByte = 59;
            }
            else if ((dataSize == 61) && ("1.10" == version))
            {
                noOfInstances = 1;
                instanceSiceInByte = 59;
            }
            else if ((dataSize == 55) && ("1.06" == version))
            {
                // ARCITEC TP version 1.8
                noOfInstances = 1;
                instanceSiceInByte = 53;
            }
            else if ((dataSize == 106) && ("1.20" == version))
            {
                // ARCITEC TP version 3.0
                noOfInstances = 1;
                instanceSiceInByte = 104;
            }
            else if ((dataSize == 210) && ("1.20" == version))
            {
                // ARCITEC TP version 3.0
                noOfInstances = 2;
                instanceSiceInByte = 104;
            }
            else
            {
                throw new ScheduleDataFormatException(string.Format("Wrong schedule data length or format. scheduleData.Length={0} version={1}", dataSize, version));
            }

            SidDataParser sidParser;
            _arcitecSetup.GetSidDataParser(version, out sidParser);

            if (sidParser == null)
            {
                throw new ScheduleDataFormatException(string.Format("Parser was not found. Version:{0}", version));
            }

            byte[] instanceData = new byte[instanceSiceInByte];
            SidComponentList items = new SidComponentList();

            for (int i = 0; i < noOfInstances; i++)
            {
                // Instance i starts after the two version bytes, at 2 + i × size. For the 120-byte
                // layout the slices are bytes 2 to 60 and 61 to 119. Single-instance items are
                // tagged 0, and multi-instance items are tagged 1, 2 and so on.
                Array.Copy(scheduleData, 2 + i * instanceSiceInByte, instanceData, 0, instanceSiceInByte);
                items.AddRange(GetItems(instanceData, noOfInstances > 1 ? i + 1 : 0, sidParser));
            }

            return new SidSchedule(version, items);
        }


        /// <summary>
        /// Maps the parser's results one to one onto SidComponent values, replacing names, units
        /// and discrete values with resource ids while keeping the raw unit and value in the native
        /// fields.
        /// </summary>
        private SidComponentList GetItems(byte[] scheduleInstanceData, int instance, SidDataParser parser)
        {
            List<SidDataResult> result = parser.Parse(scheduleInstanceData, instance);
            
            SidComponentList componentList = new SidComponentList();
            
            ArcitecResourceHelper helper = new ArcitecResourceHelper();

            for (int i = 0; i < result.Count; i++)
            {
                SidDataResult r = result[i];
                
                string paramId;
                helper.GetParamResourceId(r.ResourceId, out paramId);

                string paramUnit;
                helper.GetUnitResourceId(r.Unit, out paramUnit);
                
                string paramValue;
                string paramValueInfo;

                if (r.IsDiscrete)
                {
                    // A discrete value must be integer text, because Int32.Parse throws
                    // FormatException otherwise. An empty culture is passed, so the US_ variant of
                    // the id is never produced here.
                    helper.GetValueResourceId(r.AttributeId, Int32.Parse(r.Value), "", r.ValueResourceIdPrefix, out paramValue, out paramValueInfo);
                }
                else
                {
                    paramValue = r.Value;

                    paramValueInfo = "";
                }

                // The false return of GetUnitResourceId is ignored, so an unknown unit is stored
                // as its raw text in Unit.
                componentList.Add(new SidComponent(r.AttributeId, r.ValueResourceIdPrefix, paramId, paramValue, paramUnit, paramValueInfo, instance, r.Unit, r.Value));
            }
            return componentList;
        }

        /// <summary>
        /// Release all used resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            // The setup is disposed at most once; afterwards the field is null and _isDisposed is
            // set, so repeated calls do nothing.
            if (!_isDisposed && _arcitecSetup != null)
            {
                _arcitecSetup.Dispose();
                _arcitecSetup = null;
            }

            _isDisposed = true;
        }
    }
}

/*
 * Holds the outcome of parsing one schedule: the SID version text and the flat list of parsed
 * items from every instance. The instance count is read off the last item rather than passed in,
 * so it depends on the order in which ScheduleBufferViewer appends items.
 */
using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
    /// <summary>
    /// Provides parsed SID-data from the SID binary data of a schedule in Arcitec and Master.
    /// </summary>
    public class SidSchedule : ISidSchedule
    {
        private string _version;
        private SidComponentList _items;
        private int _noOfInstances;

        /// <summary>
        /// Returns the version for this set of SID-data.
        /// Example: "1.06"
        /// </summary>
        public string Version
        {
            get { return _version; }
        }

        /// <summary>
        /// List of SID data items.
        /// </summary>
        public ISidComponentList Items
        {
            get { return _items; }
        }


        /// <summary>
        /// Number of instances (one for each task in a program).
        /// </summary>
        public int NumberOfInstances
        {
            get { return _noOfInstances; }
        }


        /// <summary>
        /// Creates a new sid schedule.
        /// </summary>
        /// <param name="version">SID version of the new instance  (e.g. "1.06").</param>
        /// <param name="items">The list of SID data items to be included in the new instance.</param>
        public SidSchedule(string version, SidComponentList items)
        {
            _version = version;
            _items = items;

            // The last item's Instance is used as the count. Single-instance schedules number
            // their items 0, so they count 1, and a two-instance schedule whose items are numbered
            // 1 and 2 counts 2. An empty list counts 0.
            _noOfInstances = items.Count == 0 ? 0 : Math.Max(1, items[items.Count -1].Instance);
        }
    }
}

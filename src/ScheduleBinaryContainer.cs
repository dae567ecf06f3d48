/*
 * Holds one schedule's bytes together with its number. BinaryData begins with two version bytes at
 * VersionIndex, followed by the schedule data at DataIndex, which is the layout SidFileData
 * produces and consumes.
 */
using System;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
    /// <summary>
    /// Schedule bin data container
    /// </summary>
    public class ScheduleBinaryContainer : IScheduleBinaryContainer
    {
        /// <summary>
        /// Maximum buffer size.
        /// </summary>
        public const int MaxBufferSize = 200;
        /// <summary>
        /// Size of the version part.
        /// </summary>
        public const int VersionSize = 2;
        /// <summary>
        /// Index of the version part.
        /// </summary>
        public const int VersionIndex = 0;
        /// <summary>
        /// Index of the data part.
        /// </summary>
        public const int DataIndex = 2;

        private int _number;        
        private byte[] _buffer;

        /// <summary>
        /// Get the schedule number
        /// </summary>
        public int Number
        {
            get { return _number; }
        }

        /// <summary>
        /// Get the binary data
        /// </summary>
        public byte[] BinaryData
        {
            get { return _buffer; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ScheduleBinaryContainer(int number, byte[] buffer)
        {
            // A null buffer leaves Number as 0 and BinaryData as null, even if a non-zero number
            // was passed.
            _number = 0;
            _buffer = null;

            if (buffer == null)
            {
                return;
            }
            _number = number; 
            // The constructor copies the incoming array, so later changes by the caller do not
            // affect the container. BinaryData itself returns the internal array, not a copy.
            _buffer = new byte[buffer.Length];
            Array.Copy(buffer, 0, _buffer, 0, buffer.Length);
        }
    }
}

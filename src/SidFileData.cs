/*
 * Converts between the SID file byte layout and ScheduleBinaryContainer buffers. The file has a
 * 4-byte header, made of a big-endian length and two version bytes, followed by one block per
 * schedule. A 1.06 block is a schedule number plus 53 data bytes, and other versions add a leading
 * size byte. Each container stores the file's two version bytes in front of its block data, so
 * GetScheduleData and CreateSidFileData are exact inverses for well-formed input.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Globalization;
using DRAVEVIO.Robotics.Tps.Resources;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
	/// <summary>
	/// Builds and parses the binary content of SID files.
	/// </summary>
    public class SidFileData : ISidFileData
	{
        private CultureInfo _cultureInfo_en_US = new CultureInfo("en-US");

		private const int HeaderSize = 4;

        private const string SidVersionText106 = "1.06";
		private const int Sid106_ScheduleBlockSize = 53;

        
        #region ISidFileData Members

        /// <summary>
        /// Get version number
        /// </summary>
        /// <param name="firstPart">Version number 1st part </param>
        /// <param name="secondPart">Version number 2nd part </param>
        /// <returns></returns>
		public String GetVersion(byte firstPart, byte secondPart)
		{
            // Only secondPart is used; it is divided by 100 and formatted with two decimals and a point
            // separator, so 106 gives "1.06" and 120 gives "1.20".
            return (Convert.ToSingle(secondPart) / 100F).ToString("f2", _cultureInfo_en_US);
		}

        /// <summary>
        /// Split SID file data into schedule buffers
        /// </summary>
        /// <param name="sidFileData"> </param>
        /// <returns></returns>
        public IScheduleBinaryContainer[] GetScheduleData(byte[] sidFileData)
		{
			ScheduleBinaryContainer[] scheduleBuffers = null;
			if (sidFileData == null || sidFileData.Length < HeaderSize)
			{
				throw new SidDataCorruptException();
			}

			// 1.06 or 1.20
			byte[] version = new byte[ScheduleBinaryContainer.VersionSize];
			// The version bytes are header bytes 2 and 3; the second one decides the version
			// string.
			Array.Copy(sidFileData, HeaderSize - 2, version, 0, version.Length);
			string versionString = GetVersion(version[0], version[1]);


			bool headerOffsetPerBlockNeeded = false;

			// Pre Master using version 1.06
            if (versionString == SidVersionText106)
			{
				headerOffsetPerBlockNeeded = false;
			}
			else
			{			
				// Master using version 1.20
				headerOffsetPerBlockNeeded = true;
			}

			// *** Import data to the schedule buffer. ***
            ArrayList loadedBuffers = new ArrayList();
			int sidFileDataIndex = HeaderSize;
			ScheduleBinaryContainer currentScheduleBuffer;

			try
			{
				while (sidFileDataIndex < sidFileData.Length)
				{
					int dataSize = 0;

                    // Version 1.06 blocks have a fixed 53-byte body. For any other version the
                    // block size is read from the byte before the schedule number, so a 1.20 block
                    // of 104 data bytes takes 106 bytes in the file.
                    if (versionString == SidVersionText106)
					{
						dataSize = Sid106_ScheduleBlockSize;
					}
					else if (headerOffsetPerBlockNeeded)
					{
						// 1.06 uses fixed data size, 1.20 does not					
						dataSize = sidFileData[sidFileDataIndex++];
					}

					// The schedule number is a single byte, so it ranges from 0 to 255.
					int scheduleNumber = sidFileData[sidFileDataIndex++];

					// Copy data to language buffer
					byte[] data = new byte[dataSize + ScheduleBinaryContainer.VersionSize];

					// Insert Robot information version number.
					Array.Copy(version, 0,data, ScheduleBinaryContainer.VersionIndex, ScheduleBinaryContainer.VersionSize);

					// When the data ends before a block is complete, Array.Copy throws. The catch
					// below reports that as SidDataCorruptException, so no partial buffers are
					// returned.
					Array.Copy(sidFileData, sidFileDataIndex, data, ScheduleBinaryContainer.DataIndex, dataSize);	
                    currentScheduleBuffer = new ScheduleBinaryContainer(scheduleNumber, data);

					sidFileDataIndex += dataSize;
					loadedBuffers.Add(currentScheduleBuffer);
				}
			}
			catch (Exception ex)
			{
                ExceptionHandler.TraceHandledSystemExceptions(this, "GetScheduleData", ex);
				throw new SidDataCorruptException();
			}

			// Copy the loaded buffers to the result array.
			scheduleBuffers = new ScheduleBinaryContainer[loadedBuffers.Count];
			loadedBuffers.CopyTo(scheduleBuffers);

			return scheduleBuffers;
		}

        /// <summary>
        /// Create binary data to sid file
        /// </summary>
        /// <param name="scheduleDatas"> </param>
        /// <returns></returns>
        public byte[] CreateSidFileData(IScheduleBinaryContainer[] scheduleDatas)
		{
			byte[] byteArray = null;

			if (scheduleDatas == null || scheduleDatas.Length == 0)
			{
				throw new SidDataCorruptException();
			}

			byte[] versionBytes = new byte[ScheduleBinaryContainer.VersionSize];
			Array.Copy(scheduleDatas[0].BinaryData, ScheduleBinaryContainer.VersionIndex, versionBytes, 0, ScheduleBinaryContainer.VersionSize);
			
            string version  = GetVersion(versionBytes[0], versionBytes[1]);
			// Per-block overhead is the schedule-number byte, plus a size byte for every version
			// other than 1.06.
			int blockOverhead = version == SidVersionText106 ? 1 : 2;
			
			// calculate file size 
			int fileSize = HeaderSize;
            foreach (ScheduleBinaryContainer scheduleBuffer in scheduleDatas)
			{
				// Each buffer adds its data length without the 2 version bytes, plus the overhead.
				// Two 1.20 buffers of 106 bytes give 4 + 2 × (104 + 2) = 216 bytes. The foreach
				// cast means every element must be a ScheduleBinaryContainer.
				fileSize += scheduleBuffer.BinaryData.Length - ScheduleBinaryContainer.VersionSize;
				fileSize += blockOverhead;
			}

			byteArray = new byte[fileSize];

			// creat file header
			byte[] lengthOfFile = BitConverter.GetBytes((UInt16)(fileSize - 2));

			// BitConverter follows the machine's byte order, so on little-endian devices the bytes
			// are swapped to keep the length big-endian. For 216 bytes the stored length is 214,
			// written as 0x00 0xD6. Sizes over 65537 wrap in the unchecked UInt16 cast.
			if (BitConverter.IsLittleEndian)
			{
				Array.Reverse(lengthOfFile, 0, lengthOfFile.Length);
			}

			lengthOfFile.CopyTo(byteArray, 0);

			// insert version number
			Array.Copy(scheduleDatas[0].BinaryData, ScheduleBinaryContainer.VersionIndex, byteArray, 2, ScheduleBinaryContainer.VersionSize);

			// insert data from scheduleBuffer
			int dataIndex = HeaderSize;
			// The version bytes come from the first buffer only; the version bytes of later
			// buffers are not checked and not written.
			for (int i = 0; i < scheduleDatas.Length; i++)
			{
				int dataSize = scheduleDatas[i].BinaryData.Length - ScheduleBinaryContainer.VersionSize;
				
				if (blockOverhead == 2)
				{
					// Block sizes above 255 are truncated by the byte cast. For 1.06 no size is
					// written, so the reader assumes 53 bytes per block.
					byteArray[dataIndex++] = (byte)dataSize;
				}

				byteArray[dataIndex++] = (byte)scheduleDatas[i].Number;

				Array.Copy(scheduleDatas[i].BinaryData, ScheduleBinaryContainer.DataIndex, byteArray, dataIndex, dataSize);	
				dataIndex += dataSize;
			}

			return byteArray;
		}

		#endregion
	}
}

/*
 * Saves and restores schedule backups as SID files on the robot controller. Data always passes
 * through a local /temp/<name>.tmp file: BackupSidFile writes the SidFileData encoding there and
 * uploads it, and RestoreSidFile downloads it (or reads a /USB path directly), decodes it into
 * schedule buffers and reports the version of the first buffer.
 */
using System;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
using System.IO;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Controllers;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
    /// <summary>
    /// Provides helper functions for the transmission and retreival of Arcitec sid-
    /// files to/from the robot controller.
    /// </summary>
    public class ArcitecSidFileAccess
    {
        /// <summary>
        /// Backup schedule programs to sid file.
        /// </summary>
        static public void BackupSidFile(string fileName, IScheduleBinaryContainer[] scheduleBuffer)
        {
            ISidFileData sidData = new SidFileData();

            byte[] binaryData = sidData.CreateSidFileData(scheduleBuffer);

            // The temp name keeps only the base file name, so two backups whose names differ only
            // by folder or extension use the same temp file.
            string filePath = "/temp/" + System.IO.Path.GetFileNameWithoutExtension(fileName) + ".tmp";

            using (FileStream fs = File.Open(filePath, FileMode.Create, FileAccess.Write))
            {
                BinaryWriter bw = new BinaryWriter(fs);

                bw.Write(binaryData);
                bw.Close();
                fs.Close();
            }

            using (Controller rc = new Controller())
            {
                FileSystem fileSystemd = rc.FileSystem;

                // The local temp file is removed only after PutFile returns; if the upload throws,
                // the temp file remains.
                fileSystemd.PutFile(filePath , fileName);
                File.Delete(filePath);
            }
        }


        /// <summary>
        /// Restore the schedules inside a sid file.
        /// </summary>
		/// <param name="fileName">Sid backup file name on the robot controller.</param>
		/// <param name="scheduleBuffers">Array of schedules restored from the file.</param>
		/// <param name="version">The Arcitec version for the SID file.</param>
        static public void RestoreSidFile(string fileName, out IScheduleBinaryContainer[] scheduleBuffers, out string version)
        {
            ISidFileData sidData = new SidFileData();
            scheduleBuffers = null;
            version = "";

            string filePath;

            using (Controller rc = new Controller())
            {
                FileSystem fileSystemd = rc.FileSystem;

                // A path that begins with /USB is read in place without copying. A fileName
                // shorter than four characters makes Substring throw ArgumentOutOfRangeException.
                if (fileName.Substring(0, 4) == "/USB")
                {
                    filePath = fileName;
                }
                else
                {                   
                    filePath = "/temp/" + System.IO.Path.GetFileNameWithoutExtension(fileName) + ".tmp";
                    fileSystemd.GetFile(fileName, filePath);
                }
            }

            byte[] fileData;
            using (FileStream fs = File.Open(filePath, FileMode.Open, FileAccess.Read))
            {
                BinaryReader br = new BinaryReader(fs);
                int lengthOfFile = (Int32)fs.Length;
                fileData = new byte[lengthOfFile];
                br.Read(fileData, 0, lengthOfFile);

                br.Close();
                fs.Close();
            }

            // Only the downloaded .tmp copy is deleted, so a /USB source file is left untouched.
            if (filePath != fileName)
            {
                File.Delete(filePath);
            }

            scheduleBuffers = sidData.GetScheduleData(fileData);

            try
            {
				// The version comes from the first two bytes of the first buffer. If there are no
				// buffers or that buffer is too short, the IndexOutOfRange error is traced and
				// reported as SidVersionException.
				version = sidData.GetVersion(scheduleBuffers[0].BinaryData[0], scheduleBuffers[0].BinaryData[1]);
            }
            catch (Exception ex)
            {
                ExceptionHandler.TraceHandledSystemExceptions("ArcitecSidFileAccess", "RestoreSidFile", ex);
                throw new SidVersionException();
            }
        }
    }
}

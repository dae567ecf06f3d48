/*
 * Reads and writes sets of synergic lines as XML files on the controller. The file always goes
 * through a local /temp/<name>.tmp copy moved with the controller FileSystem's GetFile or PutFile.
 * Saving writes one SynergicLineData element per line under a SynergicLines root, holding four
 * integer indexes and the schedule points as base64, with only two points when the method index is
 * 2. Opening downloads the file, walks it with ParseXmlSynergicLines and ReadSynergicLineData, and
 * builds one SynergicLineData per element. Both public methods log any exception and report it
 * only as a false return.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using DRAVEVIO.Robotics.AW.Diagnostics;
using DRAVEVIO.Robotics.Tps.Resources;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
    /// <summary>
    /// SynergicLineData contains a set of schedule datum that describes a synergic line combination
    /// such as method, material, gas type and wire size.
    /// Every complete combination needs at least two schedule points.
    /// </summary>
    public class SynergicLineData
    {
        /// <summary>
        /// A message containing comments about synergic line combination
        /// </summary>
        public string Comment;

        /// <summary>
        /// Method enum value
        /// </summary>
        public int MethodIndex;

        /// <summary>
        /// Material enum value
        /// </summary>
        public int MaterialIndex;

        /// <summary>
        /// Gas enum value
        /// </summary>
        public int GasIndex;

        /// <summary>
        /// Wiresize enum value
        /// </summary>
        public int WireSizeIndex;

        /// <summary>
        /// 96 - Standby (Synergic value only)
        /// </summary>
        public byte[] ScheduleData96;

        /// <summary>
        /// 97 - Initial (Synergic value only)
        /// </summary>
        public byte[] ScheduleData97;

        /// <summary>
        /// 98 - High bound
        /// </summary>
        public byte[] ScheduleData98;
        
        /// <summary>
        /// 99 - Low bound
        /// </summary>
        public byte[] ScheduleData99;
    }
    
    /// <summary>
    /// Provides helper functions for the transmission and retreival of Arcitec or Master synergic line files to/from the robot controller in XMl-format.
    /// </summary>
    public class ArcitecSynergicDataFileAccess
    {
        /// <summary>
        /// Opens the picked synergic line data file and parse the xml
        /// </summary>
        public bool OpenSynergicLineData(string fileName, out List<SynergicLineData> synergicLines)
        {
            synergicLines = new List<SynergicLineData>();

            try
            {                
                // The temp name keeps only the base name, so different files with the same base
                // name share one temp path.
                string tempFilePath = "/temp/" + System.IO.Path.GetFileNameWithoutExtension(fileName) + ".tmp";

                using (Controller rc = new Controller())
                {
                    using (FileSystem fileSystem = rc.FileSystem)
                    {
                        fileSystem.GetFile(fileName, tempFilePath);
                    }
                }

                using (XmlTextReader rs = new XmlTextReader(tempFilePath))
				{
                    // With no resolver, external DTDs and entities referenced by the file are not
                    // fetched.
                    rs.XmlResolver = null;
                    // The out list is the same variable the caller passed in, so if parsing fails
                    // partway the caller keeps the lines read up to that point while the method
                    // returns false.
                    ParseXmlSynergicLines(rs, out synergicLines);
				}

                File.Delete(tempFilePath);
                
                return true;
            }
            catch (Exception ex)
            {
                // Every failure, from the download, the XML or the base64 decoding, ends here; the
                // caller gets false and no exception.
                Debug.WriteLine(ex, this, "OpenSynergicLineData");
                return false;
            }
        }
        /// <summary>
        /// Save the SynergicLines to the file denoted with the fileName parameter
        /// </summary>
        public bool SaveSynergicLineData(string fileName, List<SynergicLineData> synergicLines)
        {
            try
            {
                // The XML is built locally first and uploaded only after the writer has been
                // closed by the using block.
                string tempFilePath = "/temp/" + System.IO.Path.GetFileNameWithoutExtension(fileName) + ".tmp";

                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true; // Make the result prettier.                

                using (XmlWriter writer = XmlWriter.Create(tempFilePath, settings))
                {
                    writer.WriteStartElement("SynergicLines");

                    foreach (SynergicLineData lineData in synergicLines)
                    {
                        // A non-empty Comment is written as an XML comment before its element. The
                        // reader handles only elements, so comments do not come back on open.
                        if (lineData.Comment != null && lineData.Comment != string.Empty)
                        {
                            writer.WriteComment(lineData.Comment);
                        }

                        writer.WriteStartElement("SynergicLineData");

                        writer.WriteElementString("MethodIndex", lineData.MethodIndex.ToString());
                        writer.WriteElementString("MaterialIndex", lineData.MaterialIndex.ToString());
                        writer.WriteElementString("GasIndex", lineData.GasIndex.ToString());
                        writer.WriteElementString("WireSizeIndex", lineData.WireSizeIndex.ToString());

                        // Points 96 and 97 are always written, so both arrays must be non-null; a
                        // null array throws in WriteBase64Data and makes the save return false.
                        WriteBase64Data(writer, "Data96", lineData.ScheduleData96);
                        WriteBase64Data(writer, "Data97", lineData.ScheduleData97);

                        // Only method index 2 is treated as a two-point line. The index is cast to
                        // byte first, so 258 would also be treated as 2.
                        if (GetUsedPointsFromMethod((byte)lineData.MethodIndex) == 4)
                        {
                            WriteBase64Data(writer, "Data98", lineData.ScheduleData98);
                            WriteBase64Data(writer, "Data99", lineData.ScheduleData99);
                        }                       

                        writer.WriteEndElement();                        
                    }

                    // Closes the open SynergicLines root element and ends the document.
                    writer.WriteEndDocument();
                }

                using (Controller rc = new Controller())
                {
                    using (FileSystem fileSystem = rc.FileSystem)
                    {
                        // If the upload fails, the catch returns false before the local temp file
                        // is deleted.
                        fileSystem.PutFile(tempFilePath, fileName);
                    }
                }
                File.Delete(tempFilePath);

                return true;
            }
            catch (Exception ex)
            {
                // After a failure the target file on the controller is left unchanged, because
                // PutFile is the last step that touches it.
                Debug.WriteLine(ex, this, "SaveSynergicLineData");
                return false;
            }
        }
        /// <summary>
        /// Parse the XML reader
        /// </summary>
        private void ParseXmlSynergicLines(XmlReader reader, out List<SynergicLineData> synergicLines)
        {
            synergicLines = new List<SynergicLineData>();

            if (reader != null)
            {
                // MoveToContent puts the reader on the root element, so the following Read calls
                // visit its children and SynergicLineData elements are collected directly.
                reader.MoveToContent();                

                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.Name)
                        {
                            case "SynergicLines":
                                // A nested SynergicLines element is parsed recursively. Because
                                // the same out variable is reassigned, its lines replace the ones
                                // gathered so far rather than being appended.
                                ParseXmlSynergicLines(reader.ReadSubtree(), out synergicLines);
                                break;
                            case "SynergicLineData":
                                // ReadSubtree confines the nested reader to this one element, so a
                                // badly formed line cannot consume its siblings.
                                synergicLines.Add(ReadSynergicLineData(reader.ReadSubtree()));
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Read the data elements
        /// </summary>
        private SynergicLineData ReadSynergicLineData(XmlReader reader)
        {
            try
            {
                SynergicLineData lineData = null;
                if (reader != null)
                {
                    // Elements that are not present keep their defaults: 0 for the indexes and
                    // null for the schedule arrays, so a file without Data98 and Data99 gives null
                    // high and low bounds.
                    lineData = new SynergicLineData();
                    reader.MoveToContent();

                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            switch (reader.Name)
                            {
                                case "MethodIndex":
                                    // Text that is not an integer throws here; the exception is
                                    // logged and rethrown, which makes OpenSynergicLineData return
                                    // false.
                                    lineData.MethodIndex = reader.ReadElementContentAsInt();
                                    break;
                                case "MaterialIndex":
                                    lineData.MaterialIndex = reader.ReadElementContentAsInt();
                                    break;
                                case "GasIndex":
                                    lineData.GasIndex = reader.ReadElementContentAsInt();
                                    break;
                                case "WireSizeIndex":
                                    lineData.WireSizeIndex = reader.ReadElementContentAsInt();
                                    break;
                                case "Data96":
                                    lineData.ScheduleData96 = ReadBase64ScheduleData(reader);
                                    break;
                                case "Data97":
                                    lineData.ScheduleData97 = ReadBase64ScheduleData(reader);
                                    break;
                                case "Data98":
                                    lineData.ScheduleData98 = ReadBase64ScheduleData(reader);
                                    break;
                                case "Data99":
                                    lineData.ScheduleData99 = ReadBase64ScheduleData(reader);
                                    break;
                            }
                        }                        
                    }                        
                }

                // Unknown element names are skipped silently, so extra tags in the file do not
                // stop loading.
                return lineData;
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex, this, "ReadSynergicLineData");
                throw ex;
            }            
        }

        private int GetUsedPointsFromMethod(byte method)
        {
            // Any method index other than 2 uses four points: standby, initial, high bound and low
            // bound.
            if (method != 2)
            {
                return 4;
            }
            else
            {
                return 2;
            }
        }

        private byte[] ReadBase64ScheduleData(XmlReader reader)
        {
            try
            {
                // At most 200 decoded bytes are taken from one element.
                byte[] buffer = new byte[ScheduleBinaryContainer.MaxBufferSize];
                int bytesWritten = reader.ReadElementContentAsBase64(buffer, 0, buffer.Length);

                // The result is trimmed to the number of bytes actually decoded, so a 106-byte
                // schedule comes back as a 106-byte array.
                byte[] data = new byte[bytesWritten];
                
                Array.Copy(buffer, 0, data, 0, bytesWritten);

                return data;

            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex, this, "ReadBase64ScheduleData");
                throw ex;
            }
        }
        private void WriteBase64Data(XmlWriter writer, string tagName, byte[] data)
        {
            try
            {
                writer.WriteStartElement(tagName);
                // The whole array is written as one base64 block; a null array throws a
                // NullReferenceException.
                writer.WriteBase64(data, 0, data.Length);
                writer.WriteEndElement();
            }
            catch (Exception ex)
            {
                // The error is logged here and rethrown, so SaveSynergicLineData both logs it
                // again and returns false.
                Debug.WriteLine(ex, this, "WriteBase64Data");
                throw ex;
            }
        }
    }
}

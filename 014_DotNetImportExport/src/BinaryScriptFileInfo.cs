/*
 * Reads the header of a compiled script file and exposes its version, description and uses list.
 * The constructor does all the reading at once. It checks the length and the 60-byte signature
 * field, reads five 32-bit integers, and skips an optional 32-byte security block. It then decodes
 * the description and the NUL-separated uses list as ASCII.
 */
using System;
using System.Text;
using System.IO;

namespace DotNetImportExport
{
    class BinaryScriptFileInfo
    {
        private const String _expectedSignature = "JFW Script File";
        private int _codeSize = 0;

        public bool IsValid { get; private set; }
        public string Name { get; private set; }
        public string[] Uses { get; private set; }
        public long Length { get; private set; }
        public string Description { get; private set; }
        public int Version { get; private set; }

        public bool ChainsToSharedFile { get; private set; }

        public BinaryScriptFileInfo(string fileName)
        {
            Name = Path.GetFileName(fileName);
            using (BinaryReader reader = new BinaryReader(File.OpenRead(fileName)))
            {
                Length = reader.BaseStream.Length;
                // Files shorter than 100 bytes are rejected before any field is read.
                if (Length < 100)
                {
                    SyraRex.Logging.FSLogError(Logger.General, "The binary script file {0} is corrupt " + fileName);
                    throw new EndOfStreamException(String.Format("The binary script file {0} is corrupt",fileName));
                }

                String readFileHeader = ReadTextField(reader, 60);
                // Only the text before the first 0x1A character is compared with the expected
                // signature.
                string readFileSignature = readFileHeader.Split('\x1A')[0];
                if (readFileSignature != _expectedSignature)
                {
                    SyraRex.Logging.FSLogError(Logger.General, "The binary script file >0} has a bad header " + fileName);
                    throw new Exception(String.Format("The binary script file {0} has a bad header", fileName));
                }

                // The first of the five header integers is read and discarded; the fifth is kept
                // in _codeSize.
                reader.ReadInt32();
                Version = reader.ReadInt32();
                int descriptionSize = reader.ReadInt32();
                int usesSize = reader.ReadInt32();
                _codeSize = reader.ReadInt32();

                SkipPastOptionalSecurityData(reader);

                //read description
                if (descriptionSize > 0)
                {
                    Description = ReadTextField(reader, descriptionSize);
                }
                else
                {
                    Description = "";
                }

                //read uses
                if (usesSize > 0)
                {
                    // Entries are separated by NUL characters. ChainsToSharedFile is true when the
                    // uses list names this file's own name, ignoring case.
                    Uses = ReadTextField(reader, usesSize).Split('\0');
                    ChainsToSharedFile = Array.Exists(Uses, element => string.Compare(element, Name, true) == 0);
                }
                else
                {
                    Uses = new string[0];
                }

            }

        }
        private void SkipPastOptionalSecurityData(BinaryReader reader)
        {
            bool hasSecurityData = reader.ReadUInt32() == 0xFEDCBA98; // security data designator
            // The four marker bytes are only peeked, so the 32 skipped bytes include the marker
            // itself.
            reader.BaseStream.Seek(-4, SeekOrigin.Current);

            if (hasSecurityData)
            {
                reader.ReadBytes(32);
            }
        }
        private String ReadTextField(BinaryReader reader, int byteCount)
        {
            // The bytes are decoded as ASCII, so bytes above 0x7F become '?'.
            return Encoding.ASCII.GetString(reader.ReadBytes(byteCount), 0, byteCount);
        }
	}

}

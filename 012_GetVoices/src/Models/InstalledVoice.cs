/*
 * Describes one installed voice found in the uninstall registry. Equality and hashing use only
 * ProductCode, so List.Contains in SystemInfo treats entries with the same product code as
 * duplicates.
 */
using System;

namespace GetVoices.Models
{
    public class InstalledVoice : IEquatable<InstalledVoice>
    {
        public string DisplayVersion { get; set; }
        public string Language { get; set; }
        public string ProductCode { get; set; }
        public string VoiceName { get; set; }
        public string VoiceType { get; set; }

        public bool Equals(InstalledVoice other)
        {
            if (other == null)
            {
                return false;
            }

            return ProductCode == other.ProductCode;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (this == obj)
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals(obj as InstalledVoice);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The hash comes only from ProductCode, matching Equals, so ProductCode must be
                // non-null before the voice is hashed.
                return 13 * 23 + ProductCode.GetHashCode();
            }
        }
    }
}

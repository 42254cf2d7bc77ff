/*
 * Plain record for one voice in the server manifest, filled by Json.NET in VoiceServer; SystemInfo
 * matches VoiceName against it to set an installed voice's Language.
 */
namespace GetVoices.Models
{
    public class Voice
    {
        public string VoiceName { get; set; }
        public string VoiceType { get; set; }
        public int MajorVersion { get; set; }
        public int MinorVersion { get; set; }
        public int BuildVersion { get; set; }
        public string Extension { get; set; }
        public string Language { get; set; }
        public string MajorLanguage { get; set; }
        public string ShortLanguage { get; set; }
        public string FileName { get; set; }
        public string DownloadURL { get; set; }
    }
}

namespace DotNetImportExport
{
    /// <summary>
    /// Common constants.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Archive schema.
        /// </summary>
        public static ArchiveType archiveType = ArchiveType.Schema2;

        /// <summary>
        /// Alleys jsb name.
        /// </summary>
        public const string JSAY_SCRIPT = "jsay.jsb";

        /// <summary>
        /// Leasey jsb name.
        /// </summary>
        public const string LEASEY_SCRIPT = "default leasey.jsb";

        /// <summary>
        /// User root shortcut.
        /// </summary>
        public const string USER_ROOT = "$userroot";

        /// <summary>
        /// Shared root shortcut.
        /// </summary>
        public const string SHARED_ROOT = "$sharedroot";

        /// <summary>
        /// Voice assistant root shortcut.
        /// </summary>
        public const string VOICEASSISTANT_ROOT = "$voiceassistantroot";

        /// <summary>
        /// Archive metadata file name.
        /// </summary>
        public const string MetadataFileEntryName = "BackupMetaData.txt";

        /// <summary>
        /// Archive types.
        /// </summary>
        public enum ArchiveType
        {
            /// <summary>
            /// Schema version 1.
            /// </summary>
            Schema1,

            /// <summary>
            /// Schema version 2.
            /// </summary>
            Schema2
        }
    }
}

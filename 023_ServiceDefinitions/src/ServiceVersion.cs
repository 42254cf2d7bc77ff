/*
 * Plain version holder whose constructors chain, each setting one more part. Parts not given stay
 * 0, so new ServiceVersion(2, 1) has Build and Revision 0.
 */
namespace ServiceDefinitions
{
    public class ServiceVersion
    {
        public ServiceVersion()
        { }

        public ServiceVersion(int major)
        {
            Major = major;
        }

        public ServiceVersion(int major, int minor)
            : this(major)
        {
            Minor = minor;
        }

        public ServiceVersion(int major, int minor, int build, int revision)
            : this(major, minor)
        {
            Build = build;
            Revision = revision;
        }

        public int Major { get; set; }
        public int Minor { get; set; }
        public int Build { get; set; }
        public int Revision { get; set; }
        /// <summary>
        /// No constructor sets these two; they change only through their setters.
        /// </summary>
        public int MajorRevision { get; set; }
        public int MinorRevision { get; set; }
    }
}

/*
 * Plain data holder pairing a service name with a mobile key string.
 */
namespace ServiceDefinitions
{
    public class FeatureGatesService
    {
        public string ServiceName { get; set; }
        public string MobileKey { get; set; }
    }
}

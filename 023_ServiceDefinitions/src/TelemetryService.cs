/*
 * Plain data holder for a service name, an instrumentation key and a role instance.
 */
namespace ServiceDefinitions
{
    public class TelemetryService
    {
        public string ServiceName { get; set; }
        public string InstrumentationKey { get; set; }
        public string RoleInstance { get; set; }
    }
}

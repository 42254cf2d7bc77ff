/*
 * Plain data holder for a service name plus a list of denied datapoints, each given by product,
 * version and name strings.
 */
using System.Collections.Generic;

namespace ServiceDefinitions
{
    public class DatapointDenylistService 
    {
        public string ServiceName { get; set; }
        public List<Datapoint> Denylist { get; set; }

        public class Datapoint
        {
            public string Product { get; set; }
            public string Version { get; set; }
            public string Name { get; set; }
        }
    }
}

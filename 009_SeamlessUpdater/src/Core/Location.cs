using System.Collections.Generic;

namespace SeamlessUpdater.Core
{
    /// <summary>Manifest.xml at the root of the file service: where each component's versions are kept.</summary>
    public class Location
    {
        public List<Component>? Components { get; set; }

        public class Component
        {
            public string? Name { get; set; }

            public string? Location { get; set; }
        }
    }
}

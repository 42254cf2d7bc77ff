using System.Globalization;

namespace GateManagerManaged
{
    /// <summary>
    /// Gate Manager configuration provided by the caller (the product) when it asks for its Gate Manager.
    /// </summary>
    public class GateManagerConfig
    {
        /// <summary>Product name, e.g. JAWS, ZoomText, Fusion.</summary>
        public string Product { get; set; }

        public Version Version { get; set; }

        /// <summary>Running on a machine that is connected to the Internet.</summary>
        public bool IsOnline { get; set; }

        /// <summary>The product's feature gates.</summary>
        public List<FeatureGate> FeatureGates { get; set; } = new List<FeatureGate>();

        /// <summary>UI locale of the product.</summary>
        public CultureInfo Locale { get; set; } = CultureInfo.CurrentUICulture;

        /// <summary>Localized UI strings by key (see FeatureGateIDs.Localized*).</summary>
        public Dictionary<string, string> LocalizedStrings { get; set; } = new Dictionary<string, string>();

        public int ProcessId { get; set; } = Environment.ProcessId;

        /// <summary>Products that run inside this one (e.g. JAWS and ZoomText for Fusion).</summary>
        public List<string> DependentProducts { get; set; } = new List<string>();
    }
}

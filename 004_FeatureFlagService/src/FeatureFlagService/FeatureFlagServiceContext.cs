using SyraRex;
using GateManagerManaged;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
namespace FeatureFlagService
{
    /// <summary>
    /// Context for the Feature Flag Service.
    /// Its elements are what will be matched against the rule set for the Product Configuration flags.
    /// </summary>
    public class FeatureFlagServiceContext
    {
        public string Product { get; set; } 
        public string Version { get; set; }
        public string Locale { get; set; }
        public string ToJSON()
        {
            try
            {
                return JsonSerializer.Serialize(this);
            }
            catch (Exception ex)
            {
                Logging.FSLogError(LogGateManager.General, ex);
            }
            return null;
        }
        public static FeatureFlagServiceContext FromJSON(string jsonString)
        {
            try
            {
                return JsonSerializer.Deserialize<FeatureFlagServiceContext>(jsonString);
            }
            catch (Exception ex)
            {
                Logging.FSLogError(LogGateManager.General, ex);
            }
            return null;
        }
    }
}

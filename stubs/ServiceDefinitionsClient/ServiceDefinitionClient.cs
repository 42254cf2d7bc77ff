// Stand-in for the vendor's closed ServiceDefinitionsClient library, which fetches service definitions from the
// vendor's service-definitions service. This one reads them from a local JSON file that the environment variable
// SERVICE_DEFINITIONS_FILE names, one section per environment:
// {"Production": {"FeatureGatesServices": [{"Product": "JAWS", "ProductMajorVersion": "2026",
//                                            "ServiceName": "...", "MobileKey": "..."}]}}
// An entry without ProductMajorVersion serves every version of its product.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using ServiceDefinitions;

namespace ServiceDefinitionsClient
{
    public sealed class ServiceDefinitionClient
    {
        /// <summary>The setting that names the service-definitions file.</summary>
        public const string DefinitionsFileVariable = "SERVICE_DEFINITIONS_FILE";

        public enum Environment
        {
            Production,
        }

        private readonly Environment _environment;

        private ServiceDefinitionClient(Environment environment)
        {
            _environment = environment;
        }

        public static ServiceDefinitionClient CreateClient(Environment environment) => new ServiceDefinitionClient(environment);

        /// <summary>The feature-gate services defined for a product and its major version.</summary>
        public List<FeatureGatesService> FeatureGatesServices(string name, Version version)
        {
            string file = System.Environment.GetEnvironmentVariable(DefinitionsFileVariable);
            if (string.IsNullOrWhiteSpace(file))
                throw new InvalidOperationException($"No service definitions: {DefinitionsFileVariable} is not set.");

            var services = new List<FeatureGatesService>();
            using var document = JsonDocument.Parse(File.ReadAllText(file));
            if (!document.RootElement.TryGetProperty(_environment.ToString(), out JsonElement section) ||
                !section.TryGetProperty("FeatureGatesServices", out JsonElement entries))
                return services;

            foreach (JsonElement entry in entries.EnumerateArray())
            {
                if (!string.Equals(GetString(entry, "Product"), name, StringComparison.OrdinalIgnoreCase))
                    continue;
                string major = GetString(entry, "ProductMajorVersion");
                if (major != null && major != version?.Major.ToString())
                    continue;
                services.Add(new FeatureGatesService
                {
                    ServiceName = GetString(entry, "ServiceName"),
                    MobileKey = GetString(entry, "MobileKey"),
                });
            }
            return services;
        }

        private static string GetString(JsonElement entry, string property)
            => entry.TryGetProperty(property, out JsonElement value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;
    }
}

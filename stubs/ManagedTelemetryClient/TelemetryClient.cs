// Stand-in for the product's closed ManagedTelemetryClient library (and its TelemetryProduct enum), which sends
// telemetry data points to the vendor's telemetry service. This one appends each submitted data point, with its
// product and attributes, as one JSON line to a local file: the one the environment variable MANAGED_TELEMETRY_FILE
// names, else <LocalApplicationData>/ManagedTelemetryClient/telemetry.jsonl.
// It serves both shapes the callers use: 003's (TelemetryClient.Instance, Initialize(Product, bool),
// Product.JAWSProduct...) and 006's older one (new TelemetryClient(), Initialize(Product), Product.JAWS...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace TelemetryProduct
{
    public enum Product
    {
        UndefinedProduct,
        JAWSProduct,
        ZoomTextProduct,
        FusionProduct,
        // Names of the older client (006).
        None = UndefinedProduct,
        JAWS = JAWSProduct,
        ZoomText = ZoomTextProduct,
        Fusion = FusionProduct,
    }
}

namespace ManagedTelemetryClient
{
    using TelemetryProduct;

    public sealed class TelemetryAttribute
    {
        public TelemetryAttribute(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public string Value { get; }
    }

    public sealed class TelemetryClient
    {
        /// <summary>The setting that names the telemetry file.</summary>
        public const string TelemetryFileVariable = "MANAGED_TELEMETRY_FILE";

        internal const int S_OK = 0;
        internal const int E_FAIL = unchecked((int)0x80004005);
        internal const int E_INVALIDARG = unchecked((int)0x80070057);
        internal const int E_NOT_VALID_STATE = unchecked((int)0x8007139F);

        internal static readonly object s_lock = new object();
        private static int s_initializeCount;

        public static TelemetryClient Instance { get; } = new TelemetryClient();

        /// <summary>The product whose data points are being submitted; UndefinedProduct while none is initialized.</summary>
        internal static Product ActiveProduct { get; private set; }

        /// <summary>Starts a telemetry session for the product; a negative HRESULT for an undefined product.</summary>
        /// <param name="flag">003 passes false; the closed client's meaning of it is not in the repo (unused here).</param>
        public int Initialize(Product product, bool flag = false)
        {
            if (product == Product.UndefinedProduct)
                return E_INVALIDARG;
            lock (s_lock)
            {
                ActiveProduct = product;
                s_initializeCount++;
            }
            return S_OK;
        }

        public void Uninitialize()
        {
            lock (s_lock)
            {
                if (s_initializeCount > 0 && --s_initializeCount == 0)
                    ActiveProduct = Product.UndefinedProduct;
            }
        }

        internal static string TelemetryFile
        {
            get
            {
                string file = Environment.GetEnvironmentVariable(TelemetryFileVariable);
                if (!string.IsNullOrWhiteSpace(file))
                    return file;
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ManagedTelemetryClient", "telemetry.jsonl");
            }
        }

        internal static string ProductName(Product product) => product switch
        {
            Product.JAWSProduct => "JAWS",
            Product.ZoomTextProduct => "ZoomText",
            Product.FusionProduct => "Fusion",
            _ => "Undefined",
        };
    }

    public static class TelemetryDataPoint
    {
        /// <summary>Appends the data point to the telemetry file; a negative HRESULT when no session is open or the write fails.</summary>
        public static int Submit(string name, List<TelemetryAttribute> attributes)
        {
            lock (TelemetryClient.s_lock)
            {
                if (TelemetryClient.ActiveProduct == Product.UndefinedProduct)
                    return TelemetryClient.E_NOT_VALID_STATE;

                using var buffer = new MemoryStream();
                using (var writer = new Utf8JsonWriter(buffer))
                {
                    writer.WriteStartObject();
                    writer.WriteString("Time", DateTime.UtcNow.ToString("o"));
                    writer.WriteString("Product", TelemetryClient.ProductName(TelemetryClient.ActiveProduct));
                    writer.WriteString("DataPoint", name);
                    writer.WriteStartObject("Attributes");
                    foreach (var attribute in attributes ?? new List<TelemetryAttribute>())
                        writer.WriteString(attribute.Name, attribute.Value);
                    writer.WriteEndObject();
                    writer.WriteEndObject();
                }
                try
                {
                    string file = TelemetryClient.TelemetryFile;
                    string directory = Path.GetDirectoryName(Path.GetFullPath(file));
                    Directory.CreateDirectory(directory);
                    File.AppendAllText(file, Encoding.UTF8.GetString(buffer.ToArray()) + "\n");
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    return TelemetryClient.E_FAIL;
                }
                return TelemetryClient.S_OK;
            }
        }
    }
}

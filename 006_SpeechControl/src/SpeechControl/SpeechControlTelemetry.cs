using System.Collections.Generic;
using System.Threading;
using SyraRex;
using ManagedTelemetryClient;
using TelemetryProduct;
using VoiceAssistant.Shared;

namespace SpeechControl
{
    /// <summary>
    /// Telemetry Class to report Telemetry Date From Speech Control.
    /// </summary>
    static class SpeechControlTelemetry
    {

        private static readonly ReaderWriterLockSlim _telemetryClientLock = new ReaderWriterLockSlim();
        private static TelemetryClient _telemetryClient = null;


        /// <summary>
        /// Initialize the Telemetry Class once per appDomain.
        /// </summary>
        /// <param name="ProductName">JAWS, Zoomtext or Fusion</param>
        public static void Initialize(string ProductName)
        {
            InitTelemetryClient(GetTelemetryProduct(ProductName));
        }
        ///<summary>
        /// Product Name Conversion To the Telemetry Project Name.
        /// Will return NONE if the product is not JAWS, Zoomtext or Fusion.
        ///</summary>
        ///<param name="ProductName">JAWS, Zoomtext or Fusion</param>
        public static Product GetTelemetryProduct(string ProductName)
        {
            switch (ProductName)
            {
                case "JAWS":
                    return Product.JAWS;
                case "ZoomText":
                    return Product.ZoomText;
                case "Fusion":
                    return Product.Fusion;
                default:
                    return Product.None;
            }
        }

        /// <summary>
        /// Create the Telemetry Client to gather data. 
        /// This creates a new telemetry client once per appdomain.
        /// </summary>
        /// <param name="telemetryProduct">JAWS, ZoomText, Fusion</param>
        private static void InitTelemetryClient(Product telemetryProduct)
        {
            _telemetryClientLock.EnterWriteLock();
            try
            {
                if (_telemetryClient == null)
                {
                    _telemetryClient = new TelemetryClient();
                    int initializeResult = _telemetryClient.Initialize(telemetryProduct);
                    if (initializeResult < 0)
                        Logging.FSLogFatal(LogSpeechControl.General, "Telemetry", "Failed to initialize", initializeResult.ToString("X"));
                }
            }
            finally
            {
                _telemetryClientLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Cleanup from the Telemetry Client
        /// </summary>
        public static void Uninitialize()
        {
            try
            {
                _telemetryClientLock.EnterWriteLock();
                _telemetryClient?.Uninitialize();
                _telemetryClient = null;
            }
            finally
            {
                _telemetryClientLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Submit the Collected Telemetry
        /// </summary>
        /// <param name="attributes">List Of Name Value Pairs to Report</param>
        public static void Submit(List<TelemetryAttribute> attributes)
        {
            _telemetryClientLock.EnterReadLock();
            try
            {
                if (_telemetryClient != null)
                {
                    const string DATA = "VoiceAssistant";
                    int dataPointResult = TelemetryDataPoint.Submit(DATA, attributes);
                    if (dataPointResult < 0)
                        Logging.FSLogFatal(LogSpeechControl.General, "Telemetry", "Failed to submit", dataPointResult.ToString("X"));
                }
                else
                    Logging.FSLogFatal(LogSpeechControl.General, "Telemetry", "Failed to submit", "Telemetry client is not initialized");
            }
            finally
            {
                _telemetryClientLock.ExitReadLock();
            }
        }


        /// <summary>
        /// Submit a single Telemetry attribute
        /// </summary>
        /// <param name="attributeName">What is Being Reported</param>
        /// <param name="attributeValue">What was the result</param>
        public static void Submit(string attributeName, string attributeValue)
        {
            List<TelemetryAttribute> attributes = new List<TelemetryAttribute>
            {
                new TelemetryAttribute(attributeName, attributeValue)
            };

            Submit(attributes);
        }
    }
}

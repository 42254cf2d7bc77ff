/*
 * Describes a controller that exposes the client configuration, a notification sink, a client id,
 * debug and chat switches and an ISO language code. Its one operation sends a file for analysis
 * along with service options, additional information and a preliminary question.
 */
using Interop.ImageRecognition;

namespace ImageRecognition
{
    public interface IController {
        IClientConfiguration Configuration { get; }
        IImageRecognitionNotification Notification { get; }

        string ClientId { get; }

        bool DebugMode { get; }

        bool EnableChat { get; }
        bool GeminiChat { get; }

        string ISOLanguage { get; }

        void AnalyzeFile(
            string filename,
            PSServiceOptions serviceOptions,
            string additionalInfo,
            string prelimQuestion);
    }
}

using Interop.ImageRecognition;
using SyraRex;

namespace ImageRecognition
{
    /// <summary>
    /// The Fusion AI route (the screen reader answers PSRequestRoute_FusionAI to OnRequestRouting). Plain stand-in:
    /// the Fusion AI model host is not part of this repository, so no request is handled and the Controller reports
    /// OnRequestError to the screen reader.
    /// </summary>
    internal class FusionAIRequestHandler
    {
        public bool HandleRequest(byte[] jpeg, string prelimQuestion, PSAgeGroup ageGroup, bool faceInView, string additionalInfo, IImageRecognitionNotification notification)
        {
            Logging.FSLogWarning(Logger.Controller, "Fusion AI is not available: {0} bytes not described", jpeg?.Length ?? 0);
            return false;
        }
    }
}

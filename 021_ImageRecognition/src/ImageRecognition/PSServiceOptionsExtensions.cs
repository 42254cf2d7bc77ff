/*
 * Helpers for the PSServiceOptions flag enum that combine flags, test them, and map a combination
 * to a service name string.
 */
using Interop.ImageRecognition;

namespace ImageRecognition
{
    public static class PSServiceOptionsExtensions
    {
        public static PSServiceOptions AddOption(this PSServiceOptions options, PSServiceOptions flag)
        {
            // The compound assignment only changes the parameter's copy, so callers must use the
            // returned value.
            return options |= flag;
        }

        public static bool HasOption(this PSServiceOptions options, PSServiceOptions flag)
        {
            // True only when every bit of flag is set in options.
            return (options & flag) == flag;
        }

        public static string ToEndpointService(this PSServiceOptions options)
        {
            string service;

            bool multiService = options.HasOption(PSServiceOptions.PSServiceOptions_Multi);
            bool faceInView = options.HasOption(PSServiceOptions.PSServiceOptions_FaceInView);
            bool legacyMode = options.HasOption(PSServiceOptions.PSServiceOptions_Legacy);

            if (faceInView)
                service = multiService ? "faceinview-multi" : "faceinview";
            else
                service = multiService ? "multi" : "single";

            // Example: Multi with FaceInView and without Legacy gives "faceinview-multi-ai";
            // Legacy alone gives "single".
            if (!legacyMode)
                service += "-ai";

            return service;
        }
    }
}

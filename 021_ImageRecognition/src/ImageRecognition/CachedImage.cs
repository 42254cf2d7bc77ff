/*
 * Declares two exception types whose constructors set HResult to different COMError codes, so a
 * caller can tell the two failures apart by HResult alone.
 */
using System;

// ReSharper disable once CheckNamespace
namespace ImageRecognition
{
    internal class CachedImageMismatchException : Exception
    {
        public CachedImageMismatchException()
        {
            HResult = COMError.E_JAWS_LOCATION_1004;
        }
    }

    internal class NoCachedImageException : Exception
    {
        public NoCachedImageException()
        {
            HResult = COMError.E_JAWS_LOCATION_1003;
        }
    }
}

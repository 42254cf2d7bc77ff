using System;

// ReSharper disable once CheckNamespace
namespace ImageRecognition
{
    internal class CachedImageMismatchException : Exception
    {
        public CachedImageMismatchException()
        {
            HResult = unchecked((int)0x847F1004);
        }
    }

    internal class NoCachedImageException : Exception
    {
        public NoCachedImageException()
        {
            HResult = unchecked((int)0x847F1003);
        }
    }
}

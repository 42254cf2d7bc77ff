using System;
using System.Reflection.PortableExecutable;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Security.Principal;
using System.IO.Compression;
using System.Xml.XPath;
using SyraRex;

namespace DotNetImportExport.Export
{
    public class UserFilesLocationsException : Exception
    {
        /// <summary>
        /// Get the error type
        /// </summary>
        public Errors Type { get; }

        /// <summary>
        /// Get the error message
        /// </summary>
        public string ErrorMsg { get; }

        /// <summary>
        /// Get the underlying exception
        /// </summary>
        public Exception BaseException { get; }

        public UserFilesLocationsException(Errors type, string errorMsg, Exception baseException)
        {
            this.Type = type;
            this.ErrorMsg = errorMsg;
            this.BaseException = baseException;
        }

        /// <summary>
        /// Error Codes
        /// </summary>
        public enum Errors {
            /// <summary>
            /// Error when gathering
            /// </summary>
            GatheringError
        }
    }
}

/*
 * Static wrappers that turn a log call into a LogEventSource.Write at a fixed level. FSLog maps to
 * Verbose, while the Information, Warning, Error and Fatal wrappers map to Informational, Warning,
 * Error and Critical. Overloads taking a LogComponent use keyword value 1 and the subcomponent
 * name "Base". Overloads taking a LogSubcomponent pass its component, keyword and name. Exception
 * overloads and the location-only FSLog capture the call site's line with CallerLineNumber, while
 * message overloads leave the line to the stack frame. The exception types give callers distinct
 * LoggingException subclasses, one of which carries an error code.
 */
using System;
using System.Diagnostics.Tracing;
using System.Runtime.CompilerServices;

namespace SyraRex
{
    /// <summary>
    /// List of exception known that reflect abnormal operations performed by the library
    /// </summary>
    public class LoggingException : Exception { }

    /// <summary>
    /// Thrown when we are unable to provision logging counters, they may be taken by another instance
    /// </summary>
    public class LoggingNotStarted : LoggingException
    {
        /// <summary>
        /// Code passed at construction; the internal setter allows changes only from within this
        /// assembly.
        /// </summary>
        public uint ErrorCode { get; internal set; }

        public LoggingNotStarted(uint errorCode) : base()
        {
            ErrorCode = errorCode;
        }
    }

    /// <summary>
    /// Thrown when no logging providers are found
    /// </summary>
    public class LoggingMissingProviders : LoggingException { }

    public class LoggingNoConfigurationFound : LoggingException { }


    /// <summary>
    /// Entry point and default implementation
    /// </summary>
    public static class Logging
    {
        /// <summary>
        /// Keyword value 1, the same bit a LogSubcomponent built with flag 0 gets, so sessions
        /// enabling that keyword receive default-component events.
        /// </summary>
        private const EventKeywords defaultFlag = (EventKeywords)1;
        private const string defaultSubComponentName = "Base";
        /// <summary>
        /// The compiler fills sourceLineNumber with the call site's line, which Write prefers over
        /// the stack frame's line.
        /// </summary>
        public static void FSLog(LogComponent ev, [CallerLineNumber] uint sourceLineNumber = 0)
        {
            ev.Write(EventLevel.Verbose, defaultFlag, defaultSubComponentName, sourceLineNumber);
        }

        public static void FSLog(LogSubcomponent ev, [CallerLineNumber] uint sourceLineNumber = 0)
        {
            ev.Component.Write(EventLevel.Verbose, ev.Flag, ev.Name, sourceLineNumber);
        }


        /// <summary>
        /// No line parameter here: Write reads the line from the located stack frame, which is 0
        /// without symbols.
        /// </summary>
        public static void FSLog(LogComponent ev, string msg, params object[] args)
        {
            ev.Write(EventLevel.Verbose, defaultFlag, defaultSubComponentName, msg, args);
        }

        public static void FSLog(LogSubcomponent ev, string msg, params object[] args)
        {
            ev.Component.Write(EventLevel.Verbose, ev.Flag, ev.Name, msg, args);
        }




        public static void FSLogInformation(LogComponent ev, string msg, params object[] args)
        {
            ev.Write(EventLevel.Informational, defaultFlag, defaultSubComponentName, msg, args);
        }

        public static void FSLogInformation(LogSubcomponent ev, string msg, params object[] args)
        {
            ev.Component.Write(EventLevel.Informational, ev.Flag, ev.Name, msg, args);
        }

        /// <summary>
        /// Logs at Informational level, yet the exception's $$expiece pieces still include the
        /// stack trace, since the exception Write always requests it.
        /// </summary>
        public static void FSLogInformation(LogSubcomponent ev, Exception ex, [CallerLineNumber] uint sourceLineNumber = 0)
        {
            ev.Component.Write(EventLevel.Informational, ev.Flag, ev.Name, ex, sourceLineNumber);
        }

        public static void FSLogWarning(LogComponent ev, string msg, params object[] args)
        {
            ev.Write(EventLevel.Warning, defaultFlag, defaultSubComponentName, msg, args);
        }

        public static void FSLogWarning(LogSubcomponent ev, string msg, params object[] args)
        {
            ev.Component.Write(EventLevel.Warning, ev.Flag, ev.Name, msg, args);
        }

        public static void FSLogError(LogComponent ev, string msg, params object[] args)
        {
            ev.Write(EventLevel.Error, defaultFlag, defaultSubComponentName, msg, args);
        }

        public static void FSLogError(LogSubcomponent ev, string msg, params object[] args)
        {
            ev.Component.Write(EventLevel.Error, ev.Flag, ev.Name, msg, args);
        }

        public static void FSLogError(LogComponent ev, Exception ex, [CallerLineNumber] uint sourceLineNumber = 0)
        {
            ev.Write(EventLevel.Error, defaultFlag, defaultSubComponentName, ex, sourceLineNumber);
        }

        public static void FSLogError(LogSubcomponent ev, Exception ex, [CallerLineNumber] uint sourceLineNumber = 0)
        {
            ev.Component.Write(EventLevel.Error, ev.Flag, ev.Name, ex, sourceLineNumber);
        }

        public static void FSLogFatal(LogComponent ev, string msg, params object[] args)
        {
            ev.Write(EventLevel.Critical, defaultFlag, defaultSubComponentName, msg, args);
        }


        public static void FSLogFatal(LogSubcomponent ev, string msg, params object[] args)
        {
            ev.Component.Write(EventLevel.Critical, ev.Flag, ev.Name, msg, args);
        }

        public static void FSLogFatal(LogComponent ev, Exception ex, [CallerLineNumber] uint sourceLineNumber = 0)
        {
            ev.Write(EventLevel.Critical, defaultFlag, defaultSubComponentName, ex, sourceLineNumber);
        }

        public static void FSLogFatal(LogSubcomponent ev, Exception ex, [CallerLineNumber] uint sourceLineNumber = 0)
        {
            ev.Component.Write(EventLevel.Critical, ev.Flag, ev.Name, ex, sourceLineNumber);
        }


        /// <summary>
        /// Tests only this subcomponent's keyword at the given level, so callers can skip building
        /// arguments when no session listens.
        /// </summary>
        public static bool IsSoldaTorInformationEnabled(LogSubcomponent ev) { return ev.Component.IsLogEnabled(EventLevel.Informational, ev.Flag); }

        public static bool IsSoldaTorVerboseEnabled(LogSubcomponent ev) { return ev.Component.IsLogEnabled(EventLevel.Verbose, ev.Flag); }
    }
}

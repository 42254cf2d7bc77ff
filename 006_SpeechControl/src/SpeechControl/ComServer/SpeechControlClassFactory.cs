/*
 * Class factory that tells the COM base which CLSID it serves, builds a VoiceAssistant for each
 * request, and exposes it through IVoiceAssistant without IDispatch.
 */
using System;
using SyraRex;
using ManagedCOMUtil;
using VoiceAssistant.Shared;
using VoiceAssistantTypeLib;

namespace SpeechControl.ComServer
{
    internal class SpeechControlClassFactory : ClassFactoryBase
    {
        #region ClassFactory API
        protected override Guid GetCLSID()
        {
            Guid clsid = new Guid();
            clsid = Guid.Empty;

            // If the native lookup throws, the failure is logged and Guid.Empty is returned
            // instead of an exception.
            try
            {
                NativeMethods.GetVoiceAssistantClsid(ref clsid);
            }
            catch (Exception ex)
            {
                Logging.FSLogFatal(LogSpeechControl.General, ex);
            }

            return clsid;
        }

        protected override object CreateComServer()
        {
            try
            {
                return new VoiceAssistant();
            }
            catch (Exception ex)
            {
                Logging.FSLogFatal(LogSpeechControl.General, ex);
                // Rethrow after logging so the creation failure still reaches the caller.
                throw;
            }
        }

        protected override Type GetServerInterfaceType()
        {
            return typeof(IVoiceAssistant);
        }

        protected override bool SupportsIDispatch()
        {
            return false;
        }

        protected override void Log(string msg, params object[] args)
        {
            // Every base-class message is logged at fatal level.
            Logging.FSLogFatal(LogSpeechControl.General, msg, args);
        }
        #endregion // ClassFactory API
    }
}

/*
 * Each instance locks the COM server when built and unlocks it only on finalization.
 */
namespace SpeechControl.ComServer
{
    public class ReferenceCountedObject
    {
        public ReferenceCountedObject()
        {
            COMServer.Instance.Lock();
        }

        ~ReferenceCountedObject()
        {
            COMServer.Instance.Unlock();
        }
    }
}

/*
 * Names one subcomponent of a LogComponent and gives it a single-bit event keyword, which the
 * Logging wrappers pass with every write.
 */
using System.Diagnostics.Tracing;
using System.Runtime.CompilerServices;

namespace SyraRex
{
    public class LogSubcomponent
    {
        private LogComponent m_component;
        private long m_flag;

        public LogComponent Component
        {
            get { return m_component; }
        }

        public EventKeywords Flag
        {
            get { return (EventKeywords)m_flag; }
        }

        private string m_name = "Base";
        public string Name
        {
            get { return m_name; }
        }

        public LogSubcomponent(LogComponent component, int flag, [CallerMemberName] string name = "")
        {
            m_component = component;
            // flag is a bit index: for example, flag 3 gives keyword value 8.
            m_flag = 1L << flag;
            // Defaults to the calling member's name; if that is blank, the flag number is used
            // instead, e.g. "3".
            m_name = string.IsNullOrWhiteSpace(name) ? flag.ToString() : name;
        }

    }
}

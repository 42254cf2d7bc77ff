/*
 * Maps numeric levels to display names through the shared LevelArray table, and converts a numeric
 * value to a TraceEventLevel or to its name.
 */
using System.Linq;
using SyraRex;

namespace LogManUI2
{
    public class LevelData
    {
        public static LevelData[] LevelArray = [
                new LevelData  {Text = "Default" , Value = 0 },
                new LevelData  {Text = "Fatal" , Value = 1 },
                new LevelData  {Text = "Error" , Value = 2 },
                new LevelData  {Text = "Warning" , Value = 3 },
                new LevelData  {Text = "Information" , Value = 4 },
                new LevelData  {Text = "Verbose" , Value = 5 },
            ];

        public const TraceEventLevel DefaultLevel = TraceEventLevel.Verbose;

        public required string Text { get; init; }
        public uint Value { get; private set; }

        public static TraceEventLevel? FromValue(uint value)
        {
            // Zero, the Default entry, gives null; any other value is cast directly, so 3 becomes
            // (TraceEventLevel)3.
            return value <= 0 ? default(TraceEventLevel?) : (TraceEventLevel)value;
        }

        public static string? NameOf(uint value)
        {
            // Searches LevelArray in order; a value with no entry, such as 9, gives null.
            return LevelArray.FirstOrDefault((entry) => entry.Value == value)?.Text;
        }
    }
}

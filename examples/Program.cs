using System;

namespace Examples
{
    internal static partial class Program
    {
        private static int Main(string[] args)
        {
            string part = args.Length > 0 ? args[0] : string.Empty;
            string[] input = args.Length > 1 ? args[1..] : Array.Empty<string>();
            switch (part)
            {
                case "log": return Log(input);
                case "luis": return Luis(input);
                case "edge": return EdgeCursor(input);
                case "welteren": return Welteren(input);
                default:
                    Console.Error.WriteLine("usage: examples <part> <input...>  (parts: see README)");
                    return 2;
            }
        }
    }
}

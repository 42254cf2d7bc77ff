/*
 * Dispatches the examples command line. The first argument picks one example method, and the
 * remaining arguments become that method's input. The method's return value is the process exit
 * code.
 */
using System;

namespace Examples
{
    internal static partial class Program
    {
        private static int Main(string[] args)
        {
            string part = args.Length > 0 ? args[0] : string.Empty;
            // args[1..] copies the tail, so "examples luis p.json" calls Luis with { "p.json" }.
            // With no arguments, part is empty and the usage branch runs.
            string[] input = args.Length > 1 ? args[1..] : Array.Empty<string>();
            switch (part)
            {
                case "log": return Log(input);
                case "luis": return Luis(input);
                case "update": return Update(input);
                case "voices": return Voices(input);
                case "faces": return Faces(input);
                case "math": return Math(input);
                case "intent": return Intent(input);
                case "voice": return Voice(input);
                case "gates": return Gates(input);
                case "picturesmart": return PictureSmart(input);
                case "uia": return Uia(input);
                case "edge": return EdgeCursor(input);
                case "welteren": return Welteren(input);
                case "backupinfo": return BackupInfo(input);
                case "report": return Report(input);
                case "cloudsync": return CloudSync(input);
                // Exit code 2 marks an unknown part, distinct from the 1 that several examples
                // return on failure.
                default:
                    Console.Error.WriteLine("usage: examples <part> <input...>  (parts: see README)");
                    return 2;
            }
        }
    }
}

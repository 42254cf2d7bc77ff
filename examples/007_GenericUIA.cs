using System;
using GenericUIA;
using Interop.Ace;
using WelteRen;

namespace Examples
{
    internal static partial class Program
    {
        /// <summary>examples -- uia [window handle]: (Windows only) creates GenericUIA's root area for the window (or the
        /// focused element), takes its JAWS, Invisible and Virtual cursors and prints the line at each as WelteRen content.</summary>
        private static int Uia(string[] input)
        {
            if (!OperatingSystem.IsWindows())
            {
                Console.Error.WriteLine("uia: UI Automation runs only on Windows");
                return 1;
            }

            var uia = new Interop.UIAutomation.CUIAutomation();
            var element = input.Length > 0
                ? uia.ElementFromHandle(new IntPtr(Convert.ToInt64(input[0], input[0].StartsWith("0x") ? 16 : 10)))
                : uia.GetFocusedElement();
            var area = new Area(element);
            foreach (var type in new[] { Ace_CursorTypes.Ace_CursorJawsUIA, Ace_CursorTypes.Ace_CursorInvisibleUIA, Ace_CursorTypes.Ace_CursorVirtualUIA })
            {
                area.CursorType = type;
                byte[] line = area.BrowseCursor.GetLine();
                Console.WriteLine($"{type}: {(line == null ? "(nothing)" : FatBuffers.CreateContent(line))}");
            }
            return 0;
        }
    }
}

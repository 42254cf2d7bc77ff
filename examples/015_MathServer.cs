namespace Examples
{
    internal static partial class Program
    {
        /// <summary>examples -- math "&lt;math&gt;...&lt;/math&gt;": the description and the braille of the MathML, as the screen reader gets them.</summary>
        private static int Math(string[] input)
        {
            var server = new MathServer.MathServer();
            System.Console.WriteLine("description: " + server.GetDescription(input[0]));
            System.Console.WriteLine("braille: " + server.GetBraille(input[0]));
            return 0;
        }
    }
}

/*
 * Reads resources embedded in the executing assembly under the name "ImageRecognition.Resources."
 * plus the file name. Each property access opens a fresh stream. The three XSLT texts are
 * therefore read in full again on every read, and the logo is a new Bitmap each time.
 */
using System.Drawing;
using System.IO;
using System.Reflection;

namespace ImageRecognition.Properties
{
    /// <summary>The part's resources, embedded from Resources/ (see ImageRecognition.csproj).</summary>
    internal static class Resources
    {
        internal static string LocalizeXSLTFiles
        {
            get { return ReadText("LocalizeXSLTFiles.xslt"); }
        }

        internal static string DescribeImage
        {
            get { return ReadText("DescribeImage.xslt"); }
        }

        internal static string DescribeImageAI
        {
            get { return ReadText("DescribeImageAI.xslt"); }
        }

        internal static Bitmap MSFT_logo_rgb_C_Gray
        {
            get { return new Bitmap(Open("MSFT_logo_rgb_C_Gray.png")); }
        }

        private static Stream Open(string name)
        {
            // GetManifestResourceStream returns null when no resource has that name. The
            // StreamReader in ReadText would then throw.
            return Assembly.GetExecutingAssembly().GetManifestResourceStream("ImageRecognition.Resources." + name);
        }

        private static string ReadText(string name)
        {
            using (StreamReader reader = new StreamReader(Open(name)))
                return reader.ReadToEnd();
        }
    }
}

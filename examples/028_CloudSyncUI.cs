using System;
using System.IO;
using CloudSyncUI;

namespace Examples
{
    internal static partial class Program
    {
        /// <summary>examples -- cloudsync &lt;customSettings.xml&gt;: the Customize tree that the Cloud Sync settings dialog reads
        /// from the settings XML ([x] checked, [ ] unchecked, [-] mixed), then the XML it writes back.</summary>
        private static int CloudSync(string[] input)
        {
            var settings = CloudSyncSettingsXmlSerializer.ReadOrCreateDefault(File.ReadAllText(input[0]));
            void Print(CloudSyncSettingItem item, int depth)
            {
                string check = item.IsChecked == true ? "[x]" : item.IsChecked == false ? "[ ]" : "[-]";
                Console.WriteLine($"{new string(' ', depth * 2)}{check} {item.Name}{(item.Path.Length > 0 ? "  (" + item.Path + ")" : "")}");
                foreach (var child in item.Children)
                    Print((CloudSyncSettingItem)child, depth + 1);
            }
            foreach (var item in settings)
                Print(item, 0);
            Console.WriteLine(CloudSyncSettingsXmlSerializer.Write(settings));
            return 0;
        }
    }
}

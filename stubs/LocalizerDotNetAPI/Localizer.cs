// Stand-in for the product's closed LocalizerDotNetAPI library (no registry serves it).
// It looks messages up in a gettext catalogue: <directory>/<three-letter language>/<domain>.po,
// and gives the message itself back where the catalogue lacks it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LocalizerDotNetAPI
{
    public static class Localizer
    {
        private static readonly object s_lock = new object();
        private static string s_dllDirectory = string.Empty;
        private static string s_domain = string.Empty;
        private static string s_directory = string.Empty;
        private static Dictionary<string, string> s_catalogue = new Dictionary<string, string>();

        public static void SetLocalizerDLLDirectory(string directory)
        {
            s_dllDirectory = directory ?? string.Empty;
        }

        /// <summary>Looks in the localizer's directory and its parents for a language folder holding the catalogue
        /// of one of the products: gives that directory and the product as the message domain, else empty strings.</summary>
        public static void FindProductLocaleDirectory(out string directory, out string domain, string language, string[] products)
        {
            directory = string.Empty;
            domain = string.Empty;
            for (DirectoryInfo dir = string.IsNullOrEmpty(s_dllDirectory) ? null : new DirectoryInfo(s_dllDirectory); dir != null; dir = dir.Parent)
            {
                foreach (string product in products ?? new string[0])
                {
                    if (File.Exists(CataloguePath(dir.FullName, language, product)))
                    {
                        directory = dir.FullName;
                        domain = product;
                        return;
                    }
                }
            }
        }

        public static void SetDefaultMessageDomain(string domain, string directory)
        {
            s_domain = domain ?? string.Empty;
            s_directory = directory ?? string.Empty;
        }

        public static void SetLocaleFromThreeLetterAbbrev(string language)
        {
            string path = CataloguePath(s_directory, language, s_domain);
            Dictionary<string, string> catalogue = File.Exists(path) ? ReadCatalogue(path) : new Dictionary<string, string>();
            lock (s_lock)
                s_catalogue = catalogue;
        }

        public static string Localize(string message)
        {
            return Lookup(message, message);
        }

        public static string Localize(string context, string message)
        {
            return Lookup(context + "\u0004" + message, message);
        }

        private static string Lookup(string key, string message)
        {
            lock (s_lock)
                return key != null && s_catalogue.TryGetValue(key, out string text) && text.Length > 0 ? text : message;
        }

        private static string CataloguePath(string directory, string language, string domain)
        {
            return Path.Combine(directory ?? string.Empty, language ?? string.Empty, (domain ?? string.Empty) + ".po");
        }

        /// <summary>Reads msgctxt / msgid / msgstr entries; a key with a context is "context\u0004id", as gettext keeps it.</summary>
        private static Dictionary<string, string> ReadCatalogue(string path)
        {
            var catalogue = new Dictionary<string, string>();
            string context = null, id = null, text = null;

            void Flush()
            {
                if (id != null && text != null)
                    catalogue[context == null ? id : context + "\u0004" + id] = text;
                context = id = text = null;
            }

            foreach (string raw in File.ReadAllLines(path, Encoding.UTF8))
            {
                string line = raw.Trim();
                if (line.StartsWith("msgctxt ", StringComparison.Ordinal))
                {
                    Flush();
                    context = Unquote(line.Substring(8));
                }
                else if (line.StartsWith("msgid ", StringComparison.Ordinal))
                {
                    if (text != null) Flush();
                    id = Unquote(line.Substring(6));
                }
                else if (line.StartsWith("msgstr ", StringComparison.Ordinal))
                {
                    text = Unquote(line.Substring(7));
                }
                else if (line.StartsWith("\"", StringComparison.Ordinal))
                {
                    if (text != null) text += Unquote(line);
                    else if (id != null) id += Unquote(line);
                    else if (context != null) context += Unquote(line);
                }
                else if (line.Length == 0)
                {
                    Flush();
                }
            }
            Flush();
            return catalogue;
        }

        private static string Unquote(string quoted)
        {
            quoted = quoted.Trim();
            if (quoted.Length >= 2 && quoted[0] == '"' && quoted[quoted.Length - 1] == '"')
                quoted = quoted.Substring(1, quoted.Length - 2);
            var sb = new StringBuilder();
            for (int i = 0; i < quoted.Length; i++)
            {
                char c = quoted[i];
                if (c == '\\' && i + 1 < quoted.Length)
                {
                    char n = quoted[++i];
                    sb.Append(n == 'n' ? '\n' : n == 't' ? '\t' : n == 'r' ? '\r' : n);
                }
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }
    }
}

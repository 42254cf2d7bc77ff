/*
 * Converts between a settings XML string and a tree of CloudSyncSettingItem objects and back.
 * ReadOrCreateDefault parses the text, flattens a lone Language level and builds items recursively
 * through ParseElement; blank, unparsable or empty input yields an empty collection instead of an
 * exception. Write rebuilds a SettingsFiles root through WriteElement and keeps each item's
 * original attributes. The selected attribute is stored inverted relative to the check state, and
 * ParseNotSelected and WriteElement apply that mapping in opposite directions, so a check state
 * survives a read and write.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace CloudSyncUI
{
    /// <summary>
    /// Reads and writes settings to and from the settings .xml document.
    /// </summary>
    internal static class CloudSyncSettingsXmlSerializer
    {
        private const string SettingsFilesElementName = "SettingsFiles";
        private const string LanguageElementName = "Language";

        private const string NameAttributeName = "name";
        private const string PathAttributeName = "path";
        private const string SelectedAttributeName = "selected";
        private const string CodeAttributeName = "code";

        public static ObservableCollection<CloudSyncSettingItem> ReadOrCreateDefault(string? settingsXml)
        {
            if (string.IsNullOrWhiteSpace(settingsXml))
            {
                return CreateEmptySettings();
            }

            try
            {
                var document = XDocument.Parse(settingsXml);
                if (document.Root == null)
                {
                    return CreateEmptySettings();
                }

                // document.Elements() yields just the root, and DeepCount walks every descendant,
                // so a Language element at any depth, including the root itself, is counted.
                var languageGroupCount = document.Elements().DeepCount(element => element.Name.LocalName.Equals(LanguageElementName, StringComparison.OrdinalIgnoreCase));

                var result = new ObservableCollection<CloudSyncSettingItem>();

                if (document.Root.Name.LocalName.Equals(SettingsFilesElementName, StringComparison.OrdinalIgnoreCase))
                {
                    foreach (var element in document.Root.Elements())
                    {
                        // For example, SettingsFiles holding one Language with children A and B
                        // gives items A and B; with two Language elements, each becomes an item
                        // with its settings as children.
                        if (languageGroupCount <= 1)
                        {
                            // With a single language, drop the language level and list its settings directly.
                            if (element.Name.LocalName.Equals(LanguageElementName, StringComparison.OrdinalIgnoreCase))
                            {
                                foreach (var innerElement in element.Elements())
                                {
                                    result.Add(ParseElement(innerElement));
                                }

                                continue;
                            }
                        }

                        result.Add(ParseElement(element));
                    }
                }
                else
                {
                    // Any other root becomes a single item with its whole subtree.
                    result.Add(ParseElement(document.Root));
                }

                // An empty result is replaced by a new empty collection.
                return result.Count > 0 ? result : CreateEmptySettings();
            }
            catch (Exception)
            {
                // This also catches ToDictionary in ParseElement throwing on two attributes whose
                // local names differ only by case, so the whole read returns empty.
                return CreateEmptySettings();
            }
        }

        public static string Write(IEnumerable<CloudSyncSettingItem> settings)
        {
            var root = new XElement(SettingsFilesElementName);

            foreach (var setting in settings)
            {
                root.Add(WriteElement(setting));
            }

            var document = new XDocument(root);
            // DisableFormatting writes the XML on one line, and XDocument.ToString adds no XML
            // declaration.
            return document.ToString(SaveOptions.DisableFormatting);
        }

        private static CloudSyncSettingItem ParseElement(XElement element)
        {
            var elementName = element.Name.LocalName;

            // Name comes from the Language display name, then the name attribute, then the
            // element's local name, so it is never null here.
            var name = element.TryGetAttributedLanguageName();
            if (name == null)
            {
                name = element.TryGetAttribute(NameAttributeName) ?? element.Name.LocalName;
            }

            var path = element.TryGetAttribute(PathAttributeName) ?? string.Empty;

            var attributes = element.Attributes().ToDictionary(
                attribute => attribute.Name.LocalName,
                attribute => attribute.Value,
                StringComparer.OrdinalIgnoreCase);

            // A missing or blank selected attribute gives null for an element with children and
            // false for a leaf; otherwise "true", "yes" or "1" give false and any other text gives
            // true.
            var checkState = ParseNotSelected(element.TryGetAttribute(SelectedAttributeName)) ?? (element.HasElements ? (bool?)null : false);

            var item = new CloudSyncSettingItem(elementName, name!, path, attributes, checkState);

            foreach (var child in element.Elements())
            {
                item.AddChild(ParseElement(child));
            }

            // Runs only after every child is attached, so it sees the full set of children.
            item.RefreshCheckedStateFromChildren();

            return item;
        }

        private static XElement WriteElement(CloudSyncSettingItem item)
        {
            var element = new XElement(item.ElementName);

            // The copy keeps each original key's casing; name and selected then override any case
            // variant, and a checked item is written as selected="false", the value
            // ParseNotSelected reads back as checked.
            var attributes = new Dictionary<string, string>(item.Attributes, StringComparer.OrdinalIgnoreCase)
            {
                [NameAttributeName] = item.Name,
                [SelectedAttributeName] = item.IsChecked == true ? "false" : "true",
            };

            if (!string.IsNullOrWhiteSpace(item.Path))
            {
                attributes[PathAttributeName] = item.Path;
            }
            else
            {
                // A blank path is dropped, even one that was present in the source XML.
                attributes.Remove(PathAttributeName);
            }

            foreach (var attribute in attributes)
            {
                element.SetAttributeValue(attribute.Key, attribute.Value);
            }

            foreach (var child in item.Children)
            {
                // Every child is expected to be a CloudSyncSettingItem; any other type throws
                // InvalidCastException.
                element.Add(WriteElement((CloudSyncSettingItem)child));
            }

            return element;
        }

        private static bool? ParseNotSelected(string? selectedValue)
        {
            if (string.IsNullOrWhiteSpace(selectedValue))
            {
                return null;
            }

            // Matching is case-insensitive, so "YES" also gives false, while "no", "0" or "off"
            // give true.
            return !selectedValue.Equals("true", StringComparison.OrdinalIgnoreCase)
                   && !selectedValue.Equals("yes", StringComparison.OrdinalIgnoreCase)
                   && !selectedValue.Equals("1", StringComparison.OrdinalIgnoreCase);
        }

        private static ObservableCollection<CloudSyncSettingItem> CreateEmptySettings()
        {
            return new ObservableCollection<CloudSyncSettingItem>();
        }

        private static string? TryGetAttribute(this XElement element, string attributeName)
        {
            // Matches by local name ignoring case and namespace, and takes the first match.
            return element.Attributes().FirstOrDefault(attribute => attribute.Name.LocalName.Equals(attributeName, StringComparison.OrdinalIgnoreCase))?.Value;
        }

        private static string? TryGetAttributedLanguageName(this XElement element)
        {
            if (!element.Name.LocalName.Equals(LanguageElementName, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            // Language element uses this form:  <Language code="jpn"/>
            // Attempt to turn value into friendly name such as "日本語"

            var lang = LocalizationInitializer.GetCultureInfoFromProductLanguage(element.TryGetAttribute(CodeAttributeName) ?? string.Empty, specificCultures: true);

            // Null when the code attribute matches no culture, so ParseElement falls back to the
            // name attribute.
            return lang?.DisplayName;
        }

        /// <summary>
        /// Counts matches in the given elements and all their descendants, recursing once per
        /// level.
        /// </summary>
        private static int DeepCount(this IEnumerable<XElement> source, Func<XElement, bool> predicate)
        {
            var count = 0;

            foreach (var element in source)
            {
                if (predicate(element))
                {
                    count++;
                }

                count += DeepCount(element.Elements(), predicate);
            }

            return count;
        }
    }
}

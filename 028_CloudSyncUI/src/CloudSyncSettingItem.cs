/*
 * Holds one checkable node of the sync settings tree, with names, a path and attributes whose keys
 * ignore case.
 */
using System;
using System.Collections.Generic;
using AccessibleUIFramework.Controls;

namespace CloudSyncUI
{
    /// <summary>
    /// Used to drive hierarchical settings used to create our Cloud Setting Sync.
    /// </summary>
    public class CloudSyncSettingItem : CheckableDataItem
    {
        public CloudSyncSettingItem(string elementName, string name, string path = "", IDictionary<string, string>? attributes = null, bool? isChecked = false) : base(isChecked)
        {
            // Null, empty or whitespace element names fall back to "item".
            ElementName = string.IsNullOrWhiteSpace(elementName) ? "item" : elementName;
            Name = name;
            Path = path;
            // Copying into a new case-insensitive map detaches it from the caller's map; keys that
            // differ only by case throw ArgumentException here.
            Attributes = new Dictionary<string, string>(
                attributes ?? new Dictionary<string, string>(),
                StringComparer.OrdinalIgnoreCase);
        }

        public string ElementName { get; }

        public string Name { get; }

        public string Path { get; }

        public IDictionary<string, string> Attributes { get; }
    }
}

/*
 * Supplies spoken labels for landmarks, regions, lists and tables through Localizer. Each property
 * calls Localize again on every read; nothing is cached here. Strings containing {0}, {1} or {2}
 * are composite-format templates, so callers must supply the arguments in that order. For example,
 * formatting the English TableStart template with 4 and 10 gives "table with 4 columns and 10
 * rows".
 */
using LocalizerDotNetAPI;

namespace GenericUIA
{
    /// <summary>
    /// https://www.w3.org/TR/wai-aria-1.1/#landmark_roles
    /// </summary>
    internal static class LocalizedStrings
    {
        // Landmarks
        public static string FormLandmark => Localizer.Localize("form landmark");
        public static string MainLandmark => Localizer.Localize("main landmark");
        public static string NavigationLandmark => Localizer.Localize("navigation landmark");
        public static string SearchLandmark => Localizer.Localize("search landmark");

        // Auto-period
        public static string FormRegionStart => Localizer.Localize("form region");
        /// <summary>
        /// Each region kind has a start string and an end string. The start string is the bare
        /// region name, and the end string adds "end".
        /// </summary>
        public static string FormRegionEnd => Localizer.Localize("form region end");
        public static string MainRegionStart => Localizer.Localize("main region");
        public static string MainRegionEnd => Localizer.Localize("main region end");
        public static string NavigationRegionStart => Localizer.Localize("navigation region");
        public static string NavigationRegionEnd => Localizer.Localize("navigation region end");
        public static string SearchRegionStart => Localizer.Localize("search region");
        public static string SearchRegionEnd => Localizer.Localize("search region end");

        // Nested Lists
        public static string ListStart => Localizer.Localize("list with {0} items");
        public static string ListEnd => Localizer.Localize("list end");
        /// <summary>
        /// The nested variants add the nesting level as the last placeholder. NestedListStart
        /// therefore takes two arguments (item count, then level), while ListStart takes one.
        /// </summary>
        public static string NestedListStart => Localizer.Localize("list with {0} items nesting level {1}");
        public static string NestedListEnd => Localizer.Localize("list end nesting level {0}");

        // Nested Tables
        public static string TableStart => Localizer.Localize("table with {0} columns and {1} rows");
        public static string TableEnd => Localizer.Localize("table end");
        /// <summary>
        /// Takes three arguments: columns, then rows, then nesting level. A formatter given only
        /// two arguments cannot fill {2}.
        /// </summary>
        public static string NestedTableStart => Localizer.Localize("table with {0} columns and {1} rows nesting level {2}");
        public static string NestedTableEnd => Localizer.Localize("table end nesting level {0}");

    }

}

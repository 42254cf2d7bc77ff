/*
 * Converts UI Automation elements, text ranges and style IDs into WelteRen Content objects.
 * CreateCacheRequest lists the properties and patterns that the builders later read through
 * Cached* members and GetCachedPattern, so elements should be fetched with that request before
 * they reach Create. For an element, Create tries the control type first, then the landmark type,
 * then the ARIA role. It returns null when none of them yields data, and otherwise stamps a CRC32
 * ID taken from the runtime ID. Text ranges become Text with attribute-derived TextProperties, and
 * style IDs become Style data. The one static automation object m_UIA is shared by cache-request
 * creation and the child search in CreateList.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;

using WelteRen;
using Interop.UIAutomation;
using Utilities;

using UIAConstants;
using UIAExtensions;
using ExpandCollapseState = WelteRen.ExpandCollapseState;

namespace Edge
{
    internal static class ContentGenerator
    {
        /// <summary>
        /// One shared automation object, created from the given CLSID the first time the class is
        /// used. The null-forgiving operators only silence compiler warnings and add no runtime
        /// check. If creation throws, the failure surfaces as a TypeInitializationException on the
        /// first use of any member of this class.
        /// </summary>
        private static readonly CUIAutomation m_UIA =
            (CUIAutomation)Activator.CreateInstance(
                Marshal.GetTypeFromCLSID(new Guid("FF48DBA4-60EF-4201-AA87-54103EEF594E"))!)!;

        /// <summary>
        /// Builds the cache request that callers pass when retrieving elements, so that every
        /// Cached* read and GetCachedPattern call in this class finds prefetched values. A property
        /// or pattern that a builder reads but that is not added here is not available from the
        /// cache. Throws if the automation object or the request is null.
        /// </summary>
        public static IUIAutomationCacheRequest CreateCacheRequest()
        {
            if (m_UIA == null)
            {
                throw new Exception("CreateCacheRequest expected 'm_UIA' not to be null");
            }

            IUIAutomationCacheRequest request = m_UIA.CreateCacheRequest();
            if (request == null)
            {
                throw new Exception("Unable to create cache request.");
            }

            // Properties used across builders: control type drives CreateDataByType, landmark and
            // ARIA role drive the two fallbacks, name and help text become labels, enabled and
            // focus feed CreateControlProperties, and position, size and level feed
            // CreateSetProperties.
            request.AddProperty(UIAPropertyID.ControlType);
            request.AddProperty(UIAPropertyID.LandmarkType);
            request.AddProperty(UIAPropertyID.LocalizedLandmarkType);
            request.AddProperty(UIAPropertyID.Name);
            request.AddProperty(UIAPropertyID.HasKeyboardFocus);
            request.AddProperty(UIAPropertyID.HelpText);
            request.AddProperty(UIAPropertyID.IsEnabled);
            request.AddProperty(UIAPropertyID.PositionInSet);
            request.AddProperty(UIAPropertyID.SizeOfSet);
            request.AddProperty(UIAPropertyID.Level);
            request.AddProperty(UIAPropertyID.AriaRole);
            request.AddProperty(UIAPropertyID.AriaProperties);

            // Each pattern is added together with the properties its builder reads, so
            // GetCachedPattern returns an object whose Cached members are filled. For example,
            // GetExpandCollapseState reads CachedExpandCollapseState from this pattern.
            request.AddPattern(UIAPatternID.ExpandCollapse);
            request.AddProperty(UIAPropertyID.ExpandCollapseExpandCollapseState);

            // Grid row and column counts are read by CreateGrid, and the GridItem and TableItem
            // properties below are read by CreateCell.
            request.AddPattern(UIAPatternID.Grid);
            request.AddProperties(
                new UIAPropertyID[] { UIAPropertyID.GridColumnCount, UIAPropertyID.GridRowCount });

            request.AddPattern(UIAPatternID.GridItem);
            request.AddProperties(
                new UIAPropertyID[] { UIAPropertyID.GridItemColumn, UIAPropertyID.GridItemColumnSpan, UIAPropertyID.GridItemRow, UIAPropertyID.GridItemRowSpan });

            // IsSelectionPatternAvailable decides between listbox and list for List elements.
            // SelectionItem and its IsSelected property serve IsSelected, which radio buttons,
            // tabs and tree items use.
            request.AddProperty(UIAPropertyID.IsSelectionPatternAvailable);
            request.AddPattern(UIAPatternID.SelectionItem);
            request.AddProperty(UIAPropertyID.SelectionItemIsSelected);

            request.AddPattern(UIAPatternID.TableItem);
            request.AddProperties(
                new UIAPropertyID[] { UIAPropertyID.TableItemColumnHeaderItems, UIAPropertyID.TableItemRowHeaderItems });

            request.AddPattern(UIAPatternID.Toggle);
            request.AddProperty(UIAPropertyID.ToggleToggleState);

            request.AddPattern(UIAPatternID.Value);
            request.AddProperty(UIAPropertyID.ValueValue);

            // Read by CreateComboBox to set IsEditable.
            request.AddProperty(UIAPropertyID.IsTextPatternAvailable);

            request.AddPattern(UIAPatternID.ExpandCollapse);
            // Orientation is read by GetOrientation for trees and sliders.
            request.AddProperty(UIAPropertyID.Orientation);

            // RangeValue minimum, maximum and value feed GetValuesFromRange for sliders.
            // IsRequiredForForm feeds GetIsRequiredForForm for edits.
            request.AddPattern(UIAPatternID.RangeValue);
            request.AddProperty(UIAPropertyID.IsRequiredForForm);
            request.AddProperties(
                new UIAPropertyID[] { UIAPropertyID.RangeValueMaximum, UIAPropertyID.RangeValueMinimum, UIAPropertyID.RangeValueValue });

            return request;
        }

        /// <summary>
        /// Wraps a text range as Content carrying Text data. No ID is set here, unlike element
        /// content. A null range throws instead of returning null.
        /// </summary>
        public static Content? Create(IUIAutomationTextRange3 range)
        {
            if (range == null)
            {
                throw new Exception("CreateNode expected 'range' not to be null");
            }

            return new Content()
            {
                Data = CreateText(range)
            };
        }

        /// <summary>
        /// Wraps a style ID as Content with Style data and no ID. Heading styles keep their level,
        /// and every other style becomes Generic.
        /// </summary>
        public static Content Create(UIAStyleID styleID)
        {
            return new Content()
            {
                Data = CreateStyle(styleID)
            };
        }

        /// <summary>
        /// Returns null when no builder recognizes the element, so callers must handle a null
        /// result. The ID is the CRC32 of the runtime ID string, so equal runtime ID strings always
        /// give equal IDs.
        /// </summary>
        public static Content Create(IUIAutomationElement element)
        {
            var data = CreateData(element);
            if (data == null)
            {
                return null;
            }

            return new Content()
            {
                Data = data,
                ID = GetContentID(element)
            };
        }

        /// <summary>
        /// The order of the three lookups decides precedence. A recognized control type wins, so a
        /// button with a landmark still becomes a Button, and a landmark type wins over the ARIA
        /// role. Text elements and tree items that are neither selected nor focused return null
        /// from the first step and fall through to the landmark and role checks. The "as
        /// IUIAutomationElement7" casts give null for elements without that interface, and both
        /// fallbacks then return null.
        /// </summary>
        private static dynamic CreateData(IUIAutomationElement element)
        {
            if (element == null)
            {
                return null;
            }

            var data = CreateDataByType(element);
            if (data != null)
            {
                return data;
            }

            data = CreateDataByLandmarkType(element as IUIAutomationElement7);
            if (data != null)
            {
                return data;
            }

            return CreateDataByAriaRole(element as IUIAutomationElement7);
        }

        /// <summary>
        /// Maps the cached control type to a builder. Null means "not handled by type" and lets
        /// CreateData try the fallbacks. DataGrid and Table share CreateGrid, and DataItem and
        /// HeaderItem share CreateCell. Control types not listed return null.
        /// </summary>
        private static dynamic? CreateDataByType(IUIAutomationElement element)
        {
            if (element == null)
            {
                throw new Exception("CreateNode expected 'element' not to be null");
            }

            switch ((UIAControlType)element.CachedControlType)
            {
                case UIAControlType.Button:
                    return CreateButton(element);
                case UIAControlType.CheckBox:
                    return CreateCheckbox(element);
                case UIAControlType.ComboBox:
                    return CreateComboBox(element);
                case UIAControlType.DataGrid:
                    return CreateGrid(element);
                case UIAControlType.DataItem:
                    return CreateCell(element);
                case UIAControlType.HeaderItem:
                    return CreateCell(element);
                case UIAControlType.Edit:
                    return CreateEdit(element);
                case UIAControlType.Image:
                    return CreateImage(element);
                case UIAControlType.Hyperlink:
                    return CreateLink(element);
                case UIAControlType.List:
                    // UIA AriaRole does not distinguish list from listbox; must use UIA pattern
                    return (element.IsSelectionPatternAvailable() == true) ? CreateListbox(element) : CreateList(element);
                case UIAControlType.ListItem:
                    return CreateListItem(element); // may be inline with text
                case UIAControlType.MenuItem:
                    return CreateMenuItem(element);
                case UIAControlType.RadioButton:
                    return CreateRadioButton(element);
                case UIAControlType.Slider:
                    return CreateSlider(element);
                case UIAControlType.Table:
                    return CreateGrid(element);
                case UIAControlType.TabItem:
                    return CreateTab(element);
                case UIAControlType.Text:
                    return null; // inline with owning Content, do not handle explicitly
                case UIAControlType.TreeItem:
                    return CreateTreeItem(element);
                case UIAControlType.Tree:
                    return CreateTree(element);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Landmark-based fallback. Form, Main, Navigation and Search map directly to regions.
        /// Custom landmarks are told apart only by their localized landmark text.
        /// </summary>
        private static dynamic? CreateDataByLandmarkType(IUIAutomationElement7 element)
        {
            if (element == null)
            {
                return null;
            }

            switch ((UIALandmarkType)element.CachedLandmarkType)
            {
                case UIALandmarkType.Custom: // The element matched is within some other landmark region
                    // String == is an ordinal, case-sensitive comparison, so only these four exact
                    // texts match. For example, Custom with "banner" gives a Banner region, while
                    // "Banner" or any other text returns null and leaves the decision to the ARIA
                    // role check.
                    if (element.CachedLocalizedLandmarkType == "banner")
                    {
                        return CreateRegion(element, RegionType.Banner);
                    }
                    else if (element.CachedLocalizedLandmarkType == "content information")
                    {
                        return CreateRegion(element, RegionType.ContentInfo);
                    }
                    else if (element.CachedLocalizedLandmarkType == "complementary")
                    {
                        return CreateRegion(element, RegionType.Complementary);
                    }
                    else if (element.CachedLocalizedLandmarkType == "region")
                    {
                        return CreateRegion(element, RegionType.Region);
                    }

                    return null;

                case UIALandmarkType.Form:
                    return CreateRegion(element, RegionType.Form);

                case UIALandmarkType.Main:
                    return CreateRegion(element, RegionType.Main);

                case UIALandmarkType.Navigation:
                    return CreateRegion(element, RegionType.Navigation);

                case UIALandmarkType.Search:
                    return CreateRegion(element, RegionType.Search);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Last fallback: an exact, case-sensitive match on the cached ARIA role string. For
        /// example, "article" gives an Article region. Any role not listed returns null, which
        /// makes Create return null for the element.
        /// </summary>
        private static object? CreateDataByAriaRole(IUIAutomationElement7 element)
        {
            if (element == null)
            {
                return null;
            }

            string ariaRole = element.CachedAriaRole;

            // NOTE: timer and log roles currently unsupported.
            if (ariaRole == "application")
            {
                return CreateRegion(element, RegionType.Application);
            }
            else if (ariaRole == "article")
            {
                return CreateRegion(element, RegionType.Article);
            }
            else if (ariaRole == "banner")
            {
                return CreateRegion(element, RegionType.Banner);
            }
            else if (ariaRole == "complementary")
            {
                return CreateRegion(element, RegionType.Complementary);
            }
            else if (ariaRole == "contentinfo")
            {
                return CreateRegion(element, RegionType.ContentInfo);
            }
            else if (ariaRole == "form")
            {
                return CreateRegion(element, RegionType.Form);
            }
            else if (ariaRole == "main")
            {
                return CreateRegion(element, RegionType.Main);
            }
            else if (ariaRole == "navigation")
            {
                return CreateRegion(element, RegionType.Navigation);
            }
            else if (ariaRole == "region")
            {
                return CreateRegion(element, RegionType.Region);
            }
            else if (ariaRole == "search")
            {
                return CreateRegion(element, RegionType.Search);
            }

            return null;
        }

        /// <summary>
        /// Builds the integer ID from a CRC32 checksum of the runtime ID string. The same string
        /// therefore always yields the same ID for the same element across calls.
        /// </summary>
        private static int GetContentID(IUIAutomationElement element)
        {
            if (element == null)
            {
                throw new Exception("GetContentID expected 'element' not to be null");
            }

            return CRC32.Compute(element.GetRuntimeIDAsString());
        }

        /// <summary>
        /// UIA reports booleans as integers. An enabled value of 0 means disabled, and any non-zero
        /// focus value means focused. For example, enabled 1 with focus 0 gives IsDisabled false
        /// and IsFocused false.
        /// </summary>
        private static CommonControlProperties CreateControlProperties(IUIAutomationElement element)
        {
            if (element == null)
            {
                throw new Exception("CreateControlProperties expected 'element' not to be null");
            }

            return new CommonControlProperties()
            {
                IsDisabled = (element.CachedIsEnabled == 0), // 0 indicates FALSE
                IsFocused = element.CachedHasKeyboardFocus != 0, // Non-zero indicates TRUE
            };
        }

        /// <summary>
        /// Returns null when the element lacks IUIAutomationElement7, so Set can be null on tree
        /// items, list items, radio buttons and tabs. Position, size and level are copied as the
        /// provider reports them, without validation.
        /// </summary>
        private static SetProperties? CreateSetProperties(IUIAutomationElement element)
        {
            if (element == null)
            {
                throw new Exception("CreateSteProperties expected 'element' not to be null");
            }

            // Not all elements will implement IUIAutomationElement7...
            if (element is not IUIAutomationElement7 element7)
            {
                return null;
            }

            return new SetProperties()
            {
                Position = element7.CachedPositionInSet,
                Size = element7.CachedSizeOfSet,
                Level = element7.CachedLevel,
            };
        }

        /// <summary>
        /// Trees carry only common properties, the name as label and the orientation. Item counts
        /// are not read here.
        /// </summary>
        private static Tree CreateTree(IUIAutomationElement element)
        {
            if (element == null)
            {
                throw new Exception("CreateTree expected 'element' not to be null");
            }

            return new Tree()
            {
                ControlProperties = CreateControlProperties(element),
                Label = element.CachedName,
                orientation = GetOrientation(element),
            };
        }

        /// <summary>
        /// True when the element is a selected selection item or has keyboard focus. CreateTreeItem
        /// uses it to drop every other tree item. Callers can use it to test an element before
        /// calling Create. A null element throws through IsSelected.
        /// </summary>
        public static bool IsSelectedOrFocused(IUIAutomationElement element)
        {
            return (IsSelected(element) || element.CachedHasKeyboardFocus != 0);
        }

        /// <summary>
        /// Returns (minimum, maximum, value) in that order. All three are zero when the element or
        /// the RangeValue pattern is missing. For example, a slider from 0 to 100 at 40 gives (0,
        /// 100, 40), which CreateSlider unpacks as Item1 to Item3.
        /// </summary>
        private static Tuple<double, double, double> GetValuesFromRange(IUIAutomationElement element)
        {
            if (element == null)
            {
                return new Tuple<double, double, double>(0, 0, 0);
            }

            IUIAutomationRangeValuePattern pattern = element.GetCachedPattern(UIAPatternID.RangeValue);
            if (pattern == null)
            {
                return new Tuple<double, double, double>(0, 0, 0);
            }

            return new Tuple<double, double, double>(pattern.CachedMinimum, pattern.CachedMaximum, pattern.CachedValue);
        }

        /// <summary>
        /// A slider without a RangeValue pattern still gets a label and orientation, but its
        /// minimum, maximum and value are all 0.
        /// </summary>
        private static Slider CreateSlider(IUIAutomationElement element)
        {
            if (element == null)
            {
                throw new Exception("CreateSlider expected 'element' not to be null");
            }

            var control = new Slider()
            {
                ControlProperties = CreateControlProperties(element),
                Label = element.CachedName,
                orientation = GetOrientation(element),
            };

            var values = GetValuesFromRange(element);
            control.MinimumValue = values.Item1;
            control.MaximumValue = values.Item2;
            control.Value = values.Item3;

            return control;
        }

        /// <summary>
        /// Returns null for a tree item that is neither selected nor focused. Such an item then
        /// produces no type-based data, and CreateData tries the landmark and role fallbacks.
        /// </summary>
        private static TreeItem? CreateTreeItem(IUIAutomationElement element)
        {
            if (element == null)
            {
                throw new Exception("CreateTreeItem expected 'element' not to be null");
            }

            // The calling code should have already verified this.
            if (!IsSelectedOrFocused(element))
            {
                return null;
            }

            return new TreeItem()
            {
                ControlProperties = CreateControlProperties(element),
                Set = CreateSetProperties(element),
                Label = element.CachedName,
                ExpandCollapse = GetExpandCollapseState(element),
                IsSelected = IsSelected(element),
            };
        }

        /// <summary>
        /// The label falls back to help text, the toggle state reflects a Toggle pattern when one
        /// exists, and the explicit-label flag comes from inspecting any text child.
        /// </summary>
        private static Button CreateButton(IUIAutomationElement element)
        {
            if (element == null)
            {
                throw new Exception("CreateButton expected 'element' not to be null");
            }

            return new Button()
            {
                ControlProperties = CreateControlProperties(element),
                Label = GetButtonLabel(element),
                ToggleState = GetButtonToggleState(element),
                IsLabelExplicitlyDefined = GetButtonIsLabelExplicitlyDefined(element),
            };
        }

        /// <summary>
        /// Returns true when there is no text child or no child range, because the label can then
        /// only come from ARIA or HTML. Otherwise it returns true only when the child text trimmed
        /// of whitespace is empty. For example, a child text of "OK" gives false, and a child text
        /// of "  " gives true.
        /// </summary>
        private static bool GetButtonIsLabelExplicitlyDefined(IUIAutomationElement element)
        {
            if (element == null)
            {
                throw new Exception("GetButtonIsLabelExplicitlyDefined expected 'element' not to be null");
            }

            // EdgeHTML Aria Label gets set if there is an explicitly defined non-empty
            // inline child "name" property
            var textChildPattern = element.GetTextChildPattern();
            if (textChildPattern == null)
            {
                // if there is not text child, the label could only have come from Aria or HTML
                return true;
            }

            var textRange = textChildPattern.TextRange;
            if (textRange == null)
            {
                return true;
            }

            return textRange.GetText().Trim().IsEmpty();
        }

        /// <summary>
        /// Uses the name when it is non-empty, and otherwise the help text, which may itself be
        /// null or empty. For example, Name "" with HelpText "Close" gives "Close".
        /// </summary>
        private static string? GetButtonLabel(IUIAutomationElement element)
        {
            if (element == null)
            {
                throw new Exception("GetButtonLabel expected 'element' not to be null");
            }

            return !element.CachedName.IsEmpty() ? element.CachedName : element.CachedHelpText;
        }

        /// <summary>
        /// Returns None when the element has no Toggle pattern. The converter also maps an
        /// indeterminate state to None, and any unknown state throws.
        /// </summary>
        private static ButtonToggleState GetButtonToggleState(IUIAutomationElement element)
        {
            if (element == null)
            {
                throw new Exception("GetButtonToggleState expected 'element' not to be null");
            }

            var pattern = element.GetCachedPattern((int)UIAPatternID.Toggle) as IUIAutomationTogglePattern;
            if (pattern == null)
            {
                return ButtonToggleState.None;
            }

            return ConvertUIAToggleStateToWelteRenButtonToggleState(pattern.CachedToggleState);
        }

        /// <summary>
        /// Fills the cell in stages. Without a GridItem pattern the cell keeps all defaults.
        /// Without a TableItem pattern it keeps its row and column positions and spans but has no
        /// header text.
        /// </summary>
        private static Cell CreateCell(IUIAutomationElement element)
        {
            if (element == null)
            {
                throw new Exception("CreateCell expected 'element' not to be null");
            }

            var control = new Cell();

            var gridItemPattern = element.GetCachedPattern(UIAPatternID.GridItem) as IUIAutomationGridItemPattern;
            if (gridItemPattern == null)
            {
                return control;
            }

            control.Column = gridItemPattern.CachedColumn;
            control.ColumnSpan = gridItemPattern.CachedColumnSpan;
            control.Row = gridItemPattern.CachedRow;
            control.RowSpan = gridItemPattern.CachedRowSpan;

            var tableItemPattern = element.GetCachedPattern(UIAPatternID.TableItem) as IUIAutomationTableItemPattern;
            if (tableItemPattern == null)
            {
                return control;
            }

            // Header items come from the cached arrays, but each header's name is read live in
            // GetTextOfHeaders.
            var columnHeaders = tableItemPattern.GetCachedColumnHeaderItems();
            control.ColumnHeaders = GetTextOfHeaders(columnHeaders);

            var rowHeaders = tableItemPattern.GetCachedRowHeaderItems();
            control.RowHeaders = GetTextOfHeaders(rowHeaders);

            return control;
        }

        /// <summary>
        /// Joins the header names with single spaces and no leading or trailing space. For example,
        /// headers "Name" and "Age" give "Name Age", and an empty array gives "". CurrentName makes
        /// a live query for each header instead of reading the cache.
        /// </summary>
        private static string GetTextOfHeaders(IUIAutomationElementArray headerElements)
        {
            var textWithSpaces = "";
            foreach (IUIAutomationElement e in headerElements.Iterate())
            {
                if (textWithSpaces.Length > 0)
                {
                    textWithSpaces += " ";
                }

                textWithSpaces += e.CurrentName;
            }

            return textWithSpaces;
        }

        // HTML spec, http://w3c.github.io/html-aam/#el-input-checkbox
        private static Checkbox CreateCheckbox(IUIAutomationElement element)
        {
            // Label and common properties are always set. State is only set when a Toggle pattern
            // exists, and otherwise keeps its default. An indeterminate toggle becomes Mixed, On
            // becomes Checked and Off becomes NotChecked.
            if (element == null)
            {
                throw new Exception("CreateCheckbox expected 'element' not to be null");
            }

            var control = new Checkbox();
            control.ControlProperties = CreateControlProperties(element);
            control.Label = element.CachedName;

            var pattern = element.GetCachedPattern((int)UIAPatternID.Toggle) as IUIAutomationTogglePattern;
            if (pattern == null)
            {
                return control;
            }

            control.State = ConvertUIAToggleStateToWelteRenCheckboxState(pattern.CachedToggleState);

            return control;
        }

        /// <summary>
        /// IsEditable unboxes the cached IsTextPatternAvailable value with a direct bool cast, so
        /// that value must be a boxed bool. Value comes from the Value pattern and is null when the
        /// pattern is absent.
        /// </summary>
        private static ComboBox CreateComboBox(IUIAutomationElement element)
        {
            if (element == null)
            {
                throw new Exception("CreateComboBox expected 'element' not to be null");
            }

            var control = new ComboBox()
            {
                ControlProperties = CreateControlProperties(element),
                ExpandCollapse = GetExpandCollapseState(element),
                IsEditable = (bool)element.GetCachedPropertyValue((int)UIAPropertyID.IsTextPatternAvailable),
                Label = element.CachedName,
                Value = GetValue(element),
            };

            return control;
        }

        /// <summary>
        /// Horizontal and vertical map directly. Every other cached orientation, including none,
        /// becomes Orientation.None. The element is dereferenced without a check, so callers pass a
        /// non-null element.
        /// </summary>
        private static Orientation GetOrientation(IUIAutomationElement element)
        {
            switch (element.CachedOrientation)
            {
                case OrientationType.OrientationType_Horizontal:
                    return Orientation.Horizontal;
                case OrientationType.OrientationType_Vertical:
                    return Orientation.Vertical;
                default:
                    return Orientation.None;
            }
        }

        /// <summary>
        /// Returns None for a null element, a missing pattern, or any state other than collapsed or
        /// expanded, such as partially expanded or leaf node.
        /// </summary>
        private static ExpandCollapseState GetExpandCollapseState(IUIAutomationElement element)
        {
            if (element == null)
            {
                return ExpandCollapseState.None;
            }

            var pattern = element.GetCachedPattern(UIAPatternID.ExpandCollapse) as IUIAutomationExpandCollapsePattern;
            if (pattern == null)
            {
                return ExpandCollapseState.None;
            }

            switch (pattern.CachedExpandCollapseState)
            {
                case Interop.UIAutomation.ExpandCollapseState.ExpandCollapseState_Collapsed:
                    return ExpandCollapseState.Collapsed;
                case Interop.UIAutomation.ExpandCollapseState.ExpandCollapseState_Expanded:
                    return ExpandCollapseState.Expanded;
                default:
                    return ExpandCollapseState.None;
            }
        }

        /// <summary>
        /// The password flag is read live through CurrentIsPassword, not from the cache: 0 gives
        /// Plaintext and any other value gives Password. Mandatory is OR-ed into State, so other
        /// State bits keep their defaults.
        /// </summary>
        private static Edit CreateEdit(IUIAutomationElement element)
        {
            var control = new Edit();
            control.ControlProperties = CreateControlProperties(element);
            control.Label = element.CachedName;
            control.Type = (element.CurrentIsPassword == 0 ? EditType.Plaintext : EditType.Password);
            if (GetIsRequiredForForm(element))
            {
                control.State |= EditState.Mandatory;
            }

            return control;
        }

        /// <summary>
        /// The label is always set. Row and column counts are set only when the Grid pattern is
        /// cached, and otherwise keep their defaults.
        /// </summary>
        private static Grid CreateGrid(IUIAutomationElement element)
        {
            if (element == null)
            {
                throw new Exception("CreateGrid expected 'element' not to be null");
            }

            var control = new Grid();
            control.Label = element.CachedName;

            var pattern = element.GetCachedPattern(UIAPatternID.Grid) as IUIAutomationGridPattern;
            if (pattern == null)
            {
                return control;
            }

            control.ColumnCount = pattern.CachedColumnCount;
            control.RowCount = pattern.CachedRowCount;

            return control;
        }

        private static Image CreateImage(IUIAutomationElement element)
        {
            if (element == null)
            {
                throw new Exception("CreateImage expected 'element' not to be null");
            }

            return new Image()
            {
                Label = element.CachedName
            };
        }

        /// <summary>
        /// URL is the Value pattern's cached value, or null without that pattern. IsLabelFromAria
        /// comes from the CachedHasAriaLabel extension.
        /// </summary>
        private static Link CreateLink(IUIAutomationElement element)
        {
            if (element == null)
            {
                throw new Exception("CreateLink expected 'element' not to be null");
            }

            return new Link()
            {
                ControlProperties = CreateControlProperties(element),
                Label = element.CachedName,
                IsLabelFromAria = element.CachedHasAriaLabel(),
                URL = GetValue(element)
            };
        }

        /// <summary>
        /// Counts only direct ListItem children, using a live FindAll query built on the shared
        /// m_UIA condition, not cached data. For example, a list with three items that each hold a
        /// nested list reports 3. A null search result leaves ItemCount at its default.
        /// </summary>
        private static WelteRen.List CreateList(IUIAutomationElement element)
        {
            if (element == null)
            {
                throw new Exception("List expected 'element' not to be null");
            }

            var control = new WelteRen.List();

            IUIAutomationCondition? condition = m_UIA.CreatePropertyCondition(
                (int)UIAPropertyID.ControlType, (int)UIAControlType.ListItem);
            if (condition == null)
            {
                throw new Exception("List expected 'condition' not to be null");
            }

            IUIAutomationElementArray? elements = element.FindAll(
                TreeScope.TreeScope_Children, condition);
            if (elements == null)
            {
                return control;
            }

            control.ItemCount = elements.Length;

            return control;
        }

        private static Listbox CreateListbox(IUIAutomationElement element)
        {
            if (element == null)
            {
                throw new Exception("CreateListBox expected 'element' not to be null");
            }

            var control = new Listbox()
            {
                ControlProperties = CreateControlProperties(element),
                Label = element.CachedName
            };

            return control;
        }

        /// <summary>
        /// List items get a label and set position but no common control properties. The comment on
        /// the ListItem case notes they may be inline with text.
        /// </summary>
        private static WelteRen.ListItem CreateListItem(IUIAutomationElement element)
        {
            if (element == null)
            {
                throw new Exception("CreateListItem expected 'element' not to be null");
            }

            var control = new WelteRen.ListItem()
            {
                Label = element.CachedName,
                Set = CreateSetProperties(element)
            };

            return control;
        }

        private static MenuItem CreateMenuItem(IUIAutomationElement element)
        {
            if (element == null)
            {
                throw new Exception("CreateMenuItem expected 'element' not to be null");
            }

            return new MenuItem()
            {
                ControlProperties = CreateControlProperties(element),
                Label = element.CachedName
            };
        }

        /// <summary>
        /// IsChecked comes from the SelectionItem pattern, not from Toggle. A radio button without
        /// that pattern reports false.
        /// </summary>
        private static RadioButton CreateRadioButton(IUIAutomationElement element)
        {
            return new RadioButton()
            {
                ControlProperties = CreateControlProperties(element),
                IsChecked = IsSelected(element),
                Set = CreateSetProperties(element),
                Label = element.CachedName
            };
        }

        /// <summary>
        /// Returns false when the SelectionItem pattern is not cached. Otherwise any non-zero
        /// cached value counts as selected.
        /// </summary>
        private static bool IsSelected(IUIAutomationElement element)
        {
            if (element == null)
            {
                throw new Exception("IsToggled expected 'element' not to be null");
            }

            var pattern = element.GetCachedPattern((int)UIAPatternID.SelectionItem) as IUIAutomationSelectionItemPattern;
            if (pattern == null)
            {
                return false;
            }

            return pattern.CachedIsSelected != 0; // Non-zero indicates TRUE
        }

        /// <summary>
        /// Shared by the landmark and ARIA role fallbacks. Every region gets the type chosen by the
        /// caller and the element name as its label.
        /// </summary>
        private static Region CreateRegion(IUIAutomationElement7 element, RegionType type)
        {
            if (element == null)
            {
                throw new Exception("CreateRegion expected 'element' not to be null");
            }

            return new Region()
            {
                Type = type,
                Label = element.CachedName,
            };
        }

        /// <summary>
        /// Tabs combine common properties, set position, label and the SelectionItem state as
        /// IsSelected.
        /// </summary>
        private static Tab CreateTab(IUIAutomationElement element)
        {
            if (element == null)
            {
                throw new Exception("CreateTab expected 'element' not to be null");
            }

            return new Tab()
            {
                ControlProperties = CreateControlProperties(element),
                Set = CreateSetProperties(element),
                Label = element.CachedName,
                IsSelected = IsSelected(element),
            };
        }

        /// <summary>
        /// Pairs the range's plain text with its attributes. Properties is null when the attribute
        /// query returns null.
        /// </summary>
        private static WelteRen.Text CreateText(IUIAutomationTextRange3 range)
        {
            if (range == null)
            {
                throw new Exception("CreateText expected 'range' not to be null");
            }

            return new WelteRen.Text()
            {
                Str = range.GetText(),
                Properties = CreateTextProperties(range)
            };
        }

        /// <summary>
        /// All attributes are fetched in one call, and result index i matches position i in the
        /// request array. Reordering or inserting attributes therefore means renumbering every
        /// GetValue read below. Each slot is type-checked before use because UIA reports mixed or
        /// unsupported attributes as special objects. Such slots fail the check and leave that
        /// property at its default.
        /// </summary>
        public static TextProperties? CreateTextProperties(IUIAutomationTextRange3 range)
        {
            if (range == null)
            {
                throw new Exception("CreateTextAttributes expected 'range' not to be null");
            }

            // Missing UIA Attribute: Baseline (38)
            var values = range.GetAttributeValues(new[]
            {
                UIATextAttributeID.FontName,
                UIATextAttributeID.FontSize,
                UIATextAttributeID.FontWeight,
                UIATextAttributeID.IsItalic,
                UIATextAttributeID.UnderlineStyle,
                UIATextAttributeID.IsSubscript,
                UIATextAttributeID.IsSuperscript,
                UIATextAttributeID.StrikethroughStyle,
                UIATextAttributeID.Culture
            });
            if (values == null)
            {
                return null;
            }

            var properties = new TextProperties();

            if (values.GetValue(0) is string)
            {
                properties.FontName = values.GetValue(0) as string;
            }

            // Font size arrives as a double and is rounded with Convert.ToInt32, which rounds
            // halves to even. For example, 10.5 becomes 10 and 11.5 becomes 12.
            if (values.GetValue(1) is double)
            {
                properties.FontSize = Convert.ToInt32(values.GetValue(1));
            }

            if (values.GetValue(2) is int)
            {
                properties.FontWeight = GetFontWeightStyle((int)values.GetValue(2));
            }

            if (values.GetValue(3) is bool)
            {
                properties.IsItalic = (bool)values.GetValue(3);
            }

            // Underline and strikethrough arrive as boxed ints and are cast to
            // TextDecorationLineStyle before mapping.
            if (values.GetValue(4) is int)
            {
                properties.Underline = GetLineStyle((TextDecorationLineStyle)values.GetValue(4));
            }

            if (values.GetValue(5) is bool)
            {
                properties.IsSubscript = (bool)values.GetValue(5);
            }

            if (values.GetValue(6) is bool)
            {
                properties.IsSuperscript = (bool)values.GetValue(6);
            }

            if (values.GetValue(7) is int)
            {
                properties.StrikeThrough = GetLineStyle((TextDecorationLineStyle)values.GetValue(7));
            }

            if (values.GetValue(8) is int)
            {
                // Culture is kept as the raw integer locale identifier.
                properties.Culture = (int)values.GetValue(8);
            }

            return properties;
        }

        /// <summary>
        /// Exact multiples of 100 map to named weights, and 0 maps to Any. The value 400 and every
        /// other unlisted value fall through to the final line, where anything above 500 is Bold
        /// and the rest is Normal. For example, 650 gives Bold, and 450 or 400 gives Normal.
        /// </summary>
        private static FontWeightStyle GetFontWeightStyle(int fontWeight)
        {
            switch (fontWeight)
            {
                case 0:
                    return FontWeightStyle.Any;
                case 100:
                    return FontWeightStyle.Thin;
                case 200:
                    return FontWeightStyle.ExtraLight;
                case 300:
                    return FontWeightStyle.Light;
                case 400: // Normal is included here in the same case (see bottom return statement).
                    break;
                case 500:
                    return FontWeightStyle.Medium;
                case 600:
                    return FontWeightStyle.SemiBold;
                case 700:
                    return FontWeightStyle.Bold;
                case 800:
                    return FontWeightStyle.ExtraBold;
                case 900:
                    return FontWeightStyle.Heavy;
            }

            return (fontWeight > 500 ? FontWeightStyle.Bold : FontWeightStyle.Normal);
        }

        /// <summary>
        /// A one-to-one mapping of decoration styles. Unknown values become None instead of
        /// throwing.
        /// </summary>
        private static LineStyle GetLineStyle(TextDecorationLineStyle lineStyle)
        {
            switch (lineStyle)
            {
                case TextDecorationLineStyle.None:
                    return LineStyle.None;
                case TextDecorationLineStyle.Single:
                    return LineStyle.Single;
                case TextDecorationLineStyle.WordsOnly:
                    return LineStyle.WordsOnly;
                case TextDecorationLineStyle.Double:
                    return LineStyle.Double;
                case TextDecorationLineStyle.Dot:
                    return LineStyle.Dot;
                case TextDecorationLineStyle.Dash:
                    return LineStyle.Dash;
                case TextDecorationLineStyle.DashDot:
                    return LineStyle.DashDot;
                case TextDecorationLineStyle.DashDotDot:
                    return LineStyle.DashDotDot;
                case TextDecorationLineStyle.Wavy:
                    return LineStyle.Wavy;
                case TextDecorationLineStyle.ThickSingle:
                    return LineStyle.ThickSingle;
                case TextDecorationLineStyle.DoubleWavy:
                    return LineStyle.DoubleWavy;
                case TextDecorationLineStyle.ThickWavy:
                    return LineStyle.ThickWavy;
                case TextDecorationLineStyle.LongDash:
                    return LineStyle.LongDash;
                case TextDecorationLineStyle.ThickDash:
                    return LineStyle.ThickDash;
                case TextDecorationLineStyle.ThickDashDot:
                    return LineStyle.ThickDashDot;
                case TextDecorationLineStyle.ThickDashDotDot:
                    return LineStyle.ThickDashDotDot;
                case TextDecorationLineStyle.ThickDot:
                    return LineStyle.ThickDot;
                case TextDecorationLineStyle.ThickLongDash:
                    return LineStyle.ThickLongDash;
                case TextDecorationLineStyle.Other:
                    return LineStyle.Other;
                default:
                    return LineStyle.None;
            }
        }

        private static Style CreateStyle(UIAStyleID styleID)
        {
            return new Style()
            {
                Type = ConvertUIAStyleIDToWelteRenStyleType(styleID)
            };
        }

        /// <summary>
        /// Returns the Value pattern's cached value, or null when the element is null or the
        /// pattern is not cached.
        /// </summary>
        private static string? GetValue(IUIAutomationElement element)
        {
            if (element == null)
            {
                return null;
            }

            var pattern = element.GetCachedPattern(UIAPatternID.Value) as IUIAutomationValuePattern;
            if (pattern == null)
            {
                return null;
            }

            return pattern.CachedValue;
        }

        /// <summary>
        /// Unlike the checkbox mapping, indeterminate becomes None here. Any value outside the
        /// three known states throws.
        /// </summary>
        private static ButtonToggleState ConvertUIAToggleStateToWelteRenButtonToggleState(ToggleState toggleState)
        {
            switch (toggleState)
            {
                case ToggleState.ToggleState_Indeterminate:
                    return ButtonToggleState.None;
                case ToggleState.ToggleState_On:
                    return ButtonToggleState.On;
                case ToggleState.ToggleState_Off:
                    return ButtonToggleState.Off;
                default:
                    throw new Exception("ConvertUIAToggleStateToWelteRenButtonToggleState expected a known UIA ToggleState");
            }
        }

        /// <summary>
        /// Maps the three toggle states to checkbox states, with indeterminate becoming Mixed. Any
        /// unknown value throws.
        /// </summary>
        private static CheckboxState ConvertUIAToggleStateToWelteRenCheckboxState(ToggleState toggleState)
        {
            switch (toggleState)
            {
                case ToggleState.ToggleState_Indeterminate:
                    return CheckboxState.Mixed;
                case ToggleState.ToggleState_On:
                    return CheckboxState.Checked;
                case ToggleState.ToggleState_Off:
                    return CheckboxState.NotChecked;
                default:
                    throw new Exception("ConvertUIAToggleStateToWelteRenCheckboxState expected a known UIA ToggleState");
            }
        }

        /// <summary>
        /// Returns true only for the six heading levels, and false for every other style.
        /// </summary>
        private static bool IsInterestingStyle(UIAStyleID styleID)
        {
            switch (styleID)
            {
                case UIAStyleID.Heading1:
                case UIAStyleID.Heading2:
                case UIAStyleID.Heading3:
                case UIAStyleID.Heading4:
                case UIAStyleID.Heading5:
                case UIAStyleID.Heading6:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Heading styles map level for level, and every other style ID becomes Generic.
        /// </summary>
        private static StyleType ConvertUIAStyleIDToWelteRenStyleType(UIAStyleID styleID)
        {
            switch (styleID)
            {
                case UIAStyleID.Heading1:
                    return StyleType.Heading1;
                case UIAStyleID.Heading2:
                    return StyleType.Heading2;
                case UIAStyleID.Heading3:
                    return StyleType.Heading3;
                case UIAStyleID.Heading4:
                    return StyleType.Heading4;
                case UIAStyleID.Heading5:
                    return StyleType.Heading5;
                case UIAStyleID.Heading6:
                    return StyleType.Heading6;
                default:
                    return StyleType.Generic;
            }
        }

        /// <summary>
        /// Unboxes the cached IsRequiredForForm value with a direct bool cast, so that value must
        /// be a boxed bool.
        /// </summary>
        private static bool GetIsRequiredForForm(IUIAutomationElement element)
        {
            return (bool)element.GetCachedPropertyValue((int)UIAPropertyID.IsRequiredForForm);
        }
    }
}

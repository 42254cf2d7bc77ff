/*
 * Turns UI Automation elements into WelteRen Content trees. The root's Data is a control-specific
 * object chosen from the element's cached control type, and its children are text runs split
 * around a caret marker. Create returns such a tree, using the element's own whitespace-collapsed
 * text with the caret at the start. CreateWelteRenBuffer takes caller-supplied text and caret
 * offset, serializes the tree through FatBuffers, and turns any failure into null. Most reads use
 * Cached* properties and cached patterns, so elements must come from a UIA cache request that
 * includes them. Both paths set the content ID from a CRC32 of the element's runtime ID.
 */
using WelteRen;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions; // For Regex
using UIAExtensions;
using Interop.UIAutomation;

namespace GenericUIA
{
    /// <summary>
    /// All members are static; the public entry points reach the private per-control builders only
    /// through CreateDataByType.
    /// </summary>
    internal static class ContentGenerator
    {
        #region General
        /// <summary>
        /// Wraps a plain string as a Text payload inside a Content node, used for the runs on
        /// either side of the caret.
        /// </summary>
        private static Content CreateTextContent(string text)
        {
            // Typed as Any so the Text object is assigned to Data through the common payload type.
            Any anyData = new Text
            {
                Str = text
            };

            return new Content
            {
                Data = anyData,
            };
        }

        /// <summary>
        /// Splits text at offsetRelativeToStart into a before-run, a caret node and an after-run.
        /// For "hello" with offset 2 the result is ["he", caret, "llo"]. With offset 0 it is
        /// [caret, "hello"], and with offset 5 it is ["hello", caret, ""]. Offsets above the text
        /// length, or null text, make Substring throw.
        /// </summary>
        private static List<Content> AddCaretAndText(string text, int offsetRelativeToStart)
        {
            List<Content> contents = new();
            string textBeforeCaret = text.Substring(0, offsetRelativeToStart);
            string textAfterCaret = text.Substring(offsetRelativeToStart);

            // The leading run is skipped when IsEmpty reports it empty, so a caret at the start is
            // the first child.
            if (!textBeforeCaret.IsEmpty())
                contents.Add(CreateTextContent(textBeforeCaret));

            contents.Add(CreateCaret());
            // The trailing run is always added, even when empty, so the caret is never the last
            // child.
            contents.Add(CreateTextContent(textAfterCaret));
            return contents;
        }

        /// <summary>
        /// Builds a full Content tree for the element and returns it serialized. It returns null
        /// for a null element or a negative offset, and null when any step throws, such as an
        /// offset past the end of text. The root Data may itself be null for control types
        /// CreateDataByType does not map, and the tree is still serialized in that case.
        /// </summary>
        public static byte[] CreateWelteRenBuffer(Interop.UIAutomation.IUIAutomationElement element, string text, int offsetRelativeToStart)
        {
            try
            {
                if (element == null)
                    return null;

                // This check has to run before AddCaretAndText, because Substring throws on a
                // negative start index.
                if (offsetRelativeToStart < 0)
                    return null; // For the time being

                // Declared dynamic because each control type's builder returns a different payload
                // type, or null.
                dynamic dynData = CreateDataByType(element);
                Content content = new()
                {
                    Data = dynData,
                };

                content.Children = AddCaretAndText(text, offsetRelativeToStart);
                // The ID depends only on the element's runtime ID, so the same element gets the
                // same ID here and in Create.
                content.ID = GetContentID(element);

                return FatBuffers.CreateFlatBuffer(content);
            }
            catch (Exception) { }

            // Reached only after the try block threw; every failure, including one raised during
            // serialization, ends as null with no detail for the caller.
            return null;
        }
        #endregion

        #region Content
        /// <summary>
        /// Static readonly, so the automation object is created when the class is first used; if
        /// that construction threw, the first use of any member would fail with a
        /// TypeInitializationException.
        /// </summary>
        private static readonly Interop.UIAutomation.CUIAutomation m_UIA = new();
        /// <summary>
        /// Returns the Content object without serializing it, and unlike CreateWelteRenBuffer it
        /// lets exceptions from the builders propagate. A null element gives null.
        /// </summary>
        public static Content Create(Interop.UIAutomation.IUIAutomationElement element)
        {
            if (element == null)
                return null;

            dynamic dynData = CreateDataByType(element);
            Content content = new()
            {
                Data = dynData,
            };

            // Missing text becomes an empty string so that Regex.Replace, which rejects null
            // input, always gets a string.
            string text = UIAElementUtilities.GetElementText(element, ContainerStatus.NoContainer, (int)UIAConstants.UIAInflateFlags.None) ?? string.Empty;
            // Each run of whitespace becomes one space, so "a\n\t b" becomes "a b". Leading and
            // trailing whitespace are reduced to a single space but not trimmed.
            text = Regex.Replace(text, @"\s+", " "); // Using regex probably not performant but we should be ok for validating the technology
            // Offset 0 puts the caret first, so the children are always [caret, text], with the
            // text possibly empty.
            content.Children = AddCaretAndText(text, 0);
            content.ID = GetContentID(element);

            return content;
        }
        #endregion

        #region Data
        /// <summary>
        /// Chooses the payload builder from the cached control type and returns null for unmapped
        /// types. Edit and Document share the edit builder. Text and Custom yield a heading style
        /// only when a heading level is set. Group is handed to the landmark path; the cast to
        /// IUIAutomationElement7 gives null when the element lacks that interface, and that path
        /// then returns null.
        /// </summary>
        private static dynamic CreateDataByType(Interop.UIAutomation.IUIAutomationElement element)
        {
            if (element == null)
                throw new Exception("CreateDataByType expected 'element' not to be null");

            // CachedControlType is read from the element's cache, so the control type must be part
            // of the cache request that produced the element.
            switch ((UIAConstants.UIAControlType)element.CachedControlType)
            {
                case UIAConstants.UIAControlType.Button:
                    return CreateButton(element);
                case UIAConstants.UIAControlType.CheckBox:
                    return CreateCheckbox(element);
                case (UIAConstants.UIAControlType.Edit):
                case (UIAConstants.UIAControlType.Document):
                    return CreateEdit(element);
                case UIAConstants.UIAControlType.Group:
                    // The as-cast gives null instead of throwing, and CreateDataByLandmarkType
                    // returns null for a null element.
                    return CreateDataByLandmarkType(element as Interop.UIAutomation.IUIAutomationElement7);
                case UIAConstants.UIAControlType.Hyperlink:
                    return CreateLink(element);
                case UIAConstants.UIAControlType.List:
                    return CreateList(element);
                case UIAConstants.UIAControlType.ListItem:
                    return CreateListItem(element);
                case UIAConstants.UIAControlType.RadioButton:
                    return CreateRadioButton(element);
                case UIAConstants.UIAControlType.TabItem:
                    return CreateTab(element);
                case (UIAConstants.UIAControlType.Text):
                case (UIAConstants.UIAControlType.Custom):
                    // Text and Custom elements without a heading level 1 to 9 produce null Data
                    // here.
                    return CreateHeading(element);
                default: // intentional null
                    return null;
            }
        }
        #region Button
        /// <summary>
        /// Maps the UIA toggle state to the button state. Indeterminate becomes None, because
        /// buttons get no third state here. Any value outside the three handled states falls
        /// through to the throw.
        /// </summary>
        private static ButtonToggleState ConvertUIAToggleStateToWelteRenButtonToggleState(Interop.UIAutomation.ToggleState toggleState)
        {
            switch (toggleState)
            {
                case Interop.UIAutomation.ToggleState.ToggleState_Indeterminate:
                    return ButtonToggleState.None;
                case Interop.UIAutomation.ToggleState.ToggleState_On:
                    return ButtonToggleState.On;
                case Interop.UIAutomation.ToggleState.ToggleState_Off:
                    return ButtonToggleState.Off;
            }

            throw new Exception("ConvertUIAToggleStateToWelteRenButtonToggleState expected a known UIA ToggleState");
        }
        /// <summary>
        /// Unlike the button mapping, this keeps all three states: Indeterminate maps to Mixed.
        /// </summary>
        private static CheckboxState ConvertUIAToggleStateToWelteRenCheckboxState(Interop.UIAutomation.ToggleState toggleState)
        {
            switch (toggleState)
            {
                case Interop.UIAutomation.ToggleState.ToggleState_Indeterminate:
                    return CheckboxState.Mixed;
                case Interop.UIAutomation.ToggleState.ToggleState_On:
                    return CheckboxState.Checked;
                case Interop.UIAutomation.ToggleState.ToggleState_Off:
                    return CheckboxState.NotChecked;
            }

            throw new Exception("ConvertUIAToggleStateToWelteRenCheckboxState expected a known UIA ToggleState");
        }

        /// <summary>
        /// An element without a cached toggle pattern gets None, the same result as an
        /// indeterminate toggle. The is-not test also covers a null pattern.
        /// </summary>
        private static ButtonToggleState GetButtonToggleState(Interop.UIAutomation.IUIAutomationElement element)
        {
            if (element == null)
                throw new Exception("GetButtonToggleState expected 'element' not to be null");

            if(element.GetCachedPattern(UIAConstants.UIAPatternID.Toggle) is not Interop.UIAutomation.IUIAutomationTogglePattern togglePattern)
                return ButtonToggleState.None;

            return ConvertUIAToggleStateToWelteRenButtonToggleState(togglePattern.CachedToggleState);
        }

        private static Button CreateButton(Interop.UIAutomation.IUIAutomationElement element)
        {
            if (element == null)
                throw new Exception("CreateButton expected 'element' not to be null");

            // IsLabelExplicitlyDefined is always false for buttons built here.
            return new Button
            {
                // Note that label is defined prior to getting the toggle state as some buttons can imply a label by declaring toggle support (setting ControlType Custom-> Button)
                ControlProperties = CreateControlProperties(element),
                Label = UIAElementUtilities.GetElementText(element, ContainerStatus.NoContainer, (int)UIAConstants.UIAInflateFlags.None),
                ToggleState = GetButtonToggleState(element),
                IsLabelExplicitlyDefined = false
            };
        }
        #endregion

        /// <summary>
        /// The cached IsEnabled and HasKeyboardFocus values are integer BOOLs. Zero IsEnabled means
        /// disabled, and any nonzero focus value means focused.
        /// </summary>
        private static CommonControlProperties CreateControlProperties(Interop.UIAutomation.IUIAutomationElement element)
        {
            if (element == null)
                throw new Exception("CreateControlProperties expected 'element' not to be null");

            return new CommonControlProperties
            {
                IsDisabled = element.CachedIsEnabled == 0,
                IsFocused = element.CachedHasKeyboardFocus != 0,
            };
        }

        /// <summary>
        /// Returns a Content node holding an empty Caret payload, which marks the cursor position
        /// between text runs.
        /// </summary>
        private static Content CreateCaret()
        {
            Any anyData = new Caret();
            return new Content()
            {
                Data = anyData,
            };
        }
        #region Checkbox
        /// <summary>
        /// The label comes from the element text helper. State is set only when a toggle pattern is
        /// cached, and stays at its default otherwise.
        /// </summary>
        private static Checkbox CreateCheckbox(Interop.UIAutomation.IUIAutomationElement element)
        {
            if (element == null)
                throw new Exception("CreateCheckbox expected 'element' not to be null");

            Checkbox checkbox = new()
            {
                ControlProperties = CreateControlProperties(element),
                Label = UIAElementUtilities.GetElementText(element, ContainerStatus.NoContainer, (int)UIAConstants.UIAInflateFlags.None),
            };

            if (element.GetCachedPattern(UIAConstants.UIAPatternID.Toggle) is not Interop.UIAutomation.IUIAutomationTogglePattern togglePattern)
                return checkbox; // No support for states (not ideal but acceptable)

            // Checkboxes can receive mixed as a valid result where toggle UIA pattern is the only control type which uses tri-state
            checkbox.State = ConvertUIAToggleStateToWelteRenCheckboxState(togglePattern.CachedToggleState);
            return checkbox;
        }
        #endregion
        #region Edit
        /// <summary>
        /// Builds the edit payload. The label is the cached Name instead of the computed element
        /// text that the other controls use.
        /// </summary>
        private static Edit CreateEdit(Interop.UIAutomation.IUIAutomationElement element)
        {
            if (element == null)
                throw new Exception("CreateEdit() expected 'element' not to be null");

            // CurrentIsPassword asks the provider at call time instead of reading the cache, so it
            // works even when IsPassword was not cached.
            bool isPasswordField = element.CurrentIsPassword != 0;

            return new Edit
            {
                ControlProperties = CreateControlProperties(element),
                Label = element.CachedName,
                Type = isPasswordField ? EditType.Password : EditType.Plaintext
            };
        }
        #endregion
        /// <summary>
        /// Builds position-in-set, set size and level from cached properties. It returns null when
        /// the element does not implement IUIAutomationElement7, so Set is null on radio buttons,
        /// tabs and list items from such elements.
        /// </summary>
        private static SetProperties CreateSetProperties(Interop.UIAutomation.IUIAutomationElement element)
        {
            if (element == null)
                throw new Exception("CreateSetProperties expected 'element' not to be null");

            if (element is not Interop.UIAutomation.IUIAutomationElement7 element7)
                return null;

            return new SetProperties
            {
                Position = element7.CachedPositionInSet,
                Size = element7.CachedSizeOfSet,
                Level = element7.CachedLevel,
            };
        }
        #region Link
        /// <summary>
        /// Builds the link payload. IsLabelFromAria comes from the CachedHasAriaLabel extension.
        /// </summary>
        private static Link CreateLink(Interop.UIAutomation.IUIAutomationElement element)
        {
            if (element == null)
                throw new Exception("CreateLink expected 'element' not to be null");

            Link link =new Link()
            {
                ControlProperties = CreateControlProperties(element),
                Label = UIAElementUtilities.GetElementText(element, ContainerStatus.NoContainer, (int)UIAConstants.UIAInflateFlags.None),
                IsLabelFromAria = element.CachedHasAriaLabel()
            };

            // We are only setting the URL during creation (not content refresh) so we will need the user to re-interact to update.
            if (element.GetCachedPropertyValue(UIA_PropertyIds.UIA_IsValuePatternAvailablePropertyId) is true)
                link.URL = UIAElementUtilities.GetElementValue(element);

            return link;
        }
        #endregion
        #region Radiobutton
        /// <summary>
        /// Has no null check of its own; a null element reaches CreateControlProperties, which
        /// throws. IsChecked comes from the element's selection state.
        /// </summary>
        private static RadioButton CreateRadioButton(Interop.UIAutomation.IUIAutomationElement element)
        {
            return new RadioButton
            {
                ControlProperties = CreateControlProperties(element),
                IsChecked = UIAElementUtilities.IsElementSelected(element),
                Set = CreateSetProperties(element),
                Label = UIAElementUtilities.GetElementText(element, ContainerStatus.NoContainer, (int)UIAConstants.UIAInflateFlags.None)
            };
        }
        #endregion
        /// <summary>
        /// Gives a node an integer ID by running CRC32 over the element's runtime ID string. Equal
        /// runtime IDs therefore always produce equal content IDs.
        /// </summary>
        private static int GetContentID(Interop.UIAutomation.IUIAutomationElement element)
        {
            if (element == null)
                throw new Exception("GetContentID expected 'element' not to be null");

            return Utilities.CRC32.Compute(element.GetRuntimeIDAsString());
        }
        #region Tab
        /// <summary>
        /// Builds the tab payload. IsSelected comes from the selection helper, and Set may be null
        /// as described in CreateSetProperties.
        /// </summary>
        private static Tab CreateTab(Interop.UIAutomation.IUIAutomationElement element)
        {
            if (element == null)
                throw new Exception("CreateTab expected 'element' not to be null");

            return new Tab
            {
                ControlProperties = CreateControlProperties(element),
                Set = CreateSetProperties(element),
                Label = UIAElementUtilities.GetElementText(element, ContainerStatus.NoContainer, (int)UIAConstants.UIAInflateFlags.None),
                IsSelected = UIAElementUtilities.IsElementSelected(element),
            };
        }
        #endregion

        #region Heading
        /// <summary>
        /// Reads the cached heading level and accepts only levels 1 through 9 inclusive. A null
        /// element, or a level outside that range such as HeadingLevel_None, gives false.
        /// </summary>
        private static bool IsHeading(Interop.UIAutomation.IUIAutomationElement element)
        {
            if (element == null)
                return false;

            UIAConstants.UIAHeadingLevel headingLevel = (UIAConstants.UIAHeadingLevel)element.GetCachedPropertyValue(UIA_PropertyIds.UIA_HeadingLevelPropertyId);

            if ((headingLevel >= UIAConstants.UIAHeadingLevel.HeadingLevel1) && (headingLevel <= UIAConstants.UIAHeadingLevel.HeadingLevel9)) 
                return true;

            return false;
        }

		/// <summary>
		/// Maps UIA heading levels to style types. Levels 1 to 5 map one to one, and 6 to 9 all
		/// become Heading6, so level 8 yields Heading6. None and unknown values become Generic.
		/// </summary>
		private static StyleType ConvertUIAHeadingLevelToAceHeadingLevel(UIAConstants.UIAHeadingLevel headingLevel)
        {
            switch (headingLevel)
            {
                case UIAConstants.UIAHeadingLevel.HeadingLevel1:
                    return StyleType.Heading1;
                case UIAConstants.UIAHeadingLevel.HeadingLevel2:
                    return StyleType.Heading2;
                case UIAConstants.UIAHeadingLevel.HeadingLevel3:
                    return StyleType.Heading3;
                case UIAConstants.UIAHeadingLevel.HeadingLevel4:
                    return StyleType.Heading4;
                case UIAConstants.UIAHeadingLevel.HeadingLevel5:
                    return StyleType.Heading5;
                case UIAConstants.UIAHeadingLevel.HeadingLevel6:
                case UIAConstants.UIAHeadingLevel.HeadingLevel7:
                case UIAConstants.UIAHeadingLevel.HeadingLevel8:
                case UIAConstants.UIAHeadingLevel.HeadingLevel9:
                    return StyleType.Heading6;
                case UIAConstants.UIAHeadingLevel.HeadingLevel_None:
                default:
                    return StyleType.Generic;
            }
        }

        /// <summary>
        /// Returns null unless IsHeading accepts the element. The heading level is then read again,
        /// and because IsHeading already limited it to 1 to 9, Type is always one of Heading1 to
        /// Heading6.
        /// </summary>
        private static Style CreateHeading(Interop.UIAutomation.IUIAutomationElement element)
        {
            if (element == null)
                return null;

            if (!IsHeading(element))
                return null;

            Style ret = new Style();
            var headingLevel = (UIAConstants.UIAHeadingLevel)element.GetCachedPropertyValue(UIA_PropertyIds.UIA_HeadingLevelPropertyId);

			ret.Type = ConvertUIAHeadingLevelToAceHeadingLevel(headingLevel);

            return ret;
        }
        #endregion
        #region Landmarks
        /// <summary>
        /// Turns a group element into a region payload by landmark type. Form, Main, Navigation and
        /// Search map directly. A Custom landmark is matched by an exact comparison of its
        /// localized landmark type against four fixed strings, and any other string gives null.
        /// </summary>
        private static dynamic CreateDataByLandmarkType(Interop.UIAutomation.IUIAutomationElement7 element)
        {
            if (element == null)
                return null;

            switch((UIAConstants.UIALandmarkType)element.CachedLandmarkType)
            {
                case UIAConstants.UIALandmarkType.Custom:
                    if (element.CachedLocalizedLandmarkType == "banner")
                        return CreateRegion(element, RegionType.Banner);
                    else if (element.CachedLocalizedLandmarkType == "content information")
                        return CreateRegion(element, RegionType.ContentInfo);
                    else if (element.CachedLocalizedLandmarkType == "complementary")
                        return CreateRegion(element, RegionType.Complementary);
                    else if (element.CachedLocalizedLandmarkType == "region")
                        return CreateRegion(element, RegionType.Region);
                    else
                        return null; // There are other types we're ignoring for the time being
                case UIAConstants.UIALandmarkType.Form:
                    return CreateRegion(element, RegionType.Form);
                case UIAConstants.UIALandmarkType.Main:
                    return CreateRegion(element, RegionType.Main);
                case UIAConstants.UIALandmarkType.Navigation:
                    return CreateRegion(element, RegionType.Navigation);
                case UIAConstants.UIALandmarkType.Search:
                    return CreateRegion(element, RegionType.Search);
                default: // intentional null
                    return null;
            }
        }

        /// <summary>
        /// Returns null unless IsLandmark accepts the element, even after a landmark type was
        /// matched. Otherwise it builds a region of the given type, labelled with the element text.
        /// </summary>
        private static Region CreateRegion(Interop.UIAutomation.IUIAutomationElement7 element, RegionType type)
        {
            if (element == null)
                throw new Exception("CreateRegion expected 'element' not to be null");

            if (!UIAElementUtilities.IsLandmark(element))
                return null;

            return new Region
            {
                Type = type,
                Label = UIAElementUtilities.GetElementText(element, ContainerStatus.NoContainer, (int)UIAConstants.UIAInflateFlags.None),
            };
        }
        #endregion
        #region List
        /// <summary>
        /// A list payload carries only the item count from GetListItemCount, with no label or
        /// control properties.
        /// </summary>
        private static List CreateList(Interop.UIAutomation.IUIAutomationElement element)
        {
            if (element == null)
                throw new Exception("CreateList expected 'element' not to be null");

            return new List
            {
                ItemCount = UIAElementUtilities.GetListItemCount(element)
            };
        }
        #endregion
        #region Listbox
        /// <summary>
        /// Builds a listbox payload from the common control properties and the element text as
        /// label.
        /// </summary>
        private static Listbox CreateListbox(Interop.UIAutomation.IUIAutomationElement element)
        {
            if (element == null)
                throw new Exception("CreateListBox expected 'element' not to be null");

            return new Listbox
            {
                ControlProperties = CreateControlProperties(element),
                Label = UIAElementUtilities.GetElementText(element, ContainerStatus.NoContainer, (int)UIAConstants.UIAInflateFlags.None),
            };
        }
        #endregion
        #region ListItem
        /// <summary>
        /// The label is the cached Name rather than the computed element text. Set may still carry
        /// position data from IUIAutomationElement7, and is null when the element lacks that
        /// interface.
        /// </summary>
        private static ListItem CreateListItem(Interop.UIAutomation.IUIAutomationElement element)
        {
            if (element == null)
                throw new Exception("CreateListItem expected 'element' not to be null");

            return new ListItem
            {
                // Note that we don't include anything else such
                //  as index position to support the add/remove case 
                Label = element.CachedName,
                Set = CreateSetProperties(element),
            };
        }
        #endregion
        #endregion
    }
}

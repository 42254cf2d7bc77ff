// Stands in for the rest of the closed UIAConstants library (the part 010_Edge/src/UIAConstants/UIAConstants.cs lacks):
// the UI Automation property, style and text attribute ids the providers use, with the values of Microsoft's
// UIAutomationClient.h, and the text inflate flags.
namespace UIAConstants;

internal enum UIAPropertyID
{
    BoundingRectangle = 30001,
    ProcessId = 30002,
    ControlType = 30003,
    LocalizedControlType = 30004,
    Name = 30005,
    HasKeyboardFocus = 30008,
    IsKeyboardFocusable = 30009,
    IsEnabled = 30010,
    AutomationId = 30011,
    ClassName = 30012,
    HelpText = 30013,
    ClickablePoint = 30014,
    IsControlElement = 30016,
    IsContentElement = 30017,
    IsPassword = 30019,
    NativeWindowHandle = 30020,
    IsOffscreen = 30022,
    Orientation = 30023,
    FrameworkId = 30024,
    IsRequiredForForm = 30025,
    IsGridItemPatternAvailable = 30029,
    IsInvokePatternAvailable = 30031,
    IsScrollItemPatternAvailable = 30035,
    IsSelectionItemPatternAvailable = 30036,
    IsSelectionPatternAvailable = 30037,
    IsTextPatternAvailable = 30040,
    IsTogglePatternAvailable = 30041,
    IsValuePatternAvailable = 30043,
    ValueValue = 30045,
    RangeValueValue = 30047,
    RangeValueMinimum = 30049,
    RangeValueMaximum = 30050,
    GridRowCount = 30062,
    GridColumnCount = 30063,
    GridItemRow = 30064,
    GridItemColumn = 30065,
    GridItemRowSpan = 30066,
    GridItemColumnSpan = 30067,
    GridItemContainingGrid = 30068,
    ExpandCollapseExpandCollapseState = 30070,
    SelectionItemIsSelected = 30079,
    TableItemRowHeaderItems = 30084,
    TableItemColumnHeaderItems = 30085,
    ToggleToggleState = 30086,
    AriaRole = 30101,
    AriaProperties = 30102,
    ProviderDescription = 30107,
    IsTextPattern2Available = 30119,
    IsTextChildPatternAvailable = 30136,
    IsTextEditPatternAvailable = 30149,
    PositionInSet = 30152,
    SizeOfSet = 30153,
    Level = 30154,
    LandmarkType = 30157,
    LocalizedLandmarkType = 30158,
    HeadingLevel = 30173
}

internal enum UIAStyleID
{
    Custom = 70000,
    Heading1 = 70001,
    Heading2 = 70002,
    Heading3 = 70003,
    Heading4 = 70004,
    Heading5 = 70005,
    Heading6 = 70006,
    Heading7 = 70007,
    Heading8 = 70008,
    Heading9 = 70009,
    Title = 70010,
    Subtitle = 70011,
    Normal = 70012,
    Emphasis = 70013,
    Quote = 70014,
    BulletedList = 70015,
    NumberedList = 70016
}

internal enum UIATextAttributeID
{
    Culture = 40004,
    FontName = 40005,
    FontSize = 40006,
    FontWeight = 40007,
    IsItalic = 40014,
    IsSubscript = 40016,
    IsSuperscript = 40017,
    StrikethroughStyle = 40026,
    UnderlineStyle = 40030,
    StyleId = 40034
}

internal enum UIAInflateFlags
{
    None = 0
}

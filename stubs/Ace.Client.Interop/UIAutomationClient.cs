// Stands in for the Windows UI Automation client type library (UIAutomationClient, LIBID 944DE083-8FB8-45CF-BCB7-C477ACB2F897,
// UIAutomationCore.dll) as a tlbimp-made interop assembly would give it; no registry serves one. The interfaces, enums and
// coclasses that 007 GenericUIA and 010 Edge call, each interface with its whole vtable in the order of Microsoft's
// UIAutomationClient.h (inherited members repeated with `new`), IIDs and CLSIDs from Microsoft's documentation.
// 010's partial decompiled copy (010_Edge/src/Interop/UIAutomation, NoPIA vtable gaps) is left out of the build for this one.
using System;
using System.Runtime.InteropServices;

namespace Interop.UIAutomation;

[ComImport, Guid("30CBE57D-D9D0-452A-AB13-7AC5AC4825EE"), CoClass(typeof(CUIAutomationClass))]
public interface CUIAutomation : IUIAutomation { }

/// <summary>
/// Declares no members, while the class in the library's interop assembly implements all of
/// IUIAutomation's methods; create the object as new CUIAutomation() and call through that
/// interface, and the COM object is queried for it.
/// </summary>
[ComImport, Guid("FF48DBA4-60EF-4201-AA87-54103EEF594E"), ClassInterface(ClassInterfaceType.None)]
public class CUIAutomationClass { }

[ComImport, Guid("34723AFF-0C9D-49D0-9896-7AB52DF8CD8A"), CoClass(typeof(CUIAutomation8Class))]
public interface CUIAutomation8 : IUIAutomation2 { }

/// <summary>
/// Declares no members, unlike the library's class, which implements IUIAutomation2; code must go
/// through the CUIAutomation8 or IUIAutomation2 interface to reach any method.
/// </summary>
[ComImport, Guid("E22AD333-B25F-460C-83D0-0581107395C9"), ClassInterface(ClassInterfaceType.None)]
public class CUIAutomation8Class { }

/// <summary>
/// Holds only three property id constants, whereas the library's UIA_PropertyIds has one for every
/// property id; any other id has to be written as a number or taken from
/// UIAConstants.UIAPropertyID.
/// </summary>
public static class UIA_PropertyIds
{
    public const int UIA_IsOffscreenPropertyId = 30022;
    public const int UIA_IsValuePatternAvailablePropertyId = 30043;
    public const int UIA_HeadingLevelPropertyId = 30173;
}

public enum TreeScope { TreeScope_None = 0, TreeScope_Element = 1, TreeScope_Children = 2, TreeScope_Descendants = 4, TreeScope_Subtree = 7, TreeScope_Parent = 8, TreeScope_Ancestors = 16 }
public enum TreeTraversalOptions { TreeTraversalOptions_Default = 0, TreeTraversalOptions_PostOrder = 1, TreeTraversalOptions_LastToFirstOrder = 2 }
public enum PropertyConditionFlags { PropertyConditionFlags_None = 0, PropertyConditionFlags_IgnoreCase = 1, PropertyConditionFlags_MatchSubstring = 2 }
public enum AutomationElementMode { AutomationElementMode_None = 0, AutomationElementMode_Full = 1 }
public enum StructureChangeType { StructureChangeType_ChildAdded, StructureChangeType_ChildRemoved, StructureChangeType_ChildrenInvalidated, StructureChangeType_ChildrenBulkAdded, StructureChangeType_ChildrenBulkRemoved, StructureChangeType_ChildrenReordered }
public enum OrientationType { OrientationType_None, OrientationType_Horizontal, OrientationType_Vertical }
public enum LiveSetting { Off, Polite, Assertive }
public enum ExpandCollapseState { ExpandCollapseState_Collapsed, ExpandCollapseState_Expanded, ExpandCollapseState_PartiallyExpanded, ExpandCollapseState_LeafNode }
public enum ToggleState { ToggleState_Off, ToggleState_On, ToggleState_Indeterminate }
public enum TextUnit { TextUnit_Character, TextUnit_Format, TextUnit_Word, TextUnit_Line, TextUnit_Paragraph, TextUnit_Page, TextUnit_Document }
public enum TextPatternRangeEndpoint { TextPatternRangeEndpoint_Start, TextPatternRangeEndpoint_End }
public enum SupportedTextSelection { SupportedTextSelection_None, SupportedTextSelection_Single, SupportedTextSelection_Multiple }

[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct tagPOINT { public int x; public int y; }

[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct tagRECT { public int left; public int top; public int right; public int bottom; }

[ComImport, Guid("30CBE57D-D9D0-452A-AB13-7AC5AC4825EE"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomation
{
    int CompareElements([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement el1, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement el2);
    int CompareRuntimeIds([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] int[] runtimeId1, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] int[] runtimeId2);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement GetRootElement();
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement ElementFromHandle([In] IntPtr hwnd);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement ElementFromPoint([In] tagPOINT pt);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement GetFocusedElement();
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement GetRootElementBuildCache([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement ElementFromHandleBuildCache([In] IntPtr hwnd, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement ElementFromPointBuildCache([In] tagPOINT pt, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement GetFocusedElementBuildCache([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationTreeWalker CreateTreeWalker([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition pCondition);
    IUIAutomationTreeWalker ControlViewWalker { [return: MarshalAs(UnmanagedType.Interface)] get; }
    IUIAutomationTreeWalker ContentViewWalker { [return: MarshalAs(UnmanagedType.Interface)] get; }
    IUIAutomationTreeWalker RawViewWalker { [return: MarshalAs(UnmanagedType.Interface)] get; }
    IUIAutomationCondition RawViewCondition { [return: MarshalAs(UnmanagedType.Interface)] get; }
    IUIAutomationCondition ControlViewCondition { [return: MarshalAs(UnmanagedType.Interface)] get; }
    IUIAutomationCondition ContentViewCondition { [return: MarshalAs(UnmanagedType.Interface)] get; }
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest CreateCacheRequest();
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition CreateTrueCondition();
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition CreateFalseCondition();
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition CreatePropertyCondition([In] int propertyId, [In, MarshalAs(UnmanagedType.Struct)] object value);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition CreatePropertyConditionEx([In] int propertyId, [In, MarshalAs(UnmanagedType.Struct)] object value, [In] PropertyConditionFlags flags);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition CreateAndCondition([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition condition1, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition condition2);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition CreateAndConditionFromArray([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UNKNOWN)] IUIAutomationCondition[] conditions);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition CreateAndConditionFromNativeArray([In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] IUIAutomationCondition[] conditions, [In] int conditionCount);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition CreateOrCondition([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition condition1, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition condition2);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition CreateOrConditionFromArray([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UNKNOWN)] IUIAutomationCondition[] conditions);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition CreateOrConditionFromNativeArray([In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] IUIAutomationCondition[] conditions, [In] int conditionCount);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition CreateNotCondition([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition condition);
    void AddAutomationEventHandler([In] int eventId, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element, [In] TreeScope scope, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationEventHandler handler);
    void RemoveAutomationEventHandler([In] int eventId, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationEventHandler handler);
    void AddPropertyChangedEventHandlerNativeArray([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element, [In] TreeScope scope, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationPropertyChangedEventHandler handler, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 5)] int[] propertyArray, [In] int propertyCount);
    void AddPropertyChangedEventHandler([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element, [In] TreeScope scope, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationPropertyChangedEventHandler handler, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] int[] propertyArray);
    void RemovePropertyChangedEventHandler([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationPropertyChangedEventHandler handler);
    void AddStructureChangedEventHandler([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element, [In] TreeScope scope, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationStructureChangedEventHandler handler);
    void RemoveStructureChangedEventHandler([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationStructureChangedEventHandler handler);
    void AddFocusChangedEventHandler([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationFocusChangedEventHandler handler);
    void RemoveFocusChangedEventHandler([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationFocusChangedEventHandler handler);
    void RemoveAllEventHandlers();
    [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] int[] IntNativeArrayToSafeArray([In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] int[] array, [In] int arrayCount);
    int IntSafeArrayToNativeArray([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] int[] intArray, out IntPtr array);
    [return: MarshalAs(UnmanagedType.Struct)] object RectToVariant([In] tagRECT rc);
    tagRECT VariantToRect([In, MarshalAs(UnmanagedType.Struct)] object var);
    int SafeArrayToRectNativeArray([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_R8)] double[] rects, out IntPtr rectArray);
    /// <summary>
    /// The factory argument and the result are typed as plain IUnknown objects, where the library's
    /// interop uses IUIAutomationProxyFactory and IUIAutomationProxyFactoryEntry, so callers get no
    /// typed access to either.
    /// </summary>
    [return: MarshalAs(UnmanagedType.IUnknown)] object CreateProxyFactoryEntry([In, MarshalAs(UnmanagedType.IUnknown)] object factory);
    /// <summary>
    /// Returned as a plain IUnknown object, not as the library's IUIAutomationProxyFactoryMapping.
    /// </summary>
    object ProxyFactoryMapping { [return: MarshalAs(UnmanagedType.IUnknown)] get; }
    [return: MarshalAs(UnmanagedType.BStr)] string GetPropertyProgrammaticName([In] int property);
    [return: MarshalAs(UnmanagedType.BStr)] string GetPatternProgrammaticName([In] int pattern);
    void PollForPotentialSupportedPatterns([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement pElement, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] out int[] patternIds, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] patternNames);
    void PollForPotentialSupportedProperties([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement pElement, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] out int[] propertyIds, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] propertyNames);
    int CheckNotSupported([In, MarshalAs(UnmanagedType.Struct)] object value);
    object ReservedNotSupportedValue { [return: MarshalAs(UnmanagedType.IUnknown)] get; }
    object ReservedMixedAttributeValue { [return: MarshalAs(UnmanagedType.IUnknown)] get; }
    /// <summary>
    /// The accessible object is passed as a plain IUnknown, where the library's interop types it as
    /// IAccessible.
    /// </summary>
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement ElementFromIAccessible([In, MarshalAs(UnmanagedType.IUnknown)] object accessible, [In] int childId);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement ElementFromIAccessibleBuildCache([In, MarshalAs(UnmanagedType.IUnknown)] object accessible, [In] int childId, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);
}

[ComImport, Guid("34723AFF-0C9D-49D0-9896-7AB52DF8CD8A"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomation2 : IUIAutomation
{
    new int CompareElements([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement el1, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement el2);
    new int CompareRuntimeIds([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] int[] runtimeId1, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] int[] runtimeId2);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationElement GetRootElement();
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationElement ElementFromHandle([In] IntPtr hwnd);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationElement ElementFromPoint([In] tagPOINT pt);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationElement GetFocusedElement();
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationElement GetRootElementBuildCache([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationElement ElementFromHandleBuildCache([In] IntPtr hwnd, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationElement ElementFromPointBuildCache([In] tagPOINT pt, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationElement GetFocusedElementBuildCache([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationTreeWalker CreateTreeWalker([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition pCondition);
    new IUIAutomationTreeWalker ControlViewWalker { [return: MarshalAs(UnmanagedType.Interface)] get; }
    new IUIAutomationTreeWalker ContentViewWalker { [return: MarshalAs(UnmanagedType.Interface)] get; }
    new IUIAutomationTreeWalker RawViewWalker { [return: MarshalAs(UnmanagedType.Interface)] get; }
    new IUIAutomationCondition RawViewCondition { [return: MarshalAs(UnmanagedType.Interface)] get; }
    new IUIAutomationCondition ControlViewCondition { [return: MarshalAs(UnmanagedType.Interface)] get; }
    new IUIAutomationCondition ContentViewCondition { [return: MarshalAs(UnmanagedType.Interface)] get; }
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationCacheRequest CreateCacheRequest();
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationCondition CreateTrueCondition();
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationCondition CreateFalseCondition();
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationCondition CreatePropertyCondition([In] int propertyId, [In, MarshalAs(UnmanagedType.Struct)] object value);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationCondition CreatePropertyConditionEx([In] int propertyId, [In, MarshalAs(UnmanagedType.Struct)] object value, [In] PropertyConditionFlags flags);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationCondition CreateAndCondition([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition condition1, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition condition2);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationCondition CreateAndConditionFromArray([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UNKNOWN)] IUIAutomationCondition[] conditions);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationCondition CreateAndConditionFromNativeArray([In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] IUIAutomationCondition[] conditions, [In] int conditionCount);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationCondition CreateOrCondition([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition condition1, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition condition2);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationCondition CreateOrConditionFromArray([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UNKNOWN)] IUIAutomationCondition[] conditions);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationCondition CreateOrConditionFromNativeArray([In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] IUIAutomationCondition[] conditions, [In] int conditionCount);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationCondition CreateNotCondition([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition condition);
    new void AddAutomationEventHandler([In] int eventId, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element, [In] TreeScope scope, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationEventHandler handler);
    new void RemoveAutomationEventHandler([In] int eventId, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationEventHandler handler);
    new void AddPropertyChangedEventHandlerNativeArray([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element, [In] TreeScope scope, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationPropertyChangedEventHandler handler, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 5)] int[] propertyArray, [In] int propertyCount);
    new void AddPropertyChangedEventHandler([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element, [In] TreeScope scope, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationPropertyChangedEventHandler handler, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] int[] propertyArray);
    new void RemovePropertyChangedEventHandler([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationPropertyChangedEventHandler handler);
    new void AddStructureChangedEventHandler([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element, [In] TreeScope scope, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationStructureChangedEventHandler handler);
    new void RemoveStructureChangedEventHandler([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationStructureChangedEventHandler handler);
    new void AddFocusChangedEventHandler([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationFocusChangedEventHandler handler);
    new void RemoveFocusChangedEventHandler([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationFocusChangedEventHandler handler);
    new void RemoveAllEventHandlers();
    [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] new int[] IntNativeArrayToSafeArray([In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] int[] array, [In] int arrayCount);
    new int IntSafeArrayToNativeArray([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] int[] intArray, out IntPtr array);
    [return: MarshalAs(UnmanagedType.Struct)] new object RectToVariant([In] tagRECT rc);
    new tagRECT VariantToRect([In, MarshalAs(UnmanagedType.Struct)] object var);
    new int SafeArrayToRectNativeArray([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_R8)] double[] rects, out IntPtr rectArray);
    [return: MarshalAs(UnmanagedType.IUnknown)] new object CreateProxyFactoryEntry([In, MarshalAs(UnmanagedType.IUnknown)] object factory);
    new object ProxyFactoryMapping { [return: MarshalAs(UnmanagedType.IUnknown)] get; }
    [return: MarshalAs(UnmanagedType.BStr)] new string GetPropertyProgrammaticName([In] int property);
    [return: MarshalAs(UnmanagedType.BStr)] new string GetPatternProgrammaticName([In] int pattern);
    new void PollForPotentialSupportedPatterns([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement pElement, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] out int[] patternIds, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] patternNames);
    new void PollForPotentialSupportedProperties([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement pElement, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] out int[] propertyIds, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] propertyNames);
    new int CheckNotSupported([In, MarshalAs(UnmanagedType.Struct)] object value);
    new object ReservedNotSupportedValue { [return: MarshalAs(UnmanagedType.IUnknown)] get; }
    new object ReservedMixedAttributeValue { [return: MarshalAs(UnmanagedType.IUnknown)] get; }
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationElement ElementFromIAccessible([In, MarshalAs(UnmanagedType.IUnknown)] object accessible, [In] int childId);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationElement ElementFromIAccessibleBuildCache([In, MarshalAs(UnmanagedType.IUnknown)] object accessible, [In] int childId, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);
    int AutoSetFocus { get; set; }
    uint ConnectionTimeout { get; set; }
    uint TransactionTimeout { get; set; }
}

[ComImport, Guid("352FFBA8-0973-437C-A61F-F64CAFD81DF9"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationCondition
{
}

[ComImport, Guid("B32A92B5-BC25-4078-9C08-D7EE95C48E03"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationCacheRequest
{
    void AddProperty([In] int propertyId);
    void AddPattern([In] int patternId);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest Clone();
    TreeScope TreeScope { get; set; }
    IUIAutomationCondition TreeFilter { get; [param: MarshalAs(UnmanagedType.Interface)] set; }
    AutomationElementMode AutomationElementMode { get; set; }
}

[ComImport, Guid("4042C624-389C-4AFC-A630-9DF854A541FC"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationTreeWalker
{
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement GetParentElement([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement GetFirstChildElement([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement GetLastChildElement([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement GetNextSiblingElement([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement GetPreviousSiblingElement([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement NormalizeElement([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement GetParentElementBuildCache([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement GetFirstChildElementBuildCache([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement GetLastChildElementBuildCache([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement GetNextSiblingElementBuildCache([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement GetPreviousSiblingElementBuildCache([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement NormalizeElementBuildCache([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);
    IUIAutomationCondition Condition { [return: MarshalAs(UnmanagedType.Interface)] get; }
}

[ComImport, Guid("14314595-B4BC-4055-95F2-58F2E42C9855"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationElementArray
{
    int Length { get; }
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement GetElement([In] int index);
}

[ComImport, Guid("D22108AA-8AC5-49A5-837B-37BBB3D7591E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationElement
{
    void SetFocus();
    [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] int[] GetRuntimeId();
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement FindFirst([In] TreeScope scope, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition condition);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElementArray FindAll([In] TreeScope scope, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition condition);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement FindFirstBuildCache([In] TreeScope scope, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition condition, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElementArray FindAllBuildCache([In] TreeScope scope, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition condition, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement BuildUpdatedCache([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);
    [return: MarshalAs(UnmanagedType.Struct)] object GetCurrentPropertyValue([In] int propertyId);
    [return: MarshalAs(UnmanagedType.Struct)] object GetCurrentPropertyValueEx([In] int propertyId, [In] int ignoreDefaultValue);
    [return: MarshalAs(UnmanagedType.Struct)] object GetCachedPropertyValue([In] int propertyId);
    [return: MarshalAs(UnmanagedType.Struct)] object GetCachedPropertyValueEx([In] int propertyId, [In] int ignoreDefaultValue);
    IntPtr GetCurrentPatternAs([In] int patternId, [In] ref Guid riid);
    IntPtr GetCachedPatternAs([In] int patternId, [In] ref Guid riid);
    [return: MarshalAs(UnmanagedType.IUnknown)] object GetCurrentPattern([In] int patternId);
    [return: MarshalAs(UnmanagedType.IUnknown)] object GetCachedPattern([In] int patternId);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement GetCachedParent();
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElementArray GetCachedChildren();
    int CurrentProcessId { get; }
    int CurrentControlType { get; }
    string CurrentLocalizedControlType { [return: MarshalAs(UnmanagedType.BStr)] get; }
    string CurrentName { [return: MarshalAs(UnmanagedType.BStr)] get; }
    string CurrentAcceleratorKey { [return: MarshalAs(UnmanagedType.BStr)] get; }
    string CurrentAccessKey { [return: MarshalAs(UnmanagedType.BStr)] get; }
    int CurrentHasKeyboardFocus { get; }
    int CurrentIsKeyboardFocusable { get; }
    int CurrentIsEnabled { get; }
    string CurrentAutomationId { [return: MarshalAs(UnmanagedType.BStr)] get; }
    string CurrentClassName { [return: MarshalAs(UnmanagedType.BStr)] get; }
    string CurrentHelpText { [return: MarshalAs(UnmanagedType.BStr)] get; }
    int CurrentCulture { get; }
    int CurrentIsControlElement { get; }
    int CurrentIsContentElement { get; }
    int CurrentIsPassword { get; }
    IntPtr CurrentNativeWindowHandle { get; }
    string CurrentItemType { [return: MarshalAs(UnmanagedType.BStr)] get; }
    int CurrentIsOffscreen { get; }
    OrientationType CurrentOrientation { get; }
    string CurrentFrameworkId { [return: MarshalAs(UnmanagedType.BStr)] get; }
    int CurrentIsRequiredForForm { get; }
    string CurrentItemStatus { [return: MarshalAs(UnmanagedType.BStr)] get; }
    tagRECT CurrentBoundingRectangle { get; }
    IUIAutomationElement CurrentLabeledBy { [return: MarshalAs(UnmanagedType.Interface)] get; }
    string CurrentAriaRole { [return: MarshalAs(UnmanagedType.BStr)] get; }
    string CurrentAriaProperties { [return: MarshalAs(UnmanagedType.BStr)] get; }
    int CurrentIsDataValidForForm { get; }
    IUIAutomationElementArray CurrentControllerFor { [return: MarshalAs(UnmanagedType.Interface)] get; }
    IUIAutomationElementArray CurrentDescribedBy { [return: MarshalAs(UnmanagedType.Interface)] get; }
    IUIAutomationElementArray CurrentFlowsTo { [return: MarshalAs(UnmanagedType.Interface)] get; }
    string CurrentProviderDescription { [return: MarshalAs(UnmanagedType.BStr)] get; }
    int CachedProcessId { get; }
    int CachedControlType { get; }
    string CachedLocalizedControlType { [return: MarshalAs(UnmanagedType.BStr)] get; }
    string CachedName { [return: MarshalAs(UnmanagedType.BStr)] get; }
    string CachedAcceleratorKey { [return: MarshalAs(UnmanagedType.BStr)] get; }
    string CachedAccessKey { [return: MarshalAs(UnmanagedType.BStr)] get; }
    int CachedHasKeyboardFocus { get; }
    int CachedIsKeyboardFocusable { get; }
    int CachedIsEnabled { get; }
    string CachedAutomationId { [return: MarshalAs(UnmanagedType.BStr)] get; }
    string CachedClassName { [return: MarshalAs(UnmanagedType.BStr)] get; }
    string CachedHelpText { [return: MarshalAs(UnmanagedType.BStr)] get; }
    int CachedCulture { get; }
    int CachedIsControlElement { get; }
    int CachedIsContentElement { get; }
    int CachedIsPassword { get; }
    IntPtr CachedNativeWindowHandle { get; }
    string CachedItemType { [return: MarshalAs(UnmanagedType.BStr)] get; }
    int CachedIsOffscreen { get; }
    OrientationType CachedOrientation { get; }
    string CachedFrameworkId { [return: MarshalAs(UnmanagedType.BStr)] get; }
    int CachedIsRequiredForForm { get; }
    string CachedItemStatus { [return: MarshalAs(UnmanagedType.BStr)] get; }
    tagRECT CachedBoundingRectangle { get; }
    IUIAutomationElement CachedLabeledBy { [return: MarshalAs(UnmanagedType.Interface)] get; }
    string CachedAriaRole { [return: MarshalAs(UnmanagedType.BStr)] get; }
    string CachedAriaProperties { [return: MarshalAs(UnmanagedType.BStr)] get; }
    int CachedIsDataValidForForm { get; }
    IUIAutomationElementArray CachedControllerFor { [return: MarshalAs(UnmanagedType.Interface)] get; }
    IUIAutomationElementArray CachedDescribedBy { [return: MarshalAs(UnmanagedType.Interface)] get; }
    IUIAutomationElementArray CachedFlowsTo { [return: MarshalAs(UnmanagedType.Interface)] get; }
    string CachedProviderDescription { [return: MarshalAs(UnmanagedType.BStr)] get; }
    int GetClickablePoint(out tagPOINT clickable);
}

/// <summary>
/// Extends IUIAutomationElement directly, while in the library IUIAutomationElement3 extends
/// IUIAutomationElement2. The six members that IUIAutomationElement2 adds
/// (OptimizeForVisualContent, LiveSetting and FlowsFrom, each as Current and Cached) are declared
/// in line after GetClickablePoint. This keeps the vtable slots where the library has them, but no
/// IUIAutomationElement2 type exists here to cast to.
/// </summary>
[ComImport, Guid("8471DF34-AEE0-4A01-A7DE-7DB9AF12C296"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationElement3 : IUIAutomationElement
{
    new void SetFocus();
    [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] new int[] GetRuntimeId();
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationElement FindFirst([In] TreeScope scope, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition condition);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationElementArray FindAll([In] TreeScope scope, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition condition);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationElement FindFirstBuildCache([In] TreeScope scope, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition condition, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationElementArray FindAllBuildCache([In] TreeScope scope, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition condition, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationElement BuildUpdatedCache([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);
    [return: MarshalAs(UnmanagedType.Struct)] new object GetCurrentPropertyValue([In] int propertyId);
    [return: MarshalAs(UnmanagedType.Struct)] new object GetCurrentPropertyValueEx([In] int propertyId, [In] int ignoreDefaultValue);
    [return: MarshalAs(UnmanagedType.Struct)] new object GetCachedPropertyValue([In] int propertyId);
    [return: MarshalAs(UnmanagedType.Struct)] new object GetCachedPropertyValueEx([In] int propertyId, [In] int ignoreDefaultValue);
    new IntPtr GetCurrentPatternAs([In] int patternId, [In] ref Guid riid);
    new IntPtr GetCachedPatternAs([In] int patternId, [In] ref Guid riid);
    [return: MarshalAs(UnmanagedType.IUnknown)] new object GetCurrentPattern([In] int patternId);
    [return: MarshalAs(UnmanagedType.IUnknown)] new object GetCachedPattern([In] int patternId);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationElement GetCachedParent();
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationElementArray GetCachedChildren();
    new int CurrentProcessId { get; }
    new int CurrentControlType { get; }
    new string CurrentLocalizedControlType { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new string CurrentName { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new string CurrentAcceleratorKey { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new string CurrentAccessKey { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new int CurrentHasKeyboardFocus { get; }
    new int CurrentIsKeyboardFocusable { get; }
    new int CurrentIsEnabled { get; }
    new string CurrentAutomationId { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new string CurrentClassName { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new string CurrentHelpText { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new int CurrentCulture { get; }
    new int CurrentIsControlElement { get; }
    new int CurrentIsContentElement { get; }
    new int CurrentIsPassword { get; }
    new IntPtr CurrentNativeWindowHandle { get; }
    new string CurrentItemType { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new int CurrentIsOffscreen { get; }
    new OrientationType CurrentOrientation { get; }
    new string CurrentFrameworkId { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new int CurrentIsRequiredForForm { get; }
    new string CurrentItemStatus { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new tagRECT CurrentBoundingRectangle { get; }
    new IUIAutomationElement CurrentLabeledBy { [return: MarshalAs(UnmanagedType.Interface)] get; }
    new string CurrentAriaRole { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new string CurrentAriaProperties { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new int CurrentIsDataValidForForm { get; }
    new IUIAutomationElementArray CurrentControllerFor { [return: MarshalAs(UnmanagedType.Interface)] get; }
    new IUIAutomationElementArray CurrentDescribedBy { [return: MarshalAs(UnmanagedType.Interface)] get; }
    new IUIAutomationElementArray CurrentFlowsTo { [return: MarshalAs(UnmanagedType.Interface)] get; }
    new string CurrentProviderDescription { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new int CachedProcessId { get; }
    new int CachedControlType { get; }
    new string CachedLocalizedControlType { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new string CachedName { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new string CachedAcceleratorKey { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new string CachedAccessKey { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new int CachedHasKeyboardFocus { get; }
    new int CachedIsKeyboardFocusable { get; }
    new int CachedIsEnabled { get; }
    new string CachedAutomationId { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new string CachedClassName { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new string CachedHelpText { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new int CachedCulture { get; }
    new int CachedIsControlElement { get; }
    new int CachedIsContentElement { get; }
    new int CachedIsPassword { get; }
    new IntPtr CachedNativeWindowHandle { get; }
    new string CachedItemType { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new int CachedIsOffscreen { get; }
    new OrientationType CachedOrientation { get; }
    new string CachedFrameworkId { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new int CachedIsRequiredForForm { get; }
    new string CachedItemStatus { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new tagRECT CachedBoundingRectangle { get; }
    new IUIAutomationElement CachedLabeledBy { [return: MarshalAs(UnmanagedType.Interface)] get; }
    new string CachedAriaRole { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new string CachedAriaProperties { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new int CachedIsDataValidForForm { get; }
    new IUIAutomationElementArray CachedControllerFor { [return: MarshalAs(UnmanagedType.Interface)] get; }
    new IUIAutomationElementArray CachedDescribedBy { [return: MarshalAs(UnmanagedType.Interface)] get; }
    new IUIAutomationElementArray CachedFlowsTo { [return: MarshalAs(UnmanagedType.Interface)] get; }
    new string CachedProviderDescription { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new int GetClickablePoint(out tagPOINT clickable);
    int CurrentOptimizeForVisualContent { get; }
    int CachedOptimizeForVisualContent { get; }
    LiveSetting CurrentLiveSetting { get; }
    LiveSetting CachedLiveSetting { get; }
    IUIAutomationElementArray CurrentFlowsFrom { [return: MarshalAs(UnmanagedType.Interface)] get; }
    IUIAutomationElementArray CachedFlowsFrom { [return: MarshalAs(UnmanagedType.Interface)] get; }
    void ShowContextMenu();
    int CurrentIsPeripheral { get; }
    int CachedIsPeripheral { get; }
}

/// <summary>
/// Extends IUIAutomationElement directly. In the library, IUIAutomationElement7 extends
/// IUIAutomationElement6, and each version from 2 up extends the one before it. The members those
/// versions add are declared in line in the library's order, so the slots line up. An
/// IUIAutomationElement7 is therefore not statically an IUIAutomationElement3 here, and getting one
/// needs an explicit cast, which queries the COM object.
/// </summary>
[ComImport, Guid("204E8572-CFC3-4C11-B0C8-7DA7420750B7"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationElement7 : IUIAutomationElement
{
    new void SetFocus();
    [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] new int[] GetRuntimeId();
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationElement FindFirst([In] TreeScope scope, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition condition);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationElementArray FindAll([In] TreeScope scope, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition condition);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationElement FindFirstBuildCache([In] TreeScope scope, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition condition, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationElementArray FindAllBuildCache([In] TreeScope scope, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition condition, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationElement BuildUpdatedCache([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);
    [return: MarshalAs(UnmanagedType.Struct)] new object GetCurrentPropertyValue([In] int propertyId);
    [return: MarshalAs(UnmanagedType.Struct)] new object GetCurrentPropertyValueEx([In] int propertyId, [In] int ignoreDefaultValue);
    [return: MarshalAs(UnmanagedType.Struct)] new object GetCachedPropertyValue([In] int propertyId);
    [return: MarshalAs(UnmanagedType.Struct)] new object GetCachedPropertyValueEx([In] int propertyId, [In] int ignoreDefaultValue);
    new IntPtr GetCurrentPatternAs([In] int patternId, [In] ref Guid riid);
    new IntPtr GetCachedPatternAs([In] int patternId, [In] ref Guid riid);
    [return: MarshalAs(UnmanagedType.IUnknown)] new object GetCurrentPattern([In] int patternId);
    [return: MarshalAs(UnmanagedType.IUnknown)] new object GetCachedPattern([In] int patternId);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationElement GetCachedParent();
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationElementArray GetCachedChildren();
    new int CurrentProcessId { get; }
    new int CurrentControlType { get; }
    new string CurrentLocalizedControlType { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new string CurrentName { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new string CurrentAcceleratorKey { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new string CurrentAccessKey { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new int CurrentHasKeyboardFocus { get; }
    new int CurrentIsKeyboardFocusable { get; }
    new int CurrentIsEnabled { get; }
    new string CurrentAutomationId { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new string CurrentClassName { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new string CurrentHelpText { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new int CurrentCulture { get; }
    new int CurrentIsControlElement { get; }
    new int CurrentIsContentElement { get; }
    new int CurrentIsPassword { get; }
    new IntPtr CurrentNativeWindowHandle { get; }
    new string CurrentItemType { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new int CurrentIsOffscreen { get; }
    new OrientationType CurrentOrientation { get; }
    new string CurrentFrameworkId { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new int CurrentIsRequiredForForm { get; }
    new string CurrentItemStatus { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new tagRECT CurrentBoundingRectangle { get; }
    new IUIAutomationElement CurrentLabeledBy { [return: MarshalAs(UnmanagedType.Interface)] get; }
    new string CurrentAriaRole { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new string CurrentAriaProperties { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new int CurrentIsDataValidForForm { get; }
    new IUIAutomationElementArray CurrentControllerFor { [return: MarshalAs(UnmanagedType.Interface)] get; }
    new IUIAutomationElementArray CurrentDescribedBy { [return: MarshalAs(UnmanagedType.Interface)] get; }
    new IUIAutomationElementArray CurrentFlowsTo { [return: MarshalAs(UnmanagedType.Interface)] get; }
    new string CurrentProviderDescription { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new int CachedProcessId { get; }
    new int CachedControlType { get; }
    new string CachedLocalizedControlType { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new string CachedName { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new string CachedAcceleratorKey { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new string CachedAccessKey { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new int CachedHasKeyboardFocus { get; }
    new int CachedIsKeyboardFocusable { get; }
    new int CachedIsEnabled { get; }
    new string CachedAutomationId { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new string CachedClassName { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new string CachedHelpText { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new int CachedCulture { get; }
    new int CachedIsControlElement { get; }
    new int CachedIsContentElement { get; }
    new int CachedIsPassword { get; }
    new IntPtr CachedNativeWindowHandle { get; }
    new string CachedItemType { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new int CachedIsOffscreen { get; }
    new OrientationType CachedOrientation { get; }
    new string CachedFrameworkId { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new int CachedIsRequiredForForm { get; }
    new string CachedItemStatus { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new tagRECT CachedBoundingRectangle { get; }
    new IUIAutomationElement CachedLabeledBy { [return: MarshalAs(UnmanagedType.Interface)] get; }
    new string CachedAriaRole { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new string CachedAriaProperties { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new int CachedIsDataValidForForm { get; }
    new IUIAutomationElementArray CachedControllerFor { [return: MarshalAs(UnmanagedType.Interface)] get; }
    new IUIAutomationElementArray CachedDescribedBy { [return: MarshalAs(UnmanagedType.Interface)] get; }
    new IUIAutomationElementArray CachedFlowsTo { [return: MarshalAs(UnmanagedType.Interface)] get; }
    new string CachedProviderDescription { [return: MarshalAs(UnmanagedType.BStr)] get; }
    new int GetClickablePoint(out tagPOINT clickable);
    int CurrentOptimizeForVisualContent { get; }
    int CachedOptimizeForVisualContent { get; }
    LiveSetting CurrentLiveSetting { get; }
    LiveSetting CachedLiveSetting { get; }
    IUIAutomationElementArray CurrentFlowsFrom { [return: MarshalAs(UnmanagedType.Interface)] get; }
    IUIAutomationElementArray CachedFlowsFrom { [return: MarshalAs(UnmanagedType.Interface)] get; }
    void ShowContextMenu();
    int CurrentIsPeripheral { get; }
    int CachedIsPeripheral { get; }
    /// <summary>
    /// Members from here to CachedAnnotationObjects belong to IUIAutomationElement4 in the library,
    /// the next four to IUIAutomationElement5 and the two FullDescription properties to
    /// IUIAutomationElement6; none of those interfaces is declared here.
    /// </summary>
    int CurrentPositionInSet { get; }
    int CurrentSizeOfSet { get; }
    int CurrentLevel { get; }
    int[] CurrentAnnotationTypes { [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] get; }
    IUIAutomationElementArray CurrentAnnotationObjects { [return: MarshalAs(UnmanagedType.Interface)] get; }
    int CachedPositionInSet { get; }
    int CachedSizeOfSet { get; }
    int CachedLevel { get; }
    int[] CachedAnnotationTypes { [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] get; }
    IUIAutomationElementArray CachedAnnotationObjects { [return: MarshalAs(UnmanagedType.Interface)] get; }
    int CurrentLandmarkType { get; }
    string CurrentLocalizedLandmarkType { [return: MarshalAs(UnmanagedType.BStr)] get; }
    int CachedLandmarkType { get; }
    string CachedLocalizedLandmarkType { [return: MarshalAs(UnmanagedType.BStr)] get; }
    string CurrentFullDescription { [return: MarshalAs(UnmanagedType.BStr)] get; }
    string CachedFullDescription { [return: MarshalAs(UnmanagedType.BStr)] get; }
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement FindFirstWithOptions([In] TreeScope scope, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition condition, [In] TreeTraversalOptions traversalOptions, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement root);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElementArray FindAllWithOptions([In] TreeScope scope, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition condition, [In] TreeTraversalOptions traversalOptions, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement root);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement FindFirstWithOptionsBuildCache([In] TreeScope scope, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition condition, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest, [In] TreeTraversalOptions traversalOptions, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement root);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElementArray FindAllWithOptionsBuildCache([In] TreeScope scope, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition condition, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest, [In] TreeTraversalOptions traversalOptions, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement root);
    [return: MarshalAs(UnmanagedType.Struct)] object GetCurrentMetadataValue([In] int targetId, [In] int metadataId);
}

[ComImport, Guid("A543CC6A-F4AE-494B-8239-C814481187A8"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationTextRange
{
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationTextRange Clone();
    int Compare([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationTextRange range);
    int CompareEndpoints([In] TextPatternRangeEndpoint srcEndPoint, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationTextRange range, [In] TextPatternRangeEndpoint targetEndPoint);
    void ExpandToEnclosingUnit([In] TextUnit TextUnit);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationTextRange FindAttribute([In] int attr, [In, MarshalAs(UnmanagedType.Struct)] object val, [In] int backward);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationTextRange FindText([In, MarshalAs(UnmanagedType.BStr)] string text, [In] int backward, [In] int ignoreCase);
    [return: MarshalAs(UnmanagedType.Struct)] object GetAttributeValue([In] int attr);
    [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_R8)] double[] GetBoundingRectangles();
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement GetEnclosingElement();
    [return: MarshalAs(UnmanagedType.BStr)] string GetText([In] int maxLength);
    int Move([In] TextUnit unit, [In] int count);
    int MoveEndpointByUnit([In] TextPatternRangeEndpoint endpoint, [In] TextUnit unit, [In] int count);
    void MoveEndpointByRange([In] TextPatternRangeEndpoint srcEndPoint, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationTextRange range, [In] TextPatternRangeEndpoint targetEndPoint);
    void Select();
    void AddToSelection();
    void RemoveFromSelection();
    void ScrollIntoView([In] int alignToTop);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElementArray GetChildren();
}

[ComImport, Guid("BB9B40E0-5E04-46BD-9BE0-4B601B9AFAD4"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationTextRange2 : IUIAutomationTextRange
{
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationTextRange Clone();
    new int Compare([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationTextRange range);
    new int CompareEndpoints([In] TextPatternRangeEndpoint srcEndPoint, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationTextRange range, [In] TextPatternRangeEndpoint targetEndPoint);
    new void ExpandToEnclosingUnit([In] TextUnit TextUnit);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationTextRange FindAttribute([In] int attr, [In, MarshalAs(UnmanagedType.Struct)] object val, [In] int backward);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationTextRange FindText([In, MarshalAs(UnmanagedType.BStr)] string text, [In] int backward, [In] int ignoreCase);
    [return: MarshalAs(UnmanagedType.Struct)] new object GetAttributeValue([In] int attr);
    [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_R8)] new double[] GetBoundingRectangles();
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationElement GetEnclosingElement();
    [return: MarshalAs(UnmanagedType.BStr)] new string GetText([In] int maxLength);
    new int Move([In] TextUnit unit, [In] int count);
    new int MoveEndpointByUnit([In] TextPatternRangeEndpoint endpoint, [In] TextUnit unit, [In] int count);
    new void MoveEndpointByRange([In] TextPatternRangeEndpoint srcEndPoint, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationTextRange range, [In] TextPatternRangeEndpoint targetEndPoint);
    new void Select();
    new void AddToSelection();
    new void RemoveFromSelection();
    new void ScrollIntoView([In] int alignToTop);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationElementArray GetChildren();
    void ShowContextMenu();
}

[ComImport, Guid("6A315D69-5512-4C2E-85F0-53FCE6DD4BC2"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationTextRange3 : IUIAutomationTextRange2
{
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationTextRange Clone();
    new int Compare([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationTextRange range);
    new int CompareEndpoints([In] TextPatternRangeEndpoint srcEndPoint, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationTextRange range, [In] TextPatternRangeEndpoint targetEndPoint);
    new void ExpandToEnclosingUnit([In] TextUnit TextUnit);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationTextRange FindAttribute([In] int attr, [In, MarshalAs(UnmanagedType.Struct)] object val, [In] int backward);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationTextRange FindText([In, MarshalAs(UnmanagedType.BStr)] string text, [In] int backward, [In] int ignoreCase);
    [return: MarshalAs(UnmanagedType.Struct)] new object GetAttributeValue([In] int attr);
    [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_R8)] new double[] GetBoundingRectangles();
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationElement GetEnclosingElement();
    [return: MarshalAs(UnmanagedType.BStr)] new string GetText([In] int maxLength);
    new int Move([In] TextUnit unit, [In] int count);
    new int MoveEndpointByUnit([In] TextPatternRangeEndpoint endpoint, [In] TextUnit unit, [In] int count);
    new void MoveEndpointByRange([In] TextPatternRangeEndpoint srcEndPoint, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationTextRange range, [In] TextPatternRangeEndpoint targetEndPoint);
    new void Select();
    new void AddToSelection();
    new void RemoveFromSelection();
    new void ScrollIntoView([In] int alignToTop);
    [return: MarshalAs(UnmanagedType.Interface)] new IUIAutomationElementArray GetChildren();
    new void ShowContextMenu();
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement GetEnclosingElementBuildCache([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElementArray GetChildrenBuildCache([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);
    [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] object[] GetAttributeValues([In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] int[] attributeIds, [In] int attributeIdCount);
}

[ComImport, Guid("CE4AE76A-E717-4C98-81EA-47371D028EB6"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationTextRangeArray
{
    int Length { get; }
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationTextRange GetElement([In] int index);
}

[ComImport, Guid("32EBA289-3583-42C9-9C59-3B6D9A1E9B6A"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationTextPattern
{
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationTextRange RangeFromPoint([In] tagPOINT pt);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationTextRange RangeFromChild([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement child);
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationTextRangeArray GetSelection();
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationTextRangeArray GetVisibleRanges();
    IUIAutomationTextRange DocumentRange { [return: MarshalAs(UnmanagedType.Interface)] get; }
    SupportedTextSelection SupportedTextSelection { get; }
}

[ComImport, Guid("6552B038-AE05-40C8-ABFD-AA08352AAB86"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationTextChildPattern
{
    IUIAutomationElement TextContainer { [return: MarshalAs(UnmanagedType.Interface)] get; }
    IUIAutomationTextRange TextRange { [return: MarshalAs(UnmanagedType.Interface)] get; }
}

[ComImport, Guid("619BE086-1F4E-4EE4-BAFA-210128738730"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationExpandCollapsePattern
{
    void Expand();
    void Collapse();
    ExpandCollapseState CurrentExpandCollapseState { get; }
    ExpandCollapseState CachedExpandCollapseState { get; }
}

[ComImport, Guid("414C3CDC-856B-4F5B-8538-3131C6302550"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationGridPattern
{
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElement GetItem([In] int row, [In] int column);
    int CurrentRowCount { get; }
    int CurrentColumnCount { get; }
    int CachedRowCount { get; }
    int CachedColumnCount { get; }
}

[ComImport, Guid("78F8EF57-66C3-4E09-BD7C-E79B2004894D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationGridItemPattern
{
    IUIAutomationElement CurrentContainingGrid { [return: MarshalAs(UnmanagedType.Interface)] get; }
    int CurrentRow { get; }
    int CurrentColumn { get; }
    int CurrentRowSpan { get; }
    int CurrentColumnSpan { get; }
    IUIAutomationElement CachedContainingGrid { [return: MarshalAs(UnmanagedType.Interface)] get; }
    int CachedRow { get; }
    int CachedColumn { get; }
    int CachedRowSpan { get; }
    int CachedColumnSpan { get; }
}

[ComImport, Guid("FB377FBE-8EA6-46D5-9C73-6499642D3059"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationInvokePattern
{
    void Invoke();
}

[ComImport, Guid("59213F4F-7346-49E5-B120-80555987A148"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationRangeValuePattern
{
    void SetValue([In] double val);
    double CurrentValue { get; }
    int CurrentIsReadOnly { get; }
    double CurrentMaximum { get; }
    double CurrentMinimum { get; }
    double CurrentLargeChange { get; }
    double CurrentSmallChange { get; }
    double CachedValue { get; }
    int CachedIsReadOnly { get; }
    double CachedMaximum { get; }
    double CachedMinimum { get; }
    double CachedLargeChange { get; }
    double CachedSmallChange { get; }
}

[ComImport, Guid("B488300F-D015-4F19-9C29-BB595E3645EF"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationScrollItemPattern
{
    void ScrollIntoView();
}

[ComImport, Guid("A8EFA66A-0FDA-421A-9194-38021F3578EA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationSelectionItemPattern
{
    void Select();
    void AddToSelection();
    void RemoveFromSelection();
    int CurrentIsSelected { get; }
    IUIAutomationElement CurrentSelectionContainer { [return: MarshalAs(UnmanagedType.Interface)] get; }
    int CachedIsSelected { get; }
    IUIAutomationElement CachedSelectionContainer { [return: MarshalAs(UnmanagedType.Interface)] get; }
}

[ComImport, Guid("0B964EB3-EF2E-4464-9C79-61D61737A27E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationTableItemPattern
{
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElementArray GetCurrentRowHeaderItems();
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElementArray GetCurrentColumnHeaderItems();
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElementArray GetCachedRowHeaderItems();
    [return: MarshalAs(UnmanagedType.Interface)] IUIAutomationElementArray GetCachedColumnHeaderItems();
}

[ComImport, Guid("94CF8058-9B8D-4AB9-8BFD-4CD0A33C8C70"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationTogglePattern
{
    void Toggle();
    ToggleState CurrentToggleState { get; }
    ToggleState CachedToggleState { get; }
}

[ComImport, Guid("A94CD8B1-0844-4CD6-9D2D-640537AB39E9"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationValuePattern
{
    void SetValue([In, MarshalAs(UnmanagedType.BStr)] string val);
    string CurrentValue { [return: MarshalAs(UnmanagedType.BStr)] get; }
    int CurrentIsReadOnly { get; }
    string CachedValue { [return: MarshalAs(UnmanagedType.BStr)] get; }
    int CachedIsReadOnly { get; }
}

[ComImport, Guid("146C3C17-F12E-4E22-8C27-F894B9B79C69"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationEventHandler
{
    void HandleAutomationEvent([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement sender, [In] int eventId);
}

[ComImport, Guid("40CD37D4-C756-4B0C-8C6F-BDDFEEB13B50"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationPropertyChangedEventHandler
{
    void HandlePropertyChangedEvent([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement sender, [In] int propertyId, [In, MarshalAs(UnmanagedType.Struct)] object newValue);
}

[ComImport, Guid("E81D1B4E-11C5-42F8-9754-E7036C79F054"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationStructureChangedEventHandler
{
    void HandleStructureChangedEvent([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement sender, [In] StructureChangeType changeType, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] Array runtimeId);
}

[ComImport, Guid("C270F6B5-5C69-4290-9745-7A7F97169468"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationFocusChangedEventHandler
{
    void HandleFocusChangedEvent([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement sender);
}


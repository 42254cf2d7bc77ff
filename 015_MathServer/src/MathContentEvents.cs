/*
 * Exposes a COM-visible event source that the rest of the server uses to announce the outcome of
 * navigation steps through equations, stacked layouts and tables. Each notification is stored in a
 * nullable delegate field, and a public Raise method per field passes it to one of three private
 * RaiseEvent overloads. Those overloads skip the call when nobody is subscribed, and they write
 * any handler exception to the console instead of rethrowing it. Subscriptions also arrive through
 * a second set of events without the m_ prefix, whose add and remove accessors write into the same
 * fields, so both names share one invocation list. Clear drops every subscription at once, and
 * GetClassInfo answers IProvideClassInfo by loading the type library that sits beside the
 * assembly.
 */
using System;
using System.Runtime.InteropServices;

namespace MathServer {
  // A class that implements triggering Math Content Events

  // COM servers are declared in C# by setting the [ComVisible(true)].
  // Some further reading at:
  //   http://www.codeproject.com/KB/COM/comserver.aspx
  //   http://www.codeproject.com/KB/cs/cscomserver.aspx
  [
    Guid("EA8CD60D-7D80-4305-96B9-3AD62197196C"),
    ClassInterface(ClassInterfaceType.None),
    ProgId("MathContentEvents"),
    ComVisible(true),
    ComSourceInterfaces(typeof(IMathContentEventSink))
  ]

  public class MathContentEvents : IProvideClassInfo {
    // Events
    public event ContentUpdatedHandler? m_OnNextSubequation;
    /// <summary>
    /// Each public m_ event is a field-like event, so inside this class it acts as a plain delegate
    /// field that can be read, invoked or set to null. The unprefixed event of the same name,
    /// declared further down, stores into that same field. A handler added through either name
    /// therefore fires when the event is raised, and removing it through either name takes it out
    /// of the shared list. A null value means there are no subscribers.
    /// </summary>
    public event ContentUpdatedHandler? m_OnPriorSubequation;
    public event ContentUpdatedHandler? m_OnParentSubequation;
    public event ContentUpdatedHandler? m_OnFirstChildSubequation;
    public event ContentUpdatedHandler? m_NoNextSubequation;
    public event ContentUpdatedHandler? m_NoPriorSubequation;
    public event ContentUpdatedHandler? m_NoParentSubequation;
    public event ContentUpdatedHandler? m_NoFirstChildSubequation;
    /// <summary>
    /// Unlike its neighbours, this field uses ModeChangedHandler, whose handlers receive an int
    /// from RaiseOnNavigationModeChangedEvent; this class passes the number through without giving
    /// it any meaning.
    /// </summary>
    public event ModeChangedHandler? m_OnNavigationModeChanged;

    // Stack equation events
    public event ContentUpdatedHandler? m_OnStackNextRow;
    /// <summary>
    /// This class keeps no navigation state and never chooses between paired events such as
    /// OnStackNextRow and NoStackNextRow. The caller decides which Raise method fits the step it
    /// just took, and calling both, or neither, is not prevented here.
    /// </summary>
    public event ContentUpdatedHandler? m_OnStackPriorRow;
    public event ContentUpdatedHandler? m_NoStackNextRow;
    public event ContentUpdatedHandler? m_NoStackPriorRow;
    public event ContentUpdatedHandler? m_OnStackPriorColumn;
    public event ContentUpdatedHandler? m_OnStackNextColumn;
    public event ContentUpdatedHandler? m_NoStackPriorColumn;
    public event ContentUpdatedHandler? m_NoStackNextColumn;
    public event ContentUpdatedHandler? m_OnStackJumpNextColumn;
    public event ContentUpdatedHandler? m_OnStackJumpPriorColumn;
    public event ContentUpdatedHandler? m_OnStackFirstColumn;
    public event ContentUpdatedHandler? m_OnStackLastColumn;
    public event ContentUpdatedHandler? m_OnStackFirst;
    public event ContentUpdatedHandler? m_OnStackLast;

    public event ContentUpdatedHandler? m_AlreadyOnStackFirstColumn;
    public event ContentUpdatedHandler? m_AlreadyOnStackLastColumn;
    public event ContentUpdatedHandler? m_AlreadyOnStackFirst;
    public event ContentUpdatedHandler? m_AlreadyOnStackLast;

    public event ContentUpdatedHandler? m_OnLongDivisionSectionChange;

    // Table equation events
    public event ContentUpdatedHandler? m_OnTableNextRow;
    /// <summary>
    /// The table fields mirror the stack set one for one, except that the jump events are named
    /// JumpUp and JumpDown here instead of JumpNextColumn and JumpPriorColumn. When adding an event
    /// to either group, it also needs a reset line in Clear, a Raise method and an accessor pair
    /// further down.
    /// </summary>
    public event ContentUpdatedHandler? m_OnTablePriorRow;
    public event ContentUpdatedHandler? m_NoTableNextRow;
    public event ContentUpdatedHandler? m_NoTablePriorRow;
    public event ContentUpdatedHandler? m_OnTablePriorColumn;
    public event ContentUpdatedHandler? m_OnTableNextColumn;
    public event ContentUpdatedHandler? m_NoTablePriorColumn;
    public event ContentUpdatedHandler? m_NoTableNextColumn;
    public event ContentUpdatedHandler? m_OnTableJumpUp;
    public event ContentUpdatedHandler? m_OnTableJumpDown;
    public event ContentUpdatedHandler? m_OnTableFirstColumn;
    public event ContentUpdatedHandler? m_OnTableLastColumn;
    public event ContentUpdatedHandler? m_OnTableFirst;
    public event ContentUpdatedHandler? m_OnTableLast;
    public event ContentUpdatedHandler? m_AlreadyOnTableFirstColumn;
    public event ContentUpdatedHandler? m_AlreadyOnTableLastColumn;
    public event ContentUpdatedHandler? m_AlreadyOnTableFirst;
    public event ContentUpdatedHandler? m_AlreadyOnTableLast;

    // Universal Equation navigation handlers
    public event ContentUpdatedHandler? m_OnNextEquationLeafElement;
    public event ContentUpdatedHandler? m_OnPriorEquationLeafElement;
    public event ContentUpdatedHandler? m_OnFirstEquationElement;
    public event ContentUpdatedHandler? m_OnLastEquationElement;
    public event ContentUpdatedHandler? m_OnFirstEquationLeafElement;
    public event ContentUpdatedHandler? m_OnLastEquationLeafElement;
    public event ContentUpdatedHandler? m_AlreadyOnFirstEquationElement;
    public event ContentUpdatedHandler? m_AlreadyOnLastEquationElement;
    public event ContentUpdatedHandler? m_AlreadyOnFirstEquationLeafElement;
    public event ContentUpdatedHandler? m_AlreadyOnLastEquationLeafElement;
    public event ContentUpdatedHandler? m_NoTableNavigationInEquationMode;
    public event ContentUpdatedHandler? m_OnJumpedToElement;

    // Event name: OnNotInTable

    public event ContentUpdatedHandler? m_NotInTable;

    /// <summary>
    /// This is the only event that carries a string; whatever text RaiseOnNavigationTextEvent
    /// receives reaches each handler unchanged, since nothing here inspects it.
    /// </summary>
    public event NavigationTextHandler? m_OnNavigationText;

    // Clears the delegate handles, preventing the events from being sent.
    // Only after Unregistration.
    public void Clear() {

      // Assigning null is allowed only because these are field-like events accessed from inside
      // their own class. It empties the whole invocation list in one step, including handlers
      // added through the unprefixed accessors. Every field declared above is reset, so after
      // Clear each Raise method returns without calling anything until a new subscription arrives.
      m_OnNextSubequation = null;
      m_OnPriorSubequation = null;
      m_OnParentSubequation = null;
      m_OnFirstChildSubequation = null;
      m_NoNextSubequation = null;
      m_NoPriorSubequation = null;
      m_NoParentSubequation = null;
      m_NoFirstChildSubequation = null;
      m_OnNavigationModeChanged = null;


      m_OnStackNextRow = null;
      m_OnStackPriorRow = null;
      m_NoStackNextRow = null;
      m_NoStackPriorRow = null;
      m_OnStackPriorColumn = null;
      m_OnStackNextColumn = null;
      m_NoStackPriorColumn = null;
      m_NoStackNextColumn = null;
      m_OnStackJumpNextColumn = null;
      m_OnStackJumpPriorColumn = null;
      m_OnStackFirstColumn = null;
      m_OnStackLastColumn = null;
      m_OnStackFirst = null;
      m_OnStackLast = null;
      m_AlreadyOnStackFirstColumn = null;
      m_AlreadyOnStackLastColumn = null;
      m_AlreadyOnStackFirst = null;
      m_AlreadyOnStackLast = null;

      m_OnLongDivisionSectionChange = null;

      m_OnTableNextRow = null;
      m_OnTablePriorRow = null;
      m_NoTableNextRow = null;
      m_NoTablePriorRow = null;
      m_OnTablePriorColumn = null;
      m_OnTableNextColumn = null;
      m_NoTablePriorColumn = null;
      m_NoTableNextColumn = null;
      m_OnTableJumpUp = null;
      m_OnTableJumpDown = null;
      m_OnTableFirstColumn = null;
      m_OnTableLastColumn = null;
      m_OnTableFirst = null;
      m_OnTableLast = null;
      m_AlreadyOnTableFirstColumn = null;
      m_AlreadyOnTableLastColumn = null;
      m_AlreadyOnTableFirst = null;
      m_AlreadyOnTableLast = null;

      m_OnNextEquationLeafElement = null;
      m_OnPriorEquationLeafElement = null;
      m_OnFirstEquationElement = null;
      m_OnLastEquationElement = null;
      m_OnFirstEquationLeafElement = null;
      m_OnLastEquationLeafElement = null;
      m_AlreadyOnFirstEquationElement = null;
      m_AlreadyOnLastEquationElement = null;
      m_AlreadyOnFirstEquationLeafElement = null;
      m_AlreadyOnLastEquationLeafElement = null;
      m_NoTableNavigationInEquationMode = null;
      m_OnJumpedToElement = null;

      m_NotInTable = null;

      m_OnNavigationText = null;

    }


    /// <summary>
    /// Each Raise method hands the current field value to RaiseEvent as an argument. Delegates are
    /// immutable, so the call runs on that snapshot: a Clear or unsubscribe that happens while
    /// handlers are running does not stop handlers already in the snapshot. A handler added during
    /// that time waits for the next raise.
    /// </summary>
    public void RaiseOnNextSubequationEvent() { RaiseEvent(m_OnNextSubequation); }
    public void RaiseOnPriorSubequationEvent() { RaiseEvent(m_OnPriorSubequation); }
    public void RaiseOnParentSubequationEvent() { RaiseEvent(m_OnParentSubequation); }
    public void RaiseOnFirstChildSubequationEvent() { RaiseEvent(m_OnFirstChildSubequation); }
    public void RaiseNoNextSubequationEvent() { RaiseEvent(m_NoNextSubequation); }
    public void RaiseNoPriorSubequationEvent() { RaiseEvent(m_NoPriorSubequation); }
    public void RaiseNoParentSubequationEvent() { RaiseEvent(m_NoParentSubequation); }
    public void RaiseNoFirstChildSubequationEvent() { RaiseEvent(m_NoFirstChildSubequation); }
    /// <summary>
    /// The mode number goes straight to the ModeChangedHandler overload with no range check, so any
    /// int, including negative values, is delivered as given.
    /// </summary>
    public void RaiseOnNavigationModeChangedEvent(int newMode) { RaiseEvent(m_OnNavigationModeChanged, newMode); }

    public void RaiseOnStackNextRowEvent() { RaiseEvent(m_OnStackNextRow); }
    public void RaiseOnStackPriorRowEvent() { RaiseEvent(m_OnStackPriorRow); }
    public void RaiseNoStackNextRowEvent() { RaiseEvent(m_NoStackNextRow); }
    public void RaiseNoStackPriorRowEvent() { RaiseEvent(m_NoStackPriorRow); }
    public void RaiseOnStackPriorColumnEvent() { RaiseEvent(m_OnStackPriorColumn); }
    public void RaiseOnStackNextColumnEvent() { RaiseEvent(m_OnStackNextColumn); }
    public void RaiseNoStackPriorColumnEvent() { RaiseEvent(m_NoStackPriorColumn); }
    public void RaiseNoStackNextColumnEvent() { RaiseEvent(m_NoStackNextColumn); }
    public void RaiseOnStackJumpNextColumnEvent() { RaiseEvent(m_OnStackJumpNextColumn); }
    public void RaiseOnStackJumpPriorColumnEvent() { RaiseEvent(m_OnStackJumpPriorColumn); }
    public void RaiseOnStackFirstColumnEvent() { RaiseEvent(m_OnStackFirstColumn); }
    public void RaiseOnStackLastColumnEvent() { RaiseEvent(m_OnStackLastColumn); }
    public void RaiseOnStackFirstEvent() { RaiseEvent(m_OnStackFirst); }
    public void RaiseOnStackLastEvent() { RaiseEvent(m_OnStackLast); }

    public void RaiseAlreadyOnStackFirstColumnEvent() { RaiseEvent(m_AlreadyOnStackFirstColumn); }
    public void RaiseAlreadyOnStackLastColumnEvent() { RaiseEvent(m_AlreadyOnStackLastColumn); }
    public void RaiseAlreadyOnStackFirstEvent() { RaiseEvent(m_AlreadyOnStackFirst); }
    public void RaiseAlreadyOnStackLastEvent() { RaiseEvent(m_AlreadyOnStackLast); }

    public void RaiseOnLongDivisionSectionChangeEvent() { RaiseEvent(m_OnLongDivisionSectionChange); }

    public void RaiseOnTableNextRowEvent() { RaiseEvent(m_OnTableNextRow); }
    public void RaiseOnTablePriorRowEvent() { RaiseEvent(m_OnTablePriorRow); }
    public void RaiseNoTableNextRowEvent() { RaiseEvent(m_NoTableNextRow); }
    public void RaiseNoTablePriorRowEvent() { RaiseEvent(m_NoTablePriorRow); }
    public void RaiseOnTablePriorColumnEvent() { RaiseEvent(m_OnTablePriorColumn); }
    public void RaiseOnTableNextColumnEvent() { RaiseEvent(m_OnTableNextColumn); }
    public void RaiseNoTablePriorColumnEvent() { RaiseEvent(m_NoTablePriorColumn); }
    public void RaiseNoTableNextColumnEvent() { RaiseEvent(m_NoTableNextColumn); }
    public void RaiseOnTableJumpUpEvent() { RaiseEvent(m_OnTableJumpUp); }
    public void RaiseOnTableJumpDownEvent() { RaiseEvent(m_OnTableJumpDown); }
    public void RaiseOnTableFirstColumnEvent() { RaiseEvent(m_OnTableFirstColumn); }
    public void RaiseOnTableLastColumnEvent() { RaiseEvent(m_OnTableLastColumn); }
    public void RaiseOnTableFirstEvent() { RaiseEvent(m_OnTableFirst); }
    public void RaiseOnTableLastEvent() { RaiseEvent(m_OnTableLast); }
    public void RaiseAlreadyOnTableFirstColumnEvent() { RaiseEvent(m_AlreadyOnTableFirstColumn); }
    public void RaiseAlreadyOnTableLastColumnEvent() { RaiseEvent(m_AlreadyOnTableLastColumn); }
    public void RaiseAlreadyOnTableFirstEvent() { RaiseEvent(m_AlreadyOnTableFirst); }
    public void RaiseAlreadyOnTableLastEvent() { RaiseEvent(m_AlreadyOnTableLast); }

    public void RaiseOnNextEquationLeafElementEvent() { RaiseEvent(m_OnNextEquationLeafElement); }
    public void RaiseOnPriorEquationLeafElementEvent() { RaiseEvent(m_OnPriorEquationLeafElement); }
    public void RaiseOnFirstEquationElementEvent() { RaiseEvent(m_OnFirstEquationElement); }
    public void RaiseOnLastEquationElementEvent() { RaiseEvent(m_OnLastEquationElement); }
    public void RaiseOnFirstEquationLeafElementEvent() { RaiseEvent(m_OnFirstEquationLeafElement); }
    public void RaiseOnLastEquationLeafElementEvent() { RaiseEvent(m_OnLastEquationLeafElement); }
    public void RaiseAlreadyOnFirstEquationElementEvent() { RaiseEvent(m_AlreadyOnFirstEquationElement); }
    public void RaiseAlreadyOnLastEquationElementEvent() { RaiseEvent(m_AlreadyOnLastEquationElement); }
    public void RaiseAlreadyOnFirstEquationLeafElementEvent() { RaiseEvent(m_AlreadyOnFirstEquationLeafElement); }
    public void RaiseAlreadyOnLastEquationLeafElementEvent() { RaiseEvent(m_AlreadyOnLastEquationLeafElement); }
    public void RaiseNoTableNavigationInEquationModeEvent() { RaiseEvent(m_NoTableNavigationInEquationMode); }
    public void RaiseOnJumpedToElementEvent() { RaiseEvent(m_OnJumpedToElement); }
    public void RaiseNotInTableEvent() { RaiseEvent(m_NotInTable); }

    /// <summary>
    /// Routes to the NavigationTextHandler overload, the only one that passes a string payload to
    /// its handlers.
    /// </summary>
    public void RaiseOnNavigationTextEvent(string navigationText) { RaiseEvent(m_OnNavigationText, navigationText); }

    // Hooking up events for .NET interop along with IProvideClassInfo
    public event ContentUpdatedHandler OnNextSubequation {
      // These accessors give the event its second, unprefixed name. Adding to a null field yields
      // a list holding just the new handler. Removing a handler that was never added leaves the
      // field as it was, and removing the last one sets it back to null. The COM connection point
      // support enabled by ComSourceInterfaces binds sink methods to events of this class by
      // matching names.
      add { m_OnNextSubequation += value; }
      remove { m_OnNextSubequation -= value; }
    }

    public event ContentUpdatedHandler OnPriorSubequation {
      add { m_OnPriorSubequation += value; }
      remove { m_OnPriorSubequation -= value; }
    }

    public event ContentUpdatedHandler OnParentSubequation {
      add { m_OnParentSubequation += value; }
      remove { m_OnParentSubequation -= value; }
    }

    public event ContentUpdatedHandler OnFirstChildSubequation {
      add { m_OnFirstChildSubequation += value; }
      remove { m_OnFirstChildSubequation -= value; }
    }

    public event ContentUpdatedHandler NoNextSubequation {
      add { m_NoNextSubequation += value; }
      remove { m_NoNextSubequation -= value; }
    }

    public event ContentUpdatedHandler NoPriorSubequation {
      add { m_NoPriorSubequation += value; }
      remove { m_NoPriorSubequation -= value; }
    }

    public event ContentUpdatedHandler NoParentSubequation {
      add { m_NoParentSubequation += value; }
      remove { m_NoParentSubequation -= value; }
    }

    public event ContentUpdatedHandler NoFirstChildSubequation {
      add { m_NoFirstChildSubequation += value; }
      remove { m_NoFirstChildSubequation -= value; }
    }

    /// <summary>
    /// This accessor pair differs from the rest only in delegate type. It must stay
    /// ModeChangedHandler to match the field it writes to, or the += would not compile.
    /// </summary>
    public event ModeChangedHandler OnNavigationModeChanged {
      add { m_OnNavigationModeChanged += value; }
      remove { m_OnNavigationModeChanged -= value; }
    }

    public event ContentUpdatedHandler OnStackNextRow {
      add { m_OnStackNextRow += value; }
      remove { m_OnStackNextRow -= value; }
    }

    public event ContentUpdatedHandler OnStackPriorRow {
      add { m_OnStackPriorRow += value; }
      remove { m_OnStackPriorRow -= value; }
    }

    public event ContentUpdatedHandler NoStackNextRow {
      add { m_NoStackNextRow += value; }
      remove { m_NoStackNextRow -= value; }
    }

    public event ContentUpdatedHandler NoStackPriorRow {
      add { m_NoStackPriorRow += value; }
      remove { m_NoStackPriorRow -= value; }
    }

    public event ContentUpdatedHandler OnStackPriorColumn {
      add { m_OnStackPriorColumn += value; }
      remove { m_OnStackPriorColumn -= value; }
    }

    public event ContentUpdatedHandler OnStackNextColumn {
      add { m_OnStackNextColumn += value; }
      remove { m_OnStackNextColumn -= value; }
    }

    public event ContentUpdatedHandler NoStackPriorColumn {
      add { m_NoStackPriorColumn += value; }
      remove { m_NoStackPriorColumn -= value; }
    }

    public event ContentUpdatedHandler NoStackNextColumn {
      add { m_NoStackNextColumn += value; }
      remove { m_NoStackNextColumn -= value; }
    }

    public event ContentUpdatedHandler OnStackJumpNextColumn {
      add { m_OnStackJumpNextColumn += value; }
      remove { m_OnStackJumpNextColumn -= value; }
    }

    public event ContentUpdatedHandler OnStackJumpPriorColumn {
      add { m_OnStackJumpPriorColumn += value; }
      remove { m_OnStackJumpPriorColumn -= value; }
    }

    public event ContentUpdatedHandler OnStackFirstColumn {
      add { m_OnStackFirstColumn += value; }
      remove { m_OnStackFirstColumn -= value; }
    }

    public event ContentUpdatedHandler OnStackLastColumn {
      add { m_OnStackLastColumn += value; }
      remove { m_OnStackLastColumn -= value; }
    }

    public event ContentUpdatedHandler OnStackFirst {
      add { m_OnStackFirst += value; }
      remove { m_OnStackFirst -= value; }
    }

    public event ContentUpdatedHandler OnStackLast {
      add { m_OnStackLast += value; }
      remove { m_OnStackLast -= value; }
    }

    public event ContentUpdatedHandler AlreadyOnStackFirstColumn {
      add { m_AlreadyOnStackFirstColumn += value; }
      remove { m_AlreadyOnStackFirstColumn -= value; }
    }

    public event ContentUpdatedHandler AlreadyOnStackLastColumn {
      add { m_AlreadyOnStackLastColumn += value; }
      remove { m_AlreadyOnStackLastColumn -= value; }
    }

    public event ContentUpdatedHandler AlreadyOnStackFirst {
      add { m_AlreadyOnStackFirst += value; }
      remove { m_AlreadyOnStackFirst -= value; }
    }

    public event ContentUpdatedHandler AlreadyOnStackLast {
      add { m_AlreadyOnStackLast += value; }
      remove { m_AlreadyOnStackLast -= value; }
    }

    public event ContentUpdatedHandler OnLongDivisionSectionChange {
      add { m_OnLongDivisionSectionChange += value; }
      remove { m_OnLongDivisionSectionChange -= value; }
    }

    public event ContentUpdatedHandler OnTableNextRow {
      add { m_OnTableNextRow += value; }
      remove { m_OnTableNextRow -= value; }
    }

    public event ContentUpdatedHandler OnTablePriorRow {
      add { m_OnTablePriorRow += value; }
      remove { m_OnTablePriorRow -= value; }
    }

    public event ContentUpdatedHandler NoTableNextRow {
      add { m_NoTableNextRow += value; }
      remove { m_NoTableNextRow -= value; }
    }

    public event ContentUpdatedHandler NoTablePriorRow {
      add { m_NoTablePriorRow += value; }
      remove { m_NoTablePriorRow -= value; }
    }

    public event ContentUpdatedHandler OnTablePriorColumn {
      add { m_OnTablePriorColumn += value; }
      remove { m_OnTablePriorColumn -= value; }
    }

    public event ContentUpdatedHandler OnTableNextColumn {
      add { m_OnTableNextColumn += value; }
      remove { m_OnTableNextColumn -= value; }
    }

    public event ContentUpdatedHandler NoTablePriorColumn {
      add { m_NoTablePriorColumn += value; }
      remove { m_NoTablePriorColumn -= value; }
    }

    public event ContentUpdatedHandler NoTableNextColumn {
      add { m_NoTableNextColumn += value; }
      remove { m_NoTableNextColumn -= value; }
    }

    public event ContentUpdatedHandler OnTableJumpUp {
      add { m_OnTableJumpUp += value; }
      remove { m_OnTableJumpUp -= value; }
    }

    public event ContentUpdatedHandler OnTableJumpDown {
      add { m_OnTableJumpDown += value; }
      remove { m_OnTableJumpDown -= value; }
    }

    public event ContentUpdatedHandler OnTableFirstColumn {
      add { m_OnTableFirstColumn += value; }
      remove { m_OnTableFirstColumn -= value; }
    }

    public event ContentUpdatedHandler OnTableLastColumn {
      add { m_OnTableLastColumn += value; }
      remove { m_OnTableLastColumn -= value; }
    }

    public event ContentUpdatedHandler OnTableFirst {
      add { m_OnTableFirst += value; }
      remove { m_OnTableFirst -= value; }
    }

    public event ContentUpdatedHandler OnTableLast {
      add { m_OnTableLast += value; }
      remove { m_OnTableLast -= value; }
    }

    public event ContentUpdatedHandler AlreadyOnTableFirstColumn {
      add { m_AlreadyOnTableFirstColumn += value; }
      remove { m_AlreadyOnTableFirstColumn -= value; }
    }

    public event ContentUpdatedHandler AlreadyOnTableLastColumn {
      add { m_AlreadyOnTableLastColumn += value; }
      remove { m_AlreadyOnTableLastColumn -= value; }
    }

    public event ContentUpdatedHandler AlreadyOnTableFirst {
      add { m_AlreadyOnTableFirst += value; }
      remove { m_AlreadyOnTableFirst -= value; }
    }

    public event ContentUpdatedHandler AlreadyOnTableLast {
      add { m_AlreadyOnTableLast += value; }
      remove { m_AlreadyOnTableLast -= value; }
    }

    public event ContentUpdatedHandler OnNextEquationLeafElement {
      add { m_OnNextEquationLeafElement += value; }
      remove { m_OnNextEquationLeafElement -= value; }
    }

    public event ContentUpdatedHandler OnPriorEquationLeafElement {
      add { m_OnPriorEquationLeafElement += value; }
      remove { m_OnPriorEquationLeafElement -= value; }
    }

    public event ContentUpdatedHandler OnFirstEquationElement {
      add { m_OnFirstEquationElement += value; }
      remove { m_OnFirstEquationElement -= value; }
    }

    public event ContentUpdatedHandler OnLastEquationElement {
      add { m_OnLastEquationElement += value; }
      remove { m_OnLastEquationElement -= value; }
    }

    public event ContentUpdatedHandler OnFirstEquationLeafElement {
      add { m_OnFirstEquationLeafElement += value; }
      remove { m_OnFirstEquationLeafElement -= value; }
    }

    public event ContentUpdatedHandler OnLastEquationLeafElement {
      add { m_OnLastEquationLeafElement += value; }
      remove { m_OnLastEquationLeafElement -= value; }
    }

    public event ContentUpdatedHandler AlreadyOnFirstEquationElement {
      add { m_AlreadyOnFirstEquationElement += value; }
      remove { m_AlreadyOnFirstEquationElement -= value; }
    }

    public event ContentUpdatedHandler AlreadyOnLastEquationElement {
      add { m_AlreadyOnLastEquationElement += value; }
      remove { m_AlreadyOnLastEquationElement -= value; }
    }

    public event ContentUpdatedHandler AlreadyOnFirstEquationLeafElement {
      add { m_AlreadyOnFirstEquationLeafElement += value; }
      remove { m_AlreadyOnFirstEquationLeafElement -= value; }
    }

    public event ContentUpdatedHandler AlreadyOnLastEquationLeafElement {
      add { m_AlreadyOnLastEquationLeafElement += value; }
      remove { m_AlreadyOnLastEquationLeafElement -= value; }
    }

    public event ContentUpdatedHandler NoTableNavigationInEquationMode {
      add { m_NoTableNavigationInEquationMode += value; }
      remove { m_NoTableNavigationInEquationMode -= value; }
    }

    // ReSharper disable once InconsistentNaming
    public event ContentUpdatedHandler OnJumpedToElement {
      add { m_OnJumpedToElement += value; }
      remove { m_OnJumpedToElement -= value; }
    }


    // Event name: OnNotInTable
    public event ContentUpdatedHandler NotInTable {
      // The event's .NET name is NotInTable, without an On prefix, so code subscribing from .NET
      // must use this exact name. Its handlers share the m_NotInTable list.
      add { m_NotInTable += value; }
      remove { m_NotInTable -= value; }
    }

    // Event name: OnNavigationText
    public event NavigationTextHandler OnNavigationText {
      // Combines NavigationTextHandler delegates into m_OnNavigationText, the list
      // RaiseOnNavigationTextEvent invokes with its string argument.
      add { m_OnNavigationText += value; }
      remove { m_OnNavigationText -= value; }
    }

    // Retrieve the class information
    // Parameter:
    //    LPITYPEINFO *pptinfo
    // Return value:
    //    S_OK if successful,
    //    the type library load error, or E_UNEXPECTED otherwise.

    public int GetClassInfo(out IntPtr typeInfoPtr) {
      // The whole body sits inside one try, so an exception from building the path, loading the
      // library or looking up the type becomes an error code. Without it, the exception would
      // cross the COM boundary. Every return path assigns typeInfoPtr first, as an out parameter
      // requires.
      try {
        System.Runtime.InteropServices.ComTypes.ITypeLib typeLib;

        // The path comes from the directory of the assembly that defines the runtime type, so the
        // tlb file has to be deployed next to that dll. If GetDirectoryName returns null, the
        // empty-string fallback leaves only the bare file name, which resolves against the current
        // directory. REGKIND_NONE loads the library without registering it.
        var hr = User32.LoadTypeLibEx(System.IO.Path.Combine(
          System.IO.Path.GetDirectoryName(GetType().Assembly.Location) ?? "", "MathServer.tlb"),
          User32.REGKIND.REGKIND_NONE, out typeLib);

        // A negative HRESULT has its high bit set and marks a failure, so the load error is
        // returned to the caller unchanged. Zero and positive success codes continue; for example,
        // hr of 1 (S_FALSE) passes this test and goes on to the null check.
        if (hr < 0) {
          typeInfoPtr = IntPtr.Zero;
          return hr;
        }

        // Covers a success code that still left typeLib null. The constant 0x8000FFFF does not fit
        // in a signed int, so unchecked is needed to reinterpret its bit pattern as a negative
        // int.
        if (typeLib == null) {
          typeInfoPtr = IntPtr.Zero;
          return unchecked((int)0x8000FFFF);
        }

        System.Runtime.InteropServices.ComTypes.ITypeInfo typeInfo;
        // Type.GUID on this class returns the value from its Guid attribute, so the lookup finds
        // the type library entry for this class. GetTypeInfoOfGuid on the ComTypes interface turns
        // a failing HRESULT into a COMException, which ends in the catch below.
        var guid = GetType().GUID;
        typeLib.GetTypeInfoOfGuid(ref guid, out typeInfo);

        // A lookup that succeeded but returned no type info is reported with the same
        // unexpected-error code as a missing library.
        if (typeInfo == null) {
          typeInfoPtr = IntPtr.Zero;
          return unchecked((int)0x8000FFFF);
        }

        // GetIUnknownForObject adds a reference before returning the pointer, so that reference
        // belongs to the COM caller, which releases it when finished.
        typeInfoPtr = Marshal.GetIUnknownForObject(typeInfo);

        // Zero is S_OK, the only success value this method returns.
        return 0;
      } catch (Exception) {
        // Any exception resets the out pointer to zero so the caller never sees a partial result,
        // and it reports the unexpected-error code, not the exception's own HRESULT.
        typeInfoPtr = IntPtr.Zero;
        return unchecked((int)0x8000FFFF);
      }
    }

    /// <summary>
    /// A null delegate means no subscribers, so the method returns without doing anything. Invoking
    /// a multicast delegate calls handlers in subscription order and stops at the first one that
    /// throws. The catch therefore keeps a failing handler from reaching the Raise caller, but
    /// handlers after it in the list are not called for that raise. The exception text goes to
    /// Console.Write with no trailing newline.
    /// </summary>
    private void RaiseEvent(ContentUpdatedHandler? e) {
      if (e == null)
        return;
      try {
        e();
      } catch (Exception ex) {
        Console.Write(ex.ToString());
      }
    }

    /// <summary>
    /// Same null check and catch as the parameterless overload. The newMode value is passed to
    /// every handler in the list until one of them throws.
    /// </summary>
    private void RaiseEvent(ModeChangedHandler? e, int newMode) {
      if (e == null)
        return;
      try {
        e(newMode);
      } catch (Exception ex) {
        Console.Write(ex.ToString());
      }
    }

    /// <summary>
    /// Same pattern for the text payload. Each handler receives the same string reference, and an
    /// exception in one handler ends delivery to the rest.
    /// </summary>
    private void RaiseEvent(NavigationTextHandler? e, string navigationText) {
      if (e == null)
        return;
      try {
        e(navigationText);
      } catch (Exception ex) {
        Console.Write(ex.ToString());
      }
    }

  } // End of class MathContentEvents

  /// <summary>
  /// Holds a P/Invoke declaration for GetCurrentThreadId in kernel32.dll. It returns the id of the
  /// calling native thread, which is not the same number as the managed thread id.
  /// </summary>
  internal class Kernel32 {
    [DllImport("kernel32.dll", EntryPoint = "GetCurrentThreadId")]
    public static extern uint GetCurrentThreadId();

  } // End of class Kernel32

} // End of namespace

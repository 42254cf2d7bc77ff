using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using AccessibleUIFramework.Workaround;

namespace AccessibleUIFramework.Controls
{
  /// <summary>
  /// <para>
  /// A multi-line TextBox that is read-only, but lets the keyboard focus enter it, so it can be
  /// read in long-form by assistive technologies. This is a a read-only version of a
  /// <see cref="TextBox"/>.
  /// </para>
  /// <para>
  /// The caret is positioned at the start of the text when the control gets the focus with the
  /// keboard, so it is displayed from the top. You can scroll within the control, and reading is
  /// straightforward using the keyboard.
  /// </para>
  /// </summary>
  public class AccessibleMultiLineTextBox : TextBox
  {
    /// <summary>
    /// Initializes a new instance.
    /// </summary>
    public AccessibleMultiLineTextBox()
    {
      IsReadOnly = true;
      IsReadOnlyCaretVisible = true;
      AcceptsReturn = true;
      TextWrapping = TextWrapping.Wrap;
      VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
      GotKeyboardFocus += OnGotKeyboardFocusPutCaretAtTop;
    }

    // You must override CreateAutomationPeer to fix the value that Windows Narrator reports.
    // The original TextBoxAutomationPeer returns the entire Text property when you Narrator
    // reads the value (pressign Ins plus v). We need to return a custom peer that overrides
    // GetPattern() to only return the current line of text.
    protected override AutomationPeer OnCreateAutomationPeer()
    {
      return new AccessibleMultiLineTextBoxAutomationPeer(this);
    }

    private void OnGotKeyboardFocusPutCaretAtTop(object sender, KeyboardFocusChangedEventArgs e)
    {
      // Do not move when focused with the mouse.
      if (InputManager.Current.MostRecentInputDevice is KeyboardDevice)
      {
        this.Select(0, 0);
      }
    }
  }

  // The only sensible purpose for this AutomationPeer implementation is to report only the
  // current line of text as the value, when auxiliary technology reads it.
  // https://docs.microsoft.com/en-us/dotnet/desktop/wpf/framework-elements/automationpeer-class
  internal class AccessibleMultiLineTextBoxAutomationPeer : TextBoxAutomationPeer, IValueProvider
  {
    public AccessibleMultiLineTextBoxAutomationPeer(AccessibleMultiLineTextBox owner) : base(owner)
    {
    }

    private TextBox OwnerTextBox => (TextBox)Owner;

    bool IValueProvider.IsReadOnly => OwnerTextBox.IsReadOnly;

    string IValueProvider.Value
    {
      get
      {
        // For reading, this property will be queried by the assistive technology.
        // We return only the current line of text which makes reading more convenient.
        // A multi-line text box gets its value with Tab and the arrow keys,
        // but pressing Ins plus v with Narrator will call this function to read it again.
        // Assistive technology queries this value continously while the text box
        // has the focus, so the user can always refresh this value in Narrator.
        return OwnerTextBox.IsKeyboardFocused
          ? GetLineAtCaret()
          : OwnerTextBox.Text ?? string.Empty;
      }
    }

    private string GetLineAtCaret()
    {
      TextBox textBox = OwnerTextBox;
      int lineIndex = textBox.GetLineIndexFromCharacterIndex(textBox.CaretIndex);
      if (lineIndex >= 0) {
        string lineText = textBox.GetLineText(lineIndex);
        if (lineText != null) {
          return lineText.TrimEnd('\r', '\n');
        }
      }
      string text = textBox.Text ?? string.Empty;
      int nlIndex = text.IndexOf('\n');
      if (nlIndex >= 0) {
        return text.Substring(0, nlIndex).TrimEnd('\r');
      }
      return text;
    }

    public override object GetPattern(PatternInterface patternInterface)
    {
      if (patternInterface == PatternInterface.Value)
      {
        // For a AccessibleMultiLineTextBox we only return the IValueProvider
        // interface pattern. This way it will be able to read only the current line.
        return this;
      }
      return base.GetPattern(patternInterface);
    }

    void IValueProvider.SetValue(string value)
    {
      // Our control isn't intended to accept value changes via automation.
      throw new ElementNotEnabledException();
    }
  }
}

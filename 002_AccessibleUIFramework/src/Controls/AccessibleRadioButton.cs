using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AccessibleUIFramework.Workaround;

namespace AccessibleUIFramework.Controls
{
  /// <summary>
  /// A radio button that work in tabbed reading order, when it has
  /// <see cref="KeyboardNavigation.TabNavigationProperty"/> set to
  /// <see cref="KeyboardNavigationMode.Once"/>. Also, it fixes an issue with
  /// <see cref="AccessKeyManager"/>
  /// in tabbed reading order,
  /// and sets the <see cref="AccessibleUIFramework.Workaround"/>
  /// to fix an issue with high contrast foreground colors in Windows.
  /// The parent panel of the <see cref="RadioButton"/> must have 
  /// <see cref="KeyboardNavigation.TabNavigationProperty"/> set to
  /// <see cref="KeyboardNavigationMode.Once"/>, which is done internally in this
  /// class.
  /// </summary>
  public class AccessibleRadioButton : RadioButton
  {
    /// <summary>
    /// Initializes a new instance.
    /// </summary>
    public AccessibleRadioButton() : base()
    {
      _highContrastFixer = new FrameworkElementHighConstrastFixer(this);
    }

    /// <summary>
    /// Occurs when the visual parent of this element is changed.
    /// </summary>
    /// <param name="oldParent">
    /// A <see cref="DependencyObject"/> that represents the parent of this
    /// element before the change occurred.
    /// </param>
    protected override void OnVisualParentChanged(DependencyObject oldParent)
    {
      DependencyObject p = this.Parent;
      if (p != null)
      {
        // The Tab key enters the radio button grouping panel only once.
        p.SetValue(KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.Once);

        // The arrow keys keep the focus within the radio button grouping panel.
        p.SetValue(KeyboardNavigation.DirectionalNavigationProperty, KeyboardNavigationMode.Contained);
      }
      base.OnVisualParentChanged(oldParent);
    }

    /// <summary>
    /// This differs from the base class only that the directional focus navigation
    /// feels better on a RadioButton grouping, since they are similar to
    /// a combo box if only one is checked. So it will make one radio button with the
    /// <see cref="RadioButton.IsChecked"/> property set to <c>True</c> focused
    /// initially.
    /// </summary>
    /// <param name="e">Event data for the event.</param>
    protected override void OnPreviewGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
    {
      if (!e.Handled)
      {
        if (!this.IsChecked.GetValueOrDefault()
          && !_inAccessKeyHandler
          && !_inMouseLeftButtonDownHandler)
        {
          if (!IsArrowKeyDown()
            || !IsInRadioButtonGroup(e.OldFocus as RadioButton))
          {
            e.Handled = FocusCheckedRadioButton();
          }
        }
      }
      base.OnPreviewGotKeyboardFocus(e);
    }

    /// <summary>
    /// Checks the radio button when it gets the keyboard focus.
    /// </summary>
    protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
    {
      if (!e.Handled)
      {
        if (!this.IsChecked.GetValueOrDefault())
        {
          this.IsChecked = true;
        }
      }
      base.OnGotKeyboardFocus(e);
    }

    /// <summary>
    /// Focuses the element when it gets checked while another radio button
    /// of the same group has the focus.
    /// </summary>
    /// <param name="e">Event data for the event.</param>
    protected override void OnChecked(RoutedEventArgs e)
    {
      base.OnChecked(e);

      if (!IsFocused
        && Focusable
        && IsEnabled
        && IsRadioButtonGroupFocused())
      {
        Focus();
      }
    }

    /// <summary>
    /// While the access key is handled, the focus is not moved to the checked
    /// radio button of the group, so the access key focuses this radio button.
    /// </summary>
    /// <param name="e">Event data for the event.</param>
    protected override void OnAccessKey(AccessKeyEventArgs e)
    {
      _inAccessKeyHandler = true;
      base.OnAccessKey(e);
      _inAccessKeyHandler = false;
    }

    /// <summary>
    /// While the element is clicked with the mouse, the focus is not moved to the
    /// checked radio button of the group.
    /// </summary>
    /// <param name="e">Event data for the event.</param>
    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
      _inMouseLeftButtonDownHandler = true;
      base.OnMouseLeftButtonDown(e);
      _inMouseLeftButtonDownHandler = false;
    }

    /// <summary>
    /// Find the checked radio button in the radio button group, and focus it.
    /// </summary>
    /// <returns>true if focused.</returns>
    private bool FocusCheckedRadioButton()
    {
      DependencyObject parent = this.Parent;
      if (parent == null)
      {
        return false;
      }
      foreach (object child in LogicalTreeHelper.GetChildren(parent))
      {
        RadioButton rb = child as RadioButton;
        if (rb != null && !object.ReferenceEquals(rb, this)
          && rb.IsEnabled
          && rb.Focusable)
        {
          if (rb.IsChecked.GetValueOrDefault())
          {
            return rb.Focus();
          }
        }
      }
      return false;
    }

    // Returns true if the given radio button is a child of the same parent
    // as this radio button.
    private bool IsInRadioButtonGroup(RadioButton radioButton)
    {
      if (radioButton == null)
      {
        return false;
      }
      DependencyObject parent = this.Parent;
      if (parent == null)
      {
        return false;
      }
      foreach (object child in LogicalTreeHelper.GetChildren(parent))
      {
        RadioButton rb = child as RadioButton;
        if (rb != null && ReferenceEquals(rb, radioButton))
        {
          return true;
        }
      }
      return false;
    }

    private bool IsRadioButtonGroupFocused()
    {
      DependencyObject parent = this.Parent;
      if (parent == null)
      {
        return false;
      }
      foreach (object child in LogicalTreeHelper.GetChildren(parent))
      {
        RadioButton rb = child as RadioButton;
        if (rb != null
          && rb.IsFocused)
        {
          return true;
        }
      }
      return false;
    }

    private static readonly Key[] _arrowKeys = new Key[]
    {
      Key.Left, Key.Right, Key.Up, Key.Down
    };

    private static bool IsArrowKeyDown()
    {
      foreach (Key key in _arrowKeys)
      {
        if (Keyboard.IsKeyDown(key))
        {
          return true;
        }
      }
      return false;
    }

    private readonly FrameworkElementHighConstrastFixer _highContrastFixer;
    private bool _inAccessKeyHandler = false;
    private bool _inMouseLeftButtonDownHandler = false;
  }
}

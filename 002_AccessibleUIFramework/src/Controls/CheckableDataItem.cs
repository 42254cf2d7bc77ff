using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AccessibleUIFramework.Controls
{
  /// <summary>
  /// A data item for a <see cref="System.Windows.Controls.TreeView"/> with hieararchical
  /// data if the <see cref="Children"/> collection is populated.
  /// </summary>
  /// <threadsafety static="true" instance="false"/>
  public class CheckableDataItem : INotifyPropertyChanged
  {
    private bool? _isChecked;

    /// <summary>
    /// Initializes a new instance.
    /// </summary>
    /// <param name="isChecked">True, false or unknown.</param>
    public CheckableDataItem(bool? isChecked)
    {
      _isChecked = isChecked;
      Children = new ObservableCollection<CheckableDataItem>();
      IsExpanded = true;
    }

    /// <summary>
    /// If this item is a <see cref="Children"/> member,
    /// the value of this property is a reference to the parent item.
    /// </summary>
    public CheckableDataItem Parent { get; protected set; } = null;

    /// <summary>
    /// Children data. You can bind this to the <see cref="TreeView"/>
    /// <see cref="TreeViewItem.ItemsSource"/> property.
    /// </summary>
    public ObservableCollection<CheckableDataItem> Children { get; }

    /// <summary>
    /// Returns true if <see cref="Children"/> has one or more item.
    /// </summary>
    public bool HasChildren => Children.Count > 0;

    /// <summary>
    /// Gets or sets a value that indicates whether this item is selected.
    /// The set accessor calls <see cref="OnPropertyChanged"/> if the
    /// value changes. Setting this to null toggles the checked state.
    /// </summary>
    public bool? IsChecked
    {
      get => _isChecked;
      set => SetCheckedState(value, true, true);
    }

    /// <summary>
    /// Adds a child item.
    /// </summary>
    /// <param name="child">The child item.</param>
    public void AddChild(CheckableDataItem child)
    {
      child.Parent = this;
      Children.Add(child);
      OnPropertyChanged(nameof(HasChildren));
    }

    /// <summary>
    /// Gets or sets a value that indicates whether this item is expanded.
    /// You normally bind this with <see cref="TreeViewItem.IsExpanded"/>.
    /// </summary>
    public bool IsExpanded { get; set; }

    /// <summary>
    /// This recursive method will walk the tree bottom-up to enable summarizing
    /// checked states. If all children are checked, <see cref="IsChecked"/>
    /// becomes true, if none are, it becomes false, and if the children are
    /// a mixture of checked and unchecked, its value becomes null for indeterminate, 
    /// which enables a top-scoped query to see if a node with children is a mixture.
    /// </summary>
    public void RefreshCheckedStateFromChildren()
    {
      foreach (CheckableDataItem child in Children)
      {
        child.RefreshCheckedStateFromChildren();
      }

      bool? checkState;
      if (!HasChildren)
      {
        if (IsChecked == null)
        {
          // An item without children can't be indeterminate:
          SetCheckedState(false, false, false);
        }
        return;
      }

      bool checkAll = true;
      bool checkNone = true;
      foreach (CheckableDataItem child in Children)
      {
          // If the nullables are false for both checkAll and checkNone, the value must be null.
          checkAll &= child.IsChecked ?? false;
          checkNone &= child.IsChecked == false;
      }
      // The value is true if all children are checked, false if none
      // is checked, and indeterminate otherwise.
      checkState = checkAll ? true : checkNone ? false : null;

      // Neither propagate nor update the ancestors:
      SetCheckedState(checkState, false, false);
    }

    /// <summary>
    /// Sets the <see cref="_isChecked"/> field. If the value has changed,
    /// the <see cref="OnPropertyChanged"/> method is called with the
    /// <see cref="IsChecked"/> property name. If 
    /// <paramref name="propagateToChildren"/> is <c>true</c>, it
    /// updates the checked state of all descendents. If
    /// <paramref name="updateAncestors"/> is <c>true</c>, 
    /// it walks up the tree and recalculates states for the
    /// checked state. 
    /// </summary>
    /// <param name="value">The new checked state value.</param>
    /// <param name="propagateToChildren">
    /// Specify <c>true</c> to propagate the new value to all descendents
    /// recursively.
    /// </param>
    /// <param name="updateAncestors">
    /// Specify <c>true</c> to update ancestors after the 
    /// <see cref="_isChecked"/> field has been updated.
    /// </param>
    private void SetCheckedState(bool? value, bool propagateToChildren, bool updateAncestors)
    {
      if (value == null && propagateToChildren && updateAncestors) // Toggle if not a child or ancestor call.
      {
        value = !_isChecked.GetValueOrDefault();
      }
      if (_isChecked != value)
      {
        _isChecked = value;
        OnPropertyChanged(nameof(IsChecked));
      }
      if (propagateToChildren && value != null)
      {
        foreach (CheckableDataItem child in Children)
        {
          child.SetCheckedState(value.Value, true, false);
        }
      }
      if (updateAncestors)
      {
        Parent?.UpdateStateFromChildren();
      }
    }

    /// <summary>
    /// This recursive method is typically called for an ancestor node after the
    /// checked state has been updated
    /// </summary>
    private void UpdateStateFromChildren()
    {
      if (!HasChildren)
      {
        return;
      }

      bool checkAll = true;
      bool checkNone = true;
      foreach (CheckableDataItem child in Children)
      {
        checkAll &= child.IsChecked ?? false;
        checkNone &= child.IsChecked == false;
      }

      // The value is true if all children are checked, false if none
      // is checked, and indeterminate otherwise.
      bool? checkState = checkAll ? true : checkNone ? false : null;

      // Don't propagate to the children:
      SetCheckedState(checkState, false, false);

      // Recursion:
      Parent?.UpdateStateFromChildren();
    }

    /// <summary>
    /// This event is raised by <see cref="OnPropertyChanged"/>.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises the <see cref="PropertyChanged"/> event.
    /// </summary>
    /// <param name="propertyName">Name of the property.</param>
    protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}

/*
 * Builds a small tree of CheckableDataItem nodes and checks two things: how setting IsChecked
 * spreads down to children and up to ancestors, and how RefreshCheckedStateFromChildren recomputes
 * each parent from its children.
 */
using AccessibleUIFramework.Controls;
using Xunit;

namespace Tests
{
    /// <summary>The tri-state check logic beneath AccessibleCheckableTreeView (the WPF controls themselves are not run).</summary>
    public class Part_002_AccessibleUIFrameworkTests
    {
        /// <summary>
        /// Shape: root holds group and c, and group holds a and b; every node starts unchecked.
        /// </summary>
        private static (CheckableDataItem root, CheckableDataItem group, CheckableDataItem a, CheckableDataItem b, CheckableDataItem c) Tree()
        {
            var root = new CheckableDataItem(false);
            var group = new CheckableDataItem(false);
            var a = new CheckableDataItem(false);
            var b = new CheckableDataItem(false);
            var c = new CheckableDataItem(false);
            root.AddChild(group);
            root.AddChild(c);
            group.AddChild(a);
            group.AddChild(b);
            return (root, group, a, b, c);
        }

        [Fact]
        public void CheckingAnItemChecksItsChildrenAndUpdatesItsAncestors()
        {
            var (root, group, a, b, c) = Tree();

            // One of group's two children checked makes group indeterminate (null), and that makes
            // root indeterminate too.
            a.IsChecked = true;
            Assert.Null(group.IsChecked);
            Assert.Null(root.IsChecked);

            // Checking group checks both a and b, but root stays null while c is unchecked;
            // checking c then makes root fully checked.
            group.IsChecked = true;
            Assert.Equal(true, b.IsChecked);
            Assert.Null(root.IsChecked);

            c.IsChecked = true;
            Assert.Equal(true, root.IsChecked);

            // Unchecking the root clears every descendant.
            root.IsChecked = false;
            Assert.Equal(new bool?[] { false, false, false, false }, new[] { group.IsChecked, a.IsChecked, b.IsChecked, c.IsChecked });
        }

        [Fact]
        public void SettingIndeterminateTogglesTheItem()
        {
            var (root, group, a, b, _) = Tree();
            // Checking a leaves group indeterminate before the first null is set.
            a.IsChecked = true;

            group.IsChecked = null;   // indeterminate toggles to checked, as a click does
            Assert.Equal(true, group.IsChecked);
            Assert.Equal(true, b.IsChecked);

            // From checked, null toggles group to unchecked; with c also unchecked, root has no
            // checked child and becomes false.
            group.IsChecked = null;
            Assert.Equal(false, group.IsChecked);
            Assert.Equal(false, root.IsChecked);
        }

        [Fact]
        public void RefreshTakesEachParentStateFromItsChildrenBottomUp()
        {
            var root = new CheckableDataItem(true);
            var group = new CheckableDataItem(true);
            var leaf = new CheckableDataItem(null);
            root.AddChild(group);
            group.AddChild(leaf);
            group.AddChild(new CheckableDataItem(true));
            var changed = new System.Collections.Generic.List<string>();
            root.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

            // Bottom-up: the null leaf becomes false, so group has one false and one true child
            // and turns null, and root then follows group to null.
            root.RefreshCheckedStateFromChildren();

            Assert.Equal(false, leaf.IsChecked);   // a leaf can't be indeterminate
            Assert.Null(group.IsChecked);
            Assert.Null(root.IsChecked);
            // Only root's own notifications are recorded, and a single IsChecked change is
            // expected for its move from true to null.
            Assert.Equal(new[] { nameof(CheckableDataItem.IsChecked) }, changed);
        }
    }
}

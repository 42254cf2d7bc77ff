/*
 * A tree view whose items expose the UI Automation Toggle pattern, driven by each data item's
 * nullable IsChecked value. Both the tree and its items generate AccessibleCheckableTreeViewItem
 * containers, so every nesting level builds the custom peers. Those peers create
 * AccessibleCheckableTreeViewDataItemAutomationPeer for each data item. Each data peer listens to
 * the item's IsChecked changes and raises ToggleState change events whenever the mapped state
 * differs from the last one it reported.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace AccessibleUIFramework.Controls
{
   public class AccessibleCheckableTreeView : TreeView
   {
      protected override AutomationPeer OnCreateAutomationPeer()
      {
         return new AccessibleCheckableTreeViewAutomationPeer(this);
      }

      /// <summary>
      /// Nested levels also get this container type, so their automation peers are the custom ones
      /// too.
      /// </summary>
      protected override System.Windows.DependencyObject GetContainerForItemOverride()
      {
         return new AccessibleCheckableTreeViewItem();
      }

      /// <summary>
      /// Items that already are this container type are used directly instead of being wrapped.
      /// </summary>
      protected override bool IsItemItsOwnContainerOverride(object item)
      {
         return item is AccessibleCheckableTreeViewItem;
      }
   }

   public class AccessibleCheckableTreeViewItem : TreeViewItem
   {
      protected override AutomationPeer OnCreateAutomationPeer()
      {
         return new AccessibleCheckableTreeViewItemAutomationPeer(this);
      }

      protected override System.Windows.DependencyObject GetContainerForItemOverride()
      {
         return new AccessibleCheckableTreeViewItem();
      }

      protected override bool IsItemItsOwnContainerOverride(object item)
      {
         return item is AccessibleCheckableTreeViewItem;
      }
   }

   internal class AccessibleCheckableTreeViewItemAutomationPeer : TreeViewItemAutomationPeer
   {
      public AccessibleCheckableTreeViewItemAutomationPeer(AccessibleCheckableTreeViewItem owner) : base(owner)
      {
      }

      private AccessibleCheckableTreeViewItem OwnerItem => (AccessibleCheckableTreeViewItem)base.Owner;

      protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
      {
         // The as-cast yields null when EventsSource is not a data item peer, and the item is then
         // created without a parent data item peer.
         return new AccessibleCheckableTreeViewDataItemAutomationPeer(item, this, EventsSource as TreeViewDataItemAutomationPeer);
      }

      /// <summary>
      /// Builds children only from items whose containers have been generated; items without a
      /// container, such as those under a collapsed node, are left out of the automation tree.
      /// </summary>
      protected override List<AutomationPeer> GetChildrenCore()
      {
         var peers = new List<AutomationPeer>();
         var generator = OwnerItem.ItemContainerGenerator;
         foreach (object item in OwnerItem.Items)
         {
            var container = generator.ContainerFromItem(item);
            if (container != null)
            {
               var peer = FindOrCreateItemAutomationPeer(item);
               if (peer != null)
               {
                  peers.Add(peer);
               }
            }
         }
         return peers;
      }
   }

   internal class AccessibleCheckableTreeViewDataItemAutomationPeer :
      TreeViewDataItemAutomationPeer, IToggleProvider
   {
      /// <summary>
      /// The state reported most recently, compared on each IsChecked notification so repeated
      /// notifications with no real change raise no event.
      /// </summary>
      private ToggleState _lastToggleState;

      public AccessibleCheckableTreeViewDataItemAutomationPeer(object item, TreeViewItemAutomationPeer parentPeer,
                                                               TreeViewDataItemAutomationPeer parentDataItemPeer) :
         base(item, parentPeer, parentDataItemPeer)
      {
         // Both constructors share this setup; they differ only in the parent peer type.
         Initialize(item);
      }

      public AccessibleCheckableTreeViewDataItemAutomationPeer(object item, TreeViewAutomationPeer parentPeer,
                                                               TreeViewDataItemAutomationPeer parentDataItemPeer) :
         base(item, parentPeer, parentDataItemPeer)
      {
         Initialize(item);
      }

      private void Initialize(object item)
      {
         // Seeds the last state with the current one, so the first change is reported against the
         // real starting value.
         _lastToggleState = ToggleState;
         if (item is INotifyPropertyChanged)
         {
            // The weak event manager keeps the subscription from holding the peer alive through
            // the item, and only IsChecked notifications reach the handler.
            PropertyChangedEventManager.AddHandler(
               (INotifyPropertyChanged)item,
               OnDataItemPropertyChanged,
               "IsChecked"
            );
         }
      }

      /// <summary>
      /// Null when the item is not a CheckableDataItem, which makes ToggleState Indeterminate and
      /// Toggle throw.
      /// </summary>
      private CheckableDataItem DataItem => Item as CheckableDataItem;

      internal void RaiseToggleStateChanged(ToggleState oldState, ToggleState newState)
      {
         base.RaisePropertyChangedEvent(TogglePatternIdentifiers.ToggleStateProperty, oldState, newState);
         // Recorded after raising, so the next comparison starts from the state just announced.
         _lastToggleState = newState;
      }

      public override object GetPattern(PatternInterface patternInterface)
      {
         if (patternInterface == PatternInterface.Toggle)
         {
            return this;
         }
         return base.GetPattern(patternInterface);
      }

      /// <summary>
      /// Null item or null IsChecked gives Indeterminate, true gives On and false gives Off.
      /// </summary>
      public ToggleState ToggleState => DataItem?.IsChecked == null ? ToggleState.Indeterminate :
         DataItem.IsChecked.GetValueOrDefault()
            ? ToggleState.On
            : ToggleState.Off;

      public void Toggle()
      {
         if (DataItem == null)
         {
            throw new ElementNotAvailableException();
         }
         // Cycles null to false, false to true and true to null; for example two calls starting
         // from null end at true.
         DataItem.IsChecked = DataItem.IsChecked == null ? false : DataItem.IsChecked == false ? true : (bool?)null;
      }

      private void OnDataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         var newState = ToggleState;
         // Skips the event when the mapped state is unchanged, e.g. a notification that leaves
         // IsChecked at true.
         if (_lastToggleState == newState)
         {
            return;
         }
         RaiseToggleStateChanged(_lastToggleState, newState);
      }
   }

   internal class AccessibleCheckableTreeViewAutomationPeer : TreeViewAutomationPeer
   {
      public AccessibleCheckableTreeViewAutomationPeer(AccessibleCheckableTreeView owner) : base(owner)
      {
      }

      protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
      {
         // Top-level items have no parent data item, so null is passed.
         return new AccessibleCheckableTreeViewDataItemAutomationPeer(item, this, null);
      }
   }
}

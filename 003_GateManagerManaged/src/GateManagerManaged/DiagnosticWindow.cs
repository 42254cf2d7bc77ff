/*
 * Shows every complex feature gate of a composite gate manager in a list view and keeps the list
 * current. The constructor binds an observable collection to the list, subscribes to the manager's
 * state-change event, fills the status bar and queues a full reload. The event handler then swaps
 * changed gates in place until OnClosed unsubscribes. All collection edits are queued on the
 * window's dispatcher, so the bound collection is only touched on its own thread.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Interop;
namespace GateManagerManaged
{
    /// <summary>
    ///     Interaction logic for DiagnosticWindow.xaml
    /// </summary>
    internal partial class DiagnosticWindow
    {
        /// <summary>
        /// Bound to the list view. Replacing an item raises a change notification that redraws that
        /// row.
        /// </summary>
        private readonly ObservableCollection<ComplexFeatureGate> _complexFeatureGates = new ObservableCollection<ComplexFeatureGate>();
        private readonly CompositeGateManager _compositeGateManager;
        private IntPtr _handle;

        public DiagnosticWindow(CompositeGateManager compositeGateManager):base(compositeGateManager.PrimaryGateManager.GateManagerConfig)
        {
            InitializeComponent();
            _featureListView.ItemsSource = _complexFeatureGates;
            _compositeGateManager = compositeGateManager;

            _compositeGateManager.ComplexFeatureGateStateChanged += OnComplexFeatureGateStateChanged;
            UpdateStatusBar();
            Refresh();
        }

        public IntPtr Handle
        {
            get
            {
                // WindowInteropHelper reports zero until the native window exists, so zero is not
                // cached and the lookup is retried.
                if (_handle == IntPtr.Zero)
                {
                    _handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
                }
                return _handle;
            }
        }

        // listen for complex feature gates to be updated on compositeGateManager and update the diagnostic window to reflect those changes.  Done very simply for now. 
        public void Refresh()
        {
            Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    // Clearing first means gates removed from the manager disappear. A null result
                    // leaves the list empty.
                    _complexFeatureGates.Clear();
                    var features = _compositeGateManager.GetComplexFeatureGatesCopy(false,false);
                    if (features != null)
                    {
                        foreach (var gateItem in features)
                        {
                            _complexFeatureGates.Add(gateItem.Value);
                        }
                    }
                }));
        }

        private void UpdateStatusBar()
        {
                string suppressString = string.Empty;
                if (GateManager.GateManagerStates.EAPFeaturesAdminSuppressed)
                {
                    suppressString = "EAP";
                }

                if (GateManager.GateManagerStates.ProductionFeaturesAdminSuppressed)
                {
                    // Yields "EAP", "Production" or "EAP and Production", depending on which admin
                    // suppressions are set.
                    if (!string.IsNullOrWhiteSpace(suppressString))
                    {
                        suppressString = $"{suppressString} and Production";
                    }
                    else
                    {
                        suppressString = "Production";
                    }
                }

                if (!string.IsNullOrWhiteSpace(suppressString))
                {
                    _rightLabel.Content = $"Admin Suppressed {suppressString} Features!";
                }
                else
                {
                    _rightLabel.Content = null;
                }

                GateManagerConfig gmConfig = _compositeGateManager.PrimaryGateManager.GateManagerConfig;
                if (gmConfig == null)  // Before we know anything about a product.
                {
                    _leftLabel.Content = null;
                    return;
                }

                // Set left label to product name, version, processId, locale name, and online (or offline)
                string product = gmConfig.Product;
                // Example: product A with dependents B and C displays as "A (B, C)". A null or
                // empty dependent list leaves the bare product name.
                if (gmConfig.DependentProducts?.Count > 0)
                {
                    string joinedProducts = gmConfig.DependentProducts[0];
                    for (int index = 1; index < gmConfig.DependentProducts.Count; index++)
                    {
                        joinedProducts = $"{joinedProducts}, {gmConfig.DependentProducts[index]}";
                    }

                    product = $"{product} ({joinedProducts})";
                }

                _leftLabel.Content = $"{product} {gmConfig.Version} | {gmConfig.ProcessId} | {gmConfig.Locale.DisplayName} | {(gmConfig.IsOnline ? "Online" : "Offline")}";
        }

        // On Close remove the event listener
        protected override void OnClosed(EventArgs e)
        {
            // Unsubscribing stops the manager's event from holding a reference to the closed
            // window and from queuing updates to it.
            _compositeGateManager.ComplexFeatureGateStateChanged -= OnComplexFeatureGateStateChanged;
            _complexFeatureGates.Clear();
            
            base.OnClosed(e);
        }

        //  We assume the diagnostic window is open, show changes to the variables.
        private void OnComplexFeatureGateStateChanged(ComplexFeatureGate complexFeatureGate)
        {
            Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    // Matches by FeatureId and replaces only the first match. Gates not already
                    // listed are ignored until the next Refresh.
                    for (int index = 0; index < _complexFeatureGates.Count; index++)
                    {
                        if (_complexFeatureGates[index].FeatureId == complexFeatureGate.FeatureId)
                        {
                            _complexFeatureGates[index] = complexFeatureGate;
                            break;
                        }
                    }
                }));
        }
    }
}

/*
 * A control that shows one feature gate with a checkbox and a feedback button. It exposes its own
 * properties to its markup through DataContext and raises SendFeedback with itself when the button
 * is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace GateManagerManaged
{
    public partial class FeatureGateControl : UserControl
    {
        public event FeatureGateControlEventHandler SendFeedback;

        /// <summary>
        /// These defaults are used until the owner assigns values.
        /// </summary>
        public string FeatureGateID { get; set; } = "Feature Gate ID";
        public string FeatureGateName { get; set; } = "Feature Gate Name";
        public string FeatureGateDesc { get; set; } = "Feature Gate Description";
        public string SendFeedbackText { get; set; } = "Send Feedback";
        public bool AllowFeedback { get; set; } = true;

        public FeatureGateControl()
        {
            this.InitializeComponent();
            DataContext = this;
            _sendFeedbackButton.Click += new RoutedEventHandler(OnSendFeedbackButtonClick);
        }

       public bool IsFeatureEnabled
        {
            get
            {
                // An unchecked or indeterminate box reads as disabled.
                return _featureGateCheckBox.IsChecked.GetValueOrDefault();
            }
            set
            {
                _featureGateCheckBox.IsChecked = value;
            }
        }

        void OnSendFeedbackButtonClick(object sender, RoutedEventArgs e)
        {
            SendFeedback?.Invoke(this);
        }

        public delegate void FeatureGateControlEventHandler(FeatureGateControl featureGateControl);
    }
}

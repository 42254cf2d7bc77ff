/*
 * A modal restart prompt that exposes its message and button texts to its markup through
 * DataContext. The owner reads RestartRequested after the prompt closes.
 */
using System.Windows;

namespace GateManagerManaged
{
    public partial class RestartPrompt : GateManagerWindowBase
    {

        public string RestartMessage { get; set; } = "You must restart to apply these changes.";
        public string RestartNowText { get; set; } = "Restart Now";
        public string RestartLaterText { get; set; } = "Restart Later";

        public RestartPrompt(GateManagerConfig gateManagerConfig) : base(gateManagerConfig)
        {
            this.InitializeComponent();
            DataContext = this;
            _restartNowButton.Click += OnRestartNowButtonClick;
        }

        void OnRestartNowButtonClick(object sender, RoutedEventArgs e)
        {
            // Within this window only this handler sets the flag, so closing any other way leaves
            // it false.
            RestartRequested = true;
            Close();
        }

        public bool RestartRequested
        {
            get; set;
        }
    }
}

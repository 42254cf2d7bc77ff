/*
 * A WPF window that shows a feedback image centred over a caller-supplied rectangle. ShowInRect
 * stores the rectangle and shows the window only if the image for the feedback type loads; the
 * layout then raises SizeChanged, whose handler recentres the window over that stored rectangle.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VoiceAssistant.Shared;
using VoiceAssistantTypeLib;

namespace SpeechControl.Feedback
{
    /// <summary>
    /// Interaction logic for VisualFeedback.xaml
    /// </summary>
    internal partial class VisualFeedback : Window
    {
        /// <summary>
        /// Feedback types missing from this map make ShowInRect do nothing, leaving the window in
        /// whatever state it was.
        /// </summary>
        private static readonly Dictionary<VisualFeedbackTypes, string> _bitmaps = new()
        {
            { VisualFeedbackTypes.RecognizingSpeech, "Microphone.png" },
            { VisualFeedbackTypes.RecognizingLanguage, "Spin.png" }
        };

        private Rect _rect;

        public VisualFeedback()
        {
            InitializeComponent();
            SizeChanged += OnSizeChanged;
        }

        public void ShowInRect(VisualFeedbackTypes visualFeedbackType, Rect rect)
        {
            _rect = rect;

            if (_bitmaps.ContainsKey(visualFeedbackType))
            {
                string uri = GetImageUriBase() + _bitmaps[visualFeedbackType];

                BitmapImage bitmapImage = null;

                try
                {
                    bitmapImage = new(new(uri));
                }
                catch (Exception ex)
                {
                    ExceptionLogging.Log("GetPredictionAsync", ex);
                }

                if (bitmapImage != null)
                {
                    DpiScale dpiScale = VisualTreeHelper.GetDpi(this);
                    _image.Source = bitmapImage;
                    // Dividing by the DPI scale shows the image at its native pixel size: a
                    // 64-pixel bitmap at scale 2.0 is 32 units wide.
                    _image.Width  = bitmapImage.PixelWidth  / dpiScale.DpiScaleX;
                    _image.Height = bitmapImage.PixelHeight / dpiScale.DpiScaleY;
                    _image.Stretch = Stretch.None;
                    base.Show();
                }
            }
        }

        public void DisplayText(string text)
        {
            _text.Text = text;
            _text.Visibility = string.IsNullOrWhiteSpace(text) ?
                                     Visibility.Collapsed
                                  :  Visibility.Visible;
        }

        private bool UseHighContrastBitmaps()
        {
            // High-contrast images are used only when a high-contrast theme is on and its window
            // colour is not white, so a white-background theme keeps the normal images.
            return SystemParameters.HighContrast &&
                   !SystemColors.WindowBrush.Color.Equals(Colors.White);
        }

        private string GetImageUriBase()
        {
            string uri = "pack://application:,,,/Feedback/Images/";

            if (UseHighContrastBitmaps())
                uri += "HighContrast/";

            return uri;
        }

        private void UpdateLocation(Size size)
        {
            if (!_rect.IsEmpty)
            {
                DpiScale dpiScale = VisualTreeHelper.GetDpi(this);

                // Converts the rectangle's centre from device pixels to device-independent units
                // and subtracts half the window size: Left 100, Right 500, scale 2.0, width 50
                // gives (600 / 2 - 50) / 2 = 125.
                Left = ((_rect.Left + _rect.Right ) / dpiScale.DpiScaleX - size.Width) / 2;
                Top  = ((_rect.Top  + _rect.Bottom) / dpiScale.DpiScaleY - size.Height) / 2;
            }
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateLocation(e.NewSize);
        }
    }
}

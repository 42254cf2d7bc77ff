/*
 * Exercises the Picture Smart Controller end to end. Each test writes a PNG into a temp folder,
 * asks the lazily created Controller to analyse it against a local PictureSmartServer on a free
 * loopback port, and reads what arrives at a notification sink. The sink pushes results, errors,
 * chat answers and AI labels into blocking collections, so each test waits up to Wait for its
 * callback instead of polling. Feature gate files are written in the constructor, and Dispose
 * stops the Controller, then the server, then removes the temp folder and the gate files.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using GateManagerManaged;
using ImageRecognition;
using Interop.ImageRecognition;
using PictureSmartService;
using Xunit;

namespace Tests
{
    /// <summary>Picture Smart (021): Controller created, configured and started as the screen reader does, with the
    /// Picture Smart feature gates on, against the web service stand-in on 127.0.0.1.</summary>
    [Collection("FeatureGates")]
    public class Part_021_ImageRecognitionTests : IDisposable
    {
        /// <summary>
        /// Upper bound for every wait on a sink collection; a callback that never comes fails the
        /// test after 30 seconds instead of hanging it.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);
        private readonly GateTestFiles m_gates;
        private readonly string m_dir = Directory.CreateTempSubdirectory("ps021").FullName;
        private readonly PictureSmartServer m_server;
        private readonly Sink m_sink = new Sink();
        /// <summary>
        /// Null until a test reads Commands or Configuration; tests that never do leave no
        /// Controller to stop.
        /// </summary>
        private Controller m_controller;

        public Part_021_ImageRecognitionTests()
        {
            // Gate file with the three Picture Smart flags set to true.
            m_gates = new GateTestFiles("{\"JAWS.PictureSmartAI\":true,\"JAWS.PictureSmartChat\":true,\"JAWS.PictureSmartGeminiChat\":true}", "JAWS");
            m_gates.Config("JAWS", true); // the JAWS settings files go at the end; none now, so Init waits for the flags
            // Any settings file left at that path is deleted before the Controller starts.
            string jawsSettings = FeatureGateSettingsFactory.GetSettingsFilePath("JAWS", new Version(1, 0), true);
            if (File.Exists(jawsSettings))
                File.Delete(jawsSettings);
            // The server listens on a port that was free when checked and is built with version
            // 20.0, the version the old-version test goes below.
            m_server = new PictureSmartServer(FreePort(), "20.0");
            m_server.Start();
        }

        public void Dispose()
        {
            // Done is called only on a Controller that a test created, and before the server goes
            // away.
            if (m_controller != null)
                ((IImageRecognitionController)m_controller).Done();
            m_server.Dispose();
            Directory.Delete(m_dir, true);
            m_gates.Dispose();
        }

        [Fact]
        public void DescribeFile_AIRoute_HtmlReachesSink()
        {
            // Multi option with a #IMPORTANT-prefixed prompt: the result carries an Important
            // Notice with the rest of the prompt text, and no more-results section.
            Commands.AnalyzeFileAsync(Picture("photo.png", 120, 80), PSServiceOptions.PSServiceOptions_Multi, "#IMPORTANTCheck the light", "");

            string html = m_sink.NextResult();
            Assert.Contains("mostly <strong>red</strong>", html);
            Assert.Contains("<li>Format: JPEG</li>", html);
            Assert.Contains("120 × 80 pixels", html);
            Assert.Contains("Important Notice", html);
            Assert.Contains("Check the light", html);
            Assert.DoesNotContain("more-results", html);
            Assert.True(m_sink.Started > 0);
        }

        [Fact]
        public void DescribeFile_Legacy_CaptionLogoAndSmallImageWarning()
        {
            string file = Picture("small.png", 40, 30);
            // Legacy option on a 40×30 picture: the result has a confidence caption, an embedded
            // base64 PNG, a small-image warning, and a link that repeats the file path
            // HTML-quoted.
            Commands.AnalyzeFileAsync(file, PSServiceOptions.PSServiceOptions_Legacy, "", "");

            string html = m_sink.NextResult();
            Assert.Matches("a red landscape picture \\(confidence.\\d+%\\)", html);
            Assert.Contains("data:image/png;base64,", html);
            Assert.Contains("This image is very small", html);
            Assert.Contains("PictureSmartWithSelectedFileCommon(&quot;" + file + "&quot;,5)", html);
        }

        [Fact]
        public void DescribeFile_MissingFile_ReportsError()
        {
            // A path that was never written reaches the sink as the generic error text, not as an
            // exception from the call.
            Commands.AnalyzeFileAsync(Path.Combine(m_dir, "none.png"), PSServiceOptions.PSServiceOptions_Single, "", "");

            Assert.StartsWith("An unexpected error has occurred.", m_sink.NextResult());
        }

        [Fact]
        public void DescribeFile_ServiceRefusesOldVersion_UpgradeMessage()
        {
            Commands.AnalyzeFileAsync(Picture("photo.png", 120, 80), PSServiceOptions.PSServiceOptions_Single, "", "");
            Assert.Contains("mostly <strong>red</strong>", m_sink.NextResult());

            // The same request succeeds at the constructor's product version; after
            // SetProductVersion sets it to 19.5, the service answers with the not-available
            // message.
            Configuration.SetProductVersion("19.5");
            Commands.AnalyzeFileAsync(Picture("photo.png", 120, 80), PSServiceOptions.PSServiceOptions_Single, "", "");
            Assert.Contains("not available for this version of your software", m_sink.NextResult());
        }

        [Fact]
        public void DescribeFile_ServiceUnreachable_ReportsError()
        {
            // FreePort returns a port whose listener is already stopped, so nothing answers there
            // and the request fails.
            Configuration.SetServerName("http://127.0.0.1:" + FreePort());
            Commands.AnalyzeFileAsync(Picture("photo.png", 120, 80), PSServiceOptions.PSServiceOptions_Single, "", "");

            Assert.StartsWith("An unexpected error has occurred.<br/><br/>", m_sink.NextResult());
        }

        [Fact]
        public void DescribeFile_FusionAIRoute_ReachesOnRequestError()
        {
            // OnRequestRouting now returns the FusionAI route, and this request ends in
            // OnRequestError, not OnRequestComplete.
            m_sink.Route = PSRequestRoute.PSRequestRoute_FusionAI;
            Commands.AnalyzeFileAsync(Picture("photo.png", 120, 80), PSServiceOptions.PSServiceOptions_Single, "", "");

            Assert.True(m_sink.Errors.TryTake(out _, Wait));
        }

        [Fact]
        public void CachedArea_SecondPass_ChecksHash()
        {
            // Before any analysis nothing is cached, and the call throws with this HResult.
            var noCache = Assert.ThrowsAny<Exception>(() => Commands.AnalyzeCachedAreaAsync("ps00", PSServiceOptions.PSServiceOptions_Single, "", ""));
            Assert.Equal(unchecked((int)0x847F1003), noCache.HResult);

            // The FaceInView result embeds the cache key, ps followed by 32 hex digits and
            // HTML-quoted, which the regex pulls out.
            Commands.AnalyzeFileAsync(Picture("face.png", 120, 80), PSServiceOptions.PSServiceOptions_FaceInView, "", "");
            string hash = Regex.Match(m_sink.NextResult(), "PictureSmartWithCachedArea\\(&quot;(ps[0-9a-f]{32})&quot;").Groups[1].Value;
            Assert.NotEmpty(hash);

            // A key with the right shape that is not the one the result carried throws with a
            // different HResult from the empty-cache case.
            var mismatch = Assert.ThrowsAny<Exception>(() => Commands.AnalyzeCachedAreaAsync("ps" + new string('0', 32), PSServiceOptions.PSServiceOptions_Single, "", ""));
            Assert.Equal(unchecked((int)0x847F1004), mismatch.HResult);

            // The real key with a question: the answer echoes the question and describes the
            // cached picture.
            Commands.AnalyzeCachedAreaAsync(hash, PSServiceOptions.PSServiceOptions_Single, "", "What is it?");
            string html = m_sink.NextResult();
            Assert.Contains("<p>What is it?</p>", html);
            Assert.Contains("this landscape picture is mostly red", html);
        }

        [Fact]
        public void Chat_FollowUp_MarkdownComesBackAsHtml()
        {
            Commands.AnalyzeFileAsync(Picture("photo.png", 120, 80), PSServiceOptions.PSServiceOptions_Single, "", "");
            // The conversation id comes from the data-conversation attribute: 36 characters of hex
            // digits and dashes in GUID form.
            string conversation = Regex.Match(m_sink.NextResult(), "data-conversation=\"([0-9a-f-]{36})\"").Groups[1].Value;
            Assert.NotEmpty(conversation);

            Commands.SendChatRequestAsync("What colour is it?", "gemini", conversation);
            Assert.True(m_sink.Chats.TryTake(out var answer, Wait));
            Assert.Equal(PSChatStatus.PSChatStatus_OK, answer.Status);
            Assert.Contains("<em>What colour is it?</em>", answer.Message);
            // Markdown emphasis and list items come back as em and li; the 7\d% pattern fits Red's
            // fill, which is three quarters red at width 120.
            Assert.Matches("<li>Colour: mostly red \\(7\\d% of the picture\\)</li>", answer.Message);

            // A freshly made GUID names no conversation, so the chat answer has error status.
            Commands.SendChatRequestAsync("And now?", "gemini", Guid.NewGuid().ToString());
            Assert.True(m_sink.Chats.TryTake(out answer, Wait));
            Assert.Equal(PSChatStatus.PSChatStatus_Error, answer.Status);
            Assert.StartsWith("Unknown conversation", answer.Message);
        }

        [P021DisplayFact]
        public void AILabel_AfterRestart_LabelTypeAndStateReachSink()
        {
            // Reading Commands creates and starts the Controller, which is then stopped and
            // started again before the label request.
            _ = Commands;
            ((IImageRecognitionController)m_controller).Done();
            ((IImageRecognitionController)m_controller).Init();

            var context = new tagRECT { left = 0, top = 0, right = 200, bottom = 120 };
            // The control sits inside the context rectangle, and on Linux its edges match the
            // painted rectangle: right 140 = 40 + 100, bottom 70 = 30 + 40.
            var control = new tagRECT { left = 40, top = 30, right = 140, bottom = 70 };
            if (OperatingSystem.IsLinux())
                X11Screen.Paint((0, 0, 200, 120, 0xFFFFFF), (40, 30, 100, 40, 0x1EA01E)); // a green button in a white window
            Commands.SendAILabelRequestAsync(context, control, "button");

            Assert.True(m_sink.Labels.TryTake(out var label, Wait));
            Assert.Equal(PSAILabelStatus.PSAILabelStatus_OK, label.Status);
            if (OperatingSystem.IsLinux())
                Assert.Equal("Green button", label.Label); // the colour inside the red frame, not the context's
            else
                Assert.EndsWith(" button", label.Label);
            Assert.Equal("button", label.Type);
            // The state may be either enabled or disabled.
            Assert.Contains(label.State, new[] { "enabled", "disabled" });
        }

        [Fact]
        public void WatchedFolder_NewPicture_DescribedWhenEnabled()
        {
            // OnQueryEnabled will report 1 to the Controller.
            m_sink.Enabled = 1;
            // The Controller is started before the picture is saved into the watched folder.
            _ = Commands;
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "PictureSmart");
            // The GUID keeps the file name unique in the shared Pictures folder, and finally
            // deletes the file whatever the asserts do.
            string file = Path.Combine(folder, "ps021-" + Guid.NewGuid().ToString("N") + ".png");
            try
            {
                using (Bitmap bitmap = Red(120, 80))
                    bitmap.Save(file, ImageFormat.Png);

                Assert.Contains("mostly <strong>red</strong>", m_sink.NextResult());
                // Telemetry must hold an IRAnalyze data point whose Type attribute is watcher.
                Assert.Contains(m_gates.TelemetryLines(), line => line.GetProperty("DataPoint").GetString() == "IRAnalyze"
                    && line.GetProperty("Attributes").GetProperty("Type").GetString() == "watcher");
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>The Controller, created on first use and started the way the screen reader starts it.</summary>
        private IImageRecognitionCommands Commands
        {
            get
            {
                // The first read builds the Controller, points it at the local server, registers
                // the sink and then calls Init; later reads return the same object.
                if (m_controller == null)
                {
                    m_controller = new Controller();
                    ((IImageRecognitionConfiguration)m_controller).SetServerName(m_server.BaseUrl);
                    ((IImageRecognitionController)m_controller).RegisterForNotifications(m_sink);
                    ((IImageRecognitionController)m_controller).Init();
                }
                return m_controller;
            }
        }

        private IImageRecognitionConfiguration Configuration
        {
            // Casts the same Controller, so a configuration call also creates and starts it on
            // first use.
            get { return (IImageRecognitionConfiguration)Commands; }
        }

        /// <summary>A picture three quarters red, one quarter blue.</summary>
        private string Picture(string name, int width, int height)
        {
            // Writes into the per-instance temp folder; reusing a name overwrites the earlier
            // file.
            string path = Path.Combine(m_dir, name);
            using (Bitmap bitmap = Red(width, height))
                bitmap.Save(path, ImageFormat.Png);
            return path;
        }

        private static Bitmap Red(int width, int height)
        {
            var bitmap = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.FromArgb(210, 20, 20));
                // Blue covers from x = width * 3 / 4 to the right edge, with integer division:
                // width 120 gives red at 0 to 89 and blue at 90 to 119, and width 40 gives red at
                // 0 to 29 and blue at 30 to 39.
                graphics.FillRectangle(Brushes.Blue, width * 3 / 4, 0, width - width * 3 / 4, height);
            }
            return bitmap;
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick a free loopback port; the listener is stopped at once so
            // the port can be handed on.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private sealed class Sink : IImageRecognitionNotification
        {
            /// <summary>
            /// The test sets or reads these plain fields, and the Controller reads Route and
            /// Enabled through the callbacks below.
            /// </summary>
            public PSRequestRoute Route = PSRequestRoute.PSRequestRoute_WebAPI;
            public int Enabled;
            public int Started;
            /// <summary>
            /// Each callback with a payload adds to its own blocking collection, so tests can
            /// TryTake with a timeout.
            /// </summary>
            public readonly BlockingCollection<string> Results = new BlockingCollection<string>();
            public readonly BlockingCollection<bool> Errors = new BlockingCollection<bool>();
            public readonly BlockingCollection<(PSChatStatus Status, string Message)> Chats = new BlockingCollection<(PSChatStatus, string)>();
            public readonly BlockingCollection<(PSAILabelStatus Status, string Label, string Type, string State)> Labels = new BlockingCollection<(PSAILabelStatus, string, string, string)>();

            /// <summary>The next result; then a moment for the Controller to close the request, as it drops one that
            /// comes while another is in progress.</summary>
            public string NextResult()
            {
                Assert.True(Results.TryTake(out string result, Wait), "no result reached the sink");
                System.Threading.Thread.Sleep(200);
                return result;
            }

            /// <summary>
            /// Only Started counts calls; the processing callbacks are ignored.
            /// </summary>
            public void OnRequestStarted() { Started++; }
            public void OnRequestProcessing() { }
            public void OnRequestComplete(string result) { Results.Add(result); }
            public void OnRequestError() { Errors.Add(true); }
            public PSRequestRoute OnRequestRouting() { return Route; }
            public void OnChatRequestProcessing() { }
            public void OnChatResponse(PSChatStatus status, string message) { Chats.Add((status, message)); }
            public void OnAILabelProcessing() { }
            public void OnAILabelResponse(PSAILabelStatus status, string label, string type, string state) { Labels.Add((status, label, type, state)); }
            public void OnQueryEnabled(out int enabled) { enabled = Enabled; }
        }
    }

    /// <summary>Draws filled rectangles (x, y, width, height, 0xRRGGBB) straight onto the X display's root window. The
    /// connection stays open: Xvfb clears the screen when its last client leaves.</summary>
    internal static class X11Screen
    {
        [System.Runtime.InteropServices.DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(string name);
        [System.Runtime.InteropServices.DllImport("libX11.so.6")] private static extern IntPtr XDefaultRootWindow(IntPtr display);
        [System.Runtime.InteropServices.DllImport("libX11.so.6")] private static extern IntPtr XDefaultGC(IntPtr display, int screen);
        [System.Runtime.InteropServices.DllImport("libX11.so.6")] private static extern int XSetForeground(IntPtr display, IntPtr gc, nuint colour);
        [System.Runtime.InteropServices.DllImport("libX11.so.6")] private static extern int XFillRectangle(IntPtr display, IntPtr window, IntPtr gc, int x, int y, uint width, uint height);
        [System.Runtime.InteropServices.DllImport("libX11.so.6")] private static extern int XSync(IntPtr display, bool discard);

        public static void Paint(params (int X, int Y, int Width, int Height, int Colour)[] rectangles)
        {
            IntPtr display = XOpenDisplay(null);
            // XOpenDisplay with a null name uses the DISPLAY variable, and it returns zero when no
            // display could be opened.
            Assert.NotEqual(IntPtr.Zero, display);
            IntPtr root = XDefaultRootWindow(display), gc = XDefaultGC(display, 0);
            foreach (var r in rectangles)
            {
                // The colour goes to XSetForeground as a pixel value, and then each rectangle is
                // filled on the root window.
                XSetForeground(display, gc, (nuint)r.Colour);
                XFillRectangle(display, root, gc, r.X, r.Y, (uint)r.Width, (uint)r.Height);
            }
            // XSync waits until the X server has handled every drawing request, so the rectangles
            // are on screen before Paint returns.
            XSync(display, false);
        }
    }

    /// <summary>The AI label job captures the screen: it runs where there is a display (xvfb-run on Linux).</summary>
    public sealed class P021DisplayFactAttribute : FactAttribute
    {
        public P021DisplayFactAttribute()
        {
            // Skips only on Linux with DISPLAY unset or empty; on other systems the test runs
            // without this check.
            if (OperatingSystem.IsLinux() && string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                Skip = "needs an X display (xvfb-run): the label job captures the screen";
        }
    }
}

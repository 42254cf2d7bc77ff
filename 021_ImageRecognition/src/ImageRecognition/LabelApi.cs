/*
 * Captures a screen region around a UI control, outlines the control in red, shrinks the image to
 * at most 1024 pixels wide as JPEG, and posts it with the control type and client settings as
 * multipart form data to a versioned label endpoint. SendAILabelRequest drives the whole path:
 * capture, encode, build the body, add signed headers, send, then parse the JSON reply into
 * LabelResponse. Success and failure both reach the controller's notification sink through
 * NotifyAILabelResponse. While a request is outstanding, a timer raises processing notices. One
 * request runs at a time, and the finally block clears both the in-progress flag and the timer.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Net.Http;
using System.Net.Http.Headers;
using SyraRex;
using ImageRecognition.Utilities;
using Interop.ImageRecognition;
using ImageMagick;
using System.Security.Cryptography;
using System.IO;
using System.Threading.Tasks;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace ImageRecognition
{
    public class LabelApi : IDisposable
    {
        private const int LabelApiVersion = 10;
        /// <summary>
        /// Shared by all instances; its width also sets how far the outline is pushed outside the
        /// control, so the red line does not cover the control's own pixels.
        /// </summary>
        private static readonly Pen _highlightPen = new Pen(Color.Red, 2.0f);

        private const int MaximumImageWidth = 1024;

        private readonly IController _controller;
        private readonly HttpClient _httpClient;
        private bool _requestInProgress = false;
        private SignalTimer _inProgressTimer;
        private bool _isDisposed = false;
        private readonly object _timerLock = new object();

        /// <summary>
        /// The client comes from the factory and is owned by this object from then on; Dispose
        /// releases it. Its Timeout comes from configuration, and when it elapses the send surfaces
        /// as the TaskCanceledException handled in SendAILabelRequest.
        /// </summary>
        public LabelApi(IController controller, Func<HttpClient> httpClientFactory)
        {
            _controller = controller;
            _httpClient = httpClientFactory();
            _httpClient.Timeout = _controller.Configuration.ConnectionTimeout;
        }

        private static string SecurityKey
        {
            get { return "YOUR_SECURITY_KEY"; }
        }

        private string LabelEndpointUrl
        {
            // For a configured server name S this yields S/api/v10/CreateLabel, so changing
            // LabelApiVersion changes the route.
            get { return $"{_controller.Configuration.ServerName}/api/v{LabelApiVersion}/CreateLabel"; }
        }

        public async Task SendAILabelRequest(Rectangle contextRect, Rectangle controlRect, string controlType)
        {
            // A call made while another is pending returns at once and sends no notification at
            // all, not even an error.
            if (_requestInProgress)
            {
                Logging.FSLogWarning(Logger.Controller, "Request already in progress. Ignoring new request.");
                return;
            }

            _requestInProgress = true;
            // The first processing notice is scheduled after 1000 ms; later ones come from
            // NotifyAILabelInProgress.
            StartProgressTimer(firstTime: true);

            // Stays OK only on the success path, so the finally block raises an error notice
            // exactly when some branch changed it.
            PSAILabelStatus status = PSAILabelStatus.PSAILabelStatus_OK;

            try
            {
                using (Bitmap bitmap = CaptureFromScreen(contextRect, controlRect))
                {
                    byte[] imageBytes = ConvertBitmapToByteArray(bitmap);

                    using (MultipartFormDataContent requestContent = BuildMultipartRequestContent(imageBytes, controlType))
                    {
                        try
                        {
                            var request = new HttpRequestMessage()
                            {
                                Method = HttpMethod.Post,
                                RequestUri = new Uri(LabelEndpointUrl),
                                Content = requestContent,
                            };
                            
                            ConfigureRequestHeaders(request.Headers);

                            var response = await _httpClient.SendAsync(request);

                            if (response.IsSuccessStatusCode)
                            { 
                                // A reply body that is not valid JSON throws here and falls into
                                // the general catch below, which turns a 2xx reply into an error
                                // notice.
                                var result = LabelResponse.FromString(await response.Content.ReadAsStringAsync());
                                NotifyAILabelOkResponse(result);
                                return;
                            }
                            else
                            {
                                Logging.FSLogError(Logger.Controller, "Post failed {0}, {1}", response.StatusCode, response.ReasonPhrase ?? "");
                                status = PSAILabelStatus.PSAILabelStatus_Error;
                                return;
                            }
                        }
                        catch (TaskCanceledException)
                        {
                            Logging.FSLogWarning(Logger.Controller, "URL Cancelled {0}", LabelEndpointUrl);
                            status = PSAILabelStatus.PSAILabelStatus_Error;
                            return;
                        }
                        catch (Exception ex)
                        {
                            Logging.FSLogError(Logger.Controller, "URL Exception " + LabelEndpointUrl + ": " + ex.Message);
                            status = PSAILabelStatus.PSAILabelStatus_Error;
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.FSLogError(Logger.Controller, "Label exception: " + ex.Message);
                status = PSAILabelStatus.PSAILabelStatus_Error;
                return;
            }
            finally
            {
                // Runs on every exit, including the early returns in the catch blocks, so the
                // guard and the timer are always reset.
                _requestInProgress = false;
                StopProgressTimer();

                if (status != PSAILabelStatus.PSAILabelStatus_OK)
                {
                    NotifyAILabelErrorResponse(status);
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls harmless.
            if (_isDisposed) return;

            _isDisposed = true;

            if (disposing)
            {
                _httpClient?.Dispose();
            }
        }

        private static void AddStringContentIfNotEmpty(MultipartFormDataContent content, string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                content.Add(new StringContent(value), name);
            }
        }

        private static void AddHeaderIfNotEmpty(HttpRequestHeaders headers, string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                headers.Add(name, value);
            }
        }

        private static string GenerateMd5Hash(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                // ASCII encoding turns any non-ASCII character into '?', so two inputs that differ
                // only there hash the same.
                byte[] inputData = System.Text.Encoding.ASCII.GetBytes(input);
                byte[] hashBytes = md5.ComputeHash(inputData);

                // Yields 32 uppercase hex characters for the 16-byte digest.
                return Convert.ToHexString(hashBytes);
            }
        }

        private static byte[] ConvertBitmapToByteArray(Bitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Jpeg);
                stream.Seek(0, SeekOrigin.Begin);
                var magickImage = new MagickImage(stream);
                if (magickImage.Width > MaximumImageWidth)
                {
                    // A height of 0 keeps the aspect ratio, so a 2048x1536 capture becomes
                    // 1024x768; narrower images pass through unchanged.
                    magickImage.Resize(MaximumImageWidth, 0);
                }
                // The image was read from JPEG, so it is written back in that format, matching the
                // image/jpeg part built later.
                return magickImage.ToByteArray();
            }
        }

        private static Bitmap CaptureFromScreen(Rectangle contextRect, Rectangle controlRect)
        {
            Bitmap bitmap = null;
            try
            {
                // On failure the partial bitmap is disposed in the catch and the exception is
                // rethrown to SendAILabelRequest; on success the caller owns it.
                bitmap = new Bitmap(contextRect.Width, contextRect.Height);

                using Graphics graphics = Graphics.FromImage(bitmap);
                graphics.CopyFromScreen(contextRect.Location, Point.Empty, contextRect.Size);

                var imageBounds = new Rectangle(Point.Empty, contextRect.Size);
                // Converts the control's screen position into bitmap coordinates. Example: context
                // at (100,50) sized 400x300, control at (150,80) sized 60x20, gives (50,30);
                // inflating by 2 gives (48,28) sized 64x24.
                var relativeLocation = new Point(controlRect.Left - contextRect.Left, controlRect.Top - contextRect.Top);
                var drawnRect = new Rectangle(relativeLocation, controlRect.Size);
                drawnRect.Inflate((int)_highlightPen.Width, (int)_highlightPen.Width);
                // Clips the outline to the bitmap, so a control at or past the context edge still
                // gets a visible border instead of one drawn off-image.
                drawnRect.Intersect(imageBounds);
                graphics.DrawRectangle(_highlightPen, drawnRect);
                SaveDebugCopy(bitmap);
                return bitmap;
            }
            catch (Exception ex)
            {
                Logging.FSLogError(Logger.Controller, "Error capturing from screen: " + ex.Message);
                bitmap?.Dispose();
                throw;
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Security", "CA1416:Validate platform compatibility", Justification = "Debug only")]
        private static void SaveDebugCopy(Bitmap bitmap)
        {
            var debugOutputFlag = Environment.GetEnvironmentVariable("DRAVIZA_AILABELER_DEBUGIMG");
            // The comparison is case-sensitive; only the exact value TRUE writes the file, and
            // each capture overwrites the same file in the user's Documents folder.
            if (debugOutputFlag != "TRUE") { return; }
            var debugOutputPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "draviza-ailabeler-debugimg.jpg");
            bitmap.Save(debugOutputPath);
        }

        private void StartProgressTimer(bool firstTime = false)
        {
            lock (_timerLock)
            {
                // Each call replaces the field with a new timer. The callback gets this instance
                // as its state, so it can reach NotifyAILabelInProgress from a static lambda.
                _inProgressTimer = new SignalTimer();
                // The callback is handed 1000 ms for the first notice and 4000 ms for each repeat.
                _inProgressTimer.Start(firstTime ? 1000 : 4000, this,
                    (state, timedOut) => (state as LabelApi)?.NotifyAILabelInProgress());
            }
        }

        private void StopProgressTimer()
        {
            lock (_timerLock)
            {
                // Tolerates a second stop, or a stop before any start.
                if (_inProgressTimer == null)
                    return;

                _inProgressTimer.Stop();
                _inProgressTimer.Dispose();
                _inProgressTimer = null;
            }
        }

        private void ConfigureRequestHeaders(HttpRequestHeaders headers)
        {
            // Range is 0 to int.MaxValue - 1.
            int validationValue = RandomNumberGenerator.GetInt32(int.MaxValue);

            // X-Transaction is the MD5 of the key followed by the decimal validation number, so
            // the two headers must be sent together and built from the same value.
            string transactionValue = GenerateMd5Hash(SecurityKey + validationValue.ToString());

            headers.Add("X-Version", "1");
            headers.Add("X-Validation", validationValue.ToString());
            headers.Add("X-Transaction", transactionValue);

            AddHeaderIfNotEmpty(headers, "ProductName", _controller.Configuration.ProductName);
            AddHeaderIfNotEmpty(headers, "ProductVersion", _controller.Configuration.ProductVersion);

            if (_controller.DebugMode) { headers.Add("DEBUGSERVICE", "1"); }
        }

        private MultipartFormDataContent BuildMultipartRequestContent(byte[] imageBytes, string controlType)
        {
            MultipartFormDataContent content = new MultipartFormDataContent();

            try
            {
                ByteArrayContent imageContent = new ByteArrayContent(imageBytes);
                imageContent.Headers.ContentType = MediaTypeHeaderValue.Parse("image/jpeg");
                content.Add(imageContent, "image", "image.jpg");

                AddStringContentIfNotEmpty(content, "control_type", controlType);
                AddStringContentIfNotEmpty(content, "language", _controller.Configuration.Language);
                AddStringContentIfNotEmpty(content, "client_id", _controller.ClientId);
                AddStringContentIfNotEmpty(content, "client_authtype", _controller.Configuration.ClientAuthType);
                AddStringContentIfNotEmpty(content, "client_edition", _controller.Configuration.ClientEdition);
                // The enum is always sent as its number, so this field is never skipped.
                AddStringContentIfNotEmpty(content, "age_group", ((int)_controller.Configuration.AgeGroup).ToString());
                AddStringContentIfNotEmpty(content, "context_id", "YOUR_CONTEXT_ID");

                return content;
            }
            catch
            {
                // On success the caller's using block owns and disposes the content, along with
                // the image part added to it.
                content?.Dispose();
                throw;
            }
        }

        private void NotifyAILabelOkResponse(LabelResponse response)
        {
            NotifyAILabelResponse(PSAILabelStatus.PSAILabelStatus_OK, response);
        }

        private void NotifyAILabelErrorResponse(PSAILabelStatus status)
        {
            NotifyAILabelResponse(status, null);
        }

        private void NotifyAILabelResponse(PSAILabelStatus status, LabelResponse response)
        {
            try
            {
                // The sink may be null. An error notice passes null label, type and state; a
                // parsed reply that came back null does the same.
                _controller.Notification?.OnAILabelResponse(status, response?.Label, response?.Type, response?.State);
            }
            catch (Exception ex)
            {
                // Exceptions from the sink are logged and swallowed, so a faulty handler cannot
                // change the request's outcome.
                Logging.FSLogError(Logger.Controller, ex);
            }
        }

        private void NotifyAILabelInProgress()
        {
            try
            {
                _controller.Notification?.OnAILabelProcessing();
            }
            catch (Exception ex)
            {
                Logging.FSLogError(Logger.Controller, ex);
            }

            // Re-arming under the same lock as StopProgressTimer keeps the check and the new timer
            // from interleaving with a stop; the lock is reentrant, so the nested acquire in
            // StartProgressTimer does not block.
            lock (_timerLock)
            {
                if (_requestInProgress)
                    StartProgressTimer();
            }
        }

        internal class LabelResponse
        {
            private static readonly JsonSerializerOptions _jsonSerializerOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

            public string Label { get; set; } = string.Empty;

            public string Type { get; set; } = string.Empty;

            public string State { get; set; } = string.Empty;

            public bool HasState { get; set; }

            public static LabelResponse FromString(string response)
            {
                // Unwraps a reply that may be a quoted, escaped string wrapped in markdown fences.
                // Example: the text "```json\n{\"label\":\"OK\"}\n```" unescapes to quotes, fences
                // and newlines around the object; removing the fences and newlines and trimming
                // the quotes leaves {"label":"OK"}, and the case-insensitive options map label to
                // Label.
                return JsonSerializer.Deserialize<LabelResponse>(
                    Regex.Unescape(response).Replace("```json", "").Replace("```", "").Replace("\\n", "").Replace("\n", "").Trim('"').Trim()
                    , _jsonSerializerOptions);
            }
        }
    }
}

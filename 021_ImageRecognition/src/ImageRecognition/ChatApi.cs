/*
 * Sends a chat prompt to the server's versioned Chat endpoint and reports the result through the
 * controller's notification interface. SendChatRequest starts a progress timer, then posts a JSON
 * ChatRequest built from the controller's configuration. An HTTP failure, a missing or non-"OK"
 * response, or any exception each ends in an error notification. A successful message is turned
 * from Markdown into HTML and sent as OK. While the request runs, the timer callback keeps sending
 * processing notifications, and the finally block stops the timer on every path.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using SyraRex;
using Interop.ImageRecognition;

namespace ImageRecognition
{
    public class ChatApi
    {
        /// <summary>
        /// Goes into the endpoint path, giving ".../api/v10/Chat".
        /// </summary>
        private const int ChatApiVersion = 10;
        private const int ProgressTimerPeriod = 4000;
        private readonly IController _controller;
        private readonly HttpClient _httpClient;
        private SignalTimer _progressTimer;

        public ChatApi(IController controller, Func<HttpClient> httpClientFactory)
        {
            _controller = controller;
            _httpClient = httpClientFactory();
            // The timeout is read once here, so later changes to ConnectionTimeout do not affect
            // this client.
            _httpClient.Timeout = _controller.Configuration.ConnectionTimeout;
        }

        private string ChatEndpointUrl
        {
            // Built on each access, so it uses the current ServerName; for a ServerName S the
            // result is "S/api/v10/Chat".
            get { return $"{_controller.Configuration.ServerName}/api/v{ChatApiVersion}/Chat"; }
        }

        public async Task SendChatRequest(string prompt, string chatService, string conversationId)
        {
            try
            {
                // The timer starts inside the try, so the finally block stops it even if building
                // or serializing the request throws.
                StartProgressTimer();
                var httpContent = new StringContent(JsonSerializer.Serialize(new ChatRequest
                {
                    ClientId = _controller.ClientId,
                    ConversationId = conversationId,
                    ChatServer = chatService,
                    Prompt = prompt,
                    Language = _controller.Configuration.Language,
                    LicenseType = _controller.Configuration.ClientAuthType,
                    LicenseEdition = _controller.Configuration.ClientEdition,
                    ProductName = _controller.Configuration.ProductName,
                    ProductVersion = _controller.Configuration.ProductVersion,
                    Services = "",
                    AgeGroup = (int)_controller.Configuration.AgeGroup
                }), Encoding.UTF8, "application/json");
                // A timeout or connection failure makes PostAsync throw, and the catch block below
                // turns that into the generic error message.
                var response = await _httpClient.PostAsync(ChatEndpointUrl, httpContent);
                // The body is not read on an HTTP failure; the user gets the localized prefix plus
                // reason and code, for example "... Not Found (404)".
                if (!response.IsSuccessStatusCode)
                {
                    const string HttpErrorMessageTemplate = "Chat http error: {0} ({1})";
                    Logging.FSLogError(Logger.Controller, string.Format(
                        HttpErrorMessageTemplate, response.ReasonPhrase, (int)response.StatusCode));
                    NotifyChatErrorResponse(string.Concat(
                        LocalizedStrings.ServerError, $" {response.ReasonPhrase} ({(int)response.StatusCode})"));
                    return;
                }

                const string ResponseErrorMessageTemplate = "Chat response error: {0} ({1})";
                string jsonResponse = await response.Content.ReadAsStringAsync();
                var result = JsonSerializer.Deserialize<ChatResponse>(
                    jsonResponse, _jsonSerializerOptions);
                // A JSON "null" body gives a null result. The Status check is an exact,
                // case-sensitive match on "OK". Description defaults to an empty string, so a
                // response without it sends an empty message, not the fallback.
                if (result == null || result.Status != "OK")
                {
                    Logging.FSLogError(Logger.Controller, string.Format(
                        ResponseErrorMessageTemplate, result?.Description, result?.Status));
                    NotifyChatErrorResponse(result?.Description ?? LocalizedStrings.UnexpectedErrorOccurred);
                    return;
                }

                // Only Message is passed on, as HTML.
                string html = MarkdownHelper.ToHtml(result.Message);
                NotifyChatOkResponse(html);
            }
            catch (Exception ex)
            {
                // This also catches JSON parse errors and Markdown conversion failures.
                // Notification failures never reach here, because NotifyChatResponse handles its
                // own.
                Logging.FSLogError(Logger.Controller, "Chat exception: " + ex.Message);
                NotifyChatErrorResponse(LocalizedStrings.UnexpectedErrorOccurred);
            }
            finally
            {
                StopProgressTimer();
            }
        }

        /// <summary>
        /// Case-insensitive matching lets response keys such as "status" bind to Status.
        /// </summary>
        private static readonly JsonSerializerOptions _jsonSerializerOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        };

        /// <summary>
        /// Serialized with default options, so property names are sent exactly as declared. Each
        /// required string must be set when the object is created.
        /// </summary>
        internal class ChatRequest
        {
            public required string ClientId { get; set; }
            public required string ConversationId { get; set; }
            public required string ChatServer { get; set; }
            public required string Prompt { get; set; }
            public required string Language { get; set; }
            public required string LicenseType { get; set; }
            public required string LicenseEdition { get; set; }
            public required string ProductName { get; set; }
            public required string ProductVersion { get; set; }
            public required string Services { get; set; }
            /// <summary>
            /// The enum value from the configuration is sent as its integer.
            /// </summary>
            public int AgeGroup { get; set; }
        }

        internal class ChatResponse
        {
            public string Message { get; set; } = string.Empty;
            public string Status { get; set; } = string.Empty;
            public string Description { get; set; } = string.Empty;
        }

        /// <summary>
        /// Static timer callback; the ChatApi arrives as the state object, and any other state is
        /// ignored.
        /// </summary>
        private static void OnProgressNotification(object state, bool timedOut)
        {
            var instance = state as ChatApi;
            if (instance == null)
            {
                return;
            }

            // A failing notification is only logged, so the timer is re-armed even after an error.
            try
            {
                instance._controller.Notification?.OnChatRequestProcessing();
            }
            catch (Exception wex)
            {
                Logging.FSLogError(Logger.Controller, wex, LogId.ProgressWebsocketNotificationFailure);
            }

            // Re-arms by creating a new timer, which gives repeated processing notifications while
            // the request is pending.
            instance.StartProgressTimer();
        }

        private void NotifyChatOkResponse(string message)
        {
            NotifyChatResponse(PSChatStatus.PSChatStatus_OK, message);
        }

        private void NotifyChatErrorResponse(string message)
        {
            NotifyChatResponse(PSChatStatus.PSChatStatus_Error, message);
        }

        private void NotifyChatResponse(PSChatStatus status, string message)
        {
            try
            {
                // Nothing is sent when Notification is null. Exceptions are logged here so they do
                // not trigger a second error notification from SendChatRequest's catch block.
                _controller.Notification?.OnChatResponse(status, message);
            }
            catch (Exception ex)
            {
                Logging.FSLogError(Logger.Controller, ex, LogId.ChatApiNotificationFailure);
            }
        }

        private void StartProgressTimer()
        {
            // A new SignalTimer is created on each start, with this instance passed as the
            // callback's state.
            _progressTimer = new SignalTimer(null);
            _progressTimer.Start(ProgressTimerPeriod, this, (object state, bool timedOut) => OnProgressNotification(state, timedOut));
        }

        private void StopProgressTimer()
        {
            // The null check and the reset to null below mean repeated calls do nothing after the
            // first.
            if (_progressTimer != null)
            {
                _progressTimer.Stop();
                _progressTimer.Dispose();
                _progressTimer = null;
            }
        }
    }
}

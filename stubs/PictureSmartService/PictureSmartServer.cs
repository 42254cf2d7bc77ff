// Stand-in for the vendor's Picture Smart web service (image description, chat and AI labels for the screen reader),
// which cannot be had. It listens on 127.0.0.1 only, on the port it is given, and serves /api/v9/AnalyzeImage,
// /api/v10/AnalyzeImage, /api/v10/Chat and /api/v10/CreateLabel. Every answer is computed from the request: the
// picture's format, size, orientation and colours, the services asked for, the question, the prompt and the
// control type. A ProductVersion older than the minimum it is given is refused with 410 Gone.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace PictureSmartService
{
    public sealed class PictureSmartServer : IDisposable
    {
        private readonly HttpListener m_listener = new HttpListener();
        private readonly Version m_minimumProductVersion;
        private readonly ConcurrentDictionary<string, ImageFacts> m_conversations = new ConcurrentDictionary<string, ImageFacts>();

        public PictureSmartServer(int port, string minimumProductVersion = null)
        {
            Port = port;
            Version.TryParse(minimumProductVersion ?? string.Empty, out m_minimumProductVersion);
            m_listener.Prefixes.Add(BaseUrl + "/");
        }

        public int Port { get; }

        public string BaseUrl
        {
            get { return "http://127.0.0.1:" + Port.ToString(CultureInfo.InvariantCulture); }
        }

        public void Start()
        {
            m_listener.Start();
            Task.Run(Listen);
        }

        public void Dispose()
        {
            if (m_listener.IsListening)
                m_listener.Stop();
            m_listener.Close();
        }

        private async Task Listen()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await m_listener.GetContextAsync();
                }
                catch (Exception) when (!m_listener.IsListening)
                {
                    return;
                }
                catch (HttpListenerException)
                {
                    return;
                }
                _ = Task.Run(() => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            HttpListenerResponse response = context.Response;
            try
            {
                string path = request.Url.AbsolutePath;
                if (request.HttpMethod != "POST")
                    Reply(response, 405, "text/plain", "POST only");
                else if (IsTooOld(request.Headers["ProductVersion"]))
                    Reply(response, 410, "text/plain", "Upgrade required");
                else if (path == "/api/v9/AnalyzeImage" || path == "/api/v10/AnalyzeImage")
                    AnalyzeImage(request, response, legacy: path.StartsWith("/api/v9/", StringComparison.Ordinal));
                else if (path == "/api/v10/Chat")
                    Chat(request, response);
                else if (path == "/api/v10/CreateLabel")
                    CreateLabel(request, response);
                else
                    Reply(response, 404, "text/plain", "No such API");
            }
            catch (ImageMagick.MagickException ex)
            {
                Reply(response, 415, "text/plain", "Not a picture: " + ex.Message);
            }
            catch (Exception ex)
            {
                Reply(response, 400, "text/plain", ex.Message);
            }
        }

        private bool IsTooOld(string productVersion)
        {
            return m_minimumProductVersion != null && Version.TryParse(productVersion ?? string.Empty, out Version version)
                && version < m_minimumProductVersion;
        }

        private void AnalyzeImage(HttpListenerRequest request, HttpListenerResponse response, bool legacy)
        {
            Dictionary<string, byte[]> form = ReadForm(request);
            if (!form.TryGetValue("image", out byte[] image))
            {
                Reply(response, 400, "text/plain", "No image");
                return;
            }
            ImageFacts facts = ImageFacts.Read(image);
            string services = Text(form, "services");
            string question = Text(form, "preliminary_question");
            string conversation = Text(form, "conversation_id");
            if (conversation.Length > 0)
                m_conversations[conversation] = facts;
            bool multi = services.StartsWith("multi", StringComparison.Ordinal) || services.StartsWith("faceinview-multi", StringComparison.Ordinal);

            var result = new XElement("AnalyzeImageResult", new XAttribute("services", services));
            if (legacy)
            {
                result.Add(new XElement("Caption", new XAttribute("confidence", facts.Share.ToString("0.00", CultureInfo.InvariantCulture)),
                    $"a {facts.Colour} {facts.Orientation} picture"));
                if (multi)
                    result.Add(new XElement("Tags", new XElement("Tag", facts.Colour), new XElement("Tag", facts.Orientation), new XElement("Tag", facts.Format)));
            }
            else
            {
                result.Add(new XElement("Result", new XAttribute("title", "Summary"),
                    $"A {facts.Orientation} picture, mostly **{facts.Colour}**."));
                if (multi)
                    result.Add(new XElement("Result", new XAttribute("title", "Details"), Details(facts)));
                if (question.Length > 0)
                    result.Add(new XElement("Answer", new XAttribute("question", question),
                        $"As far as its colours tell, this {facts.Orientation} picture is mostly {facts.Colour}."));
            }
            Reply(response, 200, "application/xml", result.ToString());
        }

        private void Chat(HttpListenerRequest request, HttpListenerResponse response)
        {
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            using JsonDocument json = JsonDocument.Parse(body);
            string conversation = json.RootElement.GetProperty("ConversationId").GetString() ?? string.Empty;
            string prompt = json.RootElement.GetProperty("Prompt").GetString() ?? string.Empty;
            string server = json.RootElement.GetProperty("ChatServer").GetString() ?? string.Empty;
            object answer;
            if (!m_conversations.TryGetValue(conversation, out ImageFacts facts))
                answer = new { Status = "Error", Description = "Unknown conversation " + conversation, Message = string.Empty };
            else
                answer = new
                {
                    Status = "OK",
                    Description = string.Empty,
                    Message = $"You asked ({(server.Length > 0 ? server : "default")}): *{prompt}*\n\n{Details(facts)}",
                };
            Reply(response, 200, "application/json", JsonSerializer.Serialize(answer));
        }

        private void CreateLabel(HttpListenerRequest request, HttpListenerResponse response)
        {
            Dictionary<string, byte[]> form = ReadForm(request);
            if (!form.TryGetValue("image", out byte[] image))
            {
                Reply(response, 400, "text/plain", "No image");
                return;
            }
            ImageFacts facts = ImageFacts.ReadFramed(image);
            string type = Text(form, "control_type");
            if (type.Length == 0)
                type = "control";
            string label = JsonSerializer.Serialize(new
            {
                label = char.ToUpperInvariant(facts.Colour[0]) + facts.Colour.Substring(1) + " " + type,
                type,
                state = facts.Colourless ? "disabled" : "enabled",
                hasState = true,
            });
            // The labelling model answers with a fenced JSON block, sent back as a JSON string.
            Reply(response, 200, "application/json", JsonSerializer.Serialize("```json\n" + label + "\n```"));
        }

        private static string Details(ImageFacts facts)
        {
            return $"- Format: {facts.Format}\n- Size: {facts.Width} × {facts.Height} pixels ({facts.Orientation})\n" +
                $"- Colour: mostly {facts.Colour} ({facts.Share * 100:0}% of the picture)\n- File: {facts.Bytes} bytes";
        }

        private static string Text(Dictionary<string, byte[]> form, string name)
        {
            return form.TryGetValue(name, out byte[] value) ? Encoding.UTF8.GetString(value) : string.Empty;
        }

        /// <summary>Reads a multipart/form-data body into its parts by name.</summary>
        private static Dictionary<string, byte[]> ReadForm(HttpListenerRequest request)
        {
            var form = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
            string boundary = null;
            foreach (NameValueHeaderValue parameter in MediaTypeHeaderValue.Parse(request.ContentType).Parameters)
            {
                if (parameter.Name.Equals("boundary", StringComparison.OrdinalIgnoreCase))
                    boundary = parameter.Value.Trim('"');
            }
            byte[] body;
            using (var buffer = new MemoryStream())
            {
                request.InputStream.CopyTo(buffer);
                body = buffer.ToArray();
            }
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            byte[] headerEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
            int position = body.AsSpan().IndexOf(delimiter);
            while (position >= 0)
            {
                int start = position + delimiter.Length;
                if (start + 1 >= body.Length || (body[start] == '-' && body[start + 1] == '-'))
                    break;
                start += 2;
                int next = body.AsSpan(start).IndexOf(delimiter);
                if (next < 0)
                    break;
                next += start;
                int headersLength = body.AsSpan(start, next - start).IndexOf(headerEnd);
                string headers = Encoding.ASCII.GetString(body, start, headersLength);
                Match name = Regex.Match(headers, @";\s*name=""?([^"";\r\n]*)");
                int contentStart = start + headersLength + headerEnd.Length;
                if (name.Success)
                    form[name.Groups[1].Value] = body[contentStart..(next - 2)];
                position = next;
            }
            return form;
        }

        private static void Reply(HttpListenerResponse response, int status, string contentType, string text)
        {
            try
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                response.StatusCode = status;
                response.ContentType = contentType + "; charset=utf-8";
                response.ContentLength64 = data.Length;
                response.OutputStream.Write(data, 0, data.Length);
                response.Close();
            }
            catch (Exception)
            {
                // The client has gone.
            }
        }
    }
}

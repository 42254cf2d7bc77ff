/*
 * Exposes image analysis to a COM client: an image arrives from a file, a screen rectangle, a COM
 * stream or a cached capture, is turned into JPEG, and goes either to a FusionAI request handler
 * or, as multipart form data, to an AnalyzeImage web endpoint whose reply a ResultsBuilder turns
 * into the result string. Every analysis runs through AnalyzeStream, which admits one request at a
 * time, and then ProcessMemoryStream, which drives the started, processing, complete and error
 * callbacks on the registered notification object. Init must run first, because it creates the
 * results builders, chat and label clients and request handler that the commands use. The setters
 * and the IClientConfiguration view share one set of connection settings with those helpers.
 */
using System;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using Interop.ImageRecognition;
using ImageMagick;
using SyraRex;
using Markdig;

namespace ImageRecognition
{
  /// <summary>
  /// With ClassInterfaceType.None the COM client reaches this class only through the interfaces it
  /// implements, and the Guid is the class identifier COM registers it under.
  /// </summary>
  [Guid("AC7DD155-567D-4EED-ABA6-FDBBF62914F1"),
  ClassInterface(ClassInterfaceType.None),
  ComVisible(true)]
  public class Controller : Interop.ImageRecognition.IImageRecognitionCommands,
  Interop.ImageRecognition.IImageRecognitionConfiguration, IClientConfiguration,
  Interop.ImageRecognition.IImageRecognitionController, IController
  {
    /// <summary>
    /// Upper bound in pixels for the width sent to the web service; wider images are scaled down in
    /// ProcessMemoryStream, and SetThumbnailSize rejects thumbnail sizes above it.
    /// </summary>
    private const int MaximumImageWidth = 1024;
    //  On the images we currently send to the service we get results for labeled items 
    //  with an x-dim greater than 48 pixels, and for some labeled items less than 48 pixels.
    //  We don't get results for any labeled item less than about 36 pixels. 
    //  This will not stay fixed at 48 pixels, it increases as we increase the throughput of 
    //  the service and need smaller image sizes.
    private const int MinimumReliableImageSize = 48;
    /// <summary>
    /// True while a request is running. AnalyzeStream claims it under m_timerLock so a second
    /// request that arrives meanwhile is dropped, and the progress callback stops rescheduling
    /// itself once it is false.
    /// </summary>
    private bool m_requestInProgress = false;
    /// <summary>
    /// Guards the claim of m_requestInProgress in AnalyzeStream as well as every creation and
    /// disposal of m_inProgressTimer, which happen on thread-pool threads.
    /// </summary>
    private readonly object m_timerLock = new object();
    private SignalTimer? m_inProgressTimer = null;
    /// <summary>
    /// Clone of the last analysed bitmap, kept so AnalyzeCachedAreaAsync can resend the same image;
    /// it is replaced on each AnalyzeBitmapAsync call.
    /// </summary>
    private Bitmap m_cachedAreaBitmap;
    private static readonly Pen m_AILabelHighlightPen = new Pen(Color.Red, 2.0f);

    private const string _defaultServerName = "https://imagerecognition.example";
    private const int _defaultThumbnailSize = 200;
    private const string _defaultLang = "enu";
    /// <summary>
    /// Two minutes thirty seconds, that is 150 seconds, used whenever SetConnectionTimeout gets a
    /// value outside 1 to 600.
    /// </summary>
    private static readonly TimeSpan _defaultTimeout = new TimeSpan(0, 2, 30);

    private bool m_debugMode;
    private bool m_initialized;
    private bool m_enableAI;
    private bool m_enableChat;
    private bool m_geminiChat;
    private Interop.ImageRecognition.IImageRecognitionNotification m_notification;
    private ImageWatcher m_imageWatcher;
    private ResultsBuilder m_resultsBuilder;
    private ResultsBuilder m_resultsBuilderLegacy;
    private ChatApi m_chatApi;
    private LabelApi m_labelApi;
    private FusionAIRequestHandler m_fusionAIRequestHandler;

    private string _serverName = _defaultServerName;
    private int _thumbnailSize = _defaultThumbnailSize;
    private TimeSpan _connectionTimeout = _defaultTimeout;
    private string _lang = _defaultLang;
    private string _isoLang = "";
    private string _clientAuthType = "";
    private string _clientEdition = "";
    private string _productName = "";
    private string _productVersion = "";
    /// <summary>
    /// Sent to the service as its integer value in the age_group form field and passed to the
    /// FusionAI handler.
    /// </summary>
    private Interop.ImageRecognition.PSAgeGroup _ageGroup = Interop.ImageRecognition.PSAgeGroup.PSAgeGroup_Unknown;
    /// <summary>
    /// Lowercase hex MD5 of user name plus machine name, set in Init; an empty value keeps the
    /// client_id field out of the form.
    /// </summary>
    private string m_clientId = "";

    /// <summary>
    /// Each timer fires once; OnProgressNotification calls this again to schedule the next tick,
    /// which makes a repeating pulse every 4000 units of the SignalTimer interval while a request
    /// runs.
    /// </summary>
    private void StartNewTimer()
    {
      lock (m_timerLock)
      {
        m_inProgressTimer = new SignalTimer();
        m_inProgressTimer.Start(4000, this, OnProgressNotification);
      }
    }

    /// <summary>
    /// Static so it can be handed to SignalTimer; the controller comes back through state. When the
    /// request has finished the callback does nothing and no new timer is started, which ends the
    /// chain.
    /// </summary>
    private static void OnProgressNotification(object state, bool timedOut)
    {
      if (state is Controller cntrl && cntrl.m_requestInProgress)
      {
        try
        {
          cntrl.Notification?.OnRequestProcessing();
        }
        catch (Exception)
        {
          // Don't break out if we can't talk to the script right now. Keep trying to get renderer display
        }
        // The timer is renewed even if the notification call threw, so progress keeps being
        // signalled for the life of the request.
        cntrl.StartNewTimer();
      }
    }

    /// <summary>
    /// Each Notify helper swallows and logs exceptions from the COM callback so a failing client
    /// cannot break the request pipeline; a null Notification, before RegisterForNotifications,
    /// makes them do nothing.
    /// </summary>
    private void NotifyRequestComplete(string result)
    {
      try
      {
        Notification?.OnRequestComplete(result);
      }
      catch (Exception ex)
      {
        SyraRex.Logging.FSLogError(Logger.Controller, ex);
      }
    }

    private void NotifyRequestStarted()
    {
      try
      {
        Notification?.OnRequestStarted();
      }
      catch (Exception ex)
      {
        SyraRex.Logging.FSLogError(Logger.Controller, ex);
      }

    }

    private void NotifyRequestError()
    {
      try
      {
        Notification?.OnRequestError();
      }
      catch (Exception ex)
      {
        SyraRex.Logging.FSLogError(Logger.Controller, ex);
      }
    }

    /// <summary>
    /// Asks the client which path a request should take; the nullable result comes from the
    /// null-conditional call, so a missing notification object or a throwing callback both fall
    /// back to the WebAPI route.
    /// </summary>
    private Interop.ImageRecognition.PSRequestRoute GetRequestRoute()
    {
      try
      {
        var ans = Notification?.OnRequestRouting();

        if (ans.HasValue)
        {
          return ans.Value;
        }
      }
      catch (Exception ex)
      {
        SyraRex.Logging.FSLogError(Logger.Controller, ex);
      }

      // If we can't determine this because there is no notification.
      // just do the old PictureSmart format.
      return Interop.ImageRecognition.PSRequestRoute.PSRequestRoute_WebAPI;
    }

    /// <summary>
    /// Runs one analysis from start to finish. The caller must already have claimed
    /// m_requestInProgress. The image is decoded once to build a base64 thumbnail, re-read with
    /// ImageMagick for size checks and scaling, then sent down the FusionAI or WebAPI route. The
    /// finally block clears the in-progress flag and the timer whatever happens.
    /// </summary>
    private async Task ProcessMemoryStream(MemoryStream ms, bool isJPEG, Interop.ImageRecognition.PSServiceOptions serviceOptions, string scriptName, string additionalInfo = "", string prelimQuestion = "")
    {
      m_requestInProgress = true;

      //
      // When first request is asked , it set the timer to tell JAWS to spin and let user know 
      // that there is something going on.
      //
      Interop.ImageRecognition.PSRequestRoute requestRoute = GetRequestRoute();
      // Only the WebAPI route gets the repeating processing pulse; the FusionAI handler is given
      // the notification object and reports through it itself.
      if (requestRoute == Interop.ImageRecognition.PSRequestRoute.PSRequestRoute_WebAPI)
      {
        StartNewTimer();
      }

      // The legacy path is taken when the AI feature gate is off or the caller asks for it; it
      // selects the v9 URL, the v9 key and the legacy results builder together, so these three
      // must stay in step.
      bool useLegacyTransform = !m_enableAI || serviceOptions.HasOption(Interop.ImageRecognition.PSServiceOptions.PSServiceOptions_Legacy);
      string imageAnalysisUrl = GetAnalyzeImageUrl(useLegacyTransform);
      // A fresh identifier per request, sent as conversation_id and passed to the results builder
      // so a reply can be tied to this exchange.
      string conversationId = Guid.NewGuid().ToString();

      try
      {
        string? result = null;
        NotifyRequestStarted();
        string b64ImgForLLM = string.Empty;

        // we can't handle jpg transparency. Convert here then convert back later on
        using (Image img = Image.FromStream(ms))
        {
          // for LLM (and DNN processing later) resize the image to no more than the given window size
          // it is highly unlikely we will need more than whatever the largest thumbnail size ever is.
          // So scale it down here to save some memory & time
          float ratio = (float)img.Height / (float)img.Width;
          // The height keeps the aspect ratio: an 800x600 image gives ratio 0.75, so with the
          // default size of 200 the thumbnail is 200x150. This base64 JPEG is handed to
          // BuildFromAPIResponse, not uploaded.
          using (Image thumbNail = img.GetThumbnailImage(_thumbnailSize, (int)(_thumbnailSize * ratio), null, IntPtr.Zero))
          using (MemoryStream memStream = new MemoryStream())
          {
            // save in the thumnail as the b64 image to send to LLM
            thumbNail.Save(memStream, System.Drawing.Imaging.ImageFormat.Jpeg);
            b64ImgForLLM = Convert.ToBase64String(memStream.ToArray());
          }

          // Non-JPEG input is re-encoded here so the bytes uploaded are JPEG; every caller in this
          // class already passes JPEG and true.
          if (!isJPEG)
            ms = SaveAsMemoryStream(img);

        }

        // The stream has been read by Image.FromStream, so it must be rewound before ImageMagick
        // reads it again.
        ms.Seek(0, SeekOrigin.Begin);

        MagickImage image = new MagickImage(ms);
        // Either side under 48 pixels adds the warning: a 40x300 image qualifies. With an empty
        // additionalInfo the result is the warning alone; with "note" it becomes
        // "note<br/>warning".
        if ((image.Width < MinimumReliableImageSize) || (image.Height < MinimumReliableImageSize))
        {
          if (!string.IsNullOrEmpty(additionalInfo))
            additionalInfo += "<br/>";
          additionalInfo += LocalizedStrings.ImageTooSmallWarning;
        }

        // A height of 0 lets ImageMagick keep the aspect ratio, so 2048x1536 becomes 1024x768;
        // narrower images are left as they are.
        if (image.Width > MaximumImageWidth)
          image.Resize(MaximumImageWidth, 0);

        byte[] data = image.ToByteArray();

        // New path to LLM
        if (requestRoute == PSRequestRoute.PSRequestRoute_FusionAI)
        {
          //  This is it! We're calling the LLM
          if (!m_fusionAIRequestHandler.HandleRequest(data, prelimQuestion, _ageGroup, serviceOptions.HasOption(PSServiceOptions.PSServiceOptions_FaceInView), additionalInfo, this.Notification))
            NotifyRequestError();
        }
        else //  This is the old path that used an Azure model
        {
          // WebAPI route: builds a multipart form with the image and client properties, posts it,
          // and always sets result, from the reply, an HTTP error, a timeout or any other
          // exception, so the complete callback fires exactly once for this route.
          using (var content = new ByteArrayContent(data))
          {
            result = null;
            using (var formData = new MultipartFormDataContent())
            {
              // The bytes come from a MagickImage read from a JPEG stream, so they are declared as
              // image/jpeg.
              content.Headers.ContentType = MediaTypeHeaderValue.Parse("image/jpeg");

              // ---- BUILD RESULTS ----
              formData.Add(content, "image", "image.jpg");
              // The requested services are sent in the form the endpoint expects, as converted by
              // ToEndpointService.
              formData.Add(new StringContent(serviceOptions.ToEndpointService()), "services");
              formData.Add(new StringContent(conversationId), "conversation_id");
              formData.Add(new StringContent(((int)_ageGroup).ToString()), "age_group");
              // ---- client properties ----
              if (!string.IsNullOrEmpty(_lang))
                formData.Add(new StringContent(_lang), "language");
              // Optional fields are omitted when empty rather than sent blank.
              if (!string.IsNullOrEmpty(m_clientId))
                formData.Add(new StringContent(m_clientId), "client_id");
              if (!string.IsNullOrEmpty(_clientAuthType))
                formData.Add(new StringContent(_clientAuthType), "client_authtype");
              if (!string.IsNullOrEmpty(_clientEdition))
                formData.Add(new StringContent(_clientEdition), "client_edition");
              if (!string.IsNullOrEmpty(prelimQuestion))
                formData.Add(new StringContent(prelimQuestion), "preliminary_question");

              try
              {
                // A new HttpClient per request, so the timeout and the per-request validation
                // headers can be set on its default headers without affecting other requests.
                using (HttpClient client = new HttpClient())
                {
                  client.Timeout = _connectionTimeout;

                  // Request validation: a random number from 0 up to int.MaxValue goes out in
                  // X-Validation, and X-Transaction carries the uppercase hex MD5 of the ASCII key
                  // for the chosen API version followed by that number in decimal, so the server
                  // can recompute the pair.
                  int iVal = RandomNumberGenerator.GetInt32(int.MaxValue);
                  byte[] hashData = System.Text.Encoding.ASCII.GetBytes(GetAnalyzeImageSecurityKey(useLegacyTransform) + iVal.ToString());
                  string transAuthValue = Convert.ToHexString(MD5.Create().ComputeHash(hashData));

                  // Set only when the PictureSmartDebug environment variable was non-empty at
                  // Init.
                  if (m_debugMode)
                  {
                    client.DefaultRequestHeaders.Add("DEBUGSERVICE", "1");
                  }
                  client.DefaultRequestHeaders.Add("X-Version", "1");
                  client.DefaultRequestHeaders.Add("X-Validation", iVal.ToString());
                  client.DefaultRequestHeaders.Add("X-Transaction", transAuthValue);
                  if (!string.IsNullOrEmpty(_productName))
                  {
                    client.DefaultRequestHeaders.Add("ProductName", _productName);
                  }
                  if (!string.IsNullOrEmpty(_productVersion))
                  {
                    client.DefaultRequestHeaders.Add("ProductVersion", _productVersion);
                  }
                  var post_result = await client.PostAsync(imageAnalysisUrl, formData);
                  // ---- GET RESULTS ----
                  if (post_result.IsSuccessStatusCode)
                  {
                    var resultContent = await post_result.Content.ReadAsStringAsync();
                    // The Multi option tells the results builder whether the reply holds results
                    // from several services.
                    bool multi_service = serviceOptions.HasOption(PSServiceOptions.PSServiceOptions_Multi);
                    result = (useLegacyTransform ? m_resultsBuilderLegacy : m_resultsBuilder).BuildFromAPIResponse(b64ImgForLLM, resultContent, multi_service, scriptName, conversationId, additionalInfo);
                  }
                  else
                  {
                    SyraRex.Logging.FSLogError(Logger.Controller, "Post failed {0}, {1}", post_result.StatusCode, post_result.ReasonPhrase ?? "");
                    // Error replies are built by the non-legacy builder on both routes.
                    result = m_resultsBuilder.BuildFromAPIError(post_result.StatusCode, post_result.ReasonPhrase ?? "");
                  }
                }
              }
              catch (TaskCanceledException)
              {
                SyraRex.Logging.FSLogWarning(Logger.Controller, "URL Cancelled {0}", imageAnalysisUrl);
                result = LocalizedStrings.ServiceUnavailable;
              }
              catch (Exception ex)
              {
                SyraRex.Logging.FSLogInformation(Logger.Controller, "URL Exception {0}", imageAnalysisUrl);
                SyraRex.Logging.FSLogError(Logger.Controller, ex);
                result = LocalizedStrings.UnexpectedErrorOccurred + "<br/><br/>" + ex.Message;
              }
            }

            // The timer is stopped before the complete callback so no processing pulse follows the
            // result.
            if (result != null)
            {
              lock (m_timerLock)
              {
                m_inProgressTimer?.Dispose();
              }

              NotifyRequestComplete(result);
            }
          }
        }
      }
      catch (Exception e)
      {
        SyraRex.Logging.FSLogInformation(Logger.Controller, "URL Exception {0}", imageAnalysisUrl);
        SyraRex.Logging.FSLogError(Logger.Controller, e);

        if (requestRoute == Interop.ImageRecognition.PSRequestRoute.PSRequestRoute_WebAPI)
        {
          string errMsg = LocalizedStrings.UnexpectedErrorOccurred + "<br/><br/>" + e.Message;
          NotifyRequestComplete(errMsg);
        }
        else
        {
          NotifyRequestError();
        }
      }
      finally
      {
        // The flag is cleared before the timer is disposed, so a tick that races with this sees no
        // request and does not reschedule.
        m_requestInProgress = false;
        // An exception can happen anywhere above, so clean up this regardless
        lock (m_timerLock)
        {
          m_inProgressTimer?.Dispose();
          m_inProgressTimer = null;
        }
      }
    }

    /// <summary>
    /// async void entry point run through Task.Run. The check and set of m_requestInProgress happen
    /// together under the lock, so when two requests overlap only one proceeds and the other's
    /// stream is just disposed, with no notification. The stream is disposed after the request
    /// finishes.
    /// </summary>
    private async void AnalyzeStream(MemoryStream ms, bool isJpeg, Interop.ImageRecognition.PSServiceOptions serviceOptions, string scriptName, string additionalInfo = "", string prelimQuestion = "")
    {
      bool claimed = false;
      lock (m_timerLock)
      {
        if (!m_requestInProgress)
        {
          m_requestInProgress = true;
          claimed = true;
        }
      }
      if (claimed)
      {
        await ProcessMemoryStream(ms, isJpeg, serviceOptions, scriptName, additionalInfo, prelimQuestion);
      }
      ms?.Dispose();
    }

    /// <summary>
    /// Re-encodes a GDI+ image as JPEG and returns the stream rewound to the start; the caller owns
    /// and disposes it.
    /// </summary>
    private MemoryStream SaveAsMemoryStream(Image imgInput)
    {
      MemoryStream ms = new MemoryStream();
      imgInput.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
      ms.Seek(0, SeekOrigin.Begin);
      return ms;
    }

    /// <summary>
    /// ImageMagick counterpart: setting Format before Write makes the output JPEG whatever the
    /// source format was.
    /// </summary>
    private static MemoryStream SaveAsMemoryStream(MagickImage imgInput)
    {
      MemoryStream ms = new MemoryStream();
      imgInput.Format = MagickFormat.Jpeg;
      imgInput.Write(ms);
      ms.Seek(0, SeekOrigin.Begin);
      return ms;
    }

    /// <summary>
    /// FaceInView images go through the cached-bitmap path so they can be resent later; other files
    /// are sent straight off as JPEG. The script name embeds the file name and the options with
    /// Multi added as an integer, and is passed on to the results builder.
    /// </summary>
    public void AnalyzeFile(string filename, Interop.ImageRecognition.PSServiceOptions serviceOptions, string additionalInfo="", string prelimQuestion="")
    {
      try
      {
        using (Image img = Image.FromFile(filename))
        {
          if (serviceOptions.HasOption(PSServiceOptions.PSServiceOptions_FaceInView))
          {
            AnalyzeBitmapAsync(new Bitmap(img), serviceOptions, additionalInfo, prelimQuestion);
          }
          else
          {
            MemoryStream ms = SaveAsMemoryStream(img);

            int serviceOptionsPsFormat = (int)serviceOptions.AddOption(PSServiceOptions.PSServiceOptions_Multi);
            // Task.Run returns at once, so this method finishes before the analysis starts; the
            // result arrives through the notification callbacks.
            Task.Run(() => AnalyzeStream(ms, true, serviceOptions, $"PictureSmartWithSelectedFileCommon(\"{filename}\",{serviceOptionsPsFormat})", additionalInfo, prelimQuestion));
          }

        }
      }
      catch (System.OutOfMemoryException)
      {
        SyraRex.Logging.FSLogInformation(Logger.Controller, "File Format not supported, trying MagickImage implementation.");

        //
        // If we hit an OutOfMemory Exception, it may mean we do not have a codec that supports that filetype.
        // Attempt a different method using ImageMagick.
        //
        try
        {
          using (MagickImage image = new MagickImage(filename))
          {
            MemoryStream ms = SaveAsMemoryStream(image);
            int serviceOptionsPsFormat = (int)serviceOptions.AddOption(PSServiceOptions.PSServiceOptions_Multi);
            Task.Run(() => AnalyzeStream(ms, true, serviceOptions, $"PictureSmartWithSelectedFileCommon(\"{filename}\",{serviceOptionsPsFormat})", additionalInfo, prelimQuestion));
          }
        }
        catch (Exception e)
        {
          SyraRex.Logging.FSLogWarning(Logger.Controller, "MagickImage implementation failed. Error Message: {0}", e.Message);
          // Both decoders failed, so the client gets a completed result that carries the
          // unsupported-format message instead of an error callback.
          NotifyRequestComplete(LocalizedStrings.FileFormatNotSupported);
        }
      }
      catch (Exception e)
      {
        SyraRex.Logging.FSLogError(Logger.Controller, e);
        string errorMessage = LocalizedStrings.UnexpectedErrorOccurred + "<br/><br/>" + e.Message;
        NotifyRequestComplete(errorMessage);
      }
    }

    void Interop.ImageRecognition.IImageRecognitionCommands.AnalyzeFileAsync(string filename, Interop.ImageRecognition.PSServiceOptions serviceOptions, string additionalInfo="", string prelimQuestion="")
    {
      SyraRex.Logging.FSLog(Logger.Controller, "Filename: {0}", filename);
      AnalyzeFile(filename, serviceOptions, additionalInfo, prelimQuestion);
    }

    /// <summary>
    /// Returns "ps" followed by 32 lowercase hex digits, 34 characters in all, and is used as the
    /// key a later AnalyzeCachedAreaAsync call must present.
    /// </summary>
    private string CalculateImageHash(byte[] imageBytes)
    {
      using (MD5 md5 = MD5.Create())
      {
        byte[] hashBytes = md5.ComputeHash(imageBytes);

        return "ps" + Convert.ToHexStringLower(hashBytes);
      }
    }

    /// <summary>
    /// Copies the screen rectangle given by its edges into a bitmap; a right not greater than left,
    /// or a bottom not greater than top, gives a zero or negative size that the Bitmap constructor
    /// rejects with an exception.
    /// </summary>
    void Interop.ImageRecognition.IImageRecognitionCommands.AnalyzeAreaAsync(int left, int top, int right, int bottom, Interop.ImageRecognition.PSServiceOptions serviceOptions, string additionalInfo="" , string prelimQuestion = "")
    {
      SyraRex.Logging.FSLog(Logger.Controller, "Area {0},{1},{2},{3}", left, top, right, bottom);

      Rectangle rect = new Rectangle(left, top, right - left, bottom - top);

      using (Bitmap bitmap = new Bitmap(rect.Width, rect.Height))
      {
        using (Graphics graphics = Graphics.FromImage(bitmap))
        {
          graphics.CopyFromScreen(rect.Location, Point.Empty, rect.Size);
        }
        // The bitmap may be disposed when this returns because AnalyzeBitmapAsync keeps its own
        // clone.
        AnalyzeBitmapAsync(bitmap, serviceOptions, additionalInfo, prelimQuestion);
      }
    }

    // keep old interface
    private void AnalyzeBitmapAsync(Bitmap bitmap, Interop.ImageRecognition.PSServiceOptions serviceOptions, string additionalInfo = "", string prelimQuestion = "")
    {
      // cache to support 2nd pass
      m_cachedAreaBitmap = (Bitmap)bitmap.Clone();

      // The hash is taken from these same JPEG bytes that are analysed, so a resend can be checked
      // against the image actually sent.
      MemoryStream ms = SaveAsMemoryStream(m_cachedAreaBitmap);

      // get hash to check on conversation resume
      string imageHash = CalculateImageHash(ms.ToArray());

      int serviceOptionsPsFormat = (int)serviceOptions.AddOption(PSServiceOptions.PSServiceOptions_Multi);
      // The script name carries the image hash, which is later handed back to
      // AnalyzeCachedAreaAsync.
      Task.Run(() => AnalyzeStream(ms, true, serviceOptions, $"PictureSmartWithCachedArea(\"{imageHash}\",{serviceOptionsPsFormat})", additionalInfo, prelimQuestion));
    }

    /// <summary>
    /// Resends the cached capture. Both failures throw to the COM caller: no capture yet, or a hash
    /// that differs from one freshly computed by re-encoding the cached bitmap, which matches only
    /// when this is the image the hash was issued for.
    /// </summary>
    void Interop.ImageRecognition.IImageRecognitionCommands.AnalyzeCachedAreaAsync(string imageHash, Interop.ImageRecognition.PSServiceOptions serviceOptions, string additionalInfo="", string prelimQuestion = "")
    {
      SyraRex.Logging.FSLog(Logger.Controller, "cached area: {0}", imageHash);

      if (m_cachedAreaBitmap == null)
      {
        SyraRex.Logging.FSLogError(Logger.Controller, "no cached image, given hash: [{0}]", imageHash);
        throw new NoCachedImageException();
      }

      // check hash to make sure the script is resuming the right conversation
      MemoryStream ms = this.SaveAsMemoryStream(m_cachedAreaBitmap);
      string currentCachedAreaHash = CalculateImageHash(ms.ToArray());
      if (imageHash != currentCachedAreaHash)
      {
        SyraRex.Logging.FSLogError(Logger.Controller, "image hash mismatch: given/cached: [{0}/{1}]", imageHash, currentCachedAreaHash);
        throw new CachedImageMismatchException();
      }

      int serviceOptionsPsFormat = (int)serviceOptions.AddOption(PSServiceOptions.PSServiceOptions_Multi);
      Task.Run(() => this.AnalyzeStream(ms, true, serviceOptions, $"PictureSmartWithCachedArea(\"{imageHash}\",{serviceOptionsPsFormat})", additionalInfo, prelimQuestion));
    }

    void Interop.ImageRecognition.IImageRecognitionCommands.AnalyzeImage(Interop.ImageRecognition.IStream image, Interop.ImageRecognition.PSServiceOptions serviceOptions, string additionalInfo="", string prelimQuestion = "")
    {
      SyraRex.Logging.FSLog(Logger.Controller);
      if (image != null)
      {
        // The COM IStream may be positioned anywhere, so it is moved back to offset 0 from the
        // start before reading.
        Interop.ImageRecognition._LARGE_INTEGER moveTo;
        moveTo.QuadPart = 0;
        Interop.ImageRecognition._ULARGE_INTEGER newPos;
        image.RemoteSeek(moveTo, 0, out newPos);

        Interop.ImageRecognition.tagSTATSTG imageStats;
        image.Stat(out imageStats, 0);

        // The size reported by Stat is read in a single call into a buffer of that length, passed
        // by its first element; a null stream does nothing and sends no notification.
        uint imageSize = (uint)imageStats.cbSize.QuadPart;
        byte[] imageBytes = new byte[imageSize];

        uint bytesRead;
        image.RemoteRead(out imageBytes[0], imageSize, out bytesRead);

        AnalyzeBitmapAsync(new Bitmap(new MemoryStream(imageBytes)), serviceOptions, additionalInfo, prelimQuestion);
      }
    }

    /// <summary>
    /// Fire and forget: the COM call returns without waiting for the chat reply.
    /// </summary>
    void Interop.ImageRecognition.IImageRecognitionCommands.SendChatRequestAsync(string prompt, string chatService, string conversationId)
    {
      SyraRex.Logging.FSLog(Logger.Controller, $"Chat {chatService}{{{conversationId}}}: {prompt}");
      // ASYNC - let the chat service talk on its own
      _ = Task.Run(async () => await m_chatApi.SendChatRequest(prompt, chatService, conversationId));
    }

    /*
     * Given 'region' coordinates of an Image or Window and a type and region of a control
     * that supports ImageRecognition Isntant AI Vision then ask the AI service to 
     * caption the control image data taken from within the region rectangle.
     */
    void Interop.ImageRecognition.IImageRecognitionCommands.SendAILabelRequestAsync(Interop.ImageRecognition.tagRECT tagContextRect, Interop.ImageRecognition.tagRECT tagControlRect, string controlType)
    {
      // Rectangle.FromLTRB turns the edge coordinates from COM into position and size.
      Rectangle contextRect = Rectangle.FromLTRB(tagContextRect.left, tagContextRect.top, tagContextRect.right, tagContextRect.bottom);
      Rectangle controlRect = Rectangle.FromLTRB(tagControlRect.left, tagControlRect.top, tagControlRect.right, tagControlRect.bottom);
      SyraRex.Logging.FSLog(Logger.Controller, $"AILabelRequest: context {contextRect}, control {controlRect}, controlType {controlType}");
      // ASYNC - Start the AI Label requst then return
      _ = Task.Run(async () => await m_labelApi.SendAILabelRequest(contextRect, controlRect, controlType));
    }
    /// <summary>
    /// 9 selects the legacy API and 10 the current one; GetAnalyzeImageSecurityKey keys off this
    /// number, so the two must change together.
    /// </summary>
    private int GetAnalyzeImageAPIVersion(bool legacy)
    {
      //  If the legacy flag is set we want to use the old api. 
      return legacy ? 9 : 10;
    }

    private string GetAnalyzeImageUrl(bool legacy)
    {
      int apiVersion = GetAnalyzeImageAPIVersion(legacy);

      return $"{this._serverName}/api/v{apiVersion}/AnalyzeImage";
    }

    private string GetAnalyzeImageSecurityKey(bool legacy)
    {
      // The key follows the API version, so a legacy request is always signed with the v9 key.
      return GetAnalyzeImageAPIVersion(legacy) == 10 ? "<ANALYZE_IMAGE_V10_KEY>" : "<ANALYZE_IMAGE_V9_KEY>";
    }

    public void SetServerName(string serverName)
    {
      // Null or empty resets to the default server rather than leaving an unusable URL.
      this._serverName = string.IsNullOrEmpty(serverName) ? _defaultServerName : serverName;
    }

    public void SetThumbnailSize(int size)
    {
      // Out-of-range values fall back to 200: 0 or 2000 gives 200, while 500 is kept.
      this._thumbnailSize = (size <= 0 || size > MaximumImageWidth) ? _defaultThumbnailSize : size;
    }

    public void SetConnectionTimeout(int seconds)
    {
      // Accepts 1 to 600 seconds: 600 gives ten minutes, while 0 or 601 gives the 150-second
      // default.
      _connectionTimeout = (seconds <= 0 || seconds > 600) ? _defaultTimeout : new TimeSpan(0, 0, seconds);
    }

    public void SetLanguage(string lang, string isoLang)
    {
      this._lang = string.IsNullOrEmpty(lang) ? _defaultLang : lang;
      // isoLang defaults to empty rather than to an ISO form of the default language.
      this._isoLang = string.IsNullOrEmpty(isoLang) ? string.Empty : isoLang;
    }

    public void SetClientAuthType(string authType)
    {
      this._clientAuthType = authType;
    }

    public void SetClientEdition(string edition)
    {
      this._clientEdition = edition;
    }

    public void SetProductName(string name)
    {
      this._productName = name;
    }

    public void SetProductVersion(string version)
    {
      this._productVersion = version;
    }

    public void SetAgeGroup(Interop.ImageRecognition.PSAgeGroup ageGroup)
    {
      this._ageGroup = ageGroup;
    }

    //
    // IClientConfiguration methods
    //
    string IClientConfiguration.Language
    {
      // Language is expected in a form like "enu"
      get { return _lang; }
    }

    /// <summary>
    /// These explicit implementations give the helpers read-only access to the current settings, so
    /// a setter takes effect for their next request.
    /// </summary>
    string IClientConfiguration.ServerName
    {
      get { return _serverName; }
    }

    TimeSpan IClientConfiguration.ConnectionTimeout
    {
      get { return _connectionTimeout; }
    }

    string IClientConfiguration.ProductName
    {
      get { return _productName; }
    }

    string IClientConfiguration.ProductVersion
    {
      get { return _productVersion; }
    }

    string IClientConfiguration.ClientAuthType
    {
      get { return _clientAuthType; }
    }

    string IClientConfiguration.ClientEdition
    {
      get { return _clientEdition; }
    }

    Interop.ImageRecognition.PSAgeGroup IClientConfiguration.AgeGroup
    {
      get { return _ageGroup; }
    }
    //
    // End IClientConfiguration
    //

    //
    // IController
    //
    public Interop.ImageRecognition.IImageRecognitionNotification Notification
    {
      get { return m_notification; }
    }

    /// <summary>
    /// Returns this controller, so the helpers built in Init read settings through the
    /// IClientConfiguration view above.
    /// </summary>
    public IClientConfiguration Configuration
    {
      get { return this; }
    }

    public string ClientId
    {
      get { return m_clientId; }
    }

    public bool DebugMode
    {
      get { return m_debugMode; }
    }

    public bool EnableChat
    {
      get { return m_enableChat; }
    }

    public bool GeminiChat
    {
      get { return m_geminiChat; }
    }

    public string ISOLanguage
    {
      get { return _isoLang; }
    }
    // End IController

    void Interop.ImageRecognition.IImageRecognitionController.Init()
    {
      // The first call reads the debug variable and feature gates, derives the client id and
      // builds all helpers; later calls only rebuild the results builders. Done clears
      // m_initialized, so a later Init rebuilds everything.
      if (!m_initialized)
      {
        SyraRex.Logging.FSLogInformation(Logger.Initialization, "Starting");
        if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PictureSmartDebug")))
        {
          m_debugMode = true;
        }

        // The three gates are read once here; m_enableAI decides the legacy path, and the chat
        // flags are exposed to the helpers through IController.
        using (GateManagerClient.JAWSFeatureGatesHelper? gh = new GateManagerClient.JAWSFeatureGatesHelper())
        {
          m_enableAI = gh.IsFeatureEnabled("JAWS.PictureSmartAI");
          m_enableChat = gh.IsFeatureEnabled("JAWS.PictureSmartChat");
          m_geminiChat = gh.IsFeatureEnabled("JAWS.PictureSmartGeminiChat");
        }
        m_clientId = MD5Hash(Environment.UserName + Environment.MachineName);
        m_fusionAIRequestHandler = new FusionAIRequestHandler();

        InitResultsBuilders();
        InitWatcher();
        InitChatApi();
        InitLabelApi();
        m_initialized = true;
      }
      else
        InitResultsBuilders();
    }

    void Interop.ImageRecognition.IImageRecognitionController.Done()
    {
      // Does nothing unless Init has run since the last Done.
      if (m_initialized)
      {
        m_initialized = false;
        SyraRex.Logging.FSLogInformation(Logger.Initialization, "Stopping");
        DoneWatcher();
        if (m_labelApi != null)
          m_labelApi.Dispose();
      }
    }

    void Interop.ImageRecognition.IImageRecognitionController.RegisterForNotifications(Interop.ImageRecognition.IImageRecognitionNotification notification)
    {
      // Replaces any earlier registration; every Notify helper and GetRequestRoute read this field
      // through Notification.
      m_notification = notification;
    }

    //
    //   Local  member functions
    //
    private static string MD5Hash(string input)
    {
      using (MD5 md5 = MD5.Create())
      {
        // UTF-8 bytes are hashed to 32 lowercase hex digits.
        byte[] hashBytes = md5.ComputeHash(new System.Text.UTF8Encoding().GetBytes(input));
        return Convert.ToHexStringLower(hashBytes);
      }
    }

    private void InitResultsBuilders()
    {
      m_resultsBuilder = new ResultsBuilder(this, new PoLocalizer());
      // The third argument builds the builder used for legacy-route replies.
      m_resultsBuilderLegacy = new ResultsBuilder(this, new PoLocalizer(), true);
    }

    private void InitWatcher()
    {
      // The watcher is started at once and is stopped again by Done through DoneWatcher.
      m_imageWatcher = new ImageWatcher(this, new FileSystem(), new FileSystemWatcherFactory(), new Telemetry());
      m_imageWatcher.Start();
    }

    void InitChatApi()
    {
      // A factory rather than one client, so the chat API creates an HttpClient whenever it asks
      // for one.
      m_chatApi = new ChatApi(this, () => new HttpClient());
    }

    void InitLabelApi()
    {
      m_labelApi = new LabelApi(this, () => new HttpClient());
    }

    private void DoneWatcher()
    {
      m_imageWatcher?.Stop();
    }
  }
}

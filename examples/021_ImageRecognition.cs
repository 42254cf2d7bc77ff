using System;
using System.Threading;
using ImageRecognition;
using Interop.ImageRecognition;

namespace Examples
{
    internal static partial class Program
    {
        /// <summary>examples -- picturesmart &lt;image&gt; &lt;serverUrl&gt;: creates Picture Smart as the screen reader does, asks it to
        /// describe the image through the service at serverUrl and prints the HTML that the screen reader's sink receives.</summary>
        private static int PictureSmart(string[] input)
        {
            var controller = new Controller();
            var sink = new PictureSmartSink();
            ((IImageRecognitionConfiguration)controller).SetServerName(input[1]);
            ((IImageRecognitionController)controller).RegisterForNotifications(sink);
            ((IImageRecognitionController)controller).Init();
            ((IImageRecognitionCommands)controller).AnalyzeFileAsync(input[0], PSServiceOptions.PSServiceOptions_Multi, "", "");
            bool answered = sink.Done.Wait(TimeSpan.FromMinutes(3));
            ((IImageRecognitionController)controller).Done();
            Console.WriteLine(answered ? sink.Result : "no answer");
            return answered && sink.Result != null ? 0 : 1;
        }

        /// <summary>The screen reader's side: takes the result (or the error) of one request.</summary>
        private sealed class PictureSmartSink : IImageRecognitionNotification
        {
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
            public string Result;

            public void OnRequestStarted() { }
            public void OnRequestProcessing() { }
            public void OnRequestComplete(string result) { Result = result; Done.Set(); }
            public void OnRequestError() { Console.Error.WriteLine("request error"); Done.Set(); }
            public PSRequestRoute OnRequestRouting() { return PSRequestRoute.PSRequestRoute_WebAPI; }
            public void OnChatRequestProcessing() { }
            public void OnChatResponse(PSChatStatus status, string message) { }
            public void OnAILabelProcessing() { }
            public void OnAILabelResponse(PSAILabelStatus status, string label, string type, string state) { }
            public void OnQueryEnabled(out int enabled) { enabled = 0; }
        }
    }
}

using System;
using System.IO;
using Microsoft.Azure.CognitiveServices.Language.LUIS.Runtime.Models;
using Newtonsoft.Json;
using Recognition.Language;
using VoiceAssistant;
using VoiceAssistantTypeLib;

namespace Examples
{
    internal static partial class Program
    {
        /// <summary>examples -- intent &lt;prediction.json or its text&gt;: dispatches a LUIS v3 response to a printing JAWS client.</summary>
        private static int Intent(string[] input)
        {
            string json = File.Exists(input[0]) ? File.ReadAllText(input[0]) : input[0];
            var prediction = JsonConvert.DeserializeObject<PredictionResponse>(json);
            var response = new LuisResponse(prediction.Query, "en-US", prediction);

            var jaws = new PrintingJAWSClient();
            VoiceAssistantClients.Instance.AddClient((IVoiceAssistant)null, (IJAWSEvents)jaws, 0);
            var info = new VoiceCommandInfo(prediction.Query, response, null, "JAWS", false, new ActionHelper());
            string intent = VoiceAssistantClients.Instance.FireIntentEventAsync(info, null).GetAwaiter().GetResult();
            VoiceAssistantClients.Instance.RemoveClient((IJAWSEvents)jaws);
            Console.WriteLine("intent: " + intent);
            return 0;
        }

        /// <summary>The host's side: a JAWS intent sink that prints each call.</summary>
        internal class PrintingJAWSClient : IJAWSEvents2
        {
            public void None() => Console.WriteLine("JAWS.None()");
            public void Help(HelpTopics helpTopic) => Console.WriteLine($"JAWS.Help({helpTopic})");
            public void SetVoiceRate(uint rate) => Console.WriteLine($"JAWS.SetVoiceRate({rate})");
            public void ExecuteCommand(JAWSExecuteCmds cmd) => Console.WriteLine($"JAWS.ExecuteCommand({cmd})");
            public void EnableFeature(JAWSEnable enable, JAWSFeature feature) => Console.WriteLine($"JAWS.EnableFeature({enable}, {feature})");
            public void Navigate(JAWSNavigateDirection direction, JAWSNavigateElement element) => Console.WriteLine($"JAWS.Navigate({direction}, {element})");
            public void ProcessTarget(JAWSFeature feature, JAWSFeatureTarget target, int start) => Console.WriteLine($"JAWS.ProcessTarget({feature}, {target}, {start})");
            public void _VtblGap1_7() { }
            public void ProcessTarget2(JAWSProcessTargetAction action, JAWSFeatureTarget target) => Console.WriteLine($"JAWS.ProcessTarget2({action}, {target})");
        }
    }
}

/*
 * Feeds one LUIS v3 prediction through the voice assistant dispatcher and prints what reaches a
 * JAWS client. Intent wraps the prediction in a LuisResponse and registers a PrintingJAWSClient
 * with the shared VoiceAssistantClients.Instance. It then fires the intent event and blocks on it,
 * unregisters the client and prints the returned intent name. Registration has to come before the
 * fire call, or no sink would receive it.
 */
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
            // An argument naming an existing file is read from disk. Any other argument is taken
            // as the JSON text itself.
            string json = File.Exists(input[0]) ? File.ReadAllText(input[0]) : input[0];
            var prediction = JsonConvert.DeserializeObject<PredictionResponse>(json);
            var response = new LuisResponse(prediction.Query, "en-US", prediction);

            var jaws = new PrintingJAWSClient();
            VoiceAssistantClients.Instance.AddClient((IVoiceAssistant)null, (IJAWSEvents)jaws, 0);
            var info = new VoiceCommandInfo(prediction.Query, response, null, "JAWS", false, new ActionHelper());
            // GetAwaiter().GetResult() blocks until the asynchronous dispatch ends and rethrows
            // its exception directly rather than wrapped in an AggregateException.
            string intent = VoiceAssistantClients.Instance.FireIntentEventAsync(info, null).GetAwaiter().GetResult();
            // Unregistered once the intent returns, so the shared Instance keeps no reference to
            // this client afterwards.
            VoiceAssistantClients.Instance.RemoveClient((IJAWSEvents)jaws);
            Console.WriteLine("intent: " + intent);
            return 0;
        }

        /// <summary>The host's side: a JAWS intent sink that prints each call.</summary>
        internal class PrintingJAWSClient : IJAWSEvents2
        {
            /// <summary>Set once the client got a call.</summary>
            public System.Threading.ManualResetEventSlim Called { get; } = new System.Threading.ManualResetEventSlim();

            /// <summary>
            /// Every printing member funnels through Print, so the first call of any kind sets
            /// Called. Called then stays set, because nothing here resets it.
            /// </summary>
            private void Print(string call)
            {
                Console.WriteLine("JAWS." + call);
                Called.Set();
            }

            public void None() => Print("None()");
            public void Help(HelpTopics helpTopic) => Print($"Help({helpTopic})");
            public void SetVoiceRate(uint rate) => Print($"SetVoiceRate({rate})");
            public void ExecuteCommand(JAWSExecuteCmds cmd) => Print($"ExecuteCommand({cmd})");
            public void EnableFeature(JAWSEnable enable, JAWSFeature feature) => Print($"EnableFeature({enable}, {feature})");
            public void Navigate(JAWSNavigateDirection direction, JAWSNavigateElement element) => Print($"Navigate({direction}, {element})");
            public void ProcessTarget(JAWSFeature feature, JAWSFeatureTarget target, int start) => Print($"ProcessTarget({feature}, {target}, {start})");
            /// <summary>
            /// Empty and unprinted, unlike the other members, so a call to it leaves Called
            /// untouched.
            /// </summary>
            public void _VtblGap1_7() { }
            public void ProcessTarget2(JAWSProcessTargetAction action, JAWSFeatureTarget target) => Print($"ProcessTarget2({action}, {target})");
        }
    }
}

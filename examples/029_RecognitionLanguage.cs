/*
 * Prints the analysis of a saved LUIS v3 prediction file. The JSON is deserialised to
 * PredictionResponse and wrapped in a LuisResponse with a fixed "en-US" culture. That response is
 * queried for its top intent, each intent key with its value, and each entity occurrence.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Azure.CognitiveServices.Language.LUIS.Runtime.Models;
using Newtonsoft.Json;
using Recognition.Language;

namespace Examples
{
    internal static partial class Program
    {
        /// <summary>examples -- luis &lt;prediction.json&gt;: the top intent, the intent scores and the entities of a LUIS v3 response.</summary>
        private static int Luis(string[] input)
        {
            var prediction = JsonConvert.DeserializeObject<PredictionResponse>(File.ReadAllText(input[0]));
            var response = new LuisResponse(prediction.Query, "en-US", prediction);
            Console.WriteLine("top intent: " + response.GetTopIntent());
            foreach (var intent in response.GetIntents())
                Console.WriteLine($"intent {intent.Key}: {intent.Value}");
            // The empty sequence stands in when GetEntities returns null, so the loop does not
            // throw. A key can hold several EntityInfo matches.
            foreach (var entity in response.GetEntities() ?? Enumerable.Empty<System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.IReadOnlyList<Recognition.Interfaces.EntityInfo>>>())
                foreach (var info in entity.Value)
                    Console.WriteLine($"entity {entity.Key} [{info.StartIndex},{info.Length}] model {info.ModelTypeId}: {string.Join(", ", info.Values)}");
            return 0;
        }
    }
}

/*
 * Wraps a LUIS prediction, deserialized from JSON with Newtonsoft.Json, in a LuisResponse. It
 * checks the top intent, intent scores and entities that the response exposes, and what it returns
 * for an empty prediction.
 */
using Microsoft.Azure.CognitiveServices.Language.LUIS.Runtime.Models;
using Newtonsoft.Json;
using Recognition.Language;
using Xunit;

namespace Tests
{
    public class P029RecognitionLanguageTests
    {
        /// <summary>
        /// The product entity's values are a nested array while rate's are flat; the $instance
        /// section carries each entity's position in the query.
        /// </summary>
        private const string Prediction = @"{""query"":""set jaws rate to 50"",""prediction"":{""topIntent"":""SetVoiceRate"",
            ""intents"":{""SetVoiceRate"":{""score"":0.93},""None"":{""score"":0.02}},
            ""entities"":{""rate"":[""50""],""product"":[[""JAWS""]],""$instance"":{
              ""rate"":[{""type"":""builtin.number"",""text"":""50"",""startIndex"":17,""length"":2,""modelTypeId"":2}],
              ""product"":[{""type"":""product"",""text"":""jaws"",""startIndex"":4,""length"":4,""modelTypeId"":5}]}}}}";

        [Fact]
        public void PredictionGivesTopIntentScoresAndEntities()
        {
            var response = new LuisResponse("set jaws rate to 50", "en-US", JsonConvert.DeserializeObject<PredictionResponse>(Prediction));

            Assert.Equal("SetVoiceRate", response.GetTopIntent());
            Assert.Equal(0.93, response.GetIntents()["SetVoiceRate"]);
            var entities = response.GetEntities();
            // Both shapes come back as a flat list of values, and StartIndex 17 is taken from the
            // matching $instance entry.
            Assert.Equal(new[] { "50" }, entities["rate"][0].Values);
            Assert.Equal(17, entities["rate"][0].StartIndex);
            Assert.Equal(new[] { "JAWS" }, entities["product"][0].Values);
        }

        [Fact]
        public void EmptyPredictionHasNoIntentAndNoEntities()
        {
            // With no intents or entities the response gives null rather than empty results.
            var response = new LuisResponse("", "en-US", new PredictionResponse { Prediction = new Prediction() });

            Assert.Null(response.GetTopIntent());
            Assert.Null(response.GetEntities());
        }
    }
}

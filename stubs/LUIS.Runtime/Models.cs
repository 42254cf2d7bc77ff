// Stand-in for the prediction model types of the LUIS v3 runtime client
// (Microsoft.Azure.CognitiveServices.Language.LUIS.Runtime, not served): only the members that 029 reads,
// shaped so that a LUIS v3 prediction JSON deserializes into them.
using System.Collections.Generic;

namespace Microsoft.Azure.CognitiveServices.Language.LUIS.Runtime.Models
{
    public class PredictionResponse
    {
        public string Query { get; set; }
        public Prediction Prediction { get; set; }
    }

    public class Prediction
    {
        public string TopIntent { get; set; }
        public IDictionary<string, Intent> Intents { get; set; }
        public IDictionary<string, object> Entities { get; set; }
    }

    public class Intent
    {
        public double? Score { get; set; }
    }
}

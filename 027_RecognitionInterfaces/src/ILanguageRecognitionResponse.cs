/*
 * Exposes a prediction: the top intent name, a score per intent that may be null, and entity lists
 * keyed by string.
 */
using System.Collections.Generic;

namespace Recognition.Interfaces
{
    public interface ILanguageRecognitionResponse
    {
        string GetTopIntent();

        IReadOnlyDictionary<string, double?> GetIntents();

        IReadOnlyDictionary<string, IReadOnlyList<EntityInfo>> GetEntities();
    }
}

// Stands in for the product's cloud language recognizer (LUIS / ILP): turns a typed or recognized utterance into an
// intent response by matching it against the patterns of a local file, one per line:
//   <intent><TAB><.NET regular expression>     (case-insensitive, whole utterance; named groups become entities)
// Lines starting with '#' are comments. The first matching line gives the top intent (score 1); no match gives "None".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Recognition.Interfaces;

namespace Recognition
{
    internal class LanguageRecognition : ILanguageRecognition
    {
        private readonly string _patternsFile;
        private List<KeyValuePair<string, Regex>> _patterns;
        private bool _isRecognizing;

        public LanguageRecognition(string patternsFile)
        {
            _patternsFile = patternsFile;
        }

        public event EventHandler LanguageRecognitionStarted;
        public event EventHandler LanguageRecognitionStopped;
        public event EventHandler<RecognitionCanceledEventArgs> LanguageRecognitionCanceled;

        public bool Initialize(string productName, Version productVersion, string predictionLanguage)
        {
            if (!File.Exists(_patternsFile))
            {
                return false;
            }

            _patterns = File.ReadAllLines(_patternsFile)
                .Where(line => !string.IsNullOrWhiteSpace(line) && !line.TrimStart().StartsWith('#'))
                .Select(line => line.Split('\t', 2))
                .Where(parts => parts.Length == 2)
                .Select(parts => new KeyValuePair<string, Regex>(parts[0].Trim(),
                    new Regex("^(?:" + parts[1].Trim() + ")$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)))
                .ToList();
            return true;
        }

        public bool Destroy()
        {
            _patterns = null;
            return true;
        }

        public Task<ILanguageRecognitionResponse> GetPredictionAsync(string message, bool log = true)
        {
            if (_patterns == null)
            {
                LanguageRecognitionCanceled?.Invoke(this, new RecognitionCanceledEventArgs(CancellationErrors.RuntimeError));
                return Task.FromResult<ILanguageRecognitionResponse>(null);
            }

            _isRecognizing = true;
            LanguageRecognitionStarted?.Invoke(this, EventArgs.Empty);
            try
            {
                var text = (message ?? string.Empty).Trim().TrimEnd('.', '?', '!');
                foreach (var pattern in _patterns)
                {
                    var match = pattern.Value.Match(text);
                    if (match.Success)
                    {
                        return Task.FromResult<ILanguageRecognitionResponse>(new PatternResponse(pattern.Key, pattern.Value, match));
                    }
                }
                return Task.FromResult<ILanguageRecognitionResponse>(new PatternResponse("None", null, null));
            }
            finally
            {
                _isRecognizing = false;
                LanguageRecognitionStopped?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsRecognizing()
        {
            return _isRecognizing;
        }

        private class PatternResponse : ILanguageRecognitionResponse
        {
            private readonly string _intent;
            private readonly Dictionary<string, IReadOnlyList<EntityInfo>> _entities = new Dictionary<string, IReadOnlyList<EntityInfo>>();

            public PatternResponse(string intent, Regex regex, Match match)
            {
                _intent = intent;
                foreach (var name in regex?.GetGroupNames() ?? Array.Empty<string>())
                {
                    var group = match.Groups[name];
                    if (!group.Success || int.TryParse(name, out _))
                    {
                        continue;
                    }
                    var info = new EntityInfo { StartIndex = group.Index, Length = group.Length };
                    info.Values.Add(group.Value);
                    _entities[name] = new List<EntityInfo> { info };
                }
            }

            public string GetTopIntent() => _intent;

            public IReadOnlyDictionary<string, double?> GetIntents() => new Dictionary<string, double?> { { _intent, 1.0 } };

            public IReadOnlyDictionary<string, IReadOnlyList<EntityInfo>> GetEntities() => _entities;
        }
    }
}

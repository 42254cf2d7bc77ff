/*
 * Appends one record per recognized voice command to a JSON history file under the user's
 * ApplicationData folder, dropping the oldest record once the cap is reached. AddToLogAsync moves
 * the work onto the thread pool. AddToLog then reads and deserializes the whole file, trims it,
 * and builds a record from the recognition response's first intents and flattened entities. It
 * then writes the whole file back. Read, parse and append failures are stored in the log's error
 * field rather than thrown, and calls on one instance are serialized by its lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Recognition;
using Recognition.Interfaces;
using VoiceAssistant.Shared;

namespace VoiceAssistant
{
    internal class VoiceAssistantHistory
    {
        /// <summary>
        /// The cap is checked before each append: a file holding 100 records loses its first one
        /// and gains the new one, so it stays at 100.
        /// </summary>
        public static readonly int MaxLogEntries = 100;

        /// <summary>
        /// The nested classes have public parameterless constructors and settable properties so
        /// System.Text.Json can rebuild them from the file. Property names are written exactly as
        /// declared, e.g. "timeStamp" and "assistantCallHistory".
        /// </summary>
        private class VoiceAssistantIntent
        {
            public string Intent { get; set; }
            public double Score { get; set; }
            public VoiceAssistantIntent() 
            {
            }
            public VoiceAssistantIntent(string intent, double score) {
                Intent = intent;
                Score = score;
            }
        }

        private class VoiceAssistantEntity
        {
            public string Entity { get; set; }
            /// <summary>
            /// Holds all values of one entity across every match in the response, in response
            /// order.
            /// </summary>
            public List<string> Values { get; set; }
            public VoiceAssistantEntity() 
            {
            }
            public VoiceAssistantEntity(string entity, List<string> values)
            {
                Entity = entity;
                Values = values;
            }
        }

        private class VoiceAssistantHistoryRecord
        {
            /// <summary>
            /// Set from the local clock in the "R" (RFC 1123) pattern when a record is built for a
            /// new command. The parameterless constructor used during deserialization keeps the
            /// value read from the file.
            /// </summary>
            public string timeStamp {get; set;}
            public string Product { get; set; }
            public bool IsFusion { get; set; }
            public string RecognizedSpeechText { get; set; }
            public List<VoiceAssistantIntent> Intents { get; set; }
            public List<VoiceAssistantEntity> Entities { get; set; }
            /// <summary>
            /// Holds whatever list the caller passed, by reference; it may be null.
            /// </summary>
            public List<string> Handlers { get; set; }
            public VoiceAssistantHistoryRecord() 
            {
            }
            public VoiceAssistantHistoryRecord(string product, bool isFusion, string speechText, List<VoiceAssistantIntent> intents, List<VoiceAssistantEntity> entities, List<string> productCallbacks)
            {
                timeStamp = DateTime.Now.ToString("R");
                RecognizedSpeechText = speechText;
                Intents = intents;
                Entities = entities;
                Handlers = productCallbacks;
                Product = product;
                IsFusion = isFusion;                
            }
        }

        private class VoiceAssistantHistoryLog
        {
            public string comment { get; set; }
            public List<VoiceAssistantHistoryRecord> assistantCallHistory { get; set; }
            /// <summary>
            /// Holds the text of the latest read, parse or append exception, or null. A log loaded
            /// from the file keeps the error value it was saved with until a new failure replaces
            /// it.
            /// </summary>
            public string error {get; set;}

            public VoiceAssistantHistoryLog()
            {
                this.comment = "Voice Assistant Call History.";
                this.assistantCallHistory = new List<VoiceAssistantHistoryRecord>();
                this.error = null;
            }
        }

        /// <summary>
        /// Shared by all instances; only indentation differs from the defaults.
        /// </summary>
        private static readonly JsonSerializerOptions _jsonSerializerOptions = new JsonSerializerOptions { WriteIndented = true };
        private string _voiceAssistantHistoryPath;
        /// <summary>
        /// The lock is per instance, so two VoiceAssistantHistory objects writing the same file are
        /// not serialized against each other.
        /// </summary>
        private readonly object _exclusiveLock = new object();

        public VoiceAssistantHistory()
        {
            _voiceAssistantHistoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "NordaVo\\VoiceAssistant", 
                VoiceAssistantVersion.Major.ToString(), "VoiceAssistantHistory.json");
        }


        /// <summary>
        /// ConfigureAwait(false) lets the continuation resume on any thread instead of the caller's
        /// context. Exceptions from AddToLog surface through the returned task.
        /// </summary>
        public async Task AddToLogAsync(VoiceCommandInfo voiceCommandInfo, List<string> handlers)
        {
            await (Task.Run(() =>
            {
                AddToLog(voiceCommandInfo, handlers);
            })).ConfigureAwait(false);
        }

        private void AddToLog(VoiceCommandInfo voiceCommandInfo, List<string> handlers)
        {
            ILanguageRecognitionResponse languageRecognitionResponse = voiceCommandInfo.LanguageRecognitionResponse;            
            // Commands without a recognition response are not logged at all.
            if (languageRecognitionResponse == null)
            {
                return;
            }
            lock (_exclusiveLock)
            {
                string voiceAssistantHistory ="";
                // Starts empty and is replaced only if the file parses. An unreadable or corrupt
                // file is therefore overwritten below with a log holding just the new record and
                // the error text.
                VoiceAssistantHistoryLog voiceAssistantLogHistory = new VoiceAssistantHistoryLog();
                try
                {
                    if (File.Exists(_voiceAssistantHistoryPath))
                    {
                        voiceAssistantHistory = File.ReadAllText(_voiceAssistantHistoryPath);
                    }
                }
                catch (Exception ex)
                {
                    SyraRex.Logging.FSLogError(LogSpeechControl.General, $"Cannot read {_voiceAssistantHistoryPath}");
                    voiceAssistantLogHistory.error = ex.ToString();
                }
                // Skips parsing when the file is absent, empty or failed to read.
                if (!string.IsNullOrWhiteSpace(voiceAssistantHistory))
                {
                    try
                    {
                        var jsonLog = JsonSerializer.Deserialize<VoiceAssistantHistoryLog>(voiceAssistantHistory);
                        if (jsonLog != null) {
                            voiceAssistantLogHistory = jsonLog;
                        }
                        // Removes from jsonLog, which here is the same object as
                        // voiceAssistantLogHistory. When deserialization returns null, the fresh
                        // log is empty and the check fails anyway.
                        if (voiceAssistantLogHistory.assistantCallHistory.Count >= MaxLogEntries)
                        {
                            jsonLog?.assistantCallHistory?.RemoveAt(0);
                        }
                    }
                    catch (Exception ex)
                    {
                        SyraRex.Logging.FSLogError(LogSpeechControl.General, $"Error reading existing voice assistant history");
                        voiceAssistantLogHistory.error = ex.ToString();
                    }
                }
                List<VoiceAssistantIntent> Intents = new List<VoiceAssistantIntent>();
                // Keeps only the first three intents in the dictionary's enumeration order, and a
                // null score is stored as NaN. For example, A=0.9, B=null, C=0.2, D=0.1 yield A
                // 0.9, B NaN, C 0.2.
                IReadOnlyDictionary<string, double?> intents = languageRecognitionResponse.GetIntents();
                if (intents != null)
                {
                    int countOfIntents = 0;
                    foreach (var intent in intents)
                    {
                        string intentName = intent.Key;
                        double intentScore = double.NaN;
                        if (intent.Value != null)
                        {
                            intentScore = intent.Value.Value;
                        }
                        Intents.Add(new VoiceAssistantIntent(intentName, intentScore));
                        ++countOfIntents;
                        if (countOfIntents >= 3)
                        {
                            break;
                        }
                    }
                }
                List<VoiceAssistantEntity> entities = new List<VoiceAssistantEntity>();
                var entitiesDictionary = languageRecognitionResponse.GetEntities();
                if (entitiesDictionary != null)
                {
                    foreach (var entity in entitiesDictionary)
                    {
                        string entityName = entity.Key;
                        List<string> EntityValues = new List<string>();
                        // Each entity maps to several matches, and the values of all matches are
                        // concatenated into one list.
                        foreach (var entityValues in entity.Value)
                        {
                            EntityValues.AddRange(entityValues.Values);
                        }
                        entities.Add(new VoiceAssistantEntity(entityName, EntityValues));
                    }
                }

                // A null product or command text is stored as an empty string, so the record
                // always has those fields.
                VoiceAssistantHistoryRecord voiceAssistantHistoryRecord = new VoiceAssistantHistoryRecord(
                    voiceCommandInfo.Product ?? string.Empty,
                    voiceCommandInfo.IsFusion,
                    voiceCommandInfo.VoiceCommand ?? string.Empty,
                    Intents, 
                    entities, 
                    handlers);
                try {
                    voiceAssistantLogHistory.assistantCallHistory.Add(voiceAssistantHistoryRecord);
                }
                catch (Exception ex)
                {
                    SyraRex.Logging.FSLogError(LogSpeechControl.General, $"Error adding to voiceAssistantHistoryJsonFile");
                    voiceAssistantLogHistory.error = ex.ToString();
                }

                try 
                {
                    string logContents = JsonSerializer.Serialize(voiceAssistantLogHistory, _jsonSerializerOptions);
                    // The directory is created on first write; CreateDirectory also builds missing
                    // parents.
                    string voiceAssistantLogDirectory = Path.GetDirectoryName(_voiceAssistantHistoryPath);
                    if (!Directory.Exists(voiceAssistantLogDirectory))
                    {
                        Directory.CreateDirectory(voiceAssistantLogDirectory ?? string.Empty);
                    }
                    // Overwrites the whole file with the merged log. A write failure is logged and
                    // the new record is lost, with no exception reaching the caller.
                    File.WriteAllText(_voiceAssistantHistoryPath, logContents);
                }
                catch (Exception ex)
                {
                    SyraRex.Logging.FSLogError(LogSpeechControl.General, $"Error writing Voice Assistant History Json File.{ex.ToString()}");
                }
            }

        }

    }
}

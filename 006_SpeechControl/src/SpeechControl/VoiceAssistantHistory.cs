/*
 * Appends one record per recognized utterance to a JSON history file. Each record holds the speech
 * text, at most three intents with scores, every entity's values and the callback names passed in.
 * AddToLogAsync moves the work onto a thread-pool task. AddToLog, while holding this instance's
 * lock, reads the whole file, deserializes it, drops the oldest record when the cap is reached,
 * appends the new record and rewrites the file as indented JSON. Read, parse, add and write
 * failures are logged rather than thrown, and the first three also store the exception in the
 * log's error field.
 */
using SyraRex;
using Newtonsoft.Json;
using Recognition.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using VoiceAssistant.Shared;

namespace SpeechControl
{
    public class VoiceAssistantHistory
    {
        /// <summary>
        /// Record cap for the file: when the loaded log already holds this many records, the first
        /// one is removed before appending, so 5000 loaded gives 4999 plus 1, which is 5000
        /// written.
        /// </summary>
        public static readonly int MaxLogEntries = 5000;

        /// <summary>
        /// Intent name and score as serialized; Score is NaN when the recognizer supplied no score
        /// for that intent.
        /// </summary>
        private class VoiceAssistantIntent
        {
            public string Intent { get; set; }
            public double Score { get; set; }
            public VoiceAssistantIntent(string intent, double score)
            {
                Intent = intent;
                Score = score;
            }
        }
        /// <summary>
        /// Entity name with the values of all its EntityInfo entries concatenated in order;
        /// duplicates are kept, unlike GetEntitiesValues in ClientBase.
        /// </summary>
        private class VoiceAssistantEntity
        {
            public string Entity { get; set; }
            public List<string> Values { get; set; }
            public VoiceAssistantEntity(string entity, List<string> values)
            {
                Entity = entity;
                Values = values;
            }
        }

        /// <summary>
        /// Class that defines each record logged to the voiceAssistantHistoryJsonFile
        /// </summary>
        class VoiceAssistantHistoryRecord
        {
            /// <summary>
            /// Newtonsoft writes property names as declared, so the JSON keys keep this lowercase
            /// name.
            /// </summary>
            public string timeStamp { get; set; }
            public string Product { get; set; }
            public string RecognizedSpeechText { get; set; }
            public List<VoiceAssistantIntent> Intents { get; set; }
            public List<VoiceAssistantEntity> Entities { get; set; }
            public List<string> ProductCallbacks { get; set; }

            public VoiceAssistantHistoryRecord(string product, string speechText, List<VoiceAssistantIntent> intents, List<VoiceAssistantEntity> entities, List<string> productCallbacks)
            {
                // The "R" format string produces the RFC 1123 pattern from the local clock
                // reading.
                timeStamp = DateTime.Now.ToString("R");
                RecognizedSpeechText = speechText;
                Intents = intents;
                Entities = entities;
                ProductCallbacks = productCallbacks;
                Product = product;
            }
        }

        /// <summary>
        /// Class that defines the voiceAssistantHistoryJsonFile
        /// </summary>
        class VoiceAssistantHistoryLog
        {
            public string comment { get; set; }
            /// <summary>
            /// A public field rather than a property; Newtonsoft serializes public fields as well,
            /// so the list is written and read back under this name.
            /// </summary>
            public List<VoiceAssistantHistoryRecord> assistantCallHistory;
            /// <summary>
            /// Keeps the exception from the most recent failed step of this write, so the file
            /// itself records that something went wrong.
            /// </summary>
            public Exception error { get; set; }
            public VoiceAssistantHistoryLog()
            {
                comment = "Voice Assistant Call History.";
                assistantCallHistory = new List<VoiceAssistantHistoryRecord>();
                error = null;
            }
        }
        private string _product;
        /// <summary>
        /// Serializes the read-modify-write sequence among calls on this instance, since each
        /// AddToLogAsync call runs on its own pool task and could otherwise interleave.
        /// </summary>
        private object _exclusiveLock;
        private readonly string _voiceAssistantHistoryPath;

        public VoiceAssistantHistory(string product)
        {
            _product = product;
            _exclusiveLock = new object();
            // The file sits under the roaming application data folder; missing directories are
            // created just before writing.
            _voiceAssistantHistoryPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                @"NordaVo\VoiceAssistant",
                "1",
                 "VoiceAssistantHistory.json");
        }


        public async Task AddToLogAsync(string recognizedSpeechText, ILanguageRecognitionResponse response, List<string> productCallbacks)
        {
            // The returned task finishes when the file has been rewritten; AddToLog catches its
            // own I/O and JSON errors.
            await Task.Run(() => { AddToLog(recognizedSpeechText, response, productCallbacks); }).ConfigureAwait(false);
        }

        private void AddToLog(string recognizedSpeechText, ILanguageRecognitionResponse response, List<string> productCallbacks)
        {
            // A null response writes nothing, so no empty record is added.
            if (response == null)
                return;

            lock (_exclusiveLock)
            {
                // Left empty when the file is missing or unreadable; deserializing an empty string
                // yields null, so the fresh log below is kept.
                string existingData = "";
                var newData = new VoiceAssistantHistoryLog();
                try
                {
                    if (File.Exists(_voiceAssistantHistoryPath))
                    {
                        existingData = File.ReadAllText(_voiceAssistantHistoryPath);
                    }
                }
                catch (Exception e)
                {
                    Logging.FSLogError(LogSpeechControl.General, $"Cannot read {_voiceAssistantHistoryPath}");
                    newData.error = e;
                }
                try
                {
                    //Initial read may fail if multiple instances of Speech Control are running.
                    var oldLog = JsonConvert.DeserializeObject<VoiceAssistantHistoryLog>(existingData);
                    // A successfully parsed log replaces the fresh one, so the earlier history is
                    // carried forward into this write.
                    if (oldLog != null)
                        newData = oldLog;
                    //Can't let the log grow to big, remove the oldest record if we are at the limit.
                    if (newData.assistantCallHistory.Count >= MaxLogEntries)
                        oldLog.assistantCallHistory.RemoveAt(0);
                }
                catch (Exception e)
                {
                    Logging.FSLogError(LogSpeechControl.General, $"Error reading existing voice assistant history");
                    newData.error = e;
                }

                List<VoiceAssistantIntent> voiceAssistantIntents = new List<VoiceAssistantIntent>();
                IReadOnlyDictionary<string, double?> intents = response.GetIntents();
                if (intents != null)
                {
                    // Counts intents taken so only the first three in the dictionary's enumeration
                    // order are recorded; five intents give three entries.
                    int i = 0;
                    foreach (var item in intents)
                    {
                        string intent = item.Key;
                        double score = double.NaN;
                        if (item.Value.HasValue)
                            score = item.Value.Value;
                        voiceAssistantIntents.Add(new VoiceAssistantIntent(intent, score));
                        i++;
                        if (i >= 3)
                            break;
                    }
                }
                List<VoiceAssistantEntity> voiceAssistantEntities = new List<VoiceAssistantEntity>();
                IReadOnlyDictionary<string, IReadOnlyList<EntityInfo>> entities = response.GetEntities();
                if (entities != null)
                {
                    foreach (var item in entities)
                    {
                        string entityName = item.Key;
                        List<string> entityNameValues = new List<string>();
                        IReadOnlyList<EntityInfo> entityValues = item.Value;
                        {
                            foreach (var entityValue in entityValues)
                            {
                                entityNameValues.AddRange(entityValue.Values);
                            }
                        }
                        voiceAssistantEntities.Add(new VoiceAssistantEntity(entityName, entityNameValues));
                    }
                }

                // productCallbacks carries the handler method names the caller invoked, such as
                // OnNoneIntent.
                var logRecord = new VoiceAssistantHistoryRecord(_product, recognizedSpeechText, voiceAssistantIntents, voiceAssistantEntities, productCallbacks);
                try
                {
                    newData.assistantCallHistory.Add(logRecord);
                }
                catch (Exception e)
                {
                    Logging.FSLogError(LogSpeechControl.General, "Error adding to voiceAssistantHistoryJsonFile");
                    newData.error = e;
                }

                try
                {
                    var json = JsonConvert.SerializeObject(newData, Formatting.Indented);
                    var folder = Path.GetDirectoryName(_voiceAssistantHistoryPath);
                    // Creates the folder on first use so WriteAllText does not fail on a missing
                    // path.
                    if (!Directory.Exists(folder))
                        Directory.CreateDirectory(folder);
                    // Replaces the whole file each time with the full serialized log, not an
                    // append.
                    File.WriteAllText(_voiceAssistantHistoryPath, json);
                }
                catch (Exception e)
                {
                    Logging.FSLogError(LogSpeechControl.General, "Error writing Voice Assistant History Json File." + e.ToString());
                }
            }
        }
    }
}

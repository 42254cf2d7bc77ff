/*
 * Wraps a LUIS prediction and exposes its top intent, its intent scores and its entities through
 * the recognition response interface. GetEntities first reads the "$instance" container and builds
 * one EntityInfo per recognized occurrence, holding its start index, length and model type. It
 * then walks the other entity keys and fills each occurrence's values, parsing them as a string
 * list or a list of lists according to the model type of that name's first occurrence. All JSON
 * conversion goes through DeserializeJToken, which logs failures with the utterance text and
 * returns null, so a malformed container makes GetEntities return null. The constructor keeps the
 * utterance text for logging, and a locale that CultureInfo rejects is swallowed, leaving the
 * culture null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Azure.CognitiveServices.Language.LUIS.Runtime.Models;
using Recognition.Interfaces;
using System.Net.Http;
using VoiceAssistant.Shared;
using System.Globalization;

namespace Recognition.Language
{
    internal class LuisResponse : ILanguageRecognitionResponse
    {
        string _speechText;
        CultureInfo _culture;
        Prediction _prediction = null;
        public LuisResponse(string speechText, string locale, PredictionResponse prediction)
        {
            _speechText = speechText;
            // Only the inner Prediction is kept, and every getter below reads from it.
            _prediction = prediction.Prediction;
            try
            {
                _culture = new CultureInfo(locale);
            }
            catch
            { }
        }

        public string GetTopIntent()
        {
            // Returns null when the prediction itself is null.
            return _prediction?.TopIntent;
        }

        public IReadOnlyDictionary<string, double?> GetIntents()
        {
            var temp = new Dictionary<string, double?>();
            // Copies each intent's score, keyed by intent name, into a local dictionary, so the
            // read-only wrapper returned below is a snapshot.
            foreach (var kp in _prediction?.Intents)
            {
                temp.Add(kp.Key, kp.Value.Score);
            }
            var intents = new ReadOnlyDictionary<string, double?>(temp);
            return intents;
        }

        public IReadOnlyDictionary<string, IReadOnlyList<EntityInfo>> GetEntities()
        {
            if (_prediction?.Entities == null)
            {
                return null;
            }

            // Extract out entities from the prediction, characterized by having the type as $instance.
            var instanceKey = "$instance";
            object instanceObj = null;
            if (!_prediction.Entities.TryGetValue(instanceKey, out instanceObj))
            {
                return null; // This would be a bit unexpected because $instance is the container for every entity.
            }
            // Entity values are typed as object, and nested JSON arrives as a JObject, so any
            // other shape for the container ends here with null.
            var instanceValue = instanceObj as JObject;
            if (instanceValue == null)
            {
                return null;
            }
            // Turns, for example, "$instance": {"city": [{...}, {...}]} into "city" mapped to two
            // EntityJson records, one per occurrence.
            var instanceJson = DeserializeJToken<Dictionary<string, List<EntityJson>>>(instanceValue);
            if (instanceJson == null)
            {
                return null;
            }

            Dictionary<string, IReadOnlyList<EntityInfo>> entitiesDict = GetEntitiesDictionary(instanceJson);
            if (entitiesDict == null)
            {
                return null;
            }

            // Process through the values (and the model if we know it) and add those to the entity insances in the dictionary we've created.
            foreach (var key in _prediction.Entities)
            {
                var entityName = key.Key;
                if (entityName == instanceKey)
                {
                    continue;
                }

                // Only array-valued entries carry values; any other shape is skipped, and its
                // occurrences keep empty Values.
                if (!(key.Value is JArray entityValueArrayJSON))
                {
                    continue;
                }

                // A name absent from $instance, or listed there with no occurrences, stays
                // Unknown, so it reaches the default branch and is only logged.
                var entityModel = LuisModelType.Unknown;
                if (entitiesDict.ContainsKey(entityName))
                {
                    var entityInstances = entitiesDict[entityName];
                    if (entityInstances.Count > 0)
                    {
                        // The first occurrence's numeric id is cast straight to the enum and
                        // decides the parsing for every occurrence of this name; an id with no
                        // matching handled member also falls to default.
                        entityModel = (LuisModelType)entityInstances[0].ModelTypeId;
                    }
                }

                switch (entityModel)
                {
                    case LuisModelType.Bot:     // specialized prebuilt model
                    case LuisModelType.Regex:
                        // Bot and Regex values arrive as a flat string array, one string per
                        // occurrence.
                        ExtractEntityValuesFromStringList(entityName, entityValueArrayJSON, entitiesDict);
                        break;

                    case LuisModelType.List:
                        // List values arrive as an array of arrays, one inner list of strings per
                        // occurrence.
                        ExtractEntityValuesFromStringListList(entityName, entityValueArrayJSON, entitiesDict);
                        break;

                    default:
                        // The entity is still returned with its positions but without values.
                        SyraRex.Logging.FSLogError(LogSpeechControl.General, "Unrecognized entity model type " + entityModel + " for utterance " + _speechText);
                        break;
                }
            }

            // The helpers' boolean results are ignored, so a failed value parse still returns the
            // positions built from $instance.
            return entitiesDict;
        }
        /// <summary>
        /// Copies only start index, length and model type id from each $instance element; Values
        /// are filled afterwards by the extract helpers.
        /// </summary>
        private Dictionary<string, IReadOnlyList<EntityInfo>> GetEntitiesDictionary(Dictionary<string, List<EntityJson>> instanceJson)
        {
            if (instanceJson == null)
            {
                return null;
            }
            Dictionary<string, IReadOnlyList<EntityInfo>> entitiesDict = new Dictionary<string, IReadOnlyList<EntityInfo>>();
            foreach (var key in instanceJson)
            {
                var entityName = key.Key;
                var entityInstances = new List<EntityInfo>();
                foreach (var ent in key.Value)
                {
                    var entityInstance = new EntityInfo();
                    entityInstance.StartIndex = ent.startIndex;
                    entityInstance.Length = ent.length;
                    entityInstance.ModelTypeId = ent.modelTypeId;
                    entityInstances.Add(entityInstance);
                }
                entitiesDict.Add(key.Key, entityInstances);
            }
            return entitiesDict;
        }

        private bool ExtractEntityValuesFromStringList(string entityName, JArray entityValueArrayJSON, Dictionary<string, IReadOnlyList<EntityInfo>> entitiesDict)
        {
            if (string.IsNullOrWhiteSpace(entityName))
            {
                return false;
            }
            if (entityValueArrayJSON == null)
            {
                return false;
            }
            if (entitiesDict == null)
            {
                return false;
            }

            // A conversion failure, for example a nested array where a string is expected, is
            // logged and returns false, leaving every occurrence without values.
            var entityValueArray = DeserializeJToken<List<string>>(entityValueArrayJSON);
            if (entityValueArray == null)
            {
                return false;
            }

            // Zip up values and instances assuming the order in each list is oldest instance is first
            foreach (string value in entityValueArray)
            {
                if (entitiesDict.ContainsKey(entityName))
                {
                    // Worked example: values ["a","b"] with two occurrences give "a" to the first
                    // occurrence and "b" to the second; a third value would find no empty
                    // occurrence and is dropped, and fewer values leave later occurrences empty.
                    foreach (EntityInfo entityInstance in entitiesDict[entityName])
                    {
                        // If this instance doesn't have a value yet, it's the oldest one that doesn't, so give it this value.
                        if (entityInstance.Values.Count == 0)
                        {
                            entityInstance.Values.Add(value);
                            break;
                        }
                    }
                }
            }
            return true;
        }

        private bool ExtractEntityValuesFromStringListList(string entityName, JArray entityValueArrayJSON, Dictionary<string, IReadOnlyList<EntityInfo>> entitiesDict)
        {
            if (string.IsNullOrWhiteSpace(entityName))
            {
                return false;
            }
            if (entityValueArrayJSON == null)
            {
                return false;
            }
            if (entitiesDict == null)
            {
                return false;
            }

            // Each inner list belongs to one occurrence, in the same order as the occurrences in
            // $instance.
            var entityValueArrayArray = DeserializeJToken<List<List<string>>>(entityValueArrayJSON);
            if (entityValueArrayArray == null)
            {
                return false;
            }

            // Zip up values and instances assuming the order in each list is oldest instance is first
            foreach (List<string> valuesList in entityValueArrayArray)
            {
                if (entitiesDict.ContainsKey(entityName))
                {
                    foreach (EntityInfo entityInstance in entitiesDict[entityName])
                    {
                        // If this instance doesn't have a value yet, it's the oldest one that doesn't, so give it this value.
                        if (entityInstance.Values.Count == 0)
                        {
                            // An empty inner list leaves Count at zero, so the next inner list is
                            // added to this same occurrence.
                            entityInstance.Values.AddRange(valuesList);
                            break;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The class constraint lets null serve as the failure result; the exception is logged with
        /// the utterance rather than rethrown.
        /// </summary>
        private T DeserializeJToken<T>(JToken jToken) where T : class
        {
            T strongObj = null;
            try
            {
                strongObj = jToken.ToObject<T>();
            }
            catch (Exception ex)
            {
                ExceptionLogging.Log(_speechText, ex);
            }
            return strongObj;
        }
    }

    /// <summary>
    /// Shape of one element under $instance; only startIndex, length and modelTypeId are copied
    /// into EntityInfo, and the other properties are read but not used here.
    /// </summary>
    internal class EntityJson
    {
        public string type { get; set; }
        public string text { get; set; }
        public long startIndex { get; set; }
        public long length { get; set; }
        public long modelTypeId { get; set; }
        public string modelType { get; set; }
        public List<string> recognitionSources { get; set; }
    }

}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using SyraRex;
using Recognition.Interfaces;
using SpeechControl.EventArgs;
using VoiceAssistant.Actions;
using VoiceAssistant.Shared;

namespace SpeechControl.Clients
{
    /// <summary>
    /// Defines intent client base.
    /// </summary>
    public abstract class ClientBase
    {
        /// <summary>
        /// Defines intent handler delegate type.
        /// </summary>
        private delegate Task<bool> IntentHandler(ActionHelper helper, ILanguageRecognitionResponse response);


        private readonly Dictionary<string, IntentHandler> _intentHandlers = new Dictionary<string, IntentHandler>();

        private readonly Type _type;

        private readonly VoiceAssistantHistory _callHistory;
        private readonly double _intentScoreThreshold;

        /// <summary>
        /// Initializes an instance of <see cref="ClientBase"/>.
        /// </summary>
        /// <param name="clientName">Client Name.</param>
        /// <param name="culture">Defines culture for communication between Speech Control and product.</param>
        internal ClientBase(string clientName, CultureInfo culture, double intentScoreThreshold)
        {
            _type = GetType();
            this._callHistory = new VoiceAssistantHistory(clientName);
            this.Culture = culture;
            _intentScoreThreshold = intentScoreThreshold;
        }

        /// <summary>
        /// Gets culture for communication between Speech Control and product.
        /// </summary>
        internal CultureInfo Culture { get; private set; }

        /// <summary>
        /// Handles an intent that is not recognized or not handled.
        /// </summary>
        /// <param name="helper">Action helper.</param>
        /// <param name="response">Speech response.</param>
        /// <returns>true if handled.</returns>
        private protected abstract Task<bool> OnNoneIntent(ActionHelper helper, ILanguageRecognitionResponse response);


        /// <summary>
        /// Fires intents in asynchronously manner.
        /// </summary>
        /// <param name="response">Language recognition response.</param>
        /// <returns>Intent</returns>
        public async Task<string> FireIntentEventAsync(ILanguageRecognitionResponse response)
        {
            return await FireIntentEventAsync(null, response, null).ConfigureAwait(false);
        }

        /// <summary>
        /// Fires intents in asynchronously manner.
        /// </summary>
        /// <param name="actionHelper">A <see cref="ActionHelper"/> that a voice agent
        /// can use to perform actions; in case of request and conversation,
        /// a voice agent must use the helper.</param>
        /// <param name="response">Defines intent values recognized by a language recognition model.</param>
        /// <param name="message">Speech control message.</param>
        /// <returns>Intent</returns>
        internal async Task<string> FireIntentEventAsync(ActionHelper actionHelper, ILanguageRecognitionResponse response, string message)
        {
            string intent = null;
            if (response != null)
            {
                if (message != null)
                    Logging.FSLog(LogSpeechControl.General, "Message: " + message);

                List<string> intentMethods = new List<string>();
                intent = response.GetTopIntent();
                bool isIntentHandled = false;
                if (IsValidIntent(response, intent))
                {
                    actionHelper?.AddForTelemetry("Intent", intent);
                    IntentHandler intentHandler = GetIntentHandler(intent);
                    if (intentHandler != null)
                    {
                        string intentMethod = null;
                        try
                        {
                            intentMethod = intentHandler.Method.Name;
                        }
                        catch (Exception ex)
                        {
                            Logging.FSLogFatal(LogSpeechControl.General, "Failed to retrieve the name of the method", ex.ToString());
                        }
                        isIntentHandled = await intentHandler(actionHelper, response).ConfigureAwait(false);

                        if (intentMethod != null)
                        {
                            intentMethods.Add(intentMethod);
                            Logging.FSLog(LogSpeechControl.General, "Invoke: " + intentMethod);
                        }
                    }
                }
                if (!isIntentHandled)
                {
                    intent = "None";
                    intentMethods.Add("OnNoneIntent");
                    await OnNoneIntent(actionHelper, response).ConfigureAwait(false);
                }
                if (message != null)
                    _callHistory.AddToLogAsync(message, response, intentMethods);
            }

            return intent;
        }

        /// <summary>
        /// Gets intent handler.
        /// </summary>
        /// <param name="intent">Intent.</param>
        /// <returns>Intent handler.</returns>
        private IntentHandler GetIntentHandler(string intent)
        {
            if (intent != null)
            {
                if (!_intentHandlers.ContainsKey(intent))
                {
                    IntentHandler intentHandler = null;
                    string methodName = $"On{intent}Intent";
                    MethodInfo method = _type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.NonPublic);
                    if (method is MethodInfo)
                    {
                        try
                        {
                            intentHandler = method.CreateDelegate(typeof(IntentHandler), this) as IntentHandler;
                        }
                        catch (Exception ex)
                        {
                            Logging.FSLogFatal(LogSpeechControl.General, $"Method {methodName} is not of intent delegate type.", ex.ToString());
                        }

                    }
                    else
                        Logging.FSLogFatal(LogSpeechControl.General, $"Method {methodName} is not found.");

                    _intentHandlers.Add(intent, intentHandler);
                }

                return _intentHandlers[intent];
            }

            return null;
        }

        /// <summary>
        /// Verifies that proposed intent value is vaild.
        /// </summary>
        /// <param name="response">Speech response.</param>
        /// <param name="intent">Proposed intent.</param>
        /// <returns>true if intent value is valid; false, if intent is empty,
        /// or is not recognized or intent score is below intent score threshold (limit).</returns>
        private bool IsValidIntent(ILanguageRecognitionResponse response, string intent)
        {
            if (response == null || string.IsNullOrWhiteSpace(intent))
                return false;

            var intents = response.GetIntents();
            if (intents == null)
                return false;
            else
            {
                if (!intents.ContainsKey(intent))
                    return false;
                else
                {
                    double? score = intents[intent];
                    if (score != null && score < _intentScoreThreshold)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets lists of entity values.
        /// </summary>
        /// <typeparam name="T">Entity type enumeration.</typeparam>
        /// <param name="response">Speech response.</param>
        /// <returns>Lists of entity values.</returns>
        protected static IReadOnlyDictionary<T, IReadOnlyList<string>> GetEntitiesValues<T>(ILanguageRecognitionResponse response)
        {
            var results = new Dictionary<T, IReadOnlyList<string>>();
            try
            {
                IReadOnlyDictionary<string, IReadOnlyList<EntityInfo>> entities = response?.GetEntities();
                var enumValues = Enum.GetValues(typeof(T));
                foreach (T enumValue in enumValues)
                {
                    string value = enumValue.ToString();
                    List<string> entityValues = new List<string>();
                    if ((entities?.ContainsKey(value)).GetValueOrDefault())
                    {
                        var entityInfoes = entities[value];
                        {
                            foreach (var entityInfo in entityInfoes)
                            {
                                foreach (string entityInfoValue in entityInfo.Values)
                                {
                                    if (!entityValues.Contains(entityInfoValue))
                                        entityValues.Add(entityInfoValue);
                                }
                            }
                        }
                    }
                    results.Add(enumValue, entityValues);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogging.Log("GetEntitiesValue", ex);
            }
            return results;
        }

        /// <summary>
        /// Gets first entity values.
        /// </summary>
        /// <typeparam name="T">Entity type enumeration.</typeparam>
        /// <param name="response">Speech response.</param>
        /// <returns>Dictionary of first entity values.</returns>
        protected static Dictionary<T, string> GetEntitiesFirstValue<T>(ILanguageRecognitionResponse response)
        {
            var entities = GetEntitiesValues<T>(response);
            Dictionary<T, string> results = new Dictionary<T, string>();
            try
            {
                var enumValues = Enum.GetValues(typeof(T));
                foreach (T enumValue in enumValues)
                {
                    results.Add(enumValue, GetFirstEntity(entities, enumValue));
                }
            }
            catch (Exception ex)
            {
                ExceptionLogging.Log("GetEntitiesValue", ex);
            }
            return results;
        }

        /// <summary>
        /// Gets first entity value.
        /// </summary>
        /// <typeparam name="T">Entity type enumeration.</typeparam>
        /// <param name="entities">Dictionary of entity values.</param>
        /// <param name="entity">Entity being searched.</param>
        /// <returns>First entity value.</returns>
        protected static string GetFirstEntity<T>(IReadOnlyDictionary<T, IReadOnlyList<string>> entities, T entity)
        {
            string result = null;
            IReadOnlyList<string> values = entities?[entity];
            if (values != null && values.Count > 0)
                result = values[0];

            return result;
        }

        /// <summary>
        /// Gets Last entity value.
        /// </summary>
        /// <typeparam name="T">Entity type enumeration.</typeparam>
        /// <param name="entities">Dictionary of entity values.</param>
        /// <param name="entity">Entity being searched.</param>
        /// <returns>Last entity value.</returns>
        protected static string GetLastEntity<T>(IReadOnlyDictionary<T, IReadOnlyList<string>> entities, T entity)
        {
            string result = null;
            IReadOnlyList<string> values = entities?[entity];
            if (values != null && values.Count > 0)
                result = values[values.Count - 1];

            return result;
        }

        /// <summary>
        /// Function to convert string into an enum with range checking.
        /// </summary>
        /// <typeparam name="T">Type of enumeration.</typeparam>
        /// <param name="numberStr">Number string to convert.</param>
        /// <param name="min">Mimimum value.</param>
        /// <param name="max">Maximum value.</param>
        /// <param name="baseNumber">Base number of enumeration type.</param>
        /// <param name="value">Output value.</param>
        /// <returns>true of conversion succeeds, false otherwise.</returns>
        protected bool StringToEnum<T>(string numberStr, int min, int max, int baseNumber, ref T value)
        {
            int number = 0;
            if (int.TryParse(numberStr, out number))
            {
                if (number < min || number > max)
                    return false;

                number += baseNumber;

                try
                {
                    if (Enum.IsDefined(typeof(T), number))
                    {
                        value = (T)Enum.ToObject(typeof(T), number);
                        return true;
                    }
                }
                catch
                {
                }
            }
            return false;
        }
    }
}

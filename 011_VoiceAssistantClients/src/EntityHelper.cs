/*
 * Turns recognizer entities into value lists keyed by enum member, and maps spoken entity strings
 * onto JAWS enum values. GetEntitiesValues treats each member name of the enum T as an entity name
 * and collects that entity's values. GetEntitiesFirstValue, GetFirstEntity and GetLastEntity then
 * pick single values out of that map. StringToEnum, GetEnable, GetJAWSFeature and
 * GetProcessTargetAction convert text to enum values; the table lookups go through GetEnumValue,
 * which falls back to a "none" value supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Recognition.Interfaces;
using VoiceAssistantTypeLib;
using VoiceAssistant.Shared;

namespace VoiceAssistant.Clients
{
	internal static class EntityHelper
	{
		public static IReadOnlyDictionary<T, IReadOnlyList<string>> GetEntitiesValues<T>(ILanguageRecognitionResponse response)
		{
			var result = new Dictionary<T, IReadOnlyList<string>>();
			try
			{
				var entities = response?.GetEntities();

				// Enum.GetValues throws when T is not an enum, and the catch below then returns an
				// empty dictionary.
				foreach (T enum_val in Enum.GetValues(typeof(T)))
				{
					var enum_str = enum_val.ToString();
					List<string> allValues = new List<string>();
					// Members with no matching entity still get an empty list, so each member of T
					// that is reached becomes a key in the result.
					if (entities?.ContainsKey(enum_str ?? String.Empty) == true)
					{
						foreach (var entity in entities[enum_str ?? String.Empty])
						{
							foreach (var value in entity.Values)
							{
								// Values are deduplicated in first-seen order: entities with
								// values ["2","3"] and ["3"] under one name give ["2","3"].
								if (!allValues.Contains(value))
								{
									allValues.Add(value);
								}
							}
						}
					}
					result.Add(enum_val, allValues);
				}
			}
			catch (Exception ex)
			{
				ExceptionLogging.Log("GetEntitiesValue", ex);
			}
			return result;
		}

		public static Dictionary<T, string?> GetEntitiesFirstValue<T>(ILanguageRecognitionResponse response)
		{
			// Each member maps to its first collected value, or to null when its list is empty.
			var entities = GetEntitiesValues<T>(response);
			var result = new Dictionary<T, string?>();
			try
			{
				foreach(T enum_val in Enum.GetValues(typeof(T)))
				{
					result.Add(enum_val, GetFirstEntity<T>(entities, enum_val));
				}
			}
			catch (Exception ex)
			{
				ExceptionLogging.Log("GetEntitiesValue", ex);
			}
			return result;
		}

		public static string? GetFirstEntity<T>(IReadOnlyDictionary<T, IReadOnlyList<string>>? entities, T entity)
		{
			string? value = null;
			// A null map or an empty list yields null.
			var entityValues = entities?[entity];
			if (entityValues != null && entityValues.Count > 0)
			{
				value = entityValues[0];
			}
			return value;
		}

		public static string? GetLastEntity<T>(IReadOnlyDictionary<T, IReadOnlyList<string>>? entities, T entity)
		{
			string? value = null;
			var entityValues = entities?[entity];
			if (entityValues != null && entityValues.Count > 0)
			{
				// Picks the last value collected, which is the last distinct value in first-seen
				// order.
				value = entityValues[entityValues.Count - 1];
			}
			return value;
		}

		/// <summary>
		/// Parses numberStr, requires min &lt;= number &lt;= max, then adds baseNumber and accepts
		/// the sum only if T defines it. Example: "3" with min 1, max 10 and base 100 gives 103,
		/// which is assigned only if T has a member 103. On any false return, value is left
		/// unchanged.
		/// </summary>
		public static bool StringToEnum<T>(string? numberStr, int min, int max, int baseNumber, ref T value)
		{
			int number = 0;
			if (!int.TryParse(numberStr, out number))
			{
				return false;
			}

			if (number < min || number > max)
			{
				return false;
			}

			int newNumber = number + baseNumber;

			// Enum.IsDefined throws when T is not an enum or its underlying type is not int; the
			// empty catch turns that into false.
			try
			{
				if (Enum.IsDefined(typeof(T), newNumber))
				{
					value = (T)Enum.ToObject(typeof(T), newNumber);
					return true;
				}
			}
			catch
			{
			}
			return false;
		}

		public static VoiceAssistantTypeLib.JAWSFeature GetJAWSFeature(string entity)
		{
			// Keys are lowercase and GetEnumValue lowercases the entity, so "OCR" and "ocr" both
			// map to JAWSFeature_OCR; unknown or empty text gives JAWSFeature_None.
			var values = new Dictionary<string, JAWSFeature>()
			{
				{ "audioducking", JAWSFeature.JAWSFeature_AudioDucking },
				{ "jawscursor", JAWSFeature.JAWSFeature_JAWSCursor },
				{ "ocr", JAWSFeature.JAWSFeature_OCR },
				{ "pccursor", JAWSFeature.JAWSFeature_PCCursor },
				{ "screenshade", JAWSFeature.JAWSFeature_ScreenShade },
				{ "speechondemand", JAWSFeature.JAWSFeature_SpeechOnDemand },
				{ "touchcursor", JAWSFeature.JAWSFeature_TouchCursor },
				{ "virtualcursor", JAWSFeature.JAWSFeature_VirtualCursor },
				{ "tandem", JAWSFeature.JAWSFeature_Tandem },
				{ "brailleviewer", JAWSFeature.JAWSFeature_BrailleViewer },
				{ "textviewer", JAWSFeature.JAWSFeature_TextViewer },
				{ "keyboardhelp", JAWSFeature.JAWSFeature_KeyboardHelp },
			};
			return EntityHelper.GetEnumValue(entity, ref values, JAWSFeature.JAWSFeature_None);
		}

		public static VoiceAssistantTypeLib.JAWSEnable GetEnable(string? entity)
		{
			// The comparison ignores case, so "Enable" and "ENABLE" both match; null, empty or any
			// other word yields JAWSEnable_None.
			if (string.IsNullOrEmpty(entity))
			{
				return JAWSEnable.JAWSEnable_None;
			}
			else if (entity.Equals("enable", StringComparison.InvariantCultureIgnoreCase))
			{
				return JAWSEnable.JAWSEnable_Enable;
			}
			else if (entity.Equals("disable", StringComparison.InvariantCultureIgnoreCase))
			{
				return JAWSEnable.JAWSEnable_Disable;
			}
			else
			{
				return JAWSEnable.JAWSEnable_None;
			}
		}

		public static VoiceAssistantTypeLib.JAWSProcessTargetAction GetProcessTargetAction(string processTargetActionEntity, string enableDisableEntity)
		{
			// Stays null unless the second entity says enable or disable.
			bool? isEnabled = null;
			if (!string.IsNullOrEmpty(enableDisableEntity))
			{
				var enable = EntityHelper.GetEnable(enableDisableEntity);
				if (enable == JAWSEnable.JAWSEnable_Enable)
				{
					isEnabled = true;
				}
				else if (enable == JAWSEnable.JAWSEnable_Disable)
				{
					isEnabled = false;
				}
			}

			var values = new Dictionary<string, JAWSProcessTargetAction>()
			{
				{ "ocr", JAWSProcessTargetAction.JAWSProcessTargetAction_StartOCR },
				{ "describe", JAWSProcessTargetAction.JAWSProcessTargetAction_Describe },
				{"what", JAWSProcessTargetAction.JAWSProcessTargetAction_What },
			};

			var action = EntityHelper.GetEnumValue<JAWSProcessTargetAction>(processTargetActionEntity, ref values, JAWSProcessTargetAction.JAWSProcessTargetAction_None);
			// Only a "disable" request changes the action: ("ocr","disable") gives StopOCR, while
			// ("ocr","enable") and ("ocr","") stay StartOCR. "describe" and "what" ignore the
			// enable word.
			if (isEnabled == false &&
				action == JAWSProcessTargetAction.JAWSProcessTargetAction_StartOCR)
			{
				action = JAWSProcessTargetAction.JAWSProcessTargetAction_StopOCR;
			}

			return action;
		}

		public static T GetEnumValue<T>(string entity, ref Dictionary<string, T> values, T noneValue)
		{
			if (string.IsNullOrEmpty(entity))
			{
				return noneValue;
			}

			T? value;
			// ToLower uses the current culture, and the tables are keyed in lowercase. A missing
			// key or a stored null returns noneValue.
			if (!values.TryGetValue(entity.ToLower(), out value) || value == null)
			{
				return noneValue;
			}
			return value;
		}
	}
}

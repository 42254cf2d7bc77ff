/*
 * Turns entity strings from speech recognition into JAWS enum values. GetJAWSFeature builds a
 * table with lowercase keys and passes it to GetEnumValue, which lowercases the input before the
 * lookup, so "OCR" and "ocr" both give JAWS_OCR. GetEnable compares case-insensitively against
 * three fixed words. An empty or unknown entity string yields a None value rather than an
 * exception.
 */
using System;
using System.Collections.Generic;
using VoiceAssistantTypeLib;

namespace SpeechControl.Clients.JAWS
{
    static class EntityConverter
    {
        public static JAWSFeature GetJAWSFeature(string entity)
        {
            // The table is rebuilt on each call. Its keys must stay lowercase because GetEnumValue
            // lowercases the entity before looking it up.
            Dictionary<string, JAWSFeature> FeatureMapping = new Dictionary<string, JAWSFeature>()
            {
                { "audioducking", JAWSFeature.JAWS_AUDIO_DUCKING },
                { "jawscursor", JAWSFeature.JAWS_JAWS_CURSOR },
                { "ocr", JAWSFeature.JAWS_OCR },
                { "pccursor", JAWSFeature.JAWS_PC_CURSOR },
                { "screenshade", JAWSFeature.JAWS_SCREEN_SHADE },
                { "speechondemand", JAWSFeature.JAWS_SPEECH_ON_DEMAND },
                { "touchcursor", JAWSFeature.JAWS_TOUCH_CURSOR },
                { "virtualcursor", JAWSFeature.JAWS_VIRTUAL_CURSOR },
                { "tandem", JAWSFeature.JAWS_TANDEM },
                { "brailleviewer", JAWSFeature.JAWS_BRAILLE_VIEWER },
                { "textviewer", JAWSFeature.JAWS_TEXT_VIEWER }
            };

            return GetEnumValue(entity, ref FeatureMapping, JAWSFeature.JAWS_FEATURE_None);
        }

        /// <summary>
        /// Maps "enable", "disable" or "toggle" in any letter case to its enum value. Null, empty
        /// or any other word gives JAWS_ENABLE_None.
        /// </summary>
        public static JAWSEnable GetEnable(string entity)
        {
            if (string.IsNullOrEmpty(entity))
            {
                return JAWSEnable.JAWS_ENABLE_None;
            }
            else if (entity.Equals("enable", StringComparison.InvariantCultureIgnoreCase))
            {
                return JAWSEnable.JAWS_ENABLE;
            }
            else if (entity.Equals("disable", StringComparison.InvariantCultureIgnoreCase))
            {
                return JAWSEnable.JAWS_DISABLE;
            }
            else if (entity.Equals("toggle", StringComparison.InvariantCultureIgnoreCase))
            {
                return JAWSEnable.JAWS_TOGGLE;
            }
            else
            {
                return JAWSEnable.JAWS_ENABLE_None;
            }
        }

        /// <summary>
        /// Generic lookup, also used by JAWSClient for its target table. A null or empty entity
        /// returns noneValue. Otherwise the entity is lowercased with current-culture rules and
        /// looked up, so a table key with capitals can never match. A miss also returns noneValue,
        /// so callers cannot tell empty input from an unknown word.
        /// </summary>
        public static T GetEnumValue<T>(string entity, ref Dictionary<string, T> values, T noneValue)
        {
            if (string.IsNullOrEmpty(entity))
            {
                return noneValue;
            }
            var result = noneValue;
            if (!values.TryGetValue(entity.ToLower(), out result))
            {
                return noneValue;
            }
            return result;
        }
    }
}
